/*
 * Controls an enemy that walks around the Elysium object with its feet toward it, aims a laser
 * sight, fires, and becomes a ragdoll when killed. Awake caches components and sets type and XP
 * from alienType. Start runs after it, hands the alien to AlienAI and sets every body part to a
 * kinematic, animation-driven state. AlienAI then calls the move, aim, laser and shot methods.
 * GetDamage handles every hit, and a lethal one starts the bone flash, the ragdoll, the rewards
 * and a delayed fade that destroys the object. The hurt and bone tint coroutines share
 * animatingRenderers so that two of them never tint one renderer at once.
 */
using GeneralNameSpace;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets;

public class Alien : Enemy
{
    public bool isGrounded { get; private set; }
    public bool isRight { get; private set; }
    public bool isJumping { get; private set; }
    public bool isFadeOut { get; private set; }
    public AnimState activeAnim { get; private set; }
    /// <summary>
    /// Reads the name of the first clip on animator layer 0, so some clip must be playing there.
    /// With none, the [0] index throws.
    /// </summary>
    public string activeAnimState => animator.GetCurrentAnimatorClipInfo(0)[0].clip.name;
    public AlienAI alienAI { get; private set; }
    /// <summary>
    /// Pistol gives 1, Carabine 0.3 and Shotgun 2. Any other type falls back to 1.
    /// </summary>
    public float SHOT_FREQUENCY
    {
        get
        {
            return alienType switch
            {
                AlienType.Pistol => 1f,
                AlienType.Carabine => 0.3f,
                AlienType.Shotgun => 2f,
                _ => 1f
            };
        }
    }

    private Transform appearance;

    /// <summary>
    /// PrepareRagdoll fills these lists. rb2Parts[0], the first Rigidbody2D found under appearance,
    /// is the part that takes the death impulse in Ragdoll.
    /// </summary>
    private List<Rigidbody2D> rb2Parts;
    private List<Collider2D> colliders;
    private List<Joint2D> joints;
    /// <summary>
    /// Holds the renderers that a tint coroutine is animating now. HurtColorAnim and Bone skip any
    /// renderer already in it.
    /// </summary>
    private List<SpriteRenderer> animatingRenderers;
    private List<SpaceBody> bodies;

    private LaserGun weapon;
    private LineRenderer laser;
    private ParticleSystem weaponEffect;

    /// <summary>
    /// The laser end point lies on the laser's negative x axis, because the raycasts fire along
    /// -laser.transform.right.
    /// </summary>
    private Vector2 laserEnd;

    /// <summary>
    /// Stops HideWeaponAnim from starting a second blend while one is still running.
    /// </summary>
    private bool hidingWeapon;
    /// <summary>
    /// Aiming sets this and the hide methods clear it. While it is true, Move keeps the current
    /// facing, so the alien can walk backward while it aims.
    /// </summary>
    private bool isAiming;

    /// <summary>
    /// Move scales this by fixedDeltaTime, so with a 0.02 s fixed step each call adds 1500 × 0.02 =
    /// 30 units of force.
    /// </summary>
    private const float MOVE_SPEED = 1500f;
    private const float JUMP_FORCE = 1000f;

    [Header("Config")]
    public Color hurtColor;
    public Gradient laserNormalColor;
    public Gradient laserHitColor;
    public AlienType alienType;

    /// <summary>
    /// The switch has no default case, so an unlisted alienType keeps the inherited type and xp.
    /// The code expects the appearance at child 0 and the AlienAI at child 1.
    /// </summary>
    void Awake()
    {
        switch (alienType)
        {
            case AlienType.Pistol:
                type = SpaceType.AlienPistol;
                xp = 40;
                break;
            case AlienType.Carabine:
                type = SpaceType.AlienCarabine;
                xp = 35;
                break;
            case AlienType.Shotgun:
                type = SpaceType.AlienShotgun;
                xp = 50;
                break;
        }
        health = fullHealth = 100f;
        rb2 = GetComponent<Rigidbody2D>();
        appearance = transform.GetChild(0);
        animator = GetComponent<Animator>();
        collider = GetComponent<Collider2D>();
        sprites = new List<SpriteRenderer>(appearance.GetComponentsInChildren<SpriteRenderer>());
        alienAI = transform.GetChild(1).GetComponent<AlienAI>();

        // The true argument finds the LaserGun even on an inactive child. The LineRenderer lookup
        // below has no such argument, so it only finds an active one.
        weapon = GetComponentInChildren<LaserGun>(true);
        weaponEffect = weapon.GetComponent<ParticleSystem>();
        laser = GetComponentInChildren<LineRenderer>();
        animatingRenderers = new List<SpriteRenderer>();
    }

