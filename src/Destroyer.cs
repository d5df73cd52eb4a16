/*
 * A ground enemy that drives around the planet's surface and fires a grenade weapon. Awake caches
 * components and sets health to 5500 and xp to 350. Start then passes the unit to its child
 * DestroyerAI and to its weapon, so Awake must run first. Each physics step turns the body upright
 * against the planet and spins the wheels. The AI states steer it through Idle, Move, MoveToAngle,
 * FaceTo, DeltaAngle, DeltaDistance and Shot. Hits that don't kill are passed on to the AI's
 * active state.
 */
using UnityEngine;
using System.Collections.Generic;
using GeneralNameSpace;
using Assets;

public class Destroyer : Enemy
{

    public DestroyerAI destroyerAI { get; private set; }
    private ParticleSystem weaponParticle;
    private GranateGun weapon;

    private const float MOVE_SPEED = 1500f;
    public const float SHOT_FREQUENCY = 2.5f;

    [Header("Elements")]
    public Transform[] wheels;

    public string activeAnimState { get { return animator.GetCurrentAnimatorClipInfo(0)[0].clip.name; } }

    private void Awake()
    {
        type = SpaceType.Destroyer;

        rb2 = GetComponent<Rigidbody2D>();
        animator = GetComponent<Animator>();
        animator.SetLayerWeight(1, 1f);
        collider = GetComponent<Collider2D>();
        // The AI component must sit on the second child (index 1). Child 0 is the body that FaceTo
        // flips and that the wheels and Shot use as their direction.
        destroyerAI = transform.GetChild(1).gameObject.GetComponent<DestroyerAI>();

        sprites = new List<SpriteRenderer>(GetComponentsInChildren<SpriteRenderer>());

        weaponParticle = GetComponentInChildren<ParticleSystem>();
        weapon = GetComponentInChildren<GranateGun>();

        health = fullHealth = 5500f;

        xp = 350;

    }

    private void Start()
    {
        destroyerAI.Init(this);
        weapon.SetWeapon(this);
    }

    private void FixedUpdate()
    {
        FixedRotateToElysium();
        FixedWheelMotion();
    }

    private void FixedWheelMotion()
    {
        // The velocity is taken into child 0's frame, so its x sign says whether motion runs along
        // or against the body's current facing. This keeps wheel spin correct after FaceTo turns
        // the body 180 degrees.
        Vector2 localDirection = transform.GetChild(0).InverseTransformDirection(rb2.velocity.normalized);

        for (int i = 0; i < wheels.Length; i++)
        {
            // Example: at speed 2 moving along child +x with a 0.02 fixed step, each wheel turns
            // 0.02 * 2 * -1 * 70 = -2.8 degrees per step.
            wheels[i].Rotate(0f, 0f, Time.fixedDeltaTime * Mathf.Abs(rb2.velocity.magnitude) * -localDirection.x * 70f);
        }
    }

    public override void GetDamage(SpaceDamage dmg, SpaceBody part)
    {
        // Later hits are ignored once dead, so the death effects, stat increment and XP award run
        // only once.
        if (!isDead)
        {
            health -= dmg.damage;

            if (health <= 0f)
            {
                isDead = true;
                SC.System.spawner.CreateExplosion(ExplosionType.Huge, transform.position);
                SC.System.spawner.CreatePartsExplosion(transform.position, 20, 0.2f);
                SC.System.uiController.objectsUI[this].DisableObjectUI();
                SystemStatus.status.stats[8]++;
                // Drops five parts boxes, each scattered within one unit of the wreck's position.
                for (int i = 0; i < 5; i++) 
                {
                    SC.System.spawner.Create(SpaceType.PartsBox, Random.insideUnitCircle * 1f + (Vector2)transform.position);
                }

                SystemStatus.AddXP(xp);
                // The XP popup appears at the part that took the killing hit, not at the unit's
                // centre.
                ResourceInfo.Add(part.transform.position, xp, ResourceInfoMode.XP);
                // RemoveAI releases the controller task and removes the AI component before the
                // GameObject itself is destroyed.
                destroyerAI?.RemoveAI();
                Destroy(gameObject);
            }
            else
            {
                DamageInfo.Add(part.transform.position, dmg.damage.ToString());
                SC.System.uiController.objectsUI[this]?.UpdateObjectUI();
                SC.System.spawner.CreatePartsExplosion(transform.position, Random.Range(2, 5), 0.1f);
                SC.System.spawner.CreateExplosion(ExplosionType.Sparks, dmg.damagePoint);

                // Non-lethal hits reach the active state, which may retarget onto the attacker.
                destroyerAI?.activeState?.GetDamage(dmg);
            }
        }
    }

