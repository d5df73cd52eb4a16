/*
 * Energy variant of Box; its Awake sets the type and caches the collider, rigidbody and spawn time
 * that the base class reads.
 */
using UnityEngine;

public class EnergyBox : Box
{
    private void Awake()
    {
        type = GeneralNameSpace.SpaceType.EnergyBox;

        collider = GetComponent<Collider2D>();
        timeCreated = Time.timeSinceLevelLoad;
        rb2 = GetComponent<Rigidbody2D>();
    }
}
