/*
 * Implements a drivable rocket machine that stays oriented to the elysium each physics step.
 * Horizontal input becomes a clamped acceleration applied as force along its local x axis. It aims
 * and fires a rocket gun, spends energy on moving and shooting, and reacts to damage. Enable hands
 * it to the system, Activate and Activating play the start-up and switch the light on once the
 * Idle clip plays, and Disable reverses this and spawns an astronaut. Engine, Aiming, Shot and
 * FaceTo share acceleration, accelerationSign, isRight and isAim, so each one's output depends on
 * what the others last set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;
using GeneralNameSpace;

public class Racer : ControlableMachine
{
    // Constants -------------------------------------------------------------
    const float MAX_FORCE = 2500.0f;
    /// <summary>
    /// ACCELERATION and BRAKE_POWER are per-second rates scaled by fixedDeltaTime and capped at
    /// MAX_FORCE. TANK becomes fullEnergy, and SHOT_FREQUENCY is the minimum shotTimer, in seconds,
    /// between rockets.
    /// </summary>
    const float ACCELERATION = 3500.0f;
    const float BRAKE_POWER = 3250.0f;
    const float TANK = 350.0f;
    const float SHOT_FREQUENCY = 1.1f;

    /// <summary>
    /// accelerationSign is the direction force is applied (+1 along transform.right, -1 against
    /// it), while newAccelerationSign is what the latest input asks for. The applied sign only
    /// changes once speed drops below 0.1.
    /// </summary>
    int newAccelerationSign = 1;
    int accelerationSign = 1;
    // -----------------------------------------------------------------------



    // Interface -------------------------------------------------------------
    public AnimState activeAnim { get; private set; }
    /// <summary>
    /// Name of the first clip playing on animator layer 0; Activating compares it with "Idle".
    /// </summary>
    public string activeAnimState { get => animator.GetCurrentAnimatorClipInfo(0)[0].clip.name; }
    /// <summary>
    /// Changed only through FaceTo.
    /// </summary>
    public bool isRight { get; private set; }

    // References ==============================================================
    private Light2D ambientLight;

    [Header("ELEMENTS")]
    public Transform[] wheels;
    public ParticleSystem[] engineParticles;
    public Transform weaponTransform;

    public AudioSource engineSound;
    // =========================================================================



    // Main variables --------------------------------------------------------
    bool isAim;
    float acceleration;
    bool hidingWeapon;

    // Refs
    RocketGun weapon;
    float shotTimer;
    ParticleSystem weaponParticle;
    // -----------------------------------------------------------------------



    // Methods ---------------------------------------------------------------
    void Awake()
    {
        type = SpaceType.Racer;

        rb2 = GetComponent<Rigidbody2D>();
        sprites = new List<SpriteRenderer>(GetComponentsInChildren<SpriteRenderer>());

        animator = GetComponent<Animator>();
        ambientLight = GetComponent<Light2D>();
        // The light stays off until Activating sees the Idle clip.
        ambientLight.enabled = false;

        weapon = GetComponentInChildren<RocketGun>();
        weaponParticle = transform.GetComponentInChildren<ParticleSystem>();

        statusUI = SC.System.uiController.uniStatus;

        health = fullHealth = 1000;
        // fullEnergy comes from TANK; energy itself is not set here.
        fullEnergy = TANK;
    }

    private void Start()
    {
        weapon.SetWeapon(this);
    }

    void Update()
    {
        // Counted in Update and compared with SHOT_FREQUENCY in Shot.
        shotTimer += Time.deltaTime;
    }
    void FixedUpdate()
    {
        FixedRotateToElysium();
        FixedWheelMotion();

        if (SC.System.controledObject == this)
        {
            if (isAim)
            {
                // While aiming, the x offset is -3 when the mouse is on the transform.right side
                // and 3 otherwise; y is always -3.
                SC.System.mainCameraControl.SetDynamicOffset(new Vector2(Vector2.Dot(transform.right, SC.System.MousePos() - (Vector2)transform.position)
                                                                         > 0.0f? -3.0f : 3.0f , -3.0f));
            }
            else
            {
                // Otherwise x follows speed × 1.5, negated when facing right and clamped to ±5.
                // For example, speed 2 facing right gives -3.
                SC.System.mainCameraControl.SetDynamicOffset(new Vector2(Mathf.Clamp(rb2.velocity.magnitude * 1.5f * (isRight ? -1.0f : 1.0f), -5.0f, 5.0f), -3.0f));
            }
        }
    }
    // -----------------------------------------------------------------------



    // FixedUpdate -----------------------------------------------------------
    void FixedRotateToElysium()
    {
        Vector2 direct = SC.System.elysiumT.transform.position - transform.position;
        float angle = Mathf.Atan2(direct.y, direct.x) * Mathf.Rad2Deg;

        // The +90 keeps local down toward the elysium, so transform.right, the axis Engine pushes
        // along, stays tangent to it.
        rb2.SetRotation(angle + 90.0f);
    }
    void FixedWheelMotion()
    {
        // localV is the velocity direction in child 0's space, which FaceTo flips. Each step spins
        // the wheels by dt × speed × -localV.x × 100 degrees; for example, 0.02 × 5 × -1 × 100 =
        // -10°.
        Vector2 localV = transform.GetChild(0).InverseTransformDirection(rb2.velocity.normalized);

        for (int i = 0; i < wheels.Length; i++)
        {
            wheels[i].Rotate(0.0f, 0.0f, Time.fixedDeltaTime * Mathf.Abs(rb2.velocity.magnitude) * -(localV.x) * 100.0f);
        }
    }
    // -----------------------------------------------------------------------



    // Interface -------------------------------------------------------------
    public override void GetDamage(SpaceDamage dmg, SpaceBody part)
    {
        // Accept damage
        if (!isDead)
        {
            // Set damage
            health -= dmg.damage;

            // Health == 0 - destruction machine
            if (health <= 0)
            {
                // isDead blocks any further damage processing.
                isDead = true;

                // Info update
                SystemStatus.status.machinesData[dataIndex].isActive = false;

                // Create huge explosion effect
                SC.System.spawner.CreateExplosion(ExplosionType.Huge, transform.position);
                SC.System.spawner.CreatePartsExplosion(transform.position, 100, 0.4f);

                // If its the controled object - eject pilot, if not - disable UI
                if (this == SC.System.controledObject)
                {
                    // For the controlled machine, Disable spawns an astronaut at this position and
                    // hands control to it before the object is destroyed.
                    Disable();

                    SC.System.uiController.BrokenGlassEffect();
                    SC.System.mainCameraControl.SetCameraShake(0.15f);
                }
                else
                {
                    SC.System.uiController.objectsUI[this].DisableObjectUI();
                }

                // Destruction
                Destroy(gameObject);
            }
            else
            {
                // If this machine is controled by player - set this machine UI
                if (SC.System.controledObject == this)
                {
                    (statusUI as FadeStatusUI).SetHealthEnergy(GetPercentHealth(), GetPercentEnergy());

                    SC.System.uiController.BrokenGlassEffect();
                    SC.System.mainCameraControl.SetCameraShake(0.15f);
                }
                else
                {
                    // If dialog machine not this - set object UI
                    if (!SC.System.uiController.machineDialog.CheckMachine(this))
                    {
                        SC.System.uiController.objectsUI[this]?.UpdateObjectUI();
                    }
                }

                // Create simple hit effect
                SC.System.spawner.CreateExplosion(ExplosionType.Sparks, dmg.damagePoint);

                // If the attacker is an alien he becomes an aggressor
                if (dmg.sender && (SC.System.IsAlienType(dmg.sender.type)) && !dmg.weapon.isAnonymous)
                {
                    SC.System.robotsAI.RegisterNewTask(dmg.sender, AITaskType.Destroy);
                }

                // Control less than 20 percent - enable short-time repair mode
                if (GetPercentHealth() < 0.2f)
                {
                    // Runs every time a surviving hit leaves health below 20%.
                    Repair();
                }
            }
        }
    }
    public override void AddEnergy(float value)
    {
        energy += value;
        // Energy is clamped to 0..fullEnergy, so overfilling or negative values are cut off.
        energy = Mathf.Clamp(energy, 0.0f, fullEnergy);

        // If this machine is controled by player - update this machine UI
        if (SC.System.controledObject == this)
        {
            (statusUI as FadeStatusUI).SetHealthEnergy(GetPercentHealth(), GetPercentEnergy());
        }
        else
        {
            SC.System.uiController.objectsUI[this]?.UpdateObjectUI();
        }
    }
    // -----------------------------------------------------------------------



    // Activation ------------------------------------------------------------
    public override void Enable()
    {
        // isReady stays false here. Disable sets it back to true after 2 s.
        SC.System.RunRacer(this);

        activeAnim = AnimState.Waiting;
        isReady = false;
    }
    public void Disable()
    {
        // Resetting acceleration stops the pushing force on the next Engine call.
        acceleration = 0;

        activeAnim = AnimState.Waiting;
        animator.ResetTrigger("Activate");
        animator.SetTrigger("Disactivate");

        animator.SetFloat("Aim", 0.0f);
        animator.SetLayerWeight(0, 1.0f);
        // Layer 1 weight 0 hides the weapon layer at once, with no fade.
        animator.SetLayerWeight(1, 0.0f);

        AC.sound.Play(transform.position, "MachineDeActivation");

        if (engineSound.isPlaying)
        {
            engineSound.Stop();
        }
        ambientLight.enabled = false;

        (statusUI as FadeStatusUI).FadeOutUI();

        // Create pilot
        SC.System.RunAstronaut(SC.System.spawner.CreateAstronaut(transform.position));

        // Ready status
        this.CustomInvoke(() => { isReady = true; }, 2.0f);
    }
    public void Activate()
    {
        animator.SetTrigger("Activate");

        animator.SetFloat("Aim", 0.0f);
        activeAnim = AnimState.Activating;

        AC.sound.Play(transform.position, "MachineActivation");
        // The engine sound starts 1 s later, and only if it isn't already playing.
        this.CustomInvoke(() => { if (!engineSound.isPlaying) engineSound.Play(); }, 1.0f);
    }
    public void Activating()
    {
        // Polled repeatedly; the machine becomes Idle with its light on only once layer 0 is
        // actually playing Idle.
        if (activeAnimState == "Idle")
        {
            activeAnim = AnimState.Idle;
            ambientLight.enabled = true;
        }
    }
    // -----------------------------------------------------------------------



    // Movement --------------------------------------------------------------
    public void Engine(Vector2 move, bool brake)
    {
        // Check energy
        if (energy > 1.0f)
        {
            // Brake -------------------------------------------------------------
            if (brake)
            {
                // Braking only works above 0.1 speed. It removes 3250 per second from acceleration
                // and stops the engine particles.
                if (rb2.velocity.magnitude > 0.1f)
                {
                    animator.SetBool("Brake", true);

                    for (int i = 0; i < engineParticles.Length; i++)
                    {
                        engineParticles[i].Stop();
                    }

                    acceleration -= BRAKE_POWER * Time.fixedDeltaTime;
                    acceleration = Mathf.Clamp(acceleration, 0.0f, MAX_FORCE);
                }
            }
            // -------------------------------------------------------------------



            // Acceleration ------------------------------------------------------
            else if (Mathf.Abs(move.x) > 0.01f)
            {
                // Minus energy
                energy -= MOVE_COST * Time.deltaTime;
                // The HUD is refreshed only when this machine is the controlled one.
                if (SC.System.controledObject == this)
                {
                    (statusUI as FadeStatusUI).SetHealthEnergy(GetPercentHealth(), GetPercentEnergy());
                }


                // Change acceleration sign after brake in current movement
                // If this is regular movement - accelerate, else brake
                if (((Mathf.Sign(move.x) > 0.0f) ? true : false) == isRight)
                {
                    // Input in the facing direction adds 3500/s when it matches the applied sign
                    // and removes 700/s otherwise. The sign flips only near standstill, so
                    // reversing coasts down first: with dt 0.02 that is 14 per step.
                    newAccelerationSign = move.x > 0.0f ? 1 : -1;
                    acceleration += newAccelerationSign == accelerationSign ? ACCELERATION * Time.fixedDeltaTime : -700.0f * Time.fixedDeltaTime;

                    if (rb2.velocity.magnitude < 0.1f) accelerationSign = newAccelerationSign;

                    for (int i = 0; i < engineParticles.Length; i++)
                    {
                        engineParticles[i].Play();
                    }

                    animator.SetBool("Brake", false);
                    animator.SetBool("Right", true);
                    activeAnim = AnimState.Moving;
                }
                else
                {
                    // While aiming, input against the facing direction drives the same way without
                    // turning, and sets the Left animation bool.
                    if (isAim)
                    {
                        newAccelerationSign = move.x > 0.0f ? 1 : -1;
                        acceleration += newAccelerationSign == accelerationSign ? ACCELERATION * Time.fixedDeltaTime : -700.0f * Time.fixedDeltaTime;

                        if (rb2.velocity.magnitude < 0.1f) accelerationSign = newAccelerationSign;

                        animator.SetBool("Brake", false);
                        animator.SetBool("Left", true);
                        activeAnim = AnimState.Moving;

                        for (int i = 0; i < engineParticles.Length; i++)
                        {
                            engineParticles[i].Play();
                        }
                    }
                    else
                    {
                        // Without aiming, opposite input turns the machine only when nearly
                        // stopped. Otherwise it bleeds off 700/s.
                        if (rb2.velocity.magnitude < 0.1f)
                        {
                            FaceTo((move.x > 0.0f) ? true : false);
                        }
                        else
                        {
                            acceleration -= 700.0f * Time.fixedDeltaTime;

                            for (int i = 0; i < engineParticles.Length; i++)
                            {
                                engineParticles[i].Stop();
                            }
                        }
                    }
                }
            }
            // -------------------------------------------------------------------

            // Continue existing move  -------------------------------------------
            else
            {
                // With no horizontal input, the machine coasts down at 700/s and shows idle.
                animator.SetBool("Brake", false);
                animator.SetBool("Right", false);
                animator.SetBool("Left", false);

                acceleration -= 700.0f * Time.fixedDeltaTime;
                activeAnim = AnimState.Idle;

                for (int i = 0; i < engineParticles.Length; i++)
                {
                    engineParticles[i].Stop();
                }
            }
            // -------------------------------------------------------------------
        }
        else
        {
            // Once energy is 1 or less, control is given up. Emergency tanking runs only if the
            // global energy store is above 10.
            Disable();
            if (SystemStatus.status.energy > 10.0f)
            {
                EmergencyTanking();
            }
        }

        acceleration = Mathf.Clamp(acceleration, 0.0f, MAX_FORCE);
        // Force equals right × acceleration × sign × fixedDeltaTime. For example, 2500 × -1 × 0.02
        // gives 50 against transform.right.
        rb2.AddForce(transform.right * acceleration * accelerationSign * Time.fixedDeltaTime);

        // Engine sound
        engineSound.pitch = UnityEngine.Random.Range(0.8f, 0.9f) + Mathf.Clamp(Mathf.Abs(move.x) / 4.0f, 0.0f, 0.25f);
    }
    public void Idle()
    {
        animator.SetBool("Brake", false);
        animator.SetBool("Right", false);
        animator.SetBool("Left", false);

        activeAnim = AnimState.Idle;
    }
    public void Aiming(Vector2 target)
    {
        // Within 3 units of the weapon the aim is not changed, though isAim still becomes true.
        float dist = Vector2.Distance(weaponTransform.transform.position, target);
        isAim = true;

        if (dist > 3.0f)
        {
            // Aiming to right
            if (Vector3.Dot(transform.right, target - (Vector2)transform.position) < 0.0f)
            {
                // When the target lies on the -right side, the vector is taken from target to
                // weapon and the DeltaAngle is negated. The other branch uses the forward vector
                // and no negation, and each side faces the body accordingly.
                Vector2 direct = weaponTransform.transform.position - (Vector3)target;
                float angle = Mathf.Atan2(direct.y, direct.x) * Mathf.Rad2Deg;
                angle = -Mathf.DeltaAngle(angle, transform.rotation.eulerAngles.z);

                FaceTo(false);

                animator.SetLayerWeight(0, 1);
                // Both layers at full weight show the weapon pose driven by the Aim parameter.
                animator.SetLayerWeight(1, 1);
                animator.SetFloat("Aim", angle);
            }
            // Aiming to left
            else
            {
                Vector2 direct = target - (Vector2)weaponTransform.transform.position;
                float angle = Mathf.Atan2(direct.y, direct.x) * Mathf.Rad2Deg;
                angle = Mathf.DeltaAngle(angle, transform.rotation.eulerAngles.z);

                FaceTo(true);

                animator.SetLayerWeight(0, 1);
                animator.SetLayerWeight(1, 1);
                animator.SetFloat("Aim", angle);
            }
        }
    }
    public void HideWeapon()
    {
        // A fade starts only if none is running and the weapon layer is still visible. isAim is
        // cleared either way.
        if (!hidingWeapon && animator.GetLayerWeight(1) != 0.0f)
        {
            StartCoroutine(HidingWeapon());
        }

        isAim = false;
    }
    // -----------------------------------------------------------------------



    // Weapon ----------------------------------------------------------------
    public void Shot()
    {
        // Check energy
        if (energy > SHOT_COST)
        {
            // Energy is charged on every call with enough energy, even when the cooldown blocks
            // the actual shot.
            energy -= SHOT_COST * Time.deltaTime;
            if (SC.System.controledObject == this)
            {
                (statusUI as FadeStatusUI).SetHealthEnergy(GetPercentHealth(), GetPercentEnergy());
            }

            if (shotTimer > SHOT_FREQUENCY)
            {
                weapon.Shot();

                // Sound
                AC.sound.Play(transform.position, "RocketShot");

                shotTimer = 0;
                // Recoil zeroes acceleration and applies an impulse opposite the facing. For
                // example, 1000 × 0.02 gives 20.
                acceleration = 0;

                rb2.AddForce(-transform.right * 1000.0f * (isRight ? 1.0f : -1.0f) * Time.fixedDeltaTime, ForceMode2D.Impulse);
                weaponParticle.Play();

                SC.System.mainCameraControl.SetShakeVector(weaponTransform.transform.right);
            }
        }
        else
        {
            Disable();
            if (SystemStatus.status.energy > 10.0f)
            {
                EmergencyTanking();
            }
        }
    }
    // -----------------------------------------------------------------------



    // Additional ------------------------------------------------------------
    public void FaceTo(bool right) 
    {
        isRight = right;

        // A 180° y turn of child 0 mirrors the body. FixedWheelMotion reads velocity in this
        // child's space.
        transform.GetChild(0).localRotation = Quaternion.Euler(0.0f, right ? 180.0f : 0.0f, 0.0f);
    }
    // -----------------------------------------------------------------------



    // Corourines ------------------------------------------------------------
    IEnumerator HidingWeapon()
    {
        // The flag guards against overlapping fades. Over 0.5 s, layer 0 rises to 1 as layer 1
        // falls to 0; at 0.25 s both weights are 0.5.
        hidingWeapon = true;

        float timer = 0;
        float duration = 0.5f;

        while (timer < duration)
        {
            timer += Time.deltaTime;

            animator.SetLayerWeight(0, timer / duration);
            animator.SetLayerWeight(1, 1.0f - timer / duration);

            yield return null;
        }

        // The weights are snapped to their final values because timer can overshoot duration on
        // the last frame.
        animator.SetLayerWeight(0, 1);
        animator.SetLayerWeight(1, 0);

        hidingWeapon = false;
    }
    // -----------------------------------------------------------------------
}