    private void FixedRotateToElysium()
    {
        Vector2 toElysium = SC.System.elysiumT.transform.position - transform.position;
        float angle = Mathf.Atan2(toElysium.y, toElysium.x) * Mathf.Rad2Deg;

        // Atan2 gives the direction toward the planet centre. Adding 90 degrees makes local up
        // point away from it. Example: centre straight below gives -90 + 90 = 0, so the unit
        // stands upright. It also makes eulerAngles.z + 90 equal to the unit's angle around the
        // centre.
        rb2.SetRotation(angle + 90f);
    }

    public void Idle()
    {
        animator.SetBool("Move", false);
    }

    public void Move(Vector2 move)
    {
        animator.SetBool("Move", true);
        // Only the sign of move.x counts. The force has a fixed size of 1500 * fixedDeltaTime,
        // which is 30 at a 0.02 step, and runs along transform.right, a tangent to the surface.
        rb2.AddForce(Mathf.Sign(move.x) * transform.right * MOVE_SPEED * Time.fixedDeltaTime);
    }

    public void MoveToAngle(float angle, float speed = 1f)
    {
        // A positive delta means the goal lies at a larger angle around the planet. Pushing along
        // -right raises that angle. Example: current 80, goal 100 gives delta 20, so it moves with
        // sign -1 toward 100.
        float delta = DeltaAngle(angle);
        Move(new Vector2(Mathf.Sign(-delta), 0f));
    }

    public void MoveToAngle(Vector2 target, float speed = 1f)
    {
        Vector2 toTarget = target - (Vector2)SC.System.elysium.transform.position;
        float targetAngle = Mathf.Atan2(toTarget.y, toTarget.x) * Mathf.Rad2Deg;
        Vector2 toSelf = transform.position - SC.System.elysium.transform.position;
        // Same sign rule as the float overload, but both angles are polar angles measured from the
        // planet centre, one for the target point and one for the unit.
        float deltaAngle = Mathf.DeltaAngle(Mathf.Atan2(toSelf.y, toSelf.x) * Mathf.Rad2Deg, targetAngle);
        Move(new Vector2(Mathf.Sign(-deltaAngle), 0f));
    }

    public float DeltaAngle(float angle, bool abs = false)
    {
        // transform z + 90 is the unit's polar angle around the planet. Mathf.DeltaAngle returns
        // the shortest signed difference in (-180, 180].
        float delta = Mathf.DeltaAngle((transform.rotation.eulerAngles.z + 90f) % 360f, angle);

        if (abs)
        {
            return Mathf.Abs(delta);
        }
        else
        {
            return delta;
        }
    }

    public float DeltaAngle(Vector3 target, bool abs = false)
    {
        Vector2 toTarget = target - SC.System.elysium.transform.position;
        float angle = Mathf.Atan2(toTarget.y, toTarget.x) * Mathf.Rad2Deg;

        float delta = Mathf.DeltaAngle(transform.rotation.eulerAngles.z + 90f, angle);

        if (abs)
        {
            return Mathf.Abs(delta);
        }
        else
        {
            return delta;
        }
    }

    public float DeltaDistance(Vector3 target)
    {
        // Distance in the XY plane only; z is dropped.
        return ((Vector2)(target - transform.position)).magnitude;
    }

    public void FaceTo(Vector3 target)
    {
        float dot = Vector3.Dot(transform.right, target - transform.position);

        // A target on the +right side flips child 0 by 180 degrees about Y; any other target
        // resets it to 0.
        transform.GetChild(0).localRotation = Quaternion.Euler(0f, (dot > 0f) ? 180f : 0, 0f);
    }

    public void FaceTo(float angle)
    {
        float delta = DeltaAngle(angle);
        // A negative delta (goal reached by moving along +right) flips the body the same way the
        // vector overload does for a target on the right.
        transform.GetChild(0).localRotation = Quaternion.Euler(0f, (delta < 0f) ? 180f : 0, 0f);
    }

    public void Shot()
    {
        // After FaceTo flips child 0, its right points away from the target. This impulse, 1500 *
        // 0.6 * fixedDeltaTime (18 at a 0.02 step), therefore acts as recoil.
        rb2.AddForce(transform.GetChild(0).right * MOVE_SPEED * 0.6f * Time.fixedDeltaTime, ForceMode2D.Impulse);

        weapon.Shot();
        animator.SetTrigger("Shot");
        weaponParticle.Play();

        AC.sound.Play(transform.position, "DestroyerShot", 1f);
    }
}
