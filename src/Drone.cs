/*
 * An enemy drone that keeps itself oriented toward elysiumT and offers the move, aim and fire
 * primitives that DroneAI's states call. Awake caches components and sets health and XP. Start
 * fades the sprites in and then hands this drone to the weapon and to DroneAI.Init. GetDamage
 * either tears the drone down with rewards or passes the hit to the active AI state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Assets;

public class Drone : Enemy
{
    public DroneAI droneAI { get; private set; }
    private Weapon weapon;

    const float FLY_SPEED = 7500f;
    public const float SHOT_FREQUENCY = 1f;

    private void Awake()
    {
        type = GeneralNameSpace.SpaceType.Drone;

        rb2 = GetComponent<Rigidbody2D>();
        sprites = new List<SpriteRenderer>(GetComponentsInChildren<SpriteRenderer>(true));
        animator = GetComponent<Animator>();
        animator.SetLayerWeight(1, 1f);

        droneAI = transform.GetChild(1).GetComponent<DroneAI>();
        weapon = GetComponentInChildren<LaserGun>(true);

        health = fullHealth = 60f;
        xp = 15;

    }
    void Start()
    {
        Build();

        weapon.SetWeapon(this);
        droneAI.Init(this);
    }

    private void FixedUpdate()
    {
        FixedRotateToElysium();
    }

    public override void GetDamage(SpaceDamage dmg, SpaceBody part)
    {
        if (!isDead)
        {
            health -= dmg.damage;

            if (health <= 0)
            {
                // isDead is set first because Destroy only takes effect later, so any further hits
                // in the meantime fail the check above.
                isDead = true;
                SC.System.spawner.CreateExplosion(GeneralNameSpace.ExplosionType.Normal, transform.position);
                SC.System.spawner.CreatePartsExplosion(transform.position, 20, 0.1f);
                SystemStatus.status.stats[3]++;
                SystemStatus.AddXP(xp);
                ResourceInfo.Add(part.transform.position + new Vector3(0, 1, 0), xp, GeneralNameSpace.ResourceInfoMode.XP);

                if (Random.value > 0.5f)
                {
                    SC.System.spawner.Create(GeneralNameSpace.SpaceType.PartsBox, transform.position);
                }

                // The object's UI is disabled and unregistered before the GameObject is destroyed,
                // and the AI releases its task without requesting a new one.
                SC.System.uiController.objectsUI[this].DisableObjectUI();
                SC.System.uiController.RemoveObjectUI(this);

                droneAI?.RemoveAI();

                Destroy(gameObject);
            }
            else
            {
                DamageInfo.Add(part.transform.position, dmg.damage.ToString());

                SC.System.uiController.objectsUI[this]?.UpdateObjectUI();
                SC.System.spawner.CreateExplosion(GeneralNameSpace.ExplosionType.Sparks, dmg.damagePoint);
                droneAI.activeState?.GetDamage(dmg);
            }
        }
    }

    private void FixedRotateToElysium()
    {
        // Rotation is the angle toward elysiumT plus 90°, so transform.up points away from
        // elysiumT. Example: with elysiumT directly below, the angle is -90° and the rotation
        // becomes 0°.
        Vector2 dif_Target = SC.System.elysiumT.transform.position - transform.position;
        float angle_Target = Mathf.Atan2(dif_Target.y, dif_Target.x) * Mathf.Rad2Deg;

        rb2.SetRotation(angle_Target + 90f);
    }

    private void Build()
    {
        // Sprites start fully transparent, and alpha rises as counter/duration over 4 seconds (0.5
        // after 2 s). The last frame can push the ratio past 1, so alpha is set to exactly 1 after
        // the loop.
        sprites.ForEach(item => item.color = new Color(1f, 1f, 1f, 0f));
        StartCoroutine(FadeIn());

        IEnumerator FadeIn()
        {
            float counter = 0;
            float duration = 4f;      
            while (counter < duration)
            {
                counter += Time.deltaTime;

                sprites.ForEach(item => item.color = new Color(1f, 1f, 1f, counter / duration));

                yield return null;
            }
            sprites.ForEach(item => item.color = new Color(1f, 1f, 1f, 1f));
        }
    }

    public void Move(Vector2 move, float speed = 1f)
    {
        // Animator values are velocity divided by 5 and clamped, so speeds of 5 units/s or more
        // saturate at ±1. A velocity x of 2.5 gives MoveX 0.5.
        animator.SetFloat("MoveX", Mathf.Clamp(rb2.velocity.x / 5f, -1f, 1f));
        animator.SetFloat("MoveY", Mathf.Clamp(rb2.velocity.y / 5f, -1f, 1f));
        // Only the heading of move counts because it is normalized. With a 0.02 s fixed step and
        // speed 1, the force per call is 7500 × 0.02 = 150.
        rb2.AddForce(move.normalized * FLY_SPEED * speed * Time.fixedDeltaTime);
    }

    public void MoveHorizontal(Vector2 move, float speed)
    {
        animator.SetFloat("MoveX", Mathf.Clamp(rb2.velocity.x / 5f, -1f, 1f));
        animator.SetFloat("MoveY", Mathf.Clamp(rb2.velocity.y / 5f, -1f, 1f));
        // Unlike Move, the input is not normalized and only move.x is used, pushing along
        // transform.right, which the per-step rotation keeps tangent to elysiumT.
        rb2.AddForce(move.x * transform.right * FLY_SPEED * speed * Time.fixedDeltaTime);
    }

    public void MoveToAngle(float angle, float speed = 1f)
    {
        var deltaAngle = DeltaAngle(angle);

        // DeltaAngle is positive when the target angle lies counterclockwise. Negating it pushes
        // along -transform.right, which is the counterclockwise tangent.
        MoveHorizontal(new Vector2(Mathf.Sign(-deltaAngle), 0f), speed);
    }

    public void MoveToAngle(Vector2 target, float speed = 1f)
    {
        // The target and the drone are both turned into polar angles around elysium, and the drone
        // slides sideways along -transform.right or transform.right depending on the sign of their
        // difference.
        var dif_Target = target - (Vector2)SC.System.elysium.transform.position;
        var angle_Target = Mathf.Atan2(dif_Target.y, dif_Target.x) * Mathf.Rad2Deg;

        var toElysium = transform.position - SC.System.elysium.transform.position;
        var elysiumRotZ = Mathf.Atan2(toElysium.y, toElysium.x) * Mathf.Rad2Deg;
        var deltaAngle = Mathf.DeltaAngle(elysiumRotZ, angle_Target);

        MoveHorizontal(new Vector2(Mathf.Sign(-deltaAngle), 0f), speed);
    }

    public void MoveTo(Vector2 target, float speed = 1f)
    {
        Move((target - (Vector2)transform.position).normalized, speed);
    }

    public float DeltaAngle(float angle, bool abs = false)
    {
        // Rotation z is the angle toward elysiumT plus 90, so adding another 90 gives the drone's
        // own polar angle around elysiumT. Mathf.DeltaAngle returns the shortest signed difference
        // in [-180, 180].
        var selfRotZ = (transform.rotation.eulerAngles.z + 90f) % 360f;
        var toTargetAngle = Mathf.DeltaAngle(selfRotZ, angle);
        return abs ? Mathf.Abs(toTargetAngle) : toTargetAngle;
    }

    public float DeltaAngle(Vector3 target, bool abs = false)
    {
        var dif_Target = target - SC.System.elysium.transform.position;
        var angle_Target = Mathf.Atan2(dif_Target.y, dif_Target.x) * Mathf.Rad2Deg;
        var toTargetAngle = Mathf.DeltaAngle(transform.rotation.eulerAngles.z + 90f, angle_Target);
        return abs ? Mathf.Abs(toTargetAngle) : toTargetAngle;
    }

    public float DeltaDistance(Vector3 target)
    {
        var toTargetDifferent = target - transform.position;
        return ((Vector2)toTargetDifferent).magnitude;
    }

    public void TurnGravity(bool on)
    {
        affectedGravity = on;
    }

    public void Idle()
    {
        animator.SetFloat("MoveX", Mathf.Clamp(rb2.velocity.x / 5f, -1f, 1f));
        animator.SetFloat("MoveY", Mathf.Clamp(rb2.velocity.y / 5f, -1f, 1f));
    }

    public bool Aim(Vector2 target)
    {
        // The dot product is negative only when the target lies on the elysiumT side of the drone,
        // because transform.up points away from elysiumT. Otherwise the weapon is left unrotated
        // and false is returned.
        if (Vector3.Dot(transform.up, target - (Vector2)transform.position) < 0f)
        {
            var dif_Targ = target - (Vector2)weapon.transform.position;
            var angle_Targ = Mathf.Atan2(dif_Targ.y, dif_Targ.x) * Mathf.Rad2Deg;
            weapon.transform.rotation = Quaternion.Euler(0, 0, angle_Targ);
            return true;
        }

        return false;
    }

    public void Shot()
    {
        weapon.Shot();
        AC.sound.Play(transform.position, "PistolShot");
    }

    public bool AimLaser()
    {
        bool aiming = false;
        // Casts 20 units along the weapon's right axis, which Aim has turned toward the target.
        // Returns true only if the first hit on laserLayer is a SpaceBody whose orginal passes
        // IsRobotType or IsNeutralType.
        var ray = Physics2D.Raycast(weapon.transform.position, weapon.transform.right, 20f, SC.System.laserLayer);

        if (ray.collider != null)
        {
            SpaceObject target = ray.transform.GetComponent<SpaceBody>()?.orginal;
            if (target != null)
                if (SC.System.IsRobotType(target.type) || SC.System.IsNeutralType(target.type))
                    aiming = true;
        }

        return aiming;
    }

    public void Scan(bool on)
    {
        animator.SetBool("Scan", on);
    }
}
