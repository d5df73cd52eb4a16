/*
 * Relays Unity's 2D collision callbacks on its GameObject as C# events, so classes that are not
 * components can react. For example, ElysiumPlanet adds one at runtime and subscribes.
 */
using UnityEngine;

public class CollisionHandler : MonoBehaviour
{
    public delegate void CollisionEnter(Collision2D c);
    public event CollisionEnter CollisionEntered;

    public delegate void CollisionStay(Collision2D c);
    public event CollisionStay CollisionStayed;

    public delegate void CollisionExit(Collision2D c);
    public event CollisionExit CollisionExited;

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // With no subscribers the event is null, and the callback does nothing.
        if (CollisionEntered != null)
            CollisionEntered(collision);
    }

    private void OnCollisionStay2D(Collision2D collision)
    {
        if (CollisionStayed != null)
            CollisionStayed(collision);
    }

    private void OnCollisionExit2D(Collision2D collision)
    {
        if (CollisionExited != null)
            CollisionExited(collision);
    }
}
