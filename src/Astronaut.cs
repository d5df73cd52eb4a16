/*
 * Drives a player character that walks, jumps and flies with a fuel-limited rocket backpack around
 * the body referenced by SC.System.elysiumT, aims and fires the selected weapon, pushes and kicks
 * boxes, and boards machines. Awake caches components and wires a trigger child; Start restores
 * state that SC.System kept while the astronaut was in a machine, picks a weapon, sets the ragdoll
 * parts to kinematic and freezes the body for half a second. Input methods such as Move, Jump,
 * RocketBackpackJump, SlowMotion and Shot share one fuel pool, which IncreaseRocketFuel refills.
 * The trigger callbacks keep the interactionables list and queue handlers on ActionPerformed,
 * which PerformAction fires. Lethal damage in GetDamage switches the body to a ragdoll that fades
 * out and is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GeneralNameSpace;

/// <summary>
/// Health, sprites, rb2, collider, animator, type and isDead come from SpaceObject; this class
/// reads and writes them directly.
/// </summary>
public class Astronaut : SpaceObject
{
    /// <summary>
    /// Visual root, taken from child 0 in Awake; ragdoll parts, sprites and the facing flip all
    /// live under it.
    /// </summary>
    private Transform appearance;
    private ParticleSystem weaponParticle;
    /// <summary>
    /// Backpack particle systems, started and stopped as a set; Play and Stop check only element 0,
    /// so that element stands for the state of the whole array.
    /// </summary>
    private UnityEngine.ParticleSystem[] rocketBackpackEffects;

    /// <summary>
    /// Objects currently inside the interaction trigger; OnInteract adds them, OnNonInteract
    /// removes them, and Kick and the hammer branch of Shot scan it for boxes.
    /// </summary>
    public List<SpaceObject> interactionables;
    private TriggerHandler interactions;
    private Transform arm;
    /// <summary>
    /// Box most recently pushed in OnInteract; OnNonInteract compares against it so that only that
    /// box leaving the trigger clears isPushing.
    /// </summary>
    private SpaceObject pushedObject;
    /// <summary>
    /// Null in Hammer mode, so code that reads weapon runs only in the gun branches.
    /// </summary>
    public LaserGun weapon { get; private set; }
    private LineRenderer laser;
    /// <summary>
    /// Rebuilt on every AimLaser call; it holds 2 points, or 3 when the beam bounces off the
    /// Elysium layer.
    /// </summary>
    private List<Vector3> laserPoints;
    public bool isGrounded { get; private set; }
    /// <summary>
    /// Facing flag, written only by FaceTo; true means the sprite child is turned 180 degrees
    /// around y.
    /// </summary>
    public bool isRight { get; private set; }
    public bool isSlowMotion { get; private set; }
    public bool isFadeOut { get; private set; }
    public AnimState activeAnim { get; private set; }
    /// <summary>
    /// Set while ReturnWeapon runs, so HideWeapon cannot start a second blend on top of the first.
    /// </summary>
    private bool hidingWeapon;
    private bool isPushing;
    private bool isAiming;

    /// <summary>
    /// Level time at Awake; GetDamage ignores hits for the first 3 seconds and Move ignores
    /// horizontal input for the first second after this.
    /// </summary>
    private float timeCreated;
    /// <summary>
    /// Child 0 must be the visual root and child 1 the trigger object; a TriggerHandler is added to
    /// the trigger at runtime, so the prefab does not need one.
    /// </summary>
    private void Awake()
    {
        type = SpaceType.Astronaut;
        timeCreated = Time.timeSinceLevelLoad;
        appearance = transform.GetChild(0).transform;
        sprites = new List<SpriteRenderer>(appearance.GetComponentsInChildren<SpriteRenderer>());
        rb2 = GetComponent<Rigidbody2D>();
        rb2.velocity = Vector2.zero;
        collider = GetComponent<Collider2D>();
        animator = GetComponent<Animator>();
        interactions = transform.GetChild(1).gameObject.AddComponent<TriggerHandler>();
        // Entry is ignored; all interaction logic runs in the stay handler, so it is re-evaluated
        // for as long as an object remains inside the trigger.
        interactions.TriggerEntered += OnStartInteract;
        interactions.TriggerStayed += OnInteract;
        interactions.TriggerExited += OnNonInteract;
        interactionables = new List<SpaceObject>();
        animatingRenderers = new List<SpriteRenderer>();
        rocketBackpackEffects = rocketBackpack.GetComponentsInChildren<UnityEngine.ParticleSystem>();
        // Starts at full health and full fuel (500); Enable in Start can overwrite health when
        // returning from a machine.
        health = fullHealth;
        fuel = ROCKET_FUEL_MAX;
    }

    /// <summary>
    /// Runs after Awake, so the component caches exist. Enable may replace mode with the stored
    /// one, and the following SelectMode then re-applies that mode.
    /// </summary>
    private void Start()
    {
        Enable();
        SelectMode(mode);
        // Ragdoll parts are collected after the weapon is selected and are left kinematic until
        // death.
        PrepareRagdoll();
        StartCoroutine(Preparation());
    }

    /// <summary>
    /// Per physics step: updates grounding, aligns the body to the planet, offsets the camera and
    /// regenerates health. For the offset, a distance to the surface of 1 gives 1-3 = -2, and a
    /// distance of 10 gives 7, which is clamped to 4.
    /// </summary>
    private void FixedUpdate()
    {
        isGrounded = collider.IsTouchingLayers(SC.System.groundLayer);
        animator.SetBool("Grounded", isGrounded);
        FixedRotateToElysium();
        SC.System.mainCameraControl.SetDynamicOffset(new Vector2(0, Mathf.Clamp(SC.System.elysium.DistanceToSurface(transform) - 3, -3, 4)));
        // Regeneration is 0.5 health per scaled second. In slow motion fixedDeltaTime shrinks with
        // timeScale, so the rate per game second stays the same.
        health += 0.5f * Time.fixedDeltaTime;
        health = Mathf.Clamp(health, 0, fullHealth);
    }

    /// <summary>
    /// Force constants are multiplied by the fixed step where used; at a 0.02 step RUN_SPEED adds
    /// 32 per call and a jump impulse is 40.
    /// </summary>
    private const float JUMP_FORCE = 2000, ROCKET_JUMP_FORCE = 6000, RUN_SPEED = 1600, WALK_SPEED = 1300, FLY_FORCE = 1000;
    private float fuel ;
    /// <summary>
    /// Fuel budget: up to 500, refilled at 130 per fixed-time second. A jump costs a flat 25,
    /// flight 25 per second, slow motion 130 per unscaled second, and each special shot 100.
    /// </summary>
    private const float ROCKET_FUEL_MAX = 500, ROCKET_FUEL_INCREASER = 130, ROCKET_FUEL_COST = 25, SLOW_MOTION_COST = 130;
    /// <summary>
    /// Set when fuel hits 0 and cleared only after refilling past a threshold (100, or 50 for
    /// Jump), so the backpack cannot flicker on tiny refills.
    /// </summary>
    private bool rocketFuelLock; private bool slowMotionLock;
    /// <summary>
    /// Values returned by GetWeaponFrequency for the matching mode; the hammer gets 1 and any other
    /// mode 0.
    /// </summary>
    private const float PISTOL_FREQUENCY = 0.5f, CARABINE_FREQUENCY = 0.3f, SHOTGUN_FREQUENCY = 2f;

    public delegate void ActionPerform();
    /// <summary>
    /// Handlers queued by OnInteract for the machine in range, cleared by ResetAction and fired by
    /// PerformAction.
    /// </summary>
    private event ActionPerform ActionPerformed;
    public AstronautMode mode;

    [Header("Config")]
    public Color hurtColor;

    [Header("Elements")]
    public Transform rocketBackpack;
    public AudioSource rocketBackpackSource;
    public AudioSource walkingSource;

    [Header("Weapons")]
    public Transform pistol;
    public Transform carabine;
    public Transform shotgun;
    public Transform hammer;
    public RuntimeAnimatorController pistolAnimator;
    public RuntimeAnimatorController shotgunAnimator;
    public RuntimeAnimatorController carabineAnimator;
    public RuntimeAnimatorController hammerAnimator;
    #region General Func.

    /// <summary>
    /// Ignores damage while dead or during the first 3 seconds after creation. A blow that takes
    /// health to 0 or below kills; anything less flashes the hit part and may trigger effects and
    /// AI retaliation. The HUD is refreshed in both cases.
    /// </summary>
    public override void GetDamage(SpaceDamage dmg, SpaceBody part)
    {
        if (!isDead && Time.timeSinceLevelLoad - timeCreated > 3)
        {
            // Health is not clamped here; the <= 0 test below catches overshoot, e.g. 5 health
            // minus 12 damage gives -7 and death.
            health -= dmg.damage;

            if (health <= 0)
            {
                isDead = true;
                Ragdoll(dmg, part);
                StartCoroutine(HurtColorAnim(part.GetComponent<SpriteRenderer>()));
                SC.System.DisableAllInput();
                // Time is restored before game over, but NormalMotion returns without changes
                // while pausing or global slow motion is active.
                NormalMotion();
                RocketBackpackStop();
                DisableLaser();
                SC.System.uiController.cursor.UpdateMode(0);
                SC.System.GameOver();
                // Blood, shake and glass effects only for hits that carry force; the integer
                // Random.Range gives 10 to 14 blood pieces, the upper bound being exclusive.
                if (dmg.forcePower > 0)
                {
                    SC.System.spawner.CreateRedBlood(part.transform.position, Random.Range(10, 15));
                    SC.System.mainCameraControl.SetCameraShake(0.2f);
                    SC.System.uiController.BrokenGlassEffect();
                }
            }
            else
            {
                StartCoroutine(HurtColorAnim(part.GetComponent<SpriteRenderer>()));
                if (dmg.forcePower > 0)
                {
                    SC.System.spawner.CreateRedBlood(part.transform.position, Random.Range(5, 10));
                    SC.System.uiController.BrokenGlassEffect();
                    // Shake is skipped while either this astronaut's or the global slow motion is
                    // on.
                    if (!isSlowMotion && !SC.System.isSlowMotion)
                    {
                        SC.System.mainCameraControl.SetCameraShake(0.2f);
                    }
                    // Retaliation: an alien sender whose weapon is not anonymous gets a Destroy
                    // task registered in the robot AI.
                    if (dmg.sender && SC.System.IsAlienType(dmg.sender.type) && !dmg.weapon.isAnonymous)
                    {
                        SC.System.robotsAI.RegisterNewTask(dmg.sender, AITaskType.Destroy);
                    }
                }
            }
            SC.System.uiController.astronautStatus.SetHealthEnergy(GetPercentHealth(), GetPercentFuel());
        }
    }

    /// <summary>
    /// Clamps the result into 0..fullHealth and refreshes the HUD; a negative value can lower
    /// health to 0 without running the death path in GetDamage.
    /// </summary>
    public override void AddHealth(float value)
    {
        health += value;
        health = Mathf.Clamp(health, 0, fullHealth);
        SC.System.uiController.astronautStatus.SetHealthEnergy(GetPercentHealth(), GetPercentFuel());
    }

    /// <summary>
    /// Raw assignment without clamping or a HUD refresh.
    /// </summary>
    public void SetHealth(float value)
    {
        health = value;
    }

    /// <summary>
    /// Fraction of the 500 maximum, e.g. 250 fuel gives 0.5.
    /// </summary>
    public float GetPercentFuel()
    {
        return fuel/ROCKET_FUEL_MAX;
    }
    /// <summary>
    /// Points the visual root's local down at the planet centre: with the centre straight below,
    /// dir is (0,-1), atan2 gives -90 and adding 90 gives 0, which is upright. The y Euler angle is
    /// kept so the facing flip survives.
    /// </summary>
    private void RotateToElysium()
    {
        Vector2 dir = SC.System.elysiumT.transform.position - appearance.position;
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        appearance.rotation = Quaternion.Euler(0, appearance.rotation.eulerAngles.y, angle + 90);
    }

    /// <summary>
    /// Same angle as RotateToElysium, applied to the Rigidbody2D so the physics rotation matches;
    /// FixedUpdate calls it every step.
    /// </summary>
    private void FixedRotateToElysium()
    {
        Vector2 dir = SC.System.elysiumT.transform.position - appearance.position;
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        rb2.SetRotation(angle + 90);
    }

    #endregion
    #region RagDoll

    private List<Rigidbody2D> rb2Parts;
    private List<Collider2D> colliders;
    private List<Joint2D> joints;
    /// <summary>
    /// Renderers currently running a hurt flash; they are used to reject a second flash on the same
    /// renderer.
    /// </summary>
    private List<SpriteRenderer> animatingRenderers;
    private List<SpaceBody> bodies;

    /// <summary>
    /// Bodies and colliders come only from under appearance, while joints and SpaceBody components
    /// come from the whole hierarchy (SpaceBody includes inactive objects). Parts are kinematic
    /// with joints off so the animator drives the limbs while their colliders still block.
    /// </summary>
    private void PrepareRagdoll()
    {
        rb2Parts = new List<Rigidbody2D>(appearance.GetComponentsInChildren<Rigidbody2D>());
        colliders = new List<Collider2D>(appearance.GetComponentsInChildren<Collider2D>());
        joints = new List<Joint2D>(GetComponentsInChildren<Joint2D>());
        bodies = new List<SpaceBody>(GetComponentsInChildren<SpaceBody>(true));

        joints.ForEach(item => item.enabled = false);
        rb2Parts.ForEach(item => { item.simulated = true; item.bodyType = RigidbodyType2D.Kinematic; });
        colliders.ForEach(item => { item.enabled = true; item.isTrigger = false; });
    }

    /// <summary>
    /// Hands physics from the root body to the limbs: the root body, collider and animator are
    /// turned off, parts move to the DeadBody layer and become dynamic, joints are enabled and
    /// bodies get gravity.
    /// </summary>
    private void Ragdoll(SpaceDamage dmg, SpaceBody part)
    {
        try
        {
            rb2.simulated = false;
            collider.enabled = false;
            animator.enabled = false;
            rb2Parts.ForEach(item => item.gameObject.layer = LayerMask.NameToLayer("DeadBody"));
            rb2Parts.ForEach(item => { item.simulated = true; item.bodyType = RigidbodyType2D.Dynamic; });
            colliders.ForEach(item => { item.enabled = true; item.isTrigger = false; });
            joints.ForEach(item => item.enabled = true);
            bodies.ForEach(item => item.affectedGravity = true);

            // Impulse on the first part is (1.5 * force plus a unit vector away from the planet) *
            // forcePower * unscaled step * a random 1.5 to 3. For example, force (1,0) and power
            // 100 with the planet below, taking a 0.02 step and factor 2, give (6,4).
            rb2Parts[0].AddForce((1.5f * dmg.force + (Vector2)(transform.position - SC.System.elysiumT.transform.position).normalized) * dmg.forcePower * Time.fixedUnscaledDeltaTime * Random.Range(1.5f, 3), ForceMode2D.Impulse);
            part.GetComponent<Rigidbody2D>().AddForce(dmg.force * dmg.forcePower * Time.fixedUnscaledDeltaTime, ForceMode2D.Impulse);
            StartCoroutine(FadeOutAnim());
        }
        catch (System.NullReferenceException)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Waits 5 scaled seconds, sets isFadeOut so hurt flashes stop, waits 1 more second, then fades
    /// for 2 seconds and destroys the object.
    /// </summary>
    private IEnumerator FadeOutAnim()
    {
        yield return new WaitForSeconds(5);
        isFadeOut = true;
        rb2Parts.ForEach(item => item.transform.gameObject.layer = LayerMask.NameToLayer("DeadBody"));
        var alphaColor = new Color(1,1,1,0);
        float counter = 0;
        float duration = 2;
        yield return new WaitForSeconds(1);
        while (counter < duration)
        {
            counter += Time.deltaTime;
            sprites = new List<SpriteRenderer>(appearance.GetComponentsInChildren<SpriteRenderer>());
            // Each frame lerps from the current colour, not the starting one, so alpha falls
            // faster than linearly and reaches 0 when counter/duration reaches 1. Sprites are
            // re-fetched each frame because ragdoll parts may change.
            sprites.ForEach(item => item.color = Color.Lerp(item.color, alphaColor, counter / duration));
            yield return null;
        }
        Destroy(gameObject);
    }

    #endregion
    #region Animations

    /// <summary>
    /// Snaps the renderer to hurtColor and blends back to its original colour over 1 unscaled
    /// second, so slow motion does not stretch it; at 0.5 seconds the colour is halfway. A renderer
    /// already flashing is skipped, so its tinted colour is never captured as the default.
    /// </summary>
    private IEnumerator HurtColorAnim(SpriteRenderer rnd)
    {
        if (!animatingRenderers.Contains(rnd) && !isFadeOut)
        {
            animatingRenderers.Add(rnd);
            Color defaultColor = rnd.color;
            rnd.color = hurtColor;

            float counter = 0;
            float duration = 1;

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
    /// For 30 scaled seconds, every frame pushes each ragdoll part along -appearance.up with a
    /// force of 15.
    /// </summary>
    private IEnumerator Gravity()
    {
        float counter = 0;
        float duration = 30;
        while (counter < duration)
        {
            counter += Time.deltaTime;
            for (int a = 0; a < rb2Parts.Count; a++)
            {
                rb2Parts[a].AddForce(-appearance.up * 15);
            }
            yield return null;
        }
    }

    /// <summary>
    /// Holds the body static for 0.5 real seconds after spawning; FaceTo's velocity halving does
    /// not apply during this time.
    /// </summary>
    private IEnumerator Preparation()
    {
        rb2.bodyType = RigidbodyType2D.Static;
        yield return new WaitForSecondsRealtime(0.5f);
        rb2.bodyType = RigidbodyType2D.Dynamic;
    }

    #endregion
    #region Interactions

    private void OnStartInteract(Collider2D collision)
    {
        
    }

    /// <summary>
    /// Registers the object, then runs the first matching branch in priority order: a trolley with
    /// a health box, a robot, a ready machine of a listed type, then a box. Each branch returns, so
    /// later branches do not run in the same call.
    /// </summary>
    private void OnInteract(Collider2D collision)
    {
        SpaceObject obj = collision.gameObject.GetComponent<SpaceObject>();
        if (obj != null && obj != this)
        {
            if (!interactionables.Contains(obj))
            {
                interactionables.Add(obj);
            }

            if (obj is Trolley && (obj as Trolley).hasBox && (obj as Trolley).box is HealthBox)
            {
                (obj as Trolley).UnloadTrolley();
                // Heals bodies on the PlayerBody layer within radius 2 by 5 to 10 percent of their
                // astronaut's fullHealth; with fullHealth 100 that is 5 to 10 per hit collider.
                List<Collider2D> allHits = new List<Collider2D>(Physics2D.OverlapCircleAll(transform.position, 2f, LayerMask.GetMask("PlayerBody")));
                for (int a = 0; a < allHits.Count; a++)
                {
                    var astr = allHits[a].gameObject.GetComponent<SpaceBody>()?.orginal as Astronaut;
                    if (astr != null)
                    {
                        astr.AddHealth(astr.fullHealth * Random.Range(0.05f, 0.1f));
                    }
                }
                return;
            }

            if (obj is Robot)
            {
                // Dialogs stay hidden while aiming or in Hammer mode, because those states use the
                // same input for other actions.
                if (!isAiming && mode != AstronautMode.Hammer)
                {
                    SC.System.uiController.EnableRobotDialog(obj as Robot);
                }
                else
                {
                    SC.System.uiController.DisableRobotDialog();
                }
                // A robot in range clears any queued machine action.
                ResetAction();
                return;
            }
            // Machine pattern, repeated for each machine type below: ResetAction first, so that
            // repeated stay calls do not stack duplicate handlers. PerformAction then runs the
            // machine's Enable, this astronaut's Disable and the dialog close, in that order.
            if (obj is Mech && (obj as ControlableMachine).isReady)
            {
                if (!isAiming && mode != AstronautMode.Hammer)
                {
                    SC.System.uiController.EnableMachineDialog(obj as ControlableMachine);
                }
                ResetAction();
                // Machine Enable runs before Disable, so the machine is active before this
                // astronaut is stored in SC.System and destroyed.
                ActionPerformed += (obj as Mech).Enable;
                ActionPerformed += Disable;
                ActionPerformed += SC.System.uiController.DisableRobotDialog;
                return;
            }
            if (obj is Dragonfly && (obj as ControlableMachine).isReady)
            {
                if (!isAiming && mode != AstronautMode.Hammer)
                {
                    SC.System.uiController.EnableMachineDialog(obj as ControlableMachine);
                }
                ResetAction();
                ActionPerformed += (obj as Dragonfly).Enable;
                ActionPerformed += Disable;
                ActionPerformed += SC.System.uiController.DisableRobotDialog;
                return;
            }
            if (obj is Lime03 && (obj as ControlableMachine).isReady)
            {
                if (!isAiming && mode != AstronautMode.Hammer)
                {
                    SC.System.uiController.EnableMachineDialog(obj as ControlableMachine);
                }
                ResetAction();
                ActionPerformed += (obj as Lime03).Enable;
                ActionPerformed += Disable;
                ActionPerformed += SC.System.uiController.DisableRobotDialog;
                return;
            }
            if (obj is Transporter && (obj as ControlableMachine).isReady)
            {
                if (!isAiming && mode != AstronautMode.Hammer)
                {
                    SC.System.uiController.EnableMachineDialog(obj as ControlableMachine);
                }
                ResetAction();
                ActionPerformed += (obj as Transporter).Enable;
                ActionPerformed += Disable;
                ActionPerformed += SC.System.uiController.DisableRobotDialog;
                return;
            }
            if (obj is Racer && (obj as ControlableMachine).isReady)
            {
                if (!isAiming && mode != AstronautMode.Hammer)
                {
                    SC.System.uiController.EnableMachineDialog(obj as ControlableMachine);
                }
                ResetAction();
                ActionPerformed += (obj as Racer).Enable;
                ActionPerformed += Disable;
                ActionPerformed += SC.System.uiController.DisableRobotDialog;
                return;
            }
            if (obj is Lounger && (obj as ControlableMachine).isReady)
            {
                if (!isAiming && mode != AstronautMode.Hammer)
                {
                    SC.System.uiController.EnableMachineDialog(obj as ControlableMachine);
                }
                ResetAction();
                ActionPerformed += (obj as Lounger).Enable;
                ActionPerformed += Disable;
                ActionPerformed += SC.System.uiController.DisableRobotDialog;
                return;
            }
            if (obj is Guard && (obj as ControlableMachine).isReady)
            {
                if (!isAiming && mode != AstronautMode.Hammer)
                {
                    SC.System.uiController.EnableMachineDialog(obj as ControlableMachine);
                }
                ResetAction();
                ActionPerformed += (obj as Guard).Enable;
                ActionPerformed += Disable;
                ActionPerformed += SC.System.uiController.DisableRobotDialog;
                return;
            }
            if (obj is Arachnid && (obj as ControlableMachine).isReady)
            {
                if (!isAiming && mode != AstronautMode.Hammer)
                {
                    SC.System.uiController.EnableMachineDialog(obj as ControlableMachine);
                }
                ResetAction();
                ActionPerformed += (obj as Arachnid).Enable;
                ActionPerformed += Disable;
                ActionPerformed += SC.System.uiController.DisableRobotDialog;
                return;
            }
            if (obj is ElectroTank && (obj as ControlableMachine).isReady)
            {
                if (!isAiming && mode != AstronautMode.Hammer)
                {
                    SC.System.uiController.EnableMachineDialog(obj as ControlableMachine);
                }
                ResetAction();
                ActionPerformed += (obj as ElectroTank).Enable;
                ActionPerformed += Disable;
                ActionPerformed += SC.System.uiController.DisableRobotDialog;
                return;
            }
            if (obj is MineLayer && (obj as ControlableMachine).isReady)
            {
                if (!isAiming && mode != AstronautMode.Hammer)
                {
                    SC.System.uiController.EnableMachineDialog(obj as ControlableMachine);
                }
                ResetAction();
                ActionPerformed += (obj as MineLayer).Enable;
                ActionPerformed += Disable;
                ActionPerformed += SC.System.uiController.DisableRobotDialog;
                return;
            }
            // Pushes only within 0.6 units and in front of the facing direction. Facing right with
            // a dot product of 0.4 gives matching signs and a push of (-3700,0); a negative dot
            // gives +3700. The box is also registered as a Load task for the robots.
            if (obj is Box)
            {
                if (Vector2.Distance(obj.transform.position, transform.position) < 0.6f)
                {
                    float dotProduct = Vector3.Dot(transform.right, obj.transform.position - transform.position);
                    // Mathf.Sign returns 1 for 0, so a box exactly level with the centre counts as
                    // being on the right.
                    if (Mathf.Sign(dotProduct) == Mathf.Sign(isRight ? 1 : -1))
                    {
                        pushedObject = (obj as Box);
                        (pushedObject as Box).PushBox(new Vector2(dotProduct < 0 ? 3700f : -3700f, 0));
                        isPushing = true;
                        SC.System.robotsAI.RegisterNewTask(obj as Box, AITaskType.Load);
                    }
                    else
                    {
                        isPushing = false;
                    }
                }
                else
                {
                    isPushing = false;
                }
            }
        }
    }

    /// <summary>
    /// Removes the object from interactionables and clears isPushing if it was the pushed box. A
    /// leaving machine closes its dialog and drops queued actions; a leaving robot closes the robot
    /// dialog.
    /// </summary>
    private void OnNonInteract(Collider2D collision)
    {
        SpaceObject obj = collision.gameObject.GetComponent<SpaceObject>();
        if (obj != null)
        {
            if (interactionables.Contains(obj))
            {
                if (obj == pushedObject)
                {
                    isPushing = false;
                }
                interactionables.Remove(obj);
            }
            if (obj is ControlableMachine)
            {
                SC.System.uiController.DisableMachineDialog();
                ResetAction();
            }
            if (obj is Robot)
            {
                SC.System.uiController.DisableRobotDialog();
            }
        }
    }

    /// <summary>
    /// Removes every subscribed handler one by one; GetInvocationList returns an array, so removing
    /// entries while iterating it is allowed, and the event ends up null.
    /// </summary>
    public void ResetAction()
    {
        if (ActionPerformed != null)
        {
            foreach (var a in ActionPerformed.GetInvocationList())
            {
                ActionPerformed -= a as ActionPerform;
            }
        }
    }

    #endregion
    #region Manage

    /// <summary>
    /// When SC.System reports the astronaut as in a machine, health and weapon mode are restored
    /// from that record before it is cleared, and then the sprites fade in.
    /// </summary>
    public void Enable()
    {
        activeAnim = AnimState.Idle;
        if (SC.System.astronautInMachine.isIn)
        {
            health = SC.System.astronautInMachine.health;
           
            SelectMode(SC.System.astronautInMachine.mode);
        }
        SC.System.RemoveAstronautInMachine();
        StartCoroutine(EnableAnim());
    }
    
    /// <summary>
    /// Stores this astronaut in SC.System before the object goes away, fades it out, schedules
    /// destruction after 0.6 seconds, stops movement and sounds, and closes the related UI.
    /// </summary>
    public void Disable()
    {
        SC.System.SetAstronautInMachine(this, true);
        StartCoroutine(DisableAnim());
        Destroy(gameObject, 0.6f);
        Idle();
        SC.System.elysium.architecture.TurnOFF_UI();
        SC.System.uiController.DisableMachineDialog();
        SC.System.uiController.DisableRobotDialog();
        SC.System.uiController.astronautStatus.FadeOutUI();
        if (walkingSource.isPlaying)
        {
            walkingSource.Stop();
        }
    }
    /// <summary>
    /// Fades alpha from 0 to 1 over 1 unscaled second, forces full opacity, waits 1 more scaled
    /// second, then clears SC.System.isLoadingTime.
    /// </summary>
    private IEnumerator EnableAnim()
    {
        for (int a = 0; a < sprites.Count; a++)
        {
            sprites[a].color = new Color(1, 1, 1, 0);
        }

        float timer = 0;
        float duration = 1;
        while (timer < duration)
        {
            timer += Time.unscaledDeltaTime;
            for (int a = 0; a < sprites.Count; a++)
            {
                sprites[a].color = new Color(1, 1, 1, Mathf.Clamp(timer / duration, 0, 1));
            }
            yield return null;
        }

        for (int a = 0; a < sprites.Count; a++)
        {
            sprites[a].color = new Color(1, 1, 1, 1);
        }
        yield return new WaitForSeconds(1);
        SC.System.isLoadingTime = false;
    }

    /// <summary>
    /// Fades alpha from 1 to 0 over 0.5 unscaled seconds; Disable's delayed Destroy removes the
    /// object afterwards.
    /// </summary>
    private IEnumerator DisableAnim()
    {
        float timer = 0;
        float duration = 0.5f;
        while (timer < duration)
        {
            timer += Time.unscaledDeltaTime;
            for (int a = 0; a < sprites.Count; a++)
            {
                sprites[a].color = new Color(1, 1, 1, Mathf.Clamp(1 - timer / duration, 0, 1));
            }
            yield return null;
        }

    }
    #endregion
    #region Moves and Effects

    #region Astronaut

    /// <summary>
    /// On the ground, horizontal input walks or runs after the first second and fuel refills on
    /// every call, even with zero input. In the air, input applies FLY_FORCE proportional to move.x
    /// using the unscaled step, without spending fuel.
    /// </summary>
    public void Move(Vector2 move)
    {
        if (isGrounded)
        {
            if (move.x != 0 && Time.timeSinceLevelLoad - timeCreated > 1)
            {
                if (!isAiming) { FaceTo(move.x > 0 ? true : false); }
                animator.SetBool("Flow", false);
                animator.SetFloat("Move", Mathf.Abs(move.x));
                animator.SetBool("Push", isPushing);
                // Without aiming, FaceTo has just matched the facing to the input, so this
                // back-walk branch is taken only while aiming. Example: facing right and pressing
                // left gives MoveBack, an animator speed of -1 and a force of 1300 * 0.02 = 26 to
                // the left.
                if (Mathf.Sign(isRight ? 1 : -1) != Mathf.Sign(move.x))
                {
                    animator.SetBool("MoveBack", true);
                    animator.SetFloat("MoveSpeed", -1);
                    rb2.AddForce(appearance.right * Mathf.Sign(move.x) * WALK_SPEED * Time.fixedDeltaTime, ForceMode2D.Force);
                }
                else
                {
                    animator.SetBool("MoveBack", false);
                    animator.SetFloat("MoveSpeed", 1);
                    rb2.AddForce(appearance.right * Mathf.Sign(move.x) * RUN_SPEED * Time.fixedDeltaTime, ForceMode2D.Force);
                }
                
                if (isPushing)
                {
                    activeAnim = AnimState.Pushing;
                    HideWeapon();
                }
                else if (collider.IsTouchingLayers(1 << LayerMask.NameToLayer("Elysium")))
                {
                    activeAnim = AnimState.Moving;
                }
            }
            IncreaseRocketFuel();
        }
        else
        {
            // move.x of 0 counts as not > 0, so without aiming a zero input turns the astronaut
            // left.
            if (!isAiming) { FaceTo(move.x > 0 ? true : false); }
            animator.SetBool("MoveBack", false);
            rb2.AddForce(appearance.right * move.x * FLY_FORCE * Time.fixedUnscaledDeltaTime, ForceMode2D.Force);
            activeAnim = AnimState.Floating;
        }
    }

    /// <summary>
    /// Returns the animator to rest, refills fuel, and stops the backpack and the footstep audio.
    /// </summary>
    public void Idle()
    {
        animator.SetFloat("Move", 0);
        animator.SetBool("Flow", false);
        animator.SetBool("Push", false);
        animator.SetBool("MoveBack", false);
        activeAnim = AnimState.Idle;
        IncreaseRocketFuel();
        RocketBackpackStop();
        if (walkingSource.isPlaying)
        {
            walkingSource.Stop();
        }
    }

    /// <summary>
    /// Turning halves the velocity only on a dynamic body; the flip rotates appearance's first
    /// child 180 degrees around y when facing right.
    /// </summary>
    public void FaceTo(bool right)
    {
        if (isRight != right && rb2.bodyType == RigidbodyType2D.Dynamic)
        {
            rb2.velocity /= 2;
        }
        isRight = right;
        appearance.GetChild(0).localRotation = Quaternion.Euler(0, right ? 180 : 0, 0);
    }

    /// <summary>
    /// Thrust only within 12 units of the surface (distance from the planet centre minus 44; for
    /// example 50 - 44 = 6). Thrust is doubled on the ground. Fuel drains at 25 per second while
    /// unlocked, even above that ceiling. The HUD shows the fuel from before this call.
    /// </summary>
    public void RocketBackpackJump(Vector2 move)
    {
        SC.System.uiController.astronautStatus.SetHealthEnergy(GetPercentHealth(), GetPercentFuel());
        if (walkingSource.isPlaying)
        {
            walkingSource.Stop();
        }
        if (fuel > 0)
        {
            float dist = (SC.System.PlayerTransform.position - SC.System.elysiumT.transform.position).magnitude - 44;
            if (!rocketFuelLock)
            {
                if (dist < 12)
                {
                    rb2.AddForce(appearance.up * move.y * ROCKET_JUMP_FORCE * Time.fixedDeltaTime * (isGrounded ? 2 : 1));
                    if (!rocketBackpackSource.isPlaying)
                    {
                        rocketBackpackSource.Play();
                    }
                    animator.SetBool("Flow", true);
                    animator.SetBool("MoveBack", false);

                    if (!rocketBackpackEffects[0].isPlaying)
                    {
                        for (int a = 0; a < rocketBackpackEffects.Length; a++)
                        {
                            rocketBackpackEffects[a].Play();
                        }
                    }
                }
                fuel -= ROCKET_FUEL_COST * Time.fixedDeltaTime;
                fuel = Mathf.Clamp(fuel, 0, ROCKET_FUEL_MAX);
            }
        }
        else
        {
            rocketFuelLock = true;
            RocketBackpackStop();
        }
        // Hysteresis: once empty, thrust stays off until fuel passes 100, which is about 0.77
        // fixed-time seconds of refill at 130 per second.
        if (fuel > 100)
        {
            rocketFuelLock = false;
        }
    }

    /// <summary>
    /// Element 0 decides whether the whole set is stopped, matching how the start paths test it.
    /// </summary>
    public void RocketBackpackStop()
    {
        if (rocketBackpackEffects[0].isPlaying)
        {
            for (int a = 0; a < rocketBackpackEffects.Length; a++)
            {
                rocketBackpackEffects[a].Stop();
            }
        }
        if (rocketBackpackSource.isPlaying)
        {
            rocketBackpackSource.Stop();
        }
    }
    /// <summary>
    /// Ground jump with a flat 25 fuel cost and an impulse of 2000 * step (40 at 0.02), allowed
    /// within 15 units of the surface. Fuel 10 goes to -15 and is clamped to 0; the next attempt
    /// finds 0 and sets the lock, which clears above 50.
    /// </summary>
    public void Jump()
    {
        if (isGrounded)
        {
            if (fuel > 0)
            {
                float dist = (SC.System.PlayerTransform.position - SC.System.elysiumT.transform.position).magnitude - 44;
                if (dist < 15 && !rocketFuelLock)
                {
                    rb2.AddForce(appearance.up * JUMP_FORCE * Time.fixedDeltaTime, ForceMode2D.Impulse);
                    fuel -= ROCKET_FUEL_COST;
                    animator.SetBool("Flow", true);
                    if (fuel < 0)
                    {
                        fuel = 0;
                    }

                    if (!rocketBackpackEffects[0].isPlaying)
                    {
                        for (int a = 0; a < rocketBackpackEffects.Length; a++)
                        {
                            rocketBackpackEffects[a].Play();
                        }
                    }
                }
            }
            else
            {
                rocketFuelLock = true;
                RocketBackpackStop();
            }
            if (fuel > 50)
            {
                rocketFuelLock = false;
            }
        }
    }

    /// <summary>
    /// Works only on the ground while the base layer's current clip name contains Idle. Each live
    /// box in front gets a random jump and a push of 1000 against the dot product's sign after 0.2
    /// seconds, timed to the animation; the Jump trigger plays the kick.
    /// </summary>
    public void Kick()
    {
        if (isGrounded && animator.GetCurrentAnimatorClipInfo(0).Length > 0 && animator.GetCurrentAnimatorClipInfo(0)[0].clip.name.Contains("Idle"))
        {
            AC.sound.AdvancedPlay(transform.position, "Kick", 1f, Random.Range(0.9f, 1.1f));
            if (interactionables.Count > 0)
            {
                for (int a = 0; a < interactionables.Count; a++)
                {
                    Box box = interactionables[a] as Box;
                    if (box != null)
                    {
                        float dotProduct = Vector3.Dot(transform.right, box.transform.position - transform.position);
                        if (Mathf.Sign(dotProduct) == Mathf.Sign(isRight ? 1 : -1) && box != null && !box.isDead)
                        {
                            this.CustomInvoke(() =>
                            {
                                box?.Jump(Random.Range(3000, 5000), Random.Range(-100, 100));
                                box?.KickBox(new Vector2(dotProduct < 0 ? 1000 : -1000, 0));
                            }, 0.2f);
                        }
                    }
                }
            }
            animator.ResetTrigger("Jump");
            animator.SetTrigger("Jump");
        }
    }

    public void Fall()
    {
        AC.sound.Play(transform.position, "BodyFall", 1f);
    }

    /// <summary>
    /// Does nothing while paused, in build pause or under the global slow motion. Otherwise it sets
    /// time to 0.2x with fixedDeltaTime 0.004, which keeps 50 physics steps per real second, and
    /// drains fuel by the unscaled step (2.6 per call at 0.02). The panel alpha is 0.3 by day and
    /// 0.05 at night.
    /// </summary>
    public void SlowMotion()
    {
        if (GameMenu.isPause || SC.System.isSlowMotion || SC.System.isBuildPause)
        {
            return;
        }
        SC.System.uiController.astronautStatus.SetHealthEnergy(GetPercentHealth(), GetPercentFuel());
        if (fuel > 0)
        {
            if (!slowMotionLock)
            {
                Time.timeScale = 0.2f;
                Time.fixedDeltaTime = Time.timeScale * 0.02f;
                fuel -= SLOW_MOTION_COST * Time.fixedUnscaledDeltaTime;
                fuel = Mathf.Clamp(fuel, 0, ROCKET_FUEL_MAX);
                isSlowMotion = true;
                SC.System.uiController.slowMotionPanel.color = new Color(SC.System.uiController.slowMotionPanel.color.r, SC.System.uiController.slowMotionPanel.color.g, SC.System.uiController.slowMotionPanel.color.b, SC.System.isDay ? 0.3f : 0.05f);
            }
            else
            {
                NormalMotion();
            }
        }
        else
        {
            NormalMotion();
            slowMotionLock = true;
        }
        // Once fuel runs out, the lock holds until fuel passes 100, and each call meanwhile
        // restores normal time.
        if (fuel > 100)
        {
            slowMotionLock = false;
        }
    }

    /// <summary>
    /// Same guard as SlowMotion, so the global slow motion or pause keeps control of Time while
    /// active.
    /// </summary>
    public void NormalMotion()
    {
        if (GameMenu.isPause || SC.System.isSlowMotion || SC.System.isBuildPause)
        {
            return;
        }
        Time.timeScale = 1;
        Time.fixedDeltaTime = 0.02f;
        SC.System.uiController.slowMotionPanel.color = new Color(SC.System.uiController.slowMotionPanel.color.r, SC.System.uiController.slowMotionPanel.color.g, SC.System.uiController.slowMotionPanel.color.b, 0);
        isSlowMotion = false;
    }

    /// <summary>
    /// Adds 130 * fixedDeltaTime per call (2.6 at 0.02) and refreshes the HUD; once fuel is at or
    /// above the maximum it is pinned to 500.
    /// </summary>
    public void IncreaseRocketFuel()
    {
        if (fuel < ROCKET_FUEL_MAX)
        {
            fuel += ROCKET_FUEL_INCREASER * Time.fixedDeltaTime;
            SC.System.uiController.astronautStatus.SetHealthEnergy(GetPercentHealth(), GetPercentFuel());
        }
        else
        {
            fuel = ROCKET_FUEL_MAX;
        }
    }

    /// <summary>
    /// Sets the cursor for the mode, switches the animator to the aiming layer and faces the target
    /// side. Relative to the body rotation, a horizontal target on either side gives an Aim of -90,
    /// because the left branch reverses dir. The return value is the signed angle from the new aim
    /// to the arm's current z rotation.
    /// </summary>
    public float Aim(Vector2 target)
    {
        switch (mode)
        {
            case AstronautMode.Pistol:
                SC.System.uiController.cursor.UpdateMode(1);
                break;
            case AstronautMode.Carabine:
                SC.System.uiController.cursor.UpdateMode(2);
                break;
            case AstronautMode.Shotgun:
                SC.System.uiController.cursor.UpdateMode(3);
                break;
            case AstronautMode.Hammer:
                SC.System.uiController.cursor.UpdateMode(0);
                break;
            default:
                SC.System.uiController.cursor.UpdateMode(0);
                break;
        }
        SC.System.uiController.DisableMachineDialog();
        animator.SetLayerWeight(0, 0);
        animator.SetLayerWeight(1, 1);
        isAiming = true;
        if (Vector3.Dot(appearance.right, (target - (Vector2)transform.position)) < 0)
        {
            Vector2 dir = (Vector2)arm.position - target;
            float lastAngle = arm.rotation.eulerAngles.z % 360;
            float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
            angle = -Mathf.DeltaAngle(angle, transform.rotation.eulerAngles.z) - 90;
            FaceTo(false);
            animator.SetFloat("Aim", angle);
            return Mathf.DeltaAngle(angle, lastAngle);
        }
        else
        {
            Vector2 dir = target - (Vector2)arm.position;
            float lastAngle = arm.rotation.eulerAngles.z % 360;
            float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
            angle = Mathf.DeltaAngle(angle, transform.rotation.eulerAngles.z) - 90;
            FaceTo(true);
            animator.SetFloat("Aim", angle);
            return Mathf.DeltaAngle(angle, lastAngle);
        }
    }

    /// <summary>
    /// Needs a laser, which Hammer mode sets to null. The first ray of 20 on laserLayer reflects
    /// off the Elysium layer for a second ray of 20 on laserBodyMask, or extends 20 if that misses.
    /// With no hit at all, a straight 30-unit line is drawn. Aiming also cancels pushing.
    /// </summary>
    public void AimLaser()
    {
        laser.enabled = true;
        laserPoints = new List<Vector3>();
        isPushing = false;
        var hit = Physics2D.Raycast(laser.transform.position, laser.transform.right, 20, SC.System.laserLayer);
        laserPoints.Add(laser.transform.position);
        if (hit.collider != null)
        {
            laserPoints.Add(hit.point);
            if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Elysium"))
            {
                var dir = Vector2.Reflect(laser.transform.right, hit.normal);
                var bodyHit = Physics2D.Raycast(hit.point, dir, 20, SC.System.laserBodyMask);
                if (bodyHit.collider != null)
                {
                    laserPoints.Add(bodyHit.point);
                }
                else
                {
                    laserPoints.Add(hit.point + dir * 20);
                }
            }
        }
        else
        {
            laserPoints.Add(laser.transform.position + laser.transform.right * 30);
        } 
        laser.positionCount = laserPoints.Count;
        laser.SetPositions(laserPoints.ToArray());
    }

    /// <summary>
    /// The blend back starts only if the aiming layer still has weight and no blend is running, so
    /// calling this every frame is harmless.
    /// </summary>
    public void HideWeapon()
    {
        SC.System.uiController.cursor.UpdateMode(0);
        if (laser)
        {
            laser.enabled = false;
        }

        if (!hidingWeapon && animator.GetLayerWeight(1) != 0)
        {
            StartCoroutine(ReturnWeapon());
        }
    }

    /// <summary>
    /// isAiming drops immediately, so movement and dialogs act as unarmed at once, while the layer
    /// weights cross-fade over 0.5 scaled seconds.
    /// </summary>
    private IEnumerator ReturnWeapon()
    {
        isAiming = false;
        hidingWeapon = true;
        float timer = 0;
        float duration = 0.5f;
        while (timer < duration)
        {
            timer += Time.deltaTime;
            animator.SetLayerWeight(0, timer / duration);
            animator.SetLayerWeight(1, 1 - timer / duration);
            yield return null;
        }
        animator.SetLayerWeight(0, 1);
        animator.SetLayerWeight(1, 0);
        hidingWeapon = false;
    }

    /// <summary>
    /// Guns shake the camera along the barrel (0.5, 0.25 or 1) and fire normally, or in slow motion
    /// fire a special shot when fuel is above 0 for a flat 100, clamped at 0; fuel 60 becomes 0.
    /// The hammer hits only on the ground and launches boxes in front after 0.5 seconds.
    /// </summary>
    public void Shot()
    {
        switch (mode)
        {
            case AstronautMode.Pistol:
                SC.System.mainCameraControl.SetShakeVector(0.5f * weapon.transform.right);
                if (isSlowMotion)
                {
                    if (fuel > 0)
                    {
                        weapon.Shot(LaserGunSpecial.TripleReflect);
                        fuel -= 100;
                        fuel = Mathf.Clamp(fuel, 0, ROCKET_FUEL_MAX);
                    }
                }
                else
                {
                    weapon.Shot(LaserGunSpecial.Normal);
                }
                AC.sound.AdvancedPlay(transform.position, "PistolShot", 1f, Random.Range(0.8f, 1.2f));

                animator.ResetTrigger("Shot");
                if (weaponParticle != null)
                {
                    weaponParticle.Play();
                }
                animator.SetTrigger("Shot");
                break;
            case AstronautMode.Carabine:
                SC.System.mainCameraControl.SetShakeVector(0.25f * weapon.transform.right);
                if (isSlowMotion)
                {
                    if (fuel > 0)
                    {
                        weapon.Shot(LaserGunSpecial.TripleMissile);
                        fuel -= 100;
                        fuel = Mathf.Clamp(fuel, 0, ROCKET_FUEL_MAX);
                    }
                }
                else
                {
                    weapon.Shot(LaserGunSpecial.Normal);
                }
                AC.sound.AdvancedPlay(transform.position, "CarabineShot", 1f, Random.Range(0.8f, 1.2f));

                animator.ResetTrigger("Shot");
                if (weaponParticle != null) {
                    weaponParticle.Play();
                        }
                animator.SetTrigger("Shot");

                break;
            case AstronautMode.Shotgun:
                SC.System.mainCameraControl.SetShakeVector(weapon.transform.right);
                if (isSlowMotion)
                {
                    if (fuel > 0)
                    {
                        weapon.Shot(LaserGunSpecial.TripleDamage);
                        fuel -= 100;
                        fuel = Mathf.Clamp(fuel, 0, ROCKET_FUEL_MAX);
                    }
                }
                else
                {
                    weapon.Shot(LaserGunSpecial.Normal);
                }
                AC.sound.AdvancedPlay(transform.position, "ShotgunShot", 1f, Random.Range(0.8f, 1.2f));

                animator.ResetTrigger("Shot");
                if (weaponParticle != null)
                {
                    weaponParticle.Play();
                }
                animator.SetTrigger("Shot");
                break;
            case AstronautMode.Hammer:
                if (isGrounded)
                {

                    if (interactionables.Count > 0)
                    {
                        for (int a = 0; a < interactionables.Count; a++)
                        {
                            Box box = interactionables[a] as Box;
                            if (box != null)
                            {
                                float dotProduct = Vector3.Dot(transform.right, box.transform.position - transform.position);
                                if (Mathf.Sign(dotProduct) == Mathf.Sign(isRight ? 1 : -1) && box != null && !box.isDead)
                                {
                                    this.CustomInvoke(() =>
                                    {
                                        box?.Jump(Random.Range(3000, 5000), Random.Range(-100, 100));
                                        box?.KickBox(new Vector2(dotProduct < 0 ? 1000 : -1000, 0));
                                    }, 0.5f);
                                }
                            }
                        }
                    }
                    animator.ResetTrigger("Shot");
                    animator.SetTrigger("Shot");
                    AC.sound.Play(transform.position, "HammerHit", 1);
                }
                break;
        }
    }

    public void DisableLaser()
    {
        if (laser != null)
        {
            laser.enabled = false;
        }
    }

    /// <summary>
    /// Invokes the queued handlers in subscription order: machine enable, astronaut disable, dialog
    /// close.
    /// </summary>
    public void PerformAction()
    {
        if (ActionPerformed != null && ActionPerformed.GetInvocationList().Length > 0)
        { ActionPerformed();}
    }

    #endregion
    #region Weapon

    /// <summary>
    /// Cycles Pistol, Carabine, Shotgun, Hammer and back to Pistol, skipping weapons that
    /// SystemStatus reports as locked.
    /// </summary>
    public void NextMode()
    {
        switch (mode)
        {
            case AstronautMode.Pistol:
                if (SystemStatus.status.isCarabineUnlocked)
                {
                    SelectMode(AstronautMode.Carabine);
                }
                else if (SystemStatus.status.isShotgunUnlocked)
                {
                    SelectMode(AstronautMode.Shotgun);
                }
                else
                {
                    SelectMode(AstronautMode.Hammer);
                }
                break;
            case AstronautMode.Carabine:
                if (SystemStatus.status.isShotgunUnlocked)
                {
                    SelectMode(AstronautMode.Shotgun);
                }
                else
                {
                    SelectMode(AstronautMode.Hammer);
                }
                break;
            case AstronautMode.Shotgun:
                SelectMode(AstronautMode.Hammer);
                break;
            case AstronautMode.Hammer:
                SelectMode(AstronautMode.Pistol);
                break;
        }
    }

    /// <summary>
    /// Reverse of NextMode with the same skipping of locked weapons.
    /// </summary>
    public void PrevMode()
    {
        switch (mode)
        {
            case AstronautMode.Pistol:
                SelectMode(AstronautMode.Hammer);
                break;
            case AstronautMode.Carabine:
                SelectMode(AstronautMode.Pistol);
                break;
            case AstronautMode.Shotgun:
                if (SystemStatus.status.isCarabineUnlocked)
                {
                    SelectMode(AstronautMode.Carabine);
                }
                else
                {
                    SelectMode(AstronautMode.Pistol);
                }
                break;
            case AstronautMode.Hammer:
                if (SystemStatus.status.isShotgunUnlocked)
                {
                    SelectMode(AstronautMode.Shotgun);
                }
                else if (SystemStatus.status.isCarabineUnlocked)
                {
                    SelectMode(AstronautMode.Carabine);
                }
                else
                {
                    SelectMode(AstronautMode.Pistol);
                }
                break;
        }
    }

    /// <summary>
    /// Hides the four weapon objects, then shows the chosen one and points arm, weapon, the
    /// animator controller, the particle system and the laser at it; inactive children are included
    /// when searching. A locked gun re-selects the current mode instead.
    /// </summary>
    public void SelectMode(AstronautMode mode)
    {
        pistol.gameObject.SetActive(false);
        shotgun.gameObject.SetActive(false);
        carabine.gameObject.SetActive(false);
        hammer.gameObject.SetActive(false);

        // The integer Random.Range(0, 2) gives 0 or 1, picking WeaponSwitch0 or WeaponSwitch1; the
        // sound plays even when the same mode is re-selected.
        AC.sound.Play(transform.position, "WeaponSwitch" + Random.Range(0, 2), 1);
        switch (mode)
        {
            case AstronautMode.Pistol:
                pistol.gameObject.SetActive(true);
                arm = pistol.parent;
                weapon = pistol.GetComponentInChildren<LaserGun>();
                weapon.SetWeapon(this);
                animator.runtimeAnimatorController = pistolAnimator;
                weaponParticle = pistol.GetComponentInChildren<UnityEngine.ParticleSystem>(true);
                laser = pistol.GetComponentInChildren<LineRenderer>(true);
                SC.System.elysium.architecture.TurnOFF_UI();
                SC.System.uiController.astronautStatus.SetMode(mode);
                this.mode = AstronautMode.Pistol;
                break;
            case AstronautMode.Carabine:
                if (SystemStatus.status.isCarabineUnlocked)
                {
                    carabine.gameObject.SetActive(true);
                    arm = carabine.parent;
                    weapon = carabine.GetComponentInChildren<LaserGun>();
                    weapon.SetWeapon(this);
                    animator.runtimeAnimatorController = carabineAnimator;
                    weaponParticle = carabine.GetComponentInChildren<UnityEngine.ParticleSystem>(true);
                    laser = carabine.GetComponentInChildren<LineRenderer>(true);
                    SC.System.elysium.architecture.TurnOFF_UI();
                    SC.System.uiController.astronautStatus.SetMode(mode);
                    this.mode = AstronautMode.Carabine;
                }
                else
                {
                    SelectMode(this.mode);
                }
                break;
            case AstronautMode.Shotgun:
                if (SystemStatus.status.isShotgunUnlocked)
                {

                    shotgun.gameObject.SetActive(true);
                    arm = shotgun.parent;
                    weapon = shotgun.GetComponentInChildren<LaserGun>();
                    weapon.SetWeapon(this);
                    animator.runtimeAnimatorController = shotgunAnimator;
                    weaponParticle = shotgun.GetComponentInChildren<UnityEngine.ParticleSystem>(true);
                    laser = shotgun.GetComponentInChildren<LineRenderer>(true);
                    SC.System.elysium.architecture.TurnOFF_UI();
                    SC.System.uiController.astronautStatus.SetMode(mode);
                    this.mode = AstronautMode.Shotgun;
                }
                else
                {
                    SelectMode(this.mode);
                }
                break;
            // The hammer has no gun or laser, turns the architecture UI on instead of off and
            // closes both dialogs.
            case AstronautMode.Hammer:
                hammer.gameObject.SetActive(true);
                arm = hammer.parent;
                weapon = null;
                animator.runtimeAnimatorController = hammerAnimator;
                weaponParticle = null;
                laser = null;
                this.mode = AstronautMode.Hammer;
                SC.System.elysium.architecture.TurnON_UI();
                SC.System.uiController.astronautStatus.SetMode(mode);
                SC.System.elysium.architecture.activeSlot?.CheckPlayerEnter();
                SC.System.uiController.DisableMachineDialog();
                SC.System.uiController.DisableRobotDialog();
                break;
        }
    }

    /// <summary>
    /// Returns the per-weapon constant; the hammer gets 1, and any mode not listed falls through to
    /// 0.
    /// </summary>
    public float GetWeaponFrequency()
    {
        switch (mode)
        {
            case AstronautMode.Pistol:
                return PISTOL_FREQUENCY;
            case AstronautMode.Carabine:
                return CARABINE_FREQUENCY;
            case AstronautMode.Shotgun:
                return SHOTGUN_FREQUENCY;
            case AstronautMode.Hammer:
                return 1;
        }
        return 0;
    }

    public void ShotgunReloadSound()
    {
        AC.sound.Play(transform.position, "ShotgunReload", 1);
    }

    #endregion

    #endregion
    #region Animation Processig

    /// <summary>
    /// Reads the first clip on the given layer; a layer with no current clip gives an empty array
    /// and the index throws.
    /// </summary>
    public string ActiveAnimState(int layer)
    {
        return animator.GetCurrentAnimatorClipInfo(layer)[0].clip.name;
    }
    #endregion

}
