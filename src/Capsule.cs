/*
 * Capsule that always turns to face Elysium, takes damage, and opens when an Astronaut or Robot
 * enters its trigger, giving XP that falls the longer it has been since the capsule touched
 * Elysium. Awake caches components and attaches a TriggerHandler to the second child, whose event
 * feeds TriggerEnter. Landing on an Elysium-layer collider freezes the body and records the time
 * in timerCounter. Opening plays the animation, awards the XP, spawns an EnergyBox at boxPos, then
 * fades sprites and light before removing the UI link and destroying the capsule.
 */
using GeneralNameSpace;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.Experimental.Rendering.Universal;
using Assets;

public class Capsule : SpaceObject
{
    /// <summary>
    /// Pose copied by the spawned EnergyBox; its own object is hidden once the box appears.
    /// </summary>
    public Transform boxPos;

    /// <summary>
    /// Added at runtime to child index 1, which therefore must exist and carry the trigger
    /// collider.
    /// </summary>
    private TriggerHandler interactions;

    /// <summary>
    /// Makes sure only the first qualifying entry opens the capsule.
    /// </summary>
    bool opened;

    /// <summary>
    /// Level time of the landing on Elysium; if the capsule never lands it stays 0, and Opening
    /// then counts from level start.
    /// </summary>
    private float timerCounter;

    private void Awake()
    {
        type = SpaceType.Capsule;

        sprites = new List<SpriteRenderer>(GetComponentsInChildren<SpriteRenderer>(true));

        rb2 = GetComponent<Rigidbody2D>();
        collider = GetComponent<Collider2D>();
        animator = GetComponentInChildren<Animator>();

        interactions = transform.GetChild(1).transform.gameObject.AddComponent<TriggerHandler>();
        interactions.TriggerEntered += TriggerEnter;

        health = fullHealth = 300;
    }
    private void FixedUpdate()
    {
        FixedRotateToElysium();
    }
    private void FixedRotateToElysium()
    {
        //поворот в сторону Элизиума
        Vector2 dir = SC.System.elysiumT.transform.position - transform.position;

        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;

        // Atan2 gives the angle of the direction to Elysium, and adding 90 turns the local up axis
        // away from it; with Elysium straight below, dir is (0,-1), the angle is -90 and the
        // rotation is 0, so the capsule stands upright.
        rb2.SetRotation(angle + 90);
    }
    public override void GetDamage(SpaceDamage dmg, SpaceBody part)
    {
        // Health is lowered before the isDead check, so later hits still reduce it but trigger
        // nothing else.
        health -= dmg.damage;

        if (!isDead)
        {
            if (health <= 0)
            {
                isDead = true;

                //если есть линки - убираем
                SC.System.uiController.RemoveObjectUI(this);

                // A lethal hit gives a Huge explosion and immediate destruction, with no fade.
                SC.System.spawner.CreateExplosion(ExplosionType.Huge, transform.position);
                new List<Light2D>(GetComponentsInChildren<Light2D>(true)).ForEach(item =>
                {
                    item.enabled = false;
                });

                Destroy(gameObject);
            }
            else
            {
                // A non-lethal hit only shows sparks at the hit point and refreshes the UI.
                SC.System.spawner.CreateExplosion(ExplosionType.Sparks, dmg.damagePoint);

                SC.System.uiController.objectsUI[this]?.UpdateObjectUI();
            }
        }
    }
    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("Elysium"))
        {
            timerCounter = Time.timeSinceLevelLoad;
            rb2.simulated = false;
            collider.enabled = false;
        }
    }

    private void TriggerEnter(Collider2D collision)
    {
        SpaceObject spaceObj = collision.gameObject.GetComponent<SpaceObject>();

        // Any SpaceObject that is not an Astronaut or Robot is ignored.
        if (!opened && spaceObj != null)
        {
            bool opening = false;

            if (spaceObj is Astronaut)
            {
                opening = true;
            }
            else if (spaceObj is Robot)
            {
                opening = true;
            }

            if (opening)
            {
                opened = true;
                // Marking the capsule dead stops any damage handling while it opens.
                isDead = true;
                
                StartCoroutine(Opening());
            }
        }
    }
    private IEnumerator Opening()
    {
        new List<SpaceBody>(transform.GetComponentsInChildren<SpaceBody>()).ForEach(item =>
        {
            item.GetComponent<Collider2D>().enabled = false;
        });

        animator.SetTrigger("Open");

        // Whole seconds since landing decide the XP: 30 s gives 100 - 30 = 70, while 90 s gives
        // 10, which is raised to the floor of 25.
        int time = Mathf.RoundToInt(Time.timeSinceLevelLoad - timerCounter);
        int xp = Mathf.Clamp(100 - time, 25, 100);

        // XP, the notice and the box all wait 2.5 s, until the open animation has played.
        yield return new WaitForSeconds(2.5f);

        SystemStatus.AddXP(xp);
        ResourceInfo.Add(transform.position, xp, ResourceInfoMode.XP);
        Notifications.Add(GC.main.localization.GetText("CAPSULE_TIME") + " " + time, true);

        animator.enabled = false;
        SC.System.spawner.Create(SpaceType.EnergyBox, boxPos.position).transform.rotation = boxPos.rotation;
        boxPos.gameObject.SetActive(false);

        // The emptied capsule stays for 10 s before it fades.
        yield return new WaitForSeconds(10);


        float timer = 0;
        float duration = 5;

        Light2D light2D = GetComponentInChildren<Light2D>();

        float intensity = light2D.intensity;

        // Fades over 5 s of scaled time, with light intensity falling linearly to 0; alpha is not
        // clamped, so on the last frame it can dip just below 0.
        while (timer < duration)
        {
            timer += Time.deltaTime;

            sprites.ForEach(item =>
            {
                item.color = new Color(1, 1, 1, 1 - timer / duration);
            });

            light2D.intensity = intensity - timer / duration * intensity;

            yield return null;
        }

        // The UI link is removed only here, after the fade.
        SC.System.uiController.RemoveObjectUI(this);
        Destroy(gameObject);
    }
}
