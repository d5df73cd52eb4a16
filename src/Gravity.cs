/*
 * Adds a TriggerHandler to the gravity child. On every physics step that an object stays inside,
 * it calls CustomGravity on that object's GravityObject component, if it has one.
 */
using UnityEngine;

public class Gravity
{
    public Gravity(Transform gravity)
    {
        TriggerHandler triggerHandler = gravity.gameObject.AddComponent<TriggerHandler>();
        triggerHandler.TriggerStayed += OnInteract;
    }

    public void OnInteract(Collider2D collision)
    {
        GravityObject obj = collision.gameObject.GetComponent<GravityObject>();
        if (obj != null)
            obj.CustomGravity();
    }
}
