/*
 * Runs an automatic turret building. It takes the first object on the Alien layer that stays
 * inside its trigger and turns its gun toward it each frame. It fires through its child
 * AutoRocketGun once the shot timer passes five seconds and the animator is playing the Idle clip.
 * A static count of cannons closes building unlock entry 9 when the third one starts and reopens
 * it when one is destroyed. The diode lights turn green when an astronaut enters while an
 * astronaut is controlled, and red when it or the controlled object leaves.
 */
using UnityEngine;

public class Cannon : Building
{
    /// <summary>
    /// Shared by all cannons; raised in Start and lowered in OnDestroy.
    /// </summary>
    public static int AMOUNT;



    [SerializeField]
    private Diods diods;



    public SpaceObject target;
    private AutoRocketGun weapon;
    private ParticleSystem weaponParticle;
    private float shotTimer;
    private const float SHOT_FREQUENCY = 5f;
    
    public Transform gunTransform;

    private int amountMax = 3;

    public string activeAnimState
    {
        get
        {
            // Name of the first clip playing on animator layer 0; Update compares it with "Idle"
            // so the cannon fires only from the idle state.
            return animator.GetCurrentAnimatorClipInfo(0)[0].clip.name;
        }
    }



    private void Awake()
    {
        type = GeneralNameSpace.SpaceType.Building;
        animator = GetComponent<Animator>();
        diods = GetComponent<Diods>();
        weapon = GetComponentInChildren<AutoRocketGun>();
        // The particle system is looked up under the weapon, so the weapon child must be found
        // first.
        weaponParticle = weapon.GetComponentInChildren<ParticleSystem>();
    }



    private void Start()
    {
        weapon.SetWeapon(this);

        AMOUNT += 1;
        // With amountMax 3, the third cannon (AMOUNT reaching 3) closes entry 9.
        if (AMOUNT >= amountMax)
        {
            SystemStatus.status.buildingUnlockStatus[9] = false;
        }
    }



    private void Update()
    {
        // The timer keeps growing while there is no target, so a cannon that has waited can fire
        // as soon as a target appears and the animator is idle.
        shotTimer += Time.deltaTime;
        if (target)
        {
            Aim();
            if (shotTimer > SHOT_FREQUENCY && activeAnimState == "Idle")
            {
                Shot();
            }
        }
    }



    private void OnTriggerStay2D(Collider2D collision)
    {
        SpaceObject spaceObject = collision.GetComponent<SpaceObject>();
        // A target is set only when none is held, so the cannon keeps its first alien until that
        // alien leaves the trigger.
        if (spaceObject != null && spaceObject.gameObject.layer == LayerMask.NameToLayer("Alien") && target == null)
        {
            target = spaceObject;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.GetComponent<Astronaut>())
        {
            if (SC.System.controledObject is Astronaut)
                diods.GreenLightSolid();
        }
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.GetComponent<Astronaut>() || collision.gameObject == SC.System.controledObject.gameObject)
        {
            diods.RedLightSolid();
        }

        SpaceObject spaceObject = collision.GetComponent<SpaceObject>();
        if (spaceObject != null && target == spaceObject)
        {
            target = null;
        }
    }



    private void Aim()
    {
        // The aim angle is not the exact bearing. It is the elysium rotation plus 210 degrees when
        // the target is on the cannon's left side (negative dot with transform.right), and plus
        // 150 degrees otherwise.
        float targetAngle = Vector3.Dot(transform.right, target.transform.position - transform.position) < 0 ? elysiumRotation.eulerAngles.z + 210f : elysiumRotation.eulerAngles.z + 150f;
        float deltaAngle = Mathf.DeltaAngle(gunTransform.eulerAngles.z, targetAngle);
        // Turns at 10 degrees per second along the shorter way and stops within 1 degree of the
        // aim angle, so the gun does not jitter. Example: gun at 170 and aim at 150 give a delta
        // of -20, so it rotates by -10 * deltaTime.
        gunTransform.Rotate(0, 0, Mathf.Abs(deltaAngle) > 1f ? Mathf.Sign(deltaAngle) * 10f * Time.deltaTime : 0);
    }

    private void Shot()
    {
        // Resetting first restarts the five-second wait before the next shot.
        shotTimer = 0f;
        animator.SetTrigger("Shot");
        weapon.Shot(target.transform);
        AC.sound.Play(transform.position, "RocketShot", 1f);
        weaponParticle.Play();
    }

    private void OnDestroy()
    {
        AMOUNT -= 1;
        // Any destruction that leaves three or fewer cannons reopens entry 9. For example, 3
        // cannons with one destroyed leaves AMOUNT at 2.
        if (AMOUNT <= amountMax)
        {
            SystemStatus.status.buildingUnlockStatus[9] = true;
        }
    }
}
