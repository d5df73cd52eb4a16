/*
 * Relays Unity's particle-collision callback as a C# event, and does nothing when no handler is
 * subscribed.
 */
using UnityEngine;

public class ParticleCollisionHandler : MonoBehaviour
{
    public delegate void CollisionEnter(GameObject other);
    public event CollisionEnter CollisionEntered;

    private void OnParticleCollision(GameObject other)
    {
        if (CollisionEntered != null)
            CollisionEntered(other);
    }
}
