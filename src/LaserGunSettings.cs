using System;
using UnityEngine;

[Serializable]
public class LaserGunSettings
{
    public float speed;

    public float damage;

    public float lifeTime;

    public int reflect;

    public int forcePower;

    public GeneralNameSpace.LaserGunMode mode;

    [HideInInspector] public SpaceObject owner;

    [HideInInspector] public Weapon weapon;

    /// <summary>
    /// Returns a changed copy; the settings passed in stay as they are.
    /// </summary>
    public static LaserGunSettings operator *(LaserGunSettings settings, float factor)
    {
        settings = (LaserGunSettings)settings.MemberwiseClone();
        settings.damage *= factor;
        // Force stays an integer; 3 times 7 becomes 21, and 0.5 times 5 rounds to 2.
        settings.forcePower = Mathf.RoundToInt(settings.forcePower * factor);
        return settings;
    }

    /// <summary>
    /// Also returns a changed copy; the settings passed in keep their speed.
    /// </summary>
    public static LaserGunSettings operator -(LaserGunSettings settings, float speed)
    {
        settings = (LaserGunSettings)settings.MemberwiseClone();
        settings.speed -= speed;
        return settings;
    }
}
