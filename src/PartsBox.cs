/*
 * Parts variant of Box with the same minimal Awake setup.
 */
using UnityEngine;

public class PartsBox : Box
{
    private void Awake()
    {
        type=GeneralNameSpace.SpaceType.PartsBox;
        collider=GetComponent<Collider2D>();
        rb2=GetComponent<Rigidbody2D>();
        timeCreated = Time.timeSinceLevelLoad;
    }
}
