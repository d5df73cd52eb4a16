/*
 * Relays Unity's 2D trigger enter, stay and exit callbacks on its GameObject as C# events.
 * Gravity, for example, subscribes to TriggerStayed. A callback with no subscribers does nothing.
 */
using UnityEngine;

public class TriggerHandler : MonoBehaviour
{
    public delegate void TriggerEnter(Collider2D c);
    public event TriggerEnter TriggerEntered;

    public delegate void TriggerStay(Collider2D c);
    public event TriggerStay TriggerStayed;

    public delegate void TriggerExit(Collider2D c);
    public event TriggerExit TriggerExited;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (TriggerEntered != null)
            TriggerEntered(collision);
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (TriggerStayed != null)
            TriggerStayed(collision);
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (TriggerExited != null)
            TriggerExited(collision);
    }
}
