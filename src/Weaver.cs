/*
 * Builds an enemy walker that moves around the elysium. Awake gathers its Rigidbody2D, Animator,
 * appearance child, AI, rocket gun, particles and laser, and Start hands the weaver to WeaverAI
 * and to the gun. On every physics step the body is turned so that its local up axis points away
 * from the elysium. The AI states steer it through the movement, angle and weapon methods.
 * GetDamage either kills it, handing out XP and a parts box, or passes the hit on to the active AI
 * state.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using GeneralNameSpace;
using System.Collections;
using System.Collections.Generic;
using Assets;

public class Weaver : Enemy 
{
    public WeaverAI weaverAI {get; private set;}

    Transform appearance;
    AutoRocketGun weapon;
    ParticleSystem weaponParticle;
    LineRenderer laser;
    Vector2 laserEnd;
    //parameters
    const float MOVE_SPEED = 1300f;
    public const float SHOT_FREQUENCY = 3f;
    bool hidingWeapon;
    
    public string activeAnimState
    {
        // Reads the name of the first clip currently playing on animator layer 0.
        get{ return animator.GetCurrentAnimatorClipInfo(0)[0].clip.name; } 
    }

    
/*____________________Init_Core___________________*/

    private void Awake() 
    {
        type = SpaceType.Weaver;
        rb2 = GetComponent<Rigidbody2D>();
        appearance = transform.GetChild(0);
        animator = GetComponent<Animator>();
        collider = GetComponent<Collider2D>();
        // The visuals are taken from the first child and the AI from the second, so the prefab's
        // child order matters.
        weaverAI = transform.GetChild(1).gameObject.GetComponent<WeaverAI>();
        sprites = new List<SpriteRenderer>(appearance.GetComponentsInChildren<SpriteRenderer>());
        weapon = GetComponentInChildren<AutoRocketGun>();
        weaponParticle = GetComponentInChildren<ParticleSystem>();
        laser = GetComponentInChildren<LineRenderer>();

        health = fullHealth = 2000;
        xp = 150;
    }
    private void Start() 
    {
        weaverAI.Init(this);
        weapon.SetWeapon(this);
    }
    private void FixedUpdate() 
    {
        FixedRotateToElysium();
    }

    public override void GetDamage(SpaceDamage dmg, SpaceBody part)
    {
        // Hits that arrive after death are ignored, so several lethal hits in one step run the
        // death sequence only once.
        if (!isDead)
        {
            health -= dmg.damage;
            if (health <= 0)
            {
                isDead = true;
                SC.System.spawner.CreateExplosion(ExplosionType.Huge, transform.position);
                SC.System.spawner.CreatePartsExplosion(transform.position, 20, 0.2f);
                // The death sequence issues effects, removes the UI entry, drops a parts box and
                // grants XP, all before RemoveAI releases the task and the object is destroyed.
                SC.System.uiController.objectsUI[this].DisableObjectUI();
                SC.System.spawner.Create(SpaceType.PartsBox, transform.position);
                SystemStatus.status.stats[4]++;
                SystemStatus.AddXP(xp);
                ResourceInfo.Add(part.transform.position, xp, ResourceInfoMode.XP);
                weaverAI.RemoveAI();
                GameObject.Destroy(gameObject);
            }
            else
            { 
                DamageInfo.Add(part.transform.position, dmg.damage.ToString());
                SC.System.uiController.objectsUI[this]?.UpdateObjectUI();
                // Random.Range with int arguments excludes the upper bound, so a surviving hit
                // spawns 2 to 4 parts.
                SC.System.spawner.CreatePartsExplosion(transform.position, Random.Range(2, 5), 0.1f);
                SC.System.spawner.CreateExplosion(ExplosionType.Sparks, dmg.damagePoint);
                // The active state may react to the hit, for example by switching to the sender as
                // its target.
                weaverAI.activeState?.GetDamage(dmg);
            }
        }
    }

    void FixedRotateToElysium()
    {
        // The rotation is the bearing toward the elysium plus 90 degrees. With the elysium
        // straight to the right (bearing 0), the rotation is 90, and local up then points left,
        // away from it.
        Vector2 direction = (Vector2)SC.System.elysiumT.position - (Vector2)appearance.position;
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        rb2.SetRotation(angle + 90f);
    }
    
    /*____________________Movement_____________________*/
    public void Idle()
    {
        rb2.velocity = Vector2.zero;
        animator.SetBool("Move", false);
    }

    public void Move(Vector2 move)
    {
        animator.SetFloat("Right", move.x);
        animator.SetBool("Move", true);
        // Only the sign of move.x picks the direction. The force runs along appearance.right,
        // scaled by MOVE_SPEED and the fixed step: with a 0.02 s step that is 1300 * 0.02 = 26 per
        // call.
        rb2.AddForce(Mathf.Sign(move.x) * appearance.right * MOVE_SPEED * Time.fixedDeltaTime);
    }
    public void MoveToAngle(float angle, float speed = 1f)
    {
        // The sign of the signed gap picks the walking direction: a gap of +30 degrees walks with
        // move.x = -1, and a gap of -30 with +1.
        float deltaTargetAngle = DeltaAngle(angle, false);
        Move(new Vector2(Mathf.Sign(-deltaTargetAngle), 0));
    }
    public void MoveToAngle(Vector2 target, float speed = 1f)
    {
        // This overload compares the target's bearing and the weaver's bearing, both measured from
        // the elysium centre, rather than using the body rotation.
        Vector2 direction = target - (Vector2)SC.System.elysium.transform.position;
        float targetAngle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;

        Vector2 weaverDirection = transform.position - SC.System.elysium.transform.position;
        float weaverAngle = Mathf.Atan2(weaverDirection.y, weaverDirection.x) * Mathf.Rad2Deg;

        // Mathf.DeltaAngle returns the shortest signed gap in -180..180, so the weaver always
        // walks the shorter way around.
        float deltaTargetAngle = Mathf.DeltaAngle(weaverAngle, targetAngle);

        Move(new Vector2(Mathf.Sign(-deltaTargetAngle), 0));
    }

