/*
 * Base for placed structures. Awake tags the object as a building, and the slot that builds it
 * passes in its menu and slot through Init. Remove switches off its lights and animation, fades
 * its sprites and destroys it.
 */
using GeneralNameSpace;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;

public class Building : SpaceObject
{
    public BuildingMenu menu { get; private set; }
    public BuildingSlot slot { get; protected set; }


    private void Awake()
    {
        type = SpaceType.Building;
    }

    public virtual void Init(BuildingMenu menu, BuildingSlot slot)
    {
        this.menu = menu;
        this.slot = slot;
    }

    public virtual void Remove()
    {
        // true includes inactive children, so lights on hidden parts are switched off too.
        new List<Light2D>(GetComponentsInChildren<Light2D>(true)).ForEach(delegate (Light2D item)
        {
            item.enabled = false;
        });

        animator.enabled = false;

        // The GameObject is destroyed only in the callback given to CustomFadeOut, so it stays in
        // the scene until that callback runs.
        this.CustomFadeOut(GetComponentsInChildren<SpriteRenderer>(true), 0.5f, delegate ()
        {
            Destroy(base.gameObject);
        });
    }
}
