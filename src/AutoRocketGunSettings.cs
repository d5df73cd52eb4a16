/*
 * Inspector settings for the rocket gun. Each rocket copies them in Init. owner and weapon are
 * hidden and filled by SetWeapon, and target is overwritten on every shot.
 */
using System;
using UnityEngine;

[Serializable]
public class AutoRocketGunSettings
{
    /// <summary>
    /// This is the thrust per physics step, and speed / 5 is the first kick.
    /// </summary>
    public float speed;

    public float startSpeed;

    public float rotationSpeed;

    public float damage;

    public float lifeTime;

    public float forcePower;

    public GeneralNameSpace.ExplosionType boomType;

    public AutoRocketGunMode mode;

    public Transform target;

    [HideInInspector] public SpaceObject owner;

    [HideInInspector] public Weapon weapon;

    public enum AutoRocketGunMode
    {
        Single,
        Triple
    }
}