    /// <summary>
    /// This runs after Awake, so alienAI and weapon are already cached when Init and SetWeapon get
    /// this alien.
    /// </summary>
    void Start()
    {
        alienAI.Init(this);
        weapon.SetWeapon(this);
        PrepareRagdoll();
        PrepareBones();
    }

    void FixedUpdate()
    {
        FixedRotateToElysium();
        // A jump counts as airborne even while the collider still touches the ground layer.
        isGrounded = collider.IsTouchingLayers(SC.System.groundLayer) && !isJumping;
    }

    /// <summary>
    /// A hit on a living alien either kills it (health at or below 0) or tints the hit part and
    /// shows the damage. A hit on a dead alien only spawns blood, and only when it carries force.
    /// </summary>
    public override void GetDamage(SpaceDamage dmg, SpaceBody part)
    {
        if (!isDead)
        {
            health -= dmg.damage;
            if (health <= 0)
            {
                isDead = true;
                // Slow motion plays only when the killing hit came from the object the player
                // controls.
                if (dmg.sender == SC.System.controledObject)
                {
                    SC.System.SlowDown(1.5f, 0.03f, 0.1f);
                }
                Bone(part as AlienBody);
                Ragdoll(dmg, part as AlienBody);
                // The UI entry is disabled while objectsUI can still reach it, and only then
                // removed.
                SC.System.uiController.objectsUI[this].DisableObjectUI();
                SC.System.uiController.RemoveObjectUI(this);
                SystemStatus.status.stats[2]++;

                SC.System.spawner.CreateGreenBlood(part.transform.position, UnityEngine.Random.Range(20, 25));
                SystemStatus.AddXP(xp);
                ResourceInfo.Add(part.transform.position, xp, ResourceInfoMode.XP);
                alienAI?.RemoveAI();

                DisableLaser();
            }
            else
            {
                StartCoroutine(HurtColorAnim(part.GetComponent<SpriteRenderer>()));
                alienAI.activeState?.GetDamage(dmg);
                if (dmg.forcePower > 0f)
                {
                    // Random.Range with equal int bounds returns that bound, so this always asks
                    // for 15 blood.
                    SC.System.spawner.CreateGreenBlood(part.transform.position, UnityEngine.Random.Range(15, 15));
                }
                SC.System.uiController.objectsUI[this]?.UpdateObjectUI();
                // A part whose weightDamage is exactly 1 shows "Headshot" instead of the damage
                // number.
                if (part.weightDamage == 1f)
                {
                    DamageInfo.Add(part.transform.position, $"Headshot");
                }
                else
                {
                    DamageInfo.Add(part.transform.position, $"{dmg.damage}");
                }
            }
        }
        else
        {
            if(dmg.forcePower > 0)
            {
                SC.System.spawner.CreateGreenBlood(part.transform.position, UnityEngine.Random.Range(10, 15));
            }
        }
    }
    /// <summary>
    /// The rotation is set to the angle toward Elysium plus 90°, which points the local down axis
    /// at Elysium. For example, with Elysium straight below (−90°) the rotation is 0 and the alien
    /// stands upright.
    /// </summary>
    void FixedRotateToElysium()
    {
        var dir = (Vector2)(SC.System.elysiumT.transform.position - appearance.position);
        var angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        rb2.SetRotation(angle + 90);
    }

    // Ragdoll

