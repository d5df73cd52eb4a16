/*
 * A drivable vehicle that moves around the body referenced by SC.System.elysiumT, spends energy to
 * drive and to fire a MagneticGun, and hands control to a newly spawned astronaut when it shuts
 * down. ElectroTankInput drives it by reading the public activeAnim value. Enable sets Waiting,
 * Activate sets Activating, and Activating moves to Idle once the animator plays its Idle clip.
 * After that, Accelerate, Brake, Aiming, Shot and HideWeapon are called every physics step. All
 * movement goes through one shared acceleration value that these methods raise, decay and clamp
 * before Accelerate applies it as a force.
 */
using UnityEngine;
using GeneralNameSpace;
public class ElectroTank : ControlableMachine
{
    /// <summary>
    /// ElectroTankInput picks its branch from this value; Enable, Disable, Activate, Activating,
    /// Accelerate and Idle write it.
    /// </summary>
    public GeneralNameSpace.AnimState activeAnim;
    private UnityEngine.Experimental.Rendering.Universal.Light2D ambientLight;
    /// <summary>
    /// Set by Aiming and cleared by HideWeapon; it picks the camera offset and lets Accelerate
    /// drive against the facing direction.
    /// </summary>
    private bool isAim;
    /// <summary>
    /// Force magnitude, kept between 0 and MAX_FORCE; accelerationSign supplies the direction.
    /// </summary>
    public float acceleration;
    private bool hidingWeapon;
    public Transform weaponTransform;
    private MagneticGun weapon;
    /// <summary>
    /// Seconds since the last shot, counted per frame in Update and compared with SHOT_FREQUENCY.
    /// </summary>
    private float shotTimer;
    private ParticleSystem weaponParticle;
    [Header("ELEMENTS")]
    public Transform[] wheels;
    public AudioSource engineSound;
    private const float MAX_FORCE = 1500f;
    private const float ACCELERATION = 1700f;
    private const float BRAKE_POWER = 1500f;
    private const float TANK = 600f;
    private const float SHOT_FREQUENCY = 2.1f;
    /// <summary>
    /// The direction the latest input asks for. accelerationSign takes it over only when the tank
    /// is nearly stopped, so pushing the other way first bleeds off acceleration instead of
    /// flipping the force.
    /// </summary>
    public int newAccelerationSign = 1;
    /// <summary>
    /// Multiplies the applied force: +1 pushes along transform.right, -1 against it.
    /// </summary>
    public int accelerationSign = 1;
    public string activeAnimState
    {
        get
        {
            // Name of the first clip playing on animator layer 0; Activating compares it with
            // "Idle".
            return animator.GetCurrentAnimatorClipInfo(0)[0].clip.name;
        }
    }
    /// <summary>
    /// True while FaceTo has turned the child 0 visuals by 180 degrees.
    /// </summary>
    public bool isRight { get; private set; }
    void Awake()
    {
        type = GeneralNameSpace.SpaceType.ElectroTank;
        rb2 = GetComponent<Rigidbody2D>();
        sprites = new System.Collections.Generic.List<SpriteRenderer>(GetComponentsInChildren<SpriteRenderer>());
        animator = GetComponent<Animator>();
        ambientLight = GetComponent<UnityEngine.Experimental.Rendering.Universal.Light2D>();
        // The light stays off until Activating sees the Idle clip.
        ambientLight.enabled = false;
        weapon = GetComponentInChildren<MagneticGun>();
        weaponParticle = transform.GetComponentInChildren<ParticleSystem>();
        statusUI = SC.System.uiController.uniStatus;
        health = fullHealth = 5000f;
        fullEnergy = TANK;
    }
    void Start()
    {
        // Runs in Start, after the Awake calls, before the gun is linked to this tank.
        weapon.SetWeapon(this);
    }
    void Update()
    {
        shotTimer += Time.deltaTime;
    }
    void FixedUpdate()
    {
        FixedRotateToElysium();
        FixedWheelMotion();
        if (SC.System.controledObject == this)
        {
            // While aiming, the camera shifts 4 units away from the side the mouse is on along
            // transform.right. Otherwise the shift grows with speed: 2 units/s gives 3, negative
            // when facing right, capped at 5. The y offset is always -3.
            if (isAim)
            {
                SC.System.mainCameraControl.SetDynamicOffset(new UnityEngine.Vector2(
                    UnityEngine.Vector2.Dot(transform.right, SC.System.MousePos() - (Vector2)transform.position) > 0 ? -4 : 4, -3));
            }
            else
            {
                SC.System.mainCameraControl.SetDynamicOffset(new UnityEngine.Vector2(
                    Mathf.Clamp(rb2.velocity.magnitude * 1.5f * (isRight ? -1 : 1), -5, 5), -3));
            }
        }
    }
    private void FixedRotateToElysium()
    {
        // Rotation is the direction toward Elysium plus 90 degrees, so transform.up points away
        // from it and transform.right runs along its surface, the axis Accelerate pushes on.
        Vector2 target = SC.System.elysiumT.transform.position - transform.position;
        float zAngle = Mathf.Atan2(target.y, target.x) * Mathf.Rad2Deg;
        rb2.SetRotation(zAngle + 90f);
    }
    private void FixedWheelMotion()
    {
        // Velocity direction in the flipped child 0 frame, so the wheel spin follows FaceTo. Spin
        // per step is the step time times speed times this factor times 100 degrees.
        float dot = rb2.transform.GetChild(0).InverseTransformDirection(rb2.velocity.normalized).x;
        for (int i = 0; i < wheels.Length; i++)
        {
            wheels[i].Rotate(0, 0, Time.fixedDeltaTime * Mathf.Abs(rb2.velocity.magnitude) * -dot * 100f);
        }
    }
    public override void GetDamage(SpaceDamage dmg, SpaceBody part)
    {
        if (!isDead)
        {
            health -= dmg.damage;
            // Death marks this machine's saved record inactive, spawns explosions, ejects the
            // pilot if this tank is controlled, then destroys the object and returns, skipping the
            // sparks and repair below.
            if (health <= 0)
            {
                isDead = true;
                SystemStatus.status.machinesData[dataIndex].isActive = false;
                SC.System.spawner.CreateExplosion(GeneralNameSpace.ExplosionType.Huge, transform.position);
                SC.System.spawner.CreatePartsExplosion(transform.position, 100, 0.4f);
                if (this == SC.System.controledObject)
                {
                    // Disable runs before Destroy so the astronaut is spawned and takes control.
                    Disable();
                    SC.System.uiController.BrokenGlassEffect();
                    SC.System.mainCameraControl.SetCameraShake(0.15f);
                }
                else
                {
                    SC.System.uiController.objectsUI[this].DisableObjectUI();
                }
                Destroy(gameObject);
                return;
            }
            else
            {
                if (SC.System.controledObject == this)
                {
                    ((statusUI as FadeStatusUI)).SetHealthEnergy(GetPercentHealth(), GetPercentEnergy());
                    SC.System.uiController.BrokenGlassEffect();
                    SC.System.mainCameraControl.SetCameraShake(0.15f);
                }
                else
                {
                    if (!SC.System.uiController.machineDialog.CheckMachine(this))
                    {
                        SC.System.uiController.objectsUI[this]?.UpdateObjectUI();
                    }
                }
            }
            SC.System.spawner.CreateExplosion(GeneralNameSpace.ExplosionType.Sparks, dmg.damagePoint);
            // An alien sender whose weapon is not anonymous becomes a Destroy task for the robot
            // AI.
            if (dmg.sender && SC.System.IsAlienType(dmg.sender.type) && !dmg.weapon.isAnonymous)
            {
                SC.System.robotsAI.RegisterNewTask(dmg.sender, GeneralNameSpace.AITaskType.Destroy);
            }
            // Under 20 percent, for example 900 of 5000, Repair is called after every hit.
            if (GetPercentHealth() < 0.2f)
            {
                Repair();
            }
        }
    }
    public override void AddEnergy(float value)
    {
        energy += value;
        // Energy cannot exceed fullEnergy, which Awake sets to TANK (600), or drop below 0.
        energy = Mathf.Clamp(energy, 0, fullEnergy);
        if (SC.System.controledObject == this)
        {
            ((statusUI as FadeStatusUI)).SetHealthEnergy(GetPercentHealth(), GetPercentEnergy());
        }
        else
        {
            SC.System.uiController.objectsUI[this]?.UpdateObjectUI();
        }
    }
    public override void Enable()
    {
        SC.System.RunElectroTank(this);
        activeAnim = GeneralNameSpace.AnimState.Waiting;
        // isReady stays false while driving; Disable sets it back two seconds after exit.
        isReady = false;
    }
    public void Disable()
    {
        acceleration = 0;
        activeAnim = GeneralNameSpace.AnimState.Waiting;
        // Clears a pending Activate trigger so a quick exit does not replay start-up, then drops
        // the movement bools and the aim layer.
        animator.ResetTrigger("Activate");
        animator.SetTrigger("Disactivate");
        animator.SetBool("Accelerate", false);
        animator.SetBool("Brake", false);
        animator.SetFloat("Aim", 0f);
        animator.SetLayerWeight(0, 1f);
        animator.SetLayerWeight(1, 0f);
        AC.sound.Play(transform.position, "MachineDeActivation", 1f);
        if (engineSound.isPlaying)
        {
            engineSound.Stop();
        }
        ambientLight.enabled = false;
        (statusUI as FadeStatusUI).FadeOutUI();
        // Spawns an astronaut at the tank and gives it control.
        SC.System.RunAstronaut(SC.System.spawner.CreateAstronaut(transform.position));
        this.CustomInvoke(() => { isReady = true; }, 2f);
    }
    public void Activate()
    {
        animator.SetTrigger("Activate");
        animator.SetFloat("Aim", 0f);
        activeAnim = GeneralNameSpace.AnimState.Activating;
        AC.sound.Play(transform.position, "MachineActivation", 1f);
        // The engine loop starts one second after activation, and only if it is not already
        // playing.
        this.CustomInvoke(() => { if (!engineSound.isPlaying) { engineSound.Play(); } }, 1f);
    }
    public void Activating()
    {
        // The input polls this every physics step while Activating.
        if (activeAnimState == "Idle")
        {
            activeAnim = GeneralNameSpace.AnimState.Idle;
            ambientLight.enabled = true;
        }
    }
    public void Accelerate(Vector2 move)
    {
        // Energy at or below 1 shuts the tank down, and EmergencyTanking runs if SystemStatus
        // energy is above 10.
        if (energy > 1)
        {
            // Input under 0.01 counts as released and decays acceleration.
            if (Mathf.Abs(move.x) > 0.01f)
            {
                energy -= MOVE_COST * Time.deltaTime;
                if ((SC.System.controledObject == this))
                {
                    ((statusUI as FadeStatusUI)).SetHealthEnergy(GetPercentHealth(), GetPercentEnergy());
                }
                // The input points the way the tank faces. With a 0.02 s step, a matching sign
                // adds 34 per step, about 44 steps from 0 to 1500. An opposing sign subtracts 6.8
                // per step until the tank is nearly stopped and the sign flips.
                if ((Mathf.Sign(move.x) > 0 ? 1 : 0) == (isRight ? 1 : 0))
                {
                    newAccelerationSign = move.x > 0 ? 1 : -1;
                    acceleration += newAccelerationSign == accelerationSign ? ACCELERATION * Time.fixedDeltaTime : -340 * Time.fixedDeltaTime;
                    if (rb2.velocity.magnitude < 0.1f)
                    {
                        accelerationSign = newAccelerationSign;
                    }
                    animator.SetBool("Accelerate", true);
                    activeAnim = GeneralNameSpace.AnimState.Moving;
                }
                else
                {
                    // Input against the facing: while aiming, the tank backs up without turning.
                    if (isAim)
                    {
                        newAccelerationSign = move.x > 0 ? 1 : -1;
                        acceleration += newAccelerationSign == accelerationSign ? ACCELERATION * Time.fixedDeltaTime : -340 * Time.fixedDeltaTime;
                        if (rb2.velocity.magnitude < 0.1f)
                        {
                            accelerationSign = newAccelerationSign;
                        }
                        animator.SetBool("Brake", true);
                        activeAnim = GeneralNameSpace.AnimState.Moving;
                    }
                    else
                    {
                        // When not aiming, the tank turns only once stopped; otherwise
                        // acceleration decays.
                        if (rb2.velocity.magnitude < 0.1f)
                        {
                            FaceTo(move.x > 0 ? true : false);
                        }
                        else
                        {
                            acceleration -= 340 * Time.fixedDeltaTime;
                        }
                    }
                }
            }
            else
            {
                animator.SetBool("Accelerate", false);
                animator.SetBool("Brake", false);
                acceleration -= 340 * Time.fixedDeltaTime;
                activeAnim = GeneralNameSpace.AnimState.Idle;
            }
        }
        else
        {
            Disable();
            if (SystemStatus.status.energy > 10)
            {
                EmergencyTanking();
            }
        }
        // The clamp stops decay below zero; the force is scaled by fixedDeltaTime to match the
        // call from FixedUpdate.
        acceleration = Mathf.Clamp(acceleration, 0f, MAX_FORCE);
        rb2.AddForce(transform.right * acceleration * accelerationSign * Time.fixedDeltaTime);
        // Pitch runs from 0.7 to 0.8; an axis value of 1 gives the full 0.1.
        engineSound.pitch = 0.7f + Mathf.Clamp(Mathf.Abs(move.x) / 10f, 0, 0.1f);
    }
    public void Brake(Vector2 move, bool brake)
    {
        if (brake)
        {
            // Braking acts only while moving and removes 30 per 0.02 s step; the animation choice
            // uses the same facing test as Accelerate.
            if (rb2.velocity.magnitude > 0.1f)
            {
                if ((Mathf.Sign(move.x) > 0 ? 1 : 0) == (isRight ? 1 : 0))
                {
                    animator.SetBool("Brake", true);
                }
                else
                {
                    animator.SetBool("Accelerate", true);
                }
                acceleration -= 1500 * Time.fixedDeltaTime;
                acceleration = Mathf.Clamp(acceleration, 0f, MAX_FORCE);
            }
        }
    }
    public void Idle()
    {
        animator.SetBool("Accelerate", false);
        animator.SetBool("Brake", false);
        activeAnim = GeneralNameSpace.AnimState.Idle;
    }
    public void Aiming(Vector2 target)
    {
        float dist = Vector2.Distance(weaponTransform.transform.position, target);
        isAim = true;
        // Targets within 3 units of the gun leave the previous aim unchanged.
        if (dist > 3f)
        {
            // For a target against transform.right, the tank faces left and the delta and angle
            // are reversed so the Aim value is mirrored for the flipped visuals.
            if (Vector3.Dot(transform.right, target - (Vector2)transform.position) < 0)
            {
                Vector2 delta = weaponTransform.transform.position - (Vector3)target;
                float angle = -Mathf.DeltaAngle(Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg, transform.rotation.eulerAngles.z);
                FaceTo(false);
                // Layer 1 carries the aim pose; full weight shows it.
                animator.SetLayerWeight(0, 1f);
                animator.SetLayerWeight(1, 1f);
                animator.SetFloat("Aim", angle);
            }
            else
            {
                Vector2 delta = target - (Vector2)weaponTransform.transform.position;
                // Signed shortest difference between the target direction and the body rotation.
                float angle = Mathf.DeltaAngle(Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg, transform.rotation.eulerAngles.z);
                FaceTo(true);
                animator.SetLayerWeight(0, 1f);
                animator.SetLayerWeight(1, 1f);
                animator.SetFloat("Aim", angle);
            }
        }
    }
    public void HideWeapon()
    {
        // Starts a fade only if the aim layer is visible and no fade is running.
        if (!hidingWeapon && animator.GetLayerWeight(1) != 0.0F)
        {
            StartCoroutine(HideWeaponCo());
        }
        isAim = false;
    }
    public void Shot()
    {
        if (energy > SHOT_COST)
        {
            energy -= SHOT_COST * Time.deltaTime;
            if (SC.System.controledObject == this)
            {
                ((statusUI as FadeStatusUI)).SetHealthEnergy(GetPercentHealth(), GetPercentEnergy());
            }
            // Fires at most once per 2.1 s of frame time; input clears the click even when the
            // timer blocks it.
            if (shotTimer > SHOT_FREQUENCY)
            {
                weapon.Shot();
                animator.SetTrigger("Shot");
                AC.sound.Play(transform.position, "ElectroTankShot", 1f);
                shotTimer = 0;
                acceleration = 0f;
                // Recoil impulse opposite the facing is 500 times the fixed step, or 10 at 0.02 s.
                // Acceleration restarts from zero.
                rb2.AddForce(-transform.right * 500 * (isRight ? 1 : -1) * Time.fixedDeltaTime, ForceMode2D.Impulse);
                weaponParticle.Play();
                SC.System.mainCameraControl.SetShakeVector(weaponTransform.transform.right);
            }
        }
        else
        {
            Disable();
            if (SystemStatus.status.energy > 10)
            {
                EmergencyTanking();
            }
        }
    }
    public void FaceTo(bool right)
    {
        isRight = right;
        // Only child 0 is mirrored, so the rigidbody and transform.right keep their orientation.
        transform.GetChild(0).localRotation = Quaternion.Euler(0, right ? 180 : 0, 0);
    }
    System.Collections.IEnumerator HideWeaponCo()
    {
        // Cross-fades over 0.5 s, with layer 0 rising to 1 and layer 1 falling to 0. Exact values
        // are set after the loop because the last step can overshoot.
        hidingWeapon = true;
        float timer = 0;
        float duration = 0.5f;
        while (timer < duration)
        {
            timer += Time.deltaTime;
            animator.SetLayerWeight(0, timer / duration);
            animator.SetLayerWeight(1, 1 - (timer / duration));
            yield return null;
        }
        animator.SetLayerWeight(0, 1f);
        animator.SetLayerWeight(1, 0f);
        hidingWeapon = false;
    }
}
