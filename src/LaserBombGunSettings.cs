/*
 * Settings for the bouncing bomb gun. reflect caps how many generations of split missiles one shot
 * can make. owner and weapon are filled by SetWeapon.
 */
using System;
using UnityEngine;

[Serializable]
public class LaserBombGunSettings
{
    public float speed;

    public float damage;

    public float lifeTime;

    public int reflect;

    public int forcePower;

    [HideInInspector] public SpaceObject owner;

    [HideInInspector] public Weapon weapon;
}
