/*
 * Inspector settings for the grenade gun. minStartSpeed and maxStartSpeed bound the random launch
 * impulse. owner and weapon are set at runtime.
 */
using System;
using UnityEngine;

[Serializable]
public class GranateGunSettings
{
    public float minStartSpeed;

    public float maxStartSpeed;

    public float damage;

    public float lifeTime;

    public float forcePower;

    [HideInInspector] public SpaceObject owner;

    [HideInInspector] public Weapon weapon;
}
