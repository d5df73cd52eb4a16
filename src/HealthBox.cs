/*
 * Box that, when it dies from damage, heals nearby astronauts through its onDead handler.
 */
using System.Collections.Generic;
using UnityEngine;

public class HealthBox : Box
{
    private void Awake()
    {
        type = GeneralNameSpace.SpaceType.HealthBox;
        collider = GetComponent<Collider2D>();
        rb2 = GetComponent<Rigidbody2D>();
        timeCreated = Time.timeSinceLevelLoad;

        onDead += OnHealthBoxDead;
    }

    protected void OnHealthBoxDead()
    {
        // Looks within radius 2 on the PlayerBody layer. Each collider whose SpaceBody's orginal
        // is an Astronaut adds 5 to 10% of fullHealth, so an astronaut with several colliders in
        // range is healed once per collider; fullHealth 200 gives 10 to 20 each time.
        List<Collider2D> cols = new List<Collider2D>(Physics2D.OverlapCircleAll(transform.position, 2f, LayerMask.GetMask("PlayerBody")));

        for (int i = 0; i < cols.Count; i++)
        {
            if (cols[i].gameObject.GetComponent<SpaceBody>()?.orginal is Astronaut astro) astro.AddHealth(astro.fullHealth * Random.Range(0.05f, 0.1f));
        }
    }
}