/*__________________Checker_Necessary_Tools____________________*/ 
    public float DeltaAngle(float angle, bool abs = false)
    {
        // Because FixedRotateToElysium sets the rotation to the bearing toward the elysium plus
        // 90, z + 90 equals the weaver's own bearing as seen from the elysium. For example,
        // rotation 270 gives 0, and a target of 350 then gives a gap of -10.
        float deltaTargetAngle = Mathf.DeltaAngle((transform.rotation.eulerAngles.z + 90f) % 360f, angle);
        return abs ? Mathf.Abs(deltaTargetAngle) : deltaTargetAngle;
    }

    public float DeltaAngle(Vector3 target, bool abs = false)
    {
        // Turns a world point into its bearing from the elysium centre. No % 360 is needed here
        // because Mathf.DeltaAngle wraps its inputs.
        Vector2 direction = target - SC.System.elysium.transform.position;
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        float deltaTargetAngle = Mathf.DeltaAngle(transform.rotation.eulerAngles.z + 90f, angle);
        return abs ? Mathf.Abs(deltaTargetAngle) : deltaTargetAngle;
    }

    public float DeltaDistance(Vector3 target)
    {
        return (target - transform.position).magnitude;
    }

    /*___________________Weapon_Tools_____________________*/
    public void Aiming(Vector2 target)
    {
        animator.SetBool("Weapon", true);
        Vector2 direction = target - (Vector2)weapon.transform.position;
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        // -DeltaAngle(aim, rotation) + 180 falls within 0..360. For example, body rotation 0 and a
        // target straight up (90) give -(-90) + 180 = 270.
        angle = -Mathf.DeltaAngle(angle, transform.rotation.eulerAngles.z) + 180f;

        animator.SetLayerWeight(0, 1);
        // Putting layer 1 back to full weight undoes a finished HideWeaponLayer fade.
        animator.SetLayerWeight(1, 1);
        // Subtracting ceil(angle / 360) * 360 and adding 360 back to negative results wraps the
        // value into 0..360 before it reaches the Aim parameter: 270 becomes -90 and then 270
        // again, and 360 becomes 0.
        angle -=  (Mathf.CeilToInt(angle / 360) * 360);
        angle += angle < 0 ? 360 : 0;
        animator.SetFloat("Aim", angle);
    }

    public bool AimLaser()
    {
        laser.enabled = true;
        bool shot = false;
        // The ray is cast 20 units along the laser's negative right axis on laserLayer. The hit
        // distance becomes the negative x of the line's end point, matching that backward
        // direction.
        RaycastHit2D hit = Physics2D.Raycast(laser.transform.position, -laser.transform.right, 20f, SC.System.laserLayer);
        if (hit.collider != null)
        {
            laserEnd = new Vector2(-(hit.point - (Vector2)laser.transform.position).magnitude, 0);
            SpaceObject orginal = hit.transform.GetComponent<SpaceBody>()?.orginal;
            // Only a hit collider whose SpaceBody has an orginal of a robot type, as judged by
            // IsRobotType, makes this return true. Any other hit leaves shot false but still
            // shortens the beam.
            if (orginal != null && SC.System.IsRobotType(orginal.type))
            {
                shot = true;
            }
        }
        else
        {
            laserEnd = new Vector2(-20f, 0);
        }

        laser.SetPosition(0, Vector2.zero);
        laser.SetPosition(1, laserEnd);
        return shot;
    }
    public void DisableLaser()
    {
        laser.enabled = false;
    }
    public void HideWeapon()
    {
        animator.SetBool("Weapon", false);
        // hidingWeapon stops a second fade from starting while one is running, and a layer 1
        // weight of 0 leaves nothing to fade.
        if (!hidingWeapon && animator.GetLayerWeight(1) != 0)
        {
            StartCoroutine(HideWeaponLayer());
        }
    }
    /// <summary>
    /// Crossfades over 0.5 seconds: layer 0 rises and layer 1 falls in a straight line each frame,
    /// so at 0.25 s both weights are 0.5. Afterwards the weights are pinned to exactly 1 and 0,
    /// because the last frame's timer can overshoot the duration.
    /// </summary>
    IEnumerator HideWeaponLayer()
    {
        hidingWeapon = true;
        float timer, duration;
        timer = 0;
        duration = 0.5f; 
        while(timer < duration)
        {
            timer += Time.deltaTime;
            animator.SetLayerWeight(0, timer/duration);
            animator.SetLayerWeight(1, 1 - timer/duration);
            yield return null;
        }
        animator.SetLayerWeight(0, 1);
        animator.SetLayerWeight(1, 0);
        hidingWeapon = false;
    }

    public void Shot()
    {
        weapon.Shot(null);
        animator.SetBool("Weapon", false);
        weaponParticle.Play();
        AC.sound.Play(transform.position, "RocketShot");
    }

    public void WalkSound()
    {
        AC.sound.Play(transform.position, "WeaverWalk");
    }
}