    void PrepareRagdoll()
    {
        // In the living state the parts are simulated but kinematic and have solid colliders. Hits
        // can then land on single parts while the animator moves the bones, and the joints stay
        // off so they don't fight the animation.
        rb2Parts = new List<Rigidbody2D>(appearance.GetComponentsInChildren<Rigidbody2D>());
        colliders = new List<Collider2D>(appearance.GetComponentsInChildren<Collider2D>());
        joints = new List<Joint2D>(GetComponentsInChildren<Joint2D>());
        bodies = new List<SpaceBody>(GetComponentsInChildren<SpaceBody>(true));

        joints.ForEach(item => item.enabled = false);
        rb2Parts.ForEach(item =>
        {
            item.simulated = true;
            item.bodyType = RigidbodyType2D.Kinematic;
        });
        colliders.ForEach(item =>
        {
            item.enabled = true;
            item.isTrigger = false;
        });

    }
    /// <summary>
    /// The root body, root collider and animator are switched off before the parts go dynamic and
    /// the joints come back on. The physics engine then owns the limbs without the animation or
    /// root body pulling against them.
    /// </summary>
    void Ragdoll(SpaceDamage dmg, AlienBody part)
    {
        rb2.simulated = false;
        collider.enabled = false;
        Idle();
        animator.enabled = false;
        rb2Parts.ForEach(item => item.gameObject.layer = LayerMask.NameToLayer("DeadBody"));
        rb2Parts.ForEach(item =>
        {
            item.simulated = true;
            item.bodyType = RigidbodyType2D.Dynamic;
        });
        colliders.ForEach(item =>
        {
            item.enabled = true;
            item.isTrigger = false;
        });
        joints.ForEach(item => item.enabled = true);
        bodies.ForEach(item => item.affectedGravity = true);
        // The push is three times the damage force plus 2 to 3 units pointing away from Elysium,
        // so corpses fly outward.
        Vector2 force = 3f * dmg.force + Random.Range(2f, 3f) * (Vector2)(transform.position - SC.System.elysiumT.position).normalized;
        // Unscaled fixed time keeps the impulse the same size while SlowDown has time scaled down.
        rb2Parts[0].AddForce(force * dmg.forcePower * Time.fixedUnscaledDeltaTime, ForceMode2D.Impulse);
        // A hit with forcePower of 500 or more tears off a removable part. That part gets its own
        // impulse capped at 500 × force × step. For example, forcePower 800 still gives 500 × 0.02
        // = 10 times dmg.force.
        if (dmg.forcePower >= 500 && part.isRemovable)
        {
            SC.System.spawner.CreateGreenBlood(part.transform.position, Random.Range(10, 15));
            part.transform.SetParent(appearance);
            part.GetComponent<Rigidbody2D>().AddForce(dmg.force * Mathf.Clamp(dmg.forcePower, 0, 500) * Time.fixedUnscaledDeltaTime, ForceMode2D.Impulse);
            part.GetComponent<Joint2D>().enabled = false;
            part.RemovePart();
        }
        StartCoroutine(FadeOutAnim());
    }

    /// <summary>
    /// The bone overlays start fully transparent and only appear when Bone animates them.
    /// </summary>
    void PrepareBones()
    {
        var bones = new List<AlienBody>(appearance.GetComponentsInChildren<AlienBody>());
        for (int i = 0; i < bones.Count; i++)
        {
            bones[i].bone.color = new Color(1f, 1f, 1f, 0f);
        }
    }

