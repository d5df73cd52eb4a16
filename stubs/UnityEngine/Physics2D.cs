// Stand-in for the Unity engine (not Unity's code): 2D physics bodies and colliders keep the values
// they are given; there is no simulation, the queries find nothing and no collision or trigger
// messages are sent.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Forces and torques change a body's velocity at once, and contact is reported only through
    /// IsTouchingLayers, from a value set by hand.
    /// </summary>
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }
    public enum ForceMode2D { Force, Impulse }
    [Flags] public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public float mass = 1f;
        public float rotation;
        public bool simulated = true;
        public bool freezeRotation;
        public RigidbodyType2D bodyType;
        public RigidbodyConstraints2D constraints;

        public void AddForce(Vector2 force) => AddForce(force, ForceMode2D.Force);
        /// <summary>
        /// Unity applies a Force-mode push during the next physics step; this stub adds force /
        /// mass × fixedDeltaTime to velocity at once.
        /// </summary>
        public void AddForce(Vector2 force, ForceMode2D mode) => velocity += mode == ForceMode2D.Impulse ? force / mass : force / mass * Time.fixedDeltaTime;
        /// <summary>
        /// Unity divides torque by the body's inertia; this stub divides by mass.
        /// </summary>
        public void AddTorque(float torque) => angularVelocity += torque / mass * Time.fixedDeltaTime;
        public void SetRotation(float angle) => rotation = angle;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        /// <summary>The layers the collider touches, as the physics engine would find them: set by the
        /// host program or a test.</summary>
        public int touchingLayers;
        public bool IsTouchingLayers(int layerMask) => (touchingLayers & layerMask) != 0;
        public bool IsTouching(Collider2D other) => false;
        public int OverlapCollider(ContactFilter2D contactFilter, List<Collider2D> results) { results.Clear(); return 0; }
    }
    public class CircleCollider2D : Collider2D { public float radius = 0.5f; }
    public class BoxCollider2D : Collider2D { }
    public class CapsuleCollider2D : Collider2D { }

    public struct ContactFilter2D { }

    public struct ContactPoint2D
    {
        public Vector2 point, normal;
        public Collider2D collider;
    }

    public class Collision2D
    {
        public Collider2D collider;
        public Vector2 relativeVelocity;
        public GameObject gameObject => collider.gameObject;
        public ContactPoint2D[] contacts = new ContactPoint2D[0];
        public ContactPoint2D GetContact(int index) => contacts[index];
    }

    public class Joint2D : Behaviour { }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point, normal;
        public float distance;
        public Transform transform => collider != null ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => default;
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) => default;
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) => default;
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) => new Collider2D[0];
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask) => new Collider2D[0];
    }
}
