/*
 * A defensive building. Trigger enter and exit keep targets as the SpaceObjects in range. Trigger
 * stay locks the first Alien-layer object as target and sends the aim angle to the animator.
 * FixedUpdate drops destroyed entries, clears a target that has left, and fires once the laser
 * hits an alien and 0.5 seconds have passed. The static AMOUNT locks building entry 8 once there
 * are 10 turrets.
 */
using System.Collections.Generic;
using UnityEngine;
using GeneralNameSpace;

public class Turret : Building
{
    public static int AMOUNT = 0;
    private int amountMax = 10;

    private LineRenderer laserRenderer;
    private Vector2 laserEnd;
    private Diods diods;

    public SpaceObject target;
    public List<SpaceObject> targets;
    private LaserGun weapon;
    private ParticleSystem weaponParticle;
    private float shotTimer;
    public Transform gunTransform;
    private const float SHOT_FREQUENCY = 0.5f;

    void Awake()
    {
        type = SpaceType.Building;
        diods = GetComponent<Diods>();
        laserRenderer = GetComponentInChildren<LineRenderer>();
        animator = GetComponent<Animator>();
        targets = new List<SpaceObject>();
        weapon = GetComponentInChildren<LaserGun>();
        weaponParticle = weapon.GetComponentInChildren<ParticleSystem>();
    }

    void Start()
    {
        weapon.SetWeapon(this);
        AMOUNT++;
        // The tenth turret's Start brings AMOUNT to 10 and locks the entry.
        if (AMOUNT >= amountMax)
            SystemStatus.status.buildingUnlockStatus[8] = false;
    }

    void FixedUpdate()
    {
        // Inside FixedUpdate, Time.deltaTime returns the fixed step.
        shotTimer += Time.deltaTime;
        // Unity's overloaded == treats destroyed objects as null, so destroyed targets are removed
        // too.
        targets.RemoveAll(item => item == null);
        if (targets.Count == 0)
        {
            animator.SetBool("Prepare", false);
        }

        if (target == null || (target != null && !targets.Contains(target))) //If target is disable
        {
            animator.SetBool("Ready", false);
            target = null;
        }

        // Short-circuiting means Laser, which also redraws the beam, runs only while there is a
        // target and the laser object is active.
        if (target != null && laserRenderer.gameObject.activeSelf && Laser() && shotTimer > SHOT_FREQUENCY) //Start gun shot if target finded
        {
            Shot();
        }
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        SpaceObject spaceObject = collision.GetComponent<SpaceObject>();
        if (spaceObject != null) //If space object finded start aim animation
        {
            animator.SetBool("Prepare", true);

            if (spaceObject.gameObject.layer == LayerMask.NameToLayer("Alien")) //Lock target
            {
                animator.SetBool("Ready", true); //Start shot animation

                // The first alien stays the target until it leaves range; later aliens are ignored
                // until then.
                if (target == null) //Select new target if it's empty
                    target = spaceObject;

                Aim();
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.GetComponent<Astronaut>() && SC.System.controledObject is Astronaut) //Restart Energy
        {
            diods.GreenLightSolid();
        }

        SpaceObject spaceObject = collision.GetComponent<SpaceObject>();
        if (spaceObject != null)
        {
            if (!targets.Contains(spaceObject))
            {
                targets.Add(spaceObject);
            }
        }
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.GetComponent<Astronaut>() || collision.gameObject == SC.System.controledObject.gameObject) //Stop Energy
        {
            diods.RedLightSolid();
        }

        SpaceObject spaceObject = collision.GetComponent<SpaceObject>();
        if (spaceObject != null)
        {
            if (targets.Contains(spaceObject))
            {
                targets.Remove(spaceObject);
            }
        }
    }

    void Aim()
    {
        // dir points from the target to the gun. Subtracting the turret's z rotation and adding
        // 180 gives the target's bearing relative to the turret, in [0, 360). With the target
        // directly along the turret's right axis, 180 becomes -180 + 180 = 0.
        Vector2 dir = gunTransform.position - target.transform.position;
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        angle = -Mathf.DeltaAngle(angle, transform.rotation.eulerAngles.z) + 180f;
        animator.SetFloat("AimAngle", angle);
    }

    bool Laser()
    {
        bool isHit = false;

        // Casts 20 units along the laser object's right axis, against SC.System.laserLayer only.
        RaycastHit2D hit = Physics2D.Raycast(laserRenderer.gameObject.transform.position, laserRenderer.gameObject.transform.right, 20f, SC.System.laserLayer);
        if (hit.collider != null)
        {
            // Finds the alien through the hit SpaceBody's orginal; with no SpaceBody the result is
            // null.
            SpaceObject hitObject = hit.transform.GetComponent<SpaceBody>()?.orginal;
            // The beam runs from (0,0) to the hit distance on x, or the full 20 on a miss.
            laserEnd = new Vector2(hit.distance, 0f);

            if (hitObject != null && SC.System.IsAlienType(hitObject.type))
                isHit = true;
        }
        else
        {
            laserEnd = new Vector2(20f, 0f);
        }

        laserRenderer.SetPosition(0, Vector2.zero);
        laserRenderer.SetPosition(1, laserEnd);

        return isHit;
    }

    void Shot()
    {
        animator.SetTrigger("Shot");
        weapon.Shot();
        weaponParticle.Play();

        AC.sound.Play(transform.position, "PistolShot", 1f);
        shotTimer = 0f;
    }

    void OnDestroy()
    {
        AMOUNT--;
        // Decremented first; the entry unlocks again while 10 or fewer remain.
        if (AMOUNT <= amountMax)
            SystemStatus.status.buildingUnlockStatus[8] = true;
    }
}
