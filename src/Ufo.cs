/*
 * Controls an enemy craft that circles Elysium. Each physics step it turns itself away from
 * Elysium. It exposes steering, altitude, build and attack actions, and Start gives UfoAI and
 * every laser gun a reference to this craft. Movement is a force along local right, with its
 * direction chosen from signed angle differences around Elysium, and it is blocked while the
 * shooting coroutine runs. Damage goes to the AI's active state; death spawns effects, parts boxes
 * and XP before destroying the GameObject.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GeneralNameSpace;
using Assets;

public class Ufo : Enemy
{
    public UfoAI ufoAI { get; private set; }

    public string activeAnimState => animator.GetCurrentAnimatorClipInfo(0)[0].clip.name;
    public bool isUfoVisible => sprites[0].isVisible;

    private List<LaserGun> weapons;
    /// <summary>
    /// Build queue set by SetObjectsToCreate; Build consumes it from the end.
    /// </summary>
    private List<SpaceType> objectsToCreate;
    /// <summary>
    /// True from the start of the shooting coroutine until its last volley; Move does nothing
    /// meanwhile.
    /// </summary>
    private bool isShooting = false;

    /// <summary>
    /// Multiplied by fixedDeltaTime in Move and MoveLevel; at a 0.02 s step a speed of 1 pushes
    /// with 22000.
    /// </summary>
    private const float MOVE_SPEED = 1100000;

    private void Awake()
    {
        type = SpaceType.Ufo;

        rb2 = GetComponent<Rigidbody2D>();
        sprites = new List<SpriteRenderer>(GetComponentsInChildren<SpriteRenderer>());
        animator = GetComponent<Animator>();

        animator.SetLayerWeight(1, 1);

        weapons = new List<LaserGun>(GetComponentsInChildren<LaserGun>(true));
        // Guns are collected including inactive ones. The AI sits on the second child, and both
        // are given this craft in Start.
        ufoAI = transform.GetChild(1).GetComponent<UfoAI>();

        health = fullHealth = 5000;
        xp = 500;
    }
    private void Start()
    {
        weapons.ForEach(x => x.SetWeapon(this));
        ufoAI.Init(this);

        Notifications.Add(GC.main.localization.GetText("NEW_UFO"), true);
    }

    public override void GetDamage(SpaceDamage dmg, SpaceBody part)
    {
        if (!isDead)
        {
            health -= dmg.damage;
            if (health <= 0)
            {
                isDead = true;
                SC.System.spawner.CreateExplosion(ExplosionType.Huge, transform.position);
                SC.System.spawner.CreatePartsExplosion(transform.position, 100, 0.4f);
                SC.System.uiController.objectsUI[this].DisableObjectUI();
                SC.System.uiController.RemoveObjectUI(this);
                SystemStatus.status.stats[5]++;

                // Range with int arguments excludes the upper bound, so 3 or 4 parts boxes drop
                // within 2 units of the craft.
                for (int i = 0, randomPartsAmount = UnityEngine.Random.Range(3, 5); i < randomPartsAmount; i++)
                {
                    SC.System.spawner.Create(SpaceType.PartsBox, (Vector2)transform.position + UnityEngine.Random.insideUnitCircle * 2);
                }

                SystemStatus.AddXP(xp);
                ResourceInfo.Add(part.transform.position, xp, ResourceInfoMode.XP);
                Destroy(gameObject);
            }
            else
            {
                SC.System.spawner.CreateExplosion(ExplosionType.Sparks, dmg.damagePoint);
                SC.System.uiController.objectsUI[this]?.UpdateObjectUI();
                DamageInfo.Add(part.transform.position, dmg.damage.ToString());

                // A surviving hit is passed to whichever AI state is active.
                ufoAI.activeState.GetDamage(dmg);
            }
        }
    }

    private void FixedUpdate()
    {
       FixedRotateToElysium();
    }
    private void FixedRotateToElysium()
    {
        Vector2 upDirection = SC.System.elysiumT.transform.position - transform.position;
        float angleOfRotation = Mathf.Atan2(upDirection.y, upDirection.x) * Mathf.Rad2Deg;

        rb2.SetRotation(angleOfRotation + 90);
    }

    public void SetObjectsToCreate(SpaceType[] objects)
    {
        objectsToCreate = new List<SpaceType>(objects);
    }
    private void OnBecameVisible()
    {
        AC.sound.Play(transform.position, "UfoVisible");
    }

    public void Move(Vector2 move, float speed = 1)
    {
        if (!isShooting)
        {
            animator.SetBool("Move", true);
            FixedRotateToElysium();
            rb2.AddForce(transform.right * Mathf.Sign(move.x) * speed * MOVE_SPEED * Time.fixedDeltaTime, ForceMode2D.Force);
        }
    }
    public void MoveToAngle(float angle, float speed = 1)
    {
        float deltaAngle = DeltaAngle(angle, false);

        // Only the sign is used, so the craft pushes at full speed until it passes the target. A
        // target at a larger polar angle gives a positive difference and move.x = -1, a push along
        // negative local right, which is counterclockwise around Elysium.
        Vector2 move = new Vector2(Mathf.Sign(-deltaAngle), 0);
        Move(move, speed);
    }
    public void MoveToAngle(SpaceObject target, float speed = 1)
    {
        Vector2 upDirection = target.transform.position - SC.System.elysium.transform.position;
        float angle = Mathf.Atan2(upDirection.y, upDirection.x) * Mathf.Rad2Deg;

        float deltaAngle = DeltaAngle(angle, false);

        Vector2 move = new Vector2(Mathf.Sign(-deltaAngle), 0);
        Move(move, speed);
    }
    /// <summary>
    /// Takes the craft's polar angle from its position instead of its rotation.
    /// </summary>
    public void MoveToAngle(Vector2 target, float speed = 1)
    {
        Vector2 upDirection = target - (Vector2)SC.System.elysium.transform.position;
        float angle = Mathf.Atan2(upDirection.y, upDirection.x) * Mathf.Rad2Deg;

        Vector2 vector = transform.position - SC.System.elysium.transform.position;
        float currentAngle = Mathf.Atan2(vector.y, vector.x) * Mathf.Rad2Deg;

        float deltaAngle = Mathf.DeltaAngle(currentAngle, angle);

        Vector2 move = new Vector2(Mathf.Sign(-deltaAngle), 0);
        Move(move, speed);
    }

    /// <summary>
    /// FixedRotateToElysium sets rotation to the angle toward Elysium plus 90, so rotation + 90
    /// equals the craft's own polar angle around Elysium. For example, a craft directly right of
    /// Elysium has rotation 270, which gives 0.
    /// </summary>
    public float DeltaAngle(float angle, bool abs = false)
    {
        float deltaAngle = Mathf.DeltaAngle((transform.rotation.eulerAngles.z + 90) % 360, angle);

        if (abs)
            return Mathf.Abs(deltaAngle);
        else
            return deltaAngle;
    }
    /// <summary>
    /// Same comparison as above, but against the polar angle of a target around Elysium;
    /// Mathf.DeltaAngle wraps the result to -180..180.
    /// </summary>
    public float DeltaAngle(SpaceObject target, bool abs = false)
    {
        Vector2 upDirection = target.transform.position - SC.System.elysium.transform.position;
        float angle = Mathf.Atan2(upDirection.y, upDirection.x) * Mathf.Rad2Deg;

        float deltaAngle = Mathf.DeltaAngle(transform.rotation.eulerAngles.z + 90, angle);

        if (abs)
            return Mathf.Abs(deltaAngle);
        else
            return deltaAngle;
    }
    public float DeltaDistance(Transform target)
    {
        return ((Vector2)(target.position - transform.position)).magnitude;
    }
    public float DeltaDistance(Vector3 target)
    {
        return ((Vector2)(target - transform.position)).magnitude;
    }
    public float DeltaDistance(SpaceObject target)
    {
        return ((Vector2)(target.transform.position - transform.position)).magnitude;
    }
    public void Idle()
    {
        animator.SetBool("Move", false);
    }

    /// <summary>
    /// level is a wanted distance above Elysium's surface. Outside the 3-unit tolerance the craft
    /// is pushed along local up, away from Elysium, or toward it. For example, level 10 at surface
    /// distance 5 pushes outward, while 8 does nothing.
    /// </summary>
    public void MoveLevel(float level)
    {
        float surfaceLevel = SC.System.elysium.DistanceToSurface(transform);
        float deltaLevel = level - surfaceLevel;

        if (Mathf.Abs(deltaLevel) > 3)      // DIFFER TOLERANCE TO AVOID STUCK WITH THE SAME SETUP ON PLATFORMS
        {
            rb2.AddForce(transform.up * Mathf.Sign(deltaLevel) * MOVE_SPEED * Time.fixedDeltaTime, ForceMode2D.Force);
        }
    }

    public int GetBuildCount()
    {
        return objectsToCreate.Count;
    }

    public void TurnGravity(bool on)
    {
        affectedGravity = on;
    }
    /// <summary>
    /// Spawns the last queued object and removes it, so objects appear in reverse array order; the
    /// queue has to hold at least one entry, as GetBuildCount can tell.
    /// </summary>
    public void Build(Vector3 position)
    {
        animator.SetTrigger("Build");

        AC.sound.Play(transform.position, "UfoSpawn");

        SC.System.spawner.Create(objectsToCreate[objectsToCreate.Count - 1], position);
        objectsToCreate.RemoveAt(objectsToCreate.Count - 1);

        // Extra boxes spawn only while fewer than 5 junk boxes or fewer than 15 parts boxes are
        // under the space root. Range(0, 3) gives 0–2 junk boxes and Range(0, 2) gives 0–1 parts
        // boxes. Local coroutines space them half a second apart.
        if (SC.System.spaceT.GetComponentsInChildren<JunkBox>().Length < 5)
        {
            int randomBoxesAmount = UnityEngine.Random.Range(0, 3);
            StartCoroutine(CreateBox());
            IEnumerator CreateBox()
            {
                for (int i = 0; i < randomBoxesAmount; i++)
                {
                    SC.System.spawner.Create(SpaceType.JunkBox, position);

                    yield return new WaitForSeconds(0.5f);
                }
            }
        }

        if (SC.System.spaceT.GetComponentsInChildren<PartsBox>().Length < 15)
        {
            int randomBoxesAmount = UnityEngine.Random.Range(0, 2);
            StartCoroutine(CreateBox());
            IEnumerator CreateBox()
            {
                for (int i = 0; i < randomBoxesAmount; i++)
                {
                    SC.System.spawner.Create(SpaceType.PartsBox, position);

                    yield return new WaitForSeconds(0.5f);
                }
            }
        }
    }
    public void Attack()
    {
        animator.SetTrigger("Attack");
        StartCoroutine(StartShooting());
    }
    /// <summary>
    /// After a 0.5 s wind-up every gun fires four times, 0.3 s apart, so movement is blocked for
    /// about 1.7 s.
    /// </summary>
    private IEnumerator StartShooting()
    {
        isShooting = true;
        yield return new WaitForSeconds(0.5f);
        for (int i = 0; i < 4; i++)
        {
            weapons.ForEach(x => x.Shot());
            yield return new WaitForSeconds(0.3f);
        }

        isShooting = false;
    }
    public void Remove()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Same as activeAnimState but for any layer; layer 1 is given full weight in Awake.
    /// </summary>
    public string ActiveAnimState(int layer)
    {
        return animator.GetCurrentAnimatorClipInfo(layer)[0].clip.name;
    }
}