    /// <summary>
    /// Waits 20 s and then another 1 s, then fades for 3 s and destroys the alien. Setting
    /// isFadeOut first stops new hurt and bone tints from starting and ends any bone loop still
    /// running.
    /// </summary>
    IEnumerator FadeOutAnim()
    {
        yield return new WaitForSeconds(20f);
        isFadeOut = true;
        rb2Parts.ForEach(item => item.transform.gameObject.layer = LayerMask.NameToLayer("DeadBody"));

        Color alphaColor = new Color(1f, 1f, 1f, 0f);
        float counter = 0f;
        float duration = 3f;

        yield return new WaitForSeconds(1f);

        while (counter < duration)
        {
            counter += Time.deltaTime;
            // Renderers are fetched again each frame, so the fade covers every sprite that is
            // under appearance at that moment.
            sprites = new List<SpriteRenderer>(appearance.GetComponentsInChildren<SpriteRenderer>());
            // Each frame lerps from the current color, so the fade speeds up. Once counter reaches
            // 3, t is 1 or more and each sprite lands on transparent white.
            sprites.ForEach(item => item.color = Color.Lerp(item.color, alphaColor, counter / duration));
            yield return null;
        }
        Destroy(gameObject);

    }
    /// <summary>
    /// Tints a renderer with hurtColor and eases it back to its color at the start over one real
    /// second. Unscaled time keeps the length the same during slow motion.
    /// </summary>
    IEnumerator HurtColorAnim(SpriteRenderer rnd)
    {
        if (!animatingRenderers.Contains(rnd) && !isFadeOut)
        {
            animatingRenderers.Add(rnd);
            Color defaultColor = rnd.color;
            rnd.color = hurtColor;

            float counter = 0f;
            float duration = 1f;

            while (counter < duration)
            {
                counter += Time.unscaledDeltaTime;
                rnd.color = Color.Lerp(hurtColor, defaultColor, counter / duration);

                yield return null;
            }
            animatingRenderers.Remove(rnd);
        }
    }
    /// <summary>
    /// For 30 s, pushes every part each frame along -appearance.up, which points toward Elysium.
    /// </summary>
    IEnumerator Gravity()
    {
        float counter = 0f;
        float duration = 30f;

        while (counter < duration)
        {
            counter += Time.deltaTime;
            for (int i = 0; i < rb2Parts.Count; i++)
            {
                rb2Parts[i].AddForce(-appearance.up * 12.5f);
            }
            yield return null;
        }
    }

