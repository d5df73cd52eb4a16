/*
 * Base class for physics crates that sound a thump when they land, take damage and then either
 * explode or get collected. FixedUpdate checks ground contact on each physics step. GetDamage
 * ignores hits during a one-second grace period that starts at timeCreated, which each subclass
 * sets in Awake. When health runs out, GetDamage raises onDead, drops the box's UI link and starts
 * ExplosionEffect. Collect starts CollectEffect instead. Both effects turn off physics and lights,
 * fade the sprites out over unscaled time and then destroy the object.
 */
using UnityEngine;
using GeneralNameSpace;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Experimental.Rendering.Universal;

public class Box : SpaceObject
{
    /// <summary>
    /// Explosion kind handed to the spawner when the box dies from damage.
    /// </summary>
    public ExplosionType boomType;

    /// <summary>
    /// Set from the collider's contact with the ground layer on every physics step; only the change
    /// from false to true plays the fall sound, so it plays once per landing.
    /// </summary>
    public bool isGrounded;

    protected float timeCreated;

    protected delegate void OnDead();
    /// <summary>
    /// Raised only once, when GetDamage first takes health to zero or below; Collect never raises
    /// it. HealthBox hooks its healing here.
    /// </summary>
    protected event OnDead onDead;
    private void FixedUpdate()
    {
        if (collider.IsTouchingLayers(SC.System.groundLayer))
        {
            if (!isGrounded)
                AC.sound.AdvancedPlay(transform.position, "BodyFall", 1, Random.Range(0.8f, 1.2f));

            isGrounded = true;
        }
        else
            isGrounded = false;
    }
    public override void GetDamage(SpaceDamage dmg, SpaceBody part)
    {
        // Hits are dropped while the box is dead and during its first second; for example, a box
        // created at 5.0 s and hit at 5.8 s gives 0.8, which is not above 1, so the hit is
        // ignored.
        if (!isDead && Time.timeSinceLevelLoad - timeCreated > 1)
        {
            health -= dmg.damage;

            if (health <= 0)
            {
                isDead = true;
                //вызываем событие
                onDead?.Invoke();
                //если есть линки - убираем
                SC.System.uiController.RemoveObjectUI(this);

                StartCoroutine(ExplosionEffect());
            }
            else
            {
                SC.System.uiController.objectsUI[this]?.UpdateObjectUI();
                //если нанесён урон взрывом, то корпус тоже толкаем
                rb2.AddForce((dmg.force + ((Vector2)(transform.position - SC.System.elysiumT.position)).normalized * Random.Range(0.5f, 1f)) * dmg.forcePower * Time.fixedUnscaledDeltaTime, ForceMode2D.Impulse);
            }
        }
    }
    /// <summary>
    /// Turns off the collider of the first child SpaceBody for one second and then turns it back
    /// on; it only takes effect when run through StartCoroutine.
    /// </summary>
    protected IEnumerator Preparation()
    {
        SpaceBody body = GetComponentInChildren<SpaceBody>();
        body.GetComponent<Collider2D>().enabled = false;

        yield return new WaitForSeconds(1);

        body.GetComponent<Collider2D>().enabled = true;
    }
    public void Collect()
    {
        // The coroutine runs up to its first yield right away, so physics and lights are already
        // off when isDead is set; isDead then blocks GetDamage.
        StartCoroutine(CollectEffect());

        isDead = true;
    }
    protected IEnumerator ExplosionEffect()
    {
        // Puts off the explosion until a later frame, so it spawns after GetDamage has returned.
        yield return new WaitForSeconds(0);

        SC.System.spawner.CreateExplosion(boomType, transform.position);

        new List<Light2D>(GetComponentsInChildren<Light2D>(true)).ForEach(item =>
        {
            item.enabled = false;
        });

        rb2.simulated = false;
        GetComponent<Collider2D>().enabled = false;

        float timer = 0;
        float duration = 0.25f;

        // Captured once and holds only active renderers; the null check skips any renderer
        // destroyed during the fade.
        SpriteRenderer[] rnd = GetComponentsInChildren<SpriteRenderer>();

        while (timer < duration)
        {
            timer += Time.unscaledDeltaTime;

            for (int i = 0; i < rnd.Length; i++)
            {
                if (rnd[i] != null)
                {
                    // Alpha falls linearly; for example, 0.1 s into the 0.25 s fade it is 1 - 0.4
                    // = 0.6. RGB is set to white, which replaces any tint.
                    rnd[i].color = new Color(1, 1, 1, Mathf.Clamp(1f - timer / duration, 0, 1));
                }
            }

            yield return null;
        }
        for (int i = 0; i < rnd.Length; i++)
        {
            if (rnd[i] != null)
            {
                rnd[i].color = new Color(1, 1, 1, 0);
            }
        }


        Destroy(gameObject);
    }
    /// <summary>
    /// Only vector.x is used, applied along world up rotated by the z angle of elysiumRotation, as
    /// a continuous force scaled by fixedDeltaTime.
    /// </summary>
    public virtual void PushBox(Vector2 vector)
    {
        rb2.AddForce(vector.x * (Quaternion.Euler(0, 0, elysiumRotation.eulerAngles.z) * Vector2.up) * Time.fixedDeltaTime, ForceMode2D.Force);
    }
    /// <summary>
    /// Same direction and scaling as PushBox, but applied as a single impulse.
    /// </summary>
    public virtual void KickBox(Vector2 vector)
    {
        rb2.AddForce(vector.x * (Quaternion.Euler(0, 0, elysiumRotation.eulerAngles.z) * Vector2.up) * Time.fixedDeltaTime, ForceMode2D.Impulse);
    }
    public void Jump(float force, float torque)
    {
        // Works only while the box touches the ground; the impulse points straight away from
        // Elysium's centre and the torque is applied unscaled.
        if (collider.IsTouchingLayers(SC.System.groundLayer))
        {
            Vector3 pushDir = transform.position - SC.System.elysium.transform.position;

            rb2.AddForce(force * pushDir.normalized * Time.fixedDeltaTime, ForceMode2D.Impulse);
            
            rb2.AddTorque(torque);
        }
    }
    /// <summary>
    /// Unlike ExplosionEffect, it spawns no explosion, raises no onDead, leaves the UI link alone,
    /// fades for only 0.1 s and does not skip null renderers.
    /// </summary>
    private IEnumerator CollectEffect()
    {
        rb2.simulated = false;
        GetComponent<Collider2D>().enabled = false;
        new List<Light2D>(GetComponentsInChildren<Light2D>(true)).ForEach(item =>
        {
            item.enabled = false;
        });

        yield return null;

        float timer = 0;
        float duration = 0.1f;

        SpriteRenderer[] rnd = GetComponentsInChildren<SpriteRenderer>();

        while (timer < duration)
        {
            timer += Time.unscaledDeltaTime;

            for (int i = 0; i < rnd.Length; i++)
            {
                rnd[i].color = new Color(1, 1, 1, Mathf.Clamp(1f - timer / duration, 0, 1));
            }

            yield return null;
        }
        for (int i = 0; i < rnd.Length; i++)
        {
            rnd[i].color = new Color(1, 1, 1, 0);
        }
        

        Destroy(gameObject);
    }
}
