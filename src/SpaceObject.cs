/*
 * The base class for objects that have health. It registers with the layer controller when
 * enabled, can get a health bar, resets health to full and links its SpaceBody parts. Subclasses
 * take hits through GetDamage and change health through AddHealth.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpaceObject : GravityObject
{
    protected Animator animator;

    protected Collider2D collider;

    protected List<SpriteRenderer> sprites;

    public float health { get; protected set; }

    public float fullHealth { get; protected set; } = 100;

    [Header("Settings SpaceObject")] public bool isMakeDust;

    public float objectUIOffset = 1.5f;

    public bool isDead { get; protected set; }

    /// <summary>
    /// This checks only the first SpriteRenderer found in the children.
    /// </summary>
    public bool isVisible => GetComponentInChildren<SpriteRenderer>().isVisible;

    /// <summary>
    /// The angle points from elysium toward this object: an object directly above it gets 90
    /// degrees.
    /// </summary>
    public Quaternion elysiumRotation
    {
        get
        {
            Vector3 dir = transform.position - SC.System.elysium.transform.position;
            float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
            return Quaternion.Euler(0, 0, angle);
        }
    }

    public GeneralNameSpace.SpaceType type { get; protected set; }

    /// <summary>
    /// Does nothing here, so damage is only handled where a subclass overrides it.
    /// </summary>
    public virtual void GetDamage(SpaceDamage dmg, SpaceBody part)
    {
    }

    public float GetHealth()
    {
        return this.health;
    }

    public float GetPercentHealth()
    {
        return this.health / this.fullHealth;
    }

    public virtual void AddHealth(float value)
    {
        this.health += value;
        // Health is kept within 0 to fullHealth: 90 + 25 gives 100.
        this.health = Mathf.Clamp(this.health, 0, this.fullHealth);

        // The controlled object's health isn't updated through objectsUI here.
        if (SC.System.controledObject != this)
        {
            SC.System.uiController.objectsUI[this]?.UpdateObjectUI();
        }
    }

    public void Push(Vector2 vector, float force)
    {
        // The impulse is force * fixedDeltaTime along the unit direction, so only the vector's
        // direction counts.
        rb2.AddForce(vector.normalized * force * Time.fixedDeltaTime, ForceMode2D.Impulse);
    }

    protected void OnEnable()
    {
        SC.System.layerController.AddElement(this);

        // type must be set before this runs, for example in a subclass Awake, or the health bar is
        // skipped.
        switch (this.type)
        {
            case GeneralNameSpace.SpaceType.Robot:
            case GeneralNameSpace.SpaceType.AlienPistol:
            case GeneralNameSpace.SpaceType.AlienCarabine:
            case GeneralNameSpace.SpaceType.AlienShotgun:
            case GeneralNameSpace.SpaceType.Weaver:
            case GeneralNameSpace.SpaceType.Ufo:
            case GeneralNameSpace.SpaceType.Drone:
            case GeneralNameSpace.SpaceType.Portal:
            case GeneralNameSpace.SpaceType.Destroyer:
            case GeneralNameSpace.SpaceType.Plate:
            case GeneralNameSpace.SpaceType.JunkBox:
            case GeneralNameSpace.SpaceType.HealthBox:
            case GeneralNameSpace.SpaceType.EnergyBox:
            case GeneralNameSpace.SpaceType.PartsBox:
            case GeneralNameSpace.SpaceType.Trolley:
            case GeneralNameSpace.SpaceType.Mech:
            case GeneralNameSpace.SpaceType.Transporter:
            case GeneralNameSpace.SpaceType.Arachnid:
            case GeneralNameSpace.SpaceType.Guard:
            case GeneralNameSpace.SpaceType.Lounger:
            case GeneralNameSpace.SpaceType.ElectroTank:
            case GeneralNameSpace.SpaceType.Minelayer:
            case GeneralNameSpace.SpaceType.Capsule:
            case GeneralNameSpace.SpaceType.Garbage:
            case GeneralNameSpace.SpaceType.TinyMonster:
            case GeneralNameSpace.SpaceType.Monolith:
            case GeneralNameSpace.SpaceType.Racer:
            case GeneralNameSpace.SpaceType.Dragonfly:
            case GeneralNameSpace.SpaceType.Lime03:
            case GeneralNameSpace.SpaceType.BattleTrain:
            case GeneralNameSpace.SpaceType.BattleTrainGun:
            case GeneralNameSpace.SpaceType.Well:
                SC.System.uiController.AddHealthObject(this, objectUIOffset);
                break;
            default:
                break;
        }

        // Each enable restores full health.
        this.health = this.fullHealth;

        // Passing true includes inactive parts, so they are linked too.
        var bodyParts = transform.GetComponentsInChildren<SpaceBody>(true);
        foreach (var part in bodyParts)
        {
            part.Init(this);
        }
    }

    void OnDisable()
    {
        try
        {
            SC.System.layerController.RemoveElement(this);
        }
        catch (System.NullReferenceException)
        {
        }
    }
}
