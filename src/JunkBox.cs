/*
 * Junk variant of Box; its Awake only sets the type and caches the collider, spawn time and
 * rigidbody.
 */
using UnityEngine;

public class JunkBox : Box
{
    private void Awake()
    {
        type = GeneralNameSpace.SpaceType.JunkBox;
        collider = GetComponent<Collider2D>();
        timeCreated = Time.timeSinceLevelLoad;

        rb2 = GetComponent<Rigidbody2D>();
    }
}