    /// <summary>
    /// Runs a two-phase flash on the killing part. First, for 1 s, the sprite drops to 0.2 alpha
    /// while its bone overlay goes from hurtColor to opaque white. Then, for 3 s, the sprite
    /// returns to opaque while the bone fades out. Both loops stop early if the fade-out begins.
    /// </summary>
    public void Bone(AlienBody partBone)
    {
        var rnd = partBone.GetComponent<SpriteRenderer>();
        if (!animatingRenderers.Contains(rnd) && !isFadeOut)
        {
            StopCoroutine(BoneAnim(partBone));
            StartCoroutine(BoneAnim(partBone));
        }
        IEnumerator BoneAnim(AlienBody part)
        {
            animatingRenderers.Add(part.GetComponent<SpriteRenderer>());
            rnd.color = new Color(1f, 1f, 1f, 0.2f);
            float counter = 0f;
            float duration = 1f;
            while (counter < duration && !isFadeOut)
            {
                counter += Time.deltaTime;
                part.bone.color = Color.Lerp(hurtColor, new Color(1f, 1f, 1f, 1f), counter / duration);
                yield return null;
            }
            counter = 0f;
            duration = 3f;
            while (counter < duration && !isFadeOut)
            {
                counter += Time.deltaTime;
                rnd.color = Color.Lerp(new Color(1f, 1f, 1f, 0.2f), new Color(1f, 1f, 1f, 1f), counter / duration);
                part.bone.color = Color.Lerp(new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, 0f), counter / duration);
                yield return null;
            }
            animatingRenderers.Remove(rnd);
        }
    }
    public void OnPointerClick()
    {
    }
    public void OnPointerEnter()
    {
    }
    public void OnPointerExit()
    {
    }

    /// <summary>
    /// Does nothing in the air. MoveSpeed turns negative when the move goes against the facing. For
    /// example, with isRight true and move.x = −1 the signs differ, so the walk animation plays in
    /// reverse. Mathf.Sign(0) is 1, so a zero x still pushes along +right while FaceTo gets false.
    /// </summary>
    public void Move(Vector2 move, float speed = 1f)
    {
        if (isGrounded)
        {
            if (!isAiming) FaceTo(move.x > 0f);
            animator.SetBool("Position", false);
            animator.SetFloat("MoveSpeed", speed * (Mathf.Sign(isRight ? 1f : -1f) != Mathf.Sign(move.x) ? -1 : 1));
            animator.SetFloat("Move", Mathf.Abs(move.x));
            rb2.AddForce(appearance.right * Mathf.Sign(move.x) * MOVE_SPEED * Time.fixedDeltaTime, ForceMode2D.Force);
        }
    }

    /// <summary>
    /// A positive delta, where the target angle lies counterclockwise of the current one, gives x =
    /// −1. For example, at 90° with a target of 120°, the delta is 30 and the move is −1.
    /// </summary>
    public void MoveToAngle(float angle, float speed = 1f)
    {
        float deltaAngle = DeltaAngle(angle);
        Move(new Vector2(-Mathf.Sign(deltaAngle), 0f), speed);
    }
    /// <summary>
    /// Takes the target's polar angle around SC.System.elysium and compares it with this alien's
    /// rotation-derived angle.
    /// </summary>
    public void MoveToAngle(SpaceObject target, float speed = 1f)
    {
        Vector2 dir = target.transform.position - SC.System.elysium.transform.position;
        float targetYRotation = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        float deltaAngle = DeltaAngle(targetYRotation);
        Move(new Vector2(Mathf.Sign(-deltaAngle), 0f), speed);
    }
    /// <summary>
    /// This overload takes the current angle from the position around Elysium instead of from the
    /// rotation. Mathf.DeltaAngle wraps both angles into −180..180.
    /// </summary>
    public void MoveToAngle(Vector2 target, float speed = 1f)
    {
        Vector2 dir = target - (Vector2)SC.System.elysium.transform.position;
        float targetYRotation = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;

        Vector2 yAngle = transform.position - SC.System.elysium.transform.position;
        float currentYRotation = Mathf.Atan2(yAngle.y, yAngle.x) * Mathf.Rad2Deg;
        float deltaAngle = Mathf.DeltaAngle(currentYRotation, targetYRotation);
        Move(new Vector2(Mathf.Sign(-deltaAngle), 0f), speed);
    }
    // +-y
    public float DeltaAngle(float angle, bool abs = false)
    {
        float deltaAngle = Mathf.DeltaAngle((transform.rotation.eulerAngles.z + 90f) % 360, angle);
        return abs ? Mathf.Abs(deltaAngle) : deltaAngle;
    }
    public float DeltaAngle(SpaceObject target, bool abs = false)
    {
        Vector2 dir = target.transform.position - SC.System.elysium.transform.position;
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;

        float deltaAngle = Mathf.DeltaAngle(transform.rotation.eulerAngles.z + 90f, angle);
        return abs ? Mathf.Abs(deltaAngle) : deltaAngle;
    }
    /// <summary>
    /// Distance in the XY plane only, with z ignored.
    /// </summary>
    public float DeltaDistance(Transform target)
    {
        return ((Vector2)target.position - (Vector2)transform.position).magnitude;
    }
    public float DeltaDistance(Vector3 target)
    {
        return ((Vector2)target - (Vector2)transform.position).magnitude;
    }
    public float DeltaDistance(SpaceObject target)
    {
        return ((Vector2)target.transform.position - (Vector2)transform.position).magnitude;
    }

    public void Idle()
    {
        animator.SetFloat("Move", 0f);
        animator.SetBool("Position", false);
    }

    /// <summary>
    /// With a 0.02 s fixed step the impulse is 1000 × 0.02 = 20, along the alien's up axis away
    /// from Elysium.
    /// </summary>
    public void Jump()
    {
        if (isGrounded)
        {
            animator.SetBool("Position", false);
            animator.SetFloat("Move", 0f);
            animator.SetTrigger("Jump");
            rb2.AddForce(appearance.up * JUMP_FORCE * Time.fixedDeltaTime, ForceMode2D.Impulse);
        }
    }
    public void Shot()
    {
        animator.SetTrigger("Shot");
        weaponEffect.Play();
        weapon.Shot();
        switch (alienType)
        {
            case AlienType.Pistol:
                AC.sound.Play(transform.position, "PistolShot");
                break;
            case AlienType.Carabine:
                AC.sound.Play(transform.position, "CarabineShot");
                break;
            case AlienType.Shotgun:
                AC.sound.Play(transform.position, "ShotgunShot");
                break;
        }
    }

    /// <summary>
    /// The sign of the dot product tells whether the target lies along or against the appearance's
    /// right axis. On the negative side the direction is reversed and the angle negated, because
    /// FaceTo mirrors the sprite and the same AimAngle range must still point the arm at the
    /// target. Both layers are set to full weight.
    /// </summary>
    public void Aiming(Vector2 target)
    {
        var angleSign = Vector3.Dot(appearance.right, target - (Vector2)transform.position);
        isAiming = true;
        animator.SetBool("Aim", true);
        if (angleSign < 0)
        {
            var direction = (Vector2)weapon.transform.parent.position - target;
            var angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            float aimAngle = -Mathf.DeltaAngle(angle, transform.rotation.eulerAngles.z);
            FaceTo(false);
            animator.SetLayerWeight(0, 1f);
            animator.SetLayerWeight(1, 1f);
            animator.SetFloat("AimAngle", aimAngle);
        }
        else
        {
            var direction = target - (Vector2)weapon.transform.parent.position;
            var angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            float aimAngle = Mathf.DeltaAngle(angle, transform.rotation.eulerAngles.z);
            FaceTo(true);
            animator.SetLayerWeight(0, 1f);
            animator.SetLayerWeight(1, 1f);
            animator.SetFloat("AimAngle", aimAngle);
        }
    }

    /// <summary>
    /// Starts the half-second blend back to layer 0 only when layer 1 still has weight and no blend
    /// is running.
    /// </summary>
    public void HideWeapon()
    {
        if (!hidingWeapon && animator.GetLayerWeight(1) != 0)
        {
            StartCoroutine(HideWeaponAnim());
        }
        isAiming = false;
    }
    /// <summary>
    /// Clears the aim flags without touching the layer weights.
    /// </summary>
    public void InLayerHideWeapon()
    {
        isAiming = false;
        animator.SetBool("Aim", false);
    }
    IEnumerator HideWeaponAnim()
    {
        hidingWeapon = true;
        float timer = 0f;
        float duration = .5f;
        while (timer < duration)
        {
            timer += Time.deltaTime;
            animator.SetLayerWeight(0, timer / duration);
            animator.SetLayerWeight(1, 1f - timer / duration);
            yield return null;
        }
        animator.SetLayerWeight(0, 1f);
        animator.SetLayerWeight(1, 0f);
        hidingWeapon = false;
    }

    /// <summary>
    /// Mirrors only the inner sprite child with a 180° Y turn, so facing right means Y = 180.
    /// </summary>
    public void FaceTo(bool right)
    {
        isRight = right;
        appearance.GetChild(0).localRotation = Quaternion.Euler(0f, right ? 180 : 0, 0f);
    }

    /// <summary>
    /// Casts up to 20 units along the laser's -right axis on laserLayer, and the line ends at the
    /// hit or at full length. Returns true only when the hit SpaceBody belongs to the given target.
    /// </summary>
    public bool AimLaserTarget(SpaceObject target)
    {
        laser.enabled = true;
        laser.colorGradient = laserNormalColor;
        bool isAiming = false;
        RaycastHit2D hit = Physics2D.Raycast(laser.transform.position, -laser.transform.right, 20f, SC.System.laserLayer);
        if (hit.collider != null)
        {
            laserEnd = new Vector2(-(hit.point - (Vector2)laser.transform.position).magnitude, 0f);
            SpaceObject hitObject = hit.transform.GetComponent<SpaceBody>()?.orginal;
            if (hitObject != null)
            {
                if (hitObject == target)
                {
                    laser.colorGradient = laserHitColor;
                    isAiming = true;
                }
            }
        }
        else
        {
            laser.colorGradient = laserNormalColor;
            laserEnd = new Vector2(-20f, 0f);
        }
        laser.SetPosition(0, Vector2.zero);
        laser.SetPosition(1, laserEnd);
        return isAiming;
    }
    /// <summary>
    /// Returns true for any robot or neutral object in the beam. isTarget also says whether that
    /// object is the given target.
    /// </summary>
    public bool AimLaser(SpaceObject target, out bool isTarget)
    {
        laser.enabled = true;
        laser.colorGradient = laserNormalColor;
        bool isAiming = false;
        isTarget = false;
        RaycastHit2D hit = Physics2D.Raycast(laser.transform.position, -laser.transform.right, 20f, SC.System.laserLayer);
        if (hit.collider != null)
        {
            laserEnd = new Vector2(-(hit.point - (Vector2)laser.transform.position).magnitude, 0f);
            SpaceObject hitObject = hit.transform.GetComponent<SpaceBody>()?.orginal;
            if (hitObject != null)
            {
                if (SC.System.IsRobotType(hitObject.type) || SC.System.IsNeutralType(hitObject.type))
                {
                    laser.colorGradient = laserHitColor;
                    isAiming = true;
                    isTarget = hitObject == target;
                }
            }
        }
        else
        {
            laser.colorGradient = laserNormalColor;
            laserEnd = new Vector2(-20f, 0f);
        }
        laser.SetPosition(0, Vector2.zero);
        laser.SetPosition(1, laserEnd);
        return isAiming;
    }
    /// <summary>
    /// Same test as AimLaser, but without a target to compare.
    /// </summary>
    public bool AimLaserAll()
    {
        laser.enabled = true;
        laser.colorGradient = laserNormalColor;
        bool isAiming = false;
        RaycastHit2D hit = Physics2D.Raycast(laser.transform.position, -laser.transform.right, 20f, SC.System.laserLayer);
        if (hit.collider != null)
        {
            laserEnd = new Vector2(-(hit.point - (Vector2)laser.transform.position).magnitude, 0f);
            SpaceObject hitObject = hit.transform.GetComponent<SpaceBody>()?.orginal;
            if (hitObject != null)
            {
                if (SC.System.IsRobotType(hitObject.type) || SC.System.IsNeutralType(hitObject.type))
                {
                    laser.colorGradient = laserHitColor;
                    isAiming = true;
                }
            }
        }
        else
        {
            laser.colorGradient = laserNormalColor;
            laserEnd = new Vector2(-20f, 0f);
        }
        laser.SetPosition(0, Vector2.zero);
        laser.SetPosition(1, laserEnd);
        return isAiming;
    }

    /// <summary>
    /// Returns any SpaceObject in the beam, with no type filter. It returns null on a miss or when
    /// the hit has no SpaceBody, and the line is still drawn to the hit point.
    /// </summary>
    public SpaceObject GetLaserAim()
    {
        laser.enabled = true;
        RaycastHit2D hit = Physics2D.Raycast(laser.transform.position, -laser.transform.right, 20f, SC.System.laserLayer);
        if (hit.collider != null)
        {
            laserEnd = new Vector2(-(hit.point - (Vector2)laser.transform.position).magnitude, 0f);
            SpaceObject hitObject = hit.transform.GetComponent<SpaceBody>()?.orginal;
            if (hitObject != null)
            {
                laser.colorGradient = laserHitColor;
                laser.SetPosition(0, Vector2.zero);
                laser.SetPosition(1, laserEnd);
                return hitObject;
            }
            else
            {
                laser.colorGradient = laserNormalColor;
                laser.SetPosition(0, Vector2.zero);
                laser.SetPosition(1, laserEnd);
                return null;
            }
        }
        laser.colorGradient = laserNormalColor;
        laserEnd = new Vector2(-20f, 0f);
        laser.SetPosition(0, Vector2.zero);
        laser.SetPosition(1, laserEnd);
        return null;
    }
    public void DisableLaser()
    {
        laser.enabled = false;
    }
    public void Position()
    {
        animator.SetBool("Position", true);
    }
}
