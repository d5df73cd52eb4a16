/*
 * A damageable part of a SpaceObject. SpaceObject.OnEnable links each part to its owner through
 * Init, and GetDamage scales incoming damage by this part's weight before passing it to that
 * owner.
 */
using UnityEngine;

public class SpaceBody : GravityObject
{
    public SpaceObject orginal;

    public bool reflectable;

    [Range(0, 5)] public int maxBlood = 1;
    
    [Range(0, 1)] public float weightDamage;

    public void GetDamage(SpaceDamage dmg)
    {
        // Only the damage is scaled by weightDamage: 40 damage with a weight of 0.5 reaches the
        // owner as 20. The force and the hit point pass through unchanged.
        SpaceDamage newDmg = new SpaceDamage(dmg.sender, dmg.weapon, dmg.damagePoint, dmg.damage*weightDamage, dmg.forcePower, dmg.force);
        orginal.GetDamage(newDmg, this);
    }

    /// <summary>
    /// Parts don't take gravity of their own.
    /// </summary>
    public void Init(SpaceObject orginal)
    {
        this.orginal = orginal;
        affectedGravity = false;
        rb2 = GetComponent<Rigidbody2D>();
    }
}
