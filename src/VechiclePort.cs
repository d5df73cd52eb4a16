/*
 * Lights and animates the port when an object on a layer in layerToActive enters its trigger, and
 * turns it off when one leaves. isActive keeps repeated enters or exits from retriggering the
 * animator.
 */
using UnityEngine;
using GeneralNameSpace;

public class VechiclePort : Building
{
    private Diods diods;
    private bool isActive;
    public LayerMask layerToActive;

    void Awake()
    {
        type = SpaceType.Building;
        animator = GetComponent<Animator>();
        diods = GetComponent<Diods>();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Layer bit test: an object on layer 8 checks bit 1<<8 = 256 of the mask.
        if (!isActive && ((layerToActive.value & (1 << collision.gameObject.layer)) != 0)) //Start Energy
        {
            animator.SetTrigger("Active");
            diods.GreenLightSolid();
            isActive = true;
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (isActive && ((layerToActive.value & (1 << collision.gameObject.layer)) != 0)) //Stop Energy
        {
            animator.SetTrigger("Idle");
            diods.RedLightSolid();
            isActive = false;
        }
    }
}
