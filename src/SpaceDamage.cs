/*
 * An immutable record of one hit, passed from projectiles to SpaceBody and then to SpaceObject. It
 * holds who shot, with what weapon, where, how much damage and which way to push.
 */
using UnityEngine;

public class SpaceDamage
{
    public readonly SpaceObject sender;

    public readonly Weapon weapon;

    public readonly float damage;

    public readonly Vector2 force;

    public readonly Vector2 damagePoint;

    public readonly float forcePower;

    /// <summary>
    /// Watch the argument order: the point comes before the damage, and the push direction comes
    /// last.
    /// </summary>
    public SpaceDamage(SpaceObject sender, Weapon weapon, Vector2 damagePoint, float damage, float forcePower, Vector2 force)
    {
        this.sender = sender;
        this.weapon = weapon;
        this.damagePoint = damagePoint;
        this.damage = damage;
        this.force = force;
        this.forcePower = forcePower;
    }
}
