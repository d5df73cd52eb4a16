/*
 * A machine the player can board that hovers near the planet surface on spinning wings, steers,
 * and fires a laser. Each physics step detects landing and applies camera shake on touchdown while
 * controlled. The same step tilts the body upright against the planet plus a steering angle, spins
 * the wings, and shifts the camera by altitude. LateUpdate extends or retracts the legs by
 * altitude. Steer, Engine, Aiming, HideWeapon and Shot are called from outside and use energy.
 * Running dry on the ground disables the machine and spawns an astronaut at its position. Damage
 * updates the UI, reports alien attackers to the robot AI, and triggers repair below 20% health.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;
using GeneralNameSpace;

public class Dragonfly : ControlableMachine
{
    private Light2D ambientLight;

    private bool isAim;
    private bool isEngineOn;
    private bool hidingWeapon;

    private float wingsSpeed;

    private float steeringAngle;
    private float targetSteeringAngle;

    private LaserGun weapon;
    private float shotTimer;
    private ParticleSystem weaponParticle;

    public AnimState activeAnim { get; private set; }

    public string activeAnimState { get { return animator.GetCurrentAnimatorClipInfo(0)[0].clip.name; } }
    public bool isGrounded { get; private set; }

    [Header("ELEMENTS")]
    public Transform weaponTransform;
    public AudioSource engineSound;
    public Transform[] wings;

    private const float TANK = 800f;
    private const float STEER = 5000f;
    private const float ENGINE_POWER = 6500f;
    private const float SHOT_FREQUENCY = 0.5f;

    private void Awake()
    {
        type = SpaceType.Dragonfly;
        rb2 = GetComponent<Rigidbody2D>();
        sprites = new List<SpriteRenderer>(GetComponentsInChildren<SpriteRenderer>());

        animator = GetComponent<Animator>();

        // Layer 1 is the aim layer, raised by Aiming and faded by HideWeapon, so the weapon starts
        // hidden.
        animator.SetLayerWeight(0, 1f);
        animator.SetLayerWeight(1, 0f);
        animator.SetLayerWeight(2, 1f);

        ambientLight = GetComponent<Light2D>();
        // The light stays off until Activating sees the "Landed" clip.
        ambientLight.enabled = false;
        collider = GetComponent<Collider2D>();

        weapon = GetComponentInChildren<LaserGun>();
        weaponParticle = transform.GetComponentInChildren<ParticleSystem>();

        statusUI = SC.System.uiController.uniStatus;

        health = fullHealth = 3000f;
        fullEnergy = TANK;
    }

    private void Start()
    {
        weapon.SetWeapon(this);

        animator.SetBool("LegsOn", true);
        animator.SetBool("LegsHalf", true);
    }

    private void Update()
    {
        shotTimer += Time.deltaTime;
    }

    private void FixedUpdate()
    {
        if (collider.IsTouchingLayers(SC.System.groundLayer))
        {
            if (SC.System.controledObject == this)
            {
                // Shake only on the step that goes from airborne to grounded, and only while the
                // player controls this machine.
                if (!isGrounded)
                {
                    SC.System.mainCameraControl.SetCameraShake(0.15f);
                }
            }

            isGrounded = true;

        }
        else
        {
            isGrounded = false;
        }

        animator.SetBool("Grounded", isGrounded);

        FixedRotateToElysium();
        Wings();

        if (SC.System.controledObject == this)
        { 
            // The camera y offset is altitude - 3 clamped to [-3, 4]. Example: altitude 5 gives 2,
            // altitude 10 gives 4, altitude 0.5 gives -2.5.
            SC.System.mainCameraControl.SetDynamicOffset(new Vector2(0f, Mathf.Clamp(SC.System.elysium.DistanceToSurface(this.transform) - 3f, -3, 4f)));
        }
    }

    private void LateUpdate()
    {
        AutoLegs();       
    }

    private void FixedRotateToElysium()
    {
        // Inside FixedUpdate, Time.deltaTime equals the fixed step, so the tilt moves at 10
        // degrees per second. Example: going from 0 to a target of -10 takes one second.
        steeringAngle = Mathf.MoveTowards(steeringAngle, targetSteeringAngle, 10f * Time.deltaTime);

        Vector2 toElysium = SC.System.elysiumT.transform.position - transform.position;
        float angle = Mathf.Atan2(toElysium.y, toElysium.x) * Mathf.Rad2Deg;

        // Same upright rule as the planet-facing rotation (direction to centre + 90), plus the
        // current steering tilt.
        rb2.SetRotation(angle + 90f + steeringAngle);
    }

    public override void GetDamage(SpaceDamage dmg, SpaceBody part)
    {
        if (!isDead)
        {
            health -= dmg.damage;


            if (health <= 0f)
            {
                isDead = true;
                // Marks this machine's saved entry as inactive, so the destroyed machine is no
                // longer treated as active.
                SystemStatus.status.machinesData[dataIndex].isActive = false;

                SC.System.spawner.CreateExplosion(ExplosionType.Huge, transform.position);
                SC.System.spawner.CreatePartsExplosion(transform.position, 100, 0.4f);

                // When the player is inside, Disable ejects an astronaut and hands control to it;
                // otherwise only the machine's world UI entry is hidden.
                if(SC.System.controledObject == this)
                {
                    Disable();
                    SC.System.uiController.BrokenGlassEffect();
                    SC.System.mainCameraControl.SetCameraShake(0.15f);
                }
                else
                {
                    SC.System.uiController.objectsUI[this].DisableObjectUI();
                }

                Destroy(gameObject);
            }
            else
            {
                if (SC.System.controledObject == this)
                {
                    (statusUI as FadeStatusUI).SetHealthEnergy(GetPercentHealth(), GetPercentEnergy());
                    SC.System.uiController.BrokenGlassEffect();
                    SC.System.mainCameraControl.SetCameraShake(0.15f);
                }
                else if (!SC.System.uiController.machineDialog.CheckMachine(this))
                {
                    SC.System.uiController.objectsUI[this]?.UpdateObjectUI();
                }

                SC.System.spawner.CreateExplosion(ExplosionType.Sparks, dmg.damagePoint);

                // Only attackers of an alien type whose weapon is not anonymous are handed to the
                // robot AI as Destroy targets.
                if (dmg.sender && SC.System.IsAlienType(dmg.sender.type) && !dmg.weapon.isAnonymous)
                {
                    SC.System.robotsAI.RegisterNewTask(dmg.sender, AITaskType.Destroy);
                }

                // Try repairing
                if (GetPercentHealth() < 0.2f)
                {
                    Repair();
                }

            }
        }
    }

    public override void AddEnergy(float value)
    {
        energy += value;
        // Energy is kept within [0, fullEnergy] whatever value is added.
        energy = Mathf.Clamp(energy, 0f, fullEnergy);

        if (SC.System.controledObject == this)
        {
            (statusUI as FadeStatusUI).SetHealthEnergy(GetPercentHealth(), GetPercentEnergy());
        }
        else
        {
            SC.System.uiController.objectsUI[this]?.UpdateObjectUI();
        }
    }

    public override void Enable()
    {
        SC.System.RunDragonfly(this);
        activeAnim = AnimState.Waiting;
        // isReady stays false until the callback that Disable schedules 2 seconds after
        // dismounting.
        isReady = false;
    }

    public void Disable()
    {
        activeAnim = AnimState.Waiting;
        animator.ResetTrigger("Activate");
        animator.SetTrigger("Disactivate");
        animator.SetFloat("Aim", 0f);
        animator.SetLayerWeight(0, 1f);
        animator.SetLayerWeight(1, 0f);

        AC.sound.Play(transform.position, "MachineDeActivation", 1f);
        if (engineSound.isPlaying)
        {
            engineSound.Stop();
        }
        isEngineOn = false;
        ambientLight.enabled = false;
        (statusUI as FadeStatusUI).FadeOutUI();
        // The new astronaut spawns at the machine's position and takes control at once.
        SC.System.RunAstronaut(SC.System.spawner.CreateAstronaut(transform.position));
        this.CustomInvoke(() => { isReady = true; }, 2f);
    }

    public void Activate()
    {
        animator.SetTrigger("Activate");
        animator.SetFloat("Aim", 0f);
        activeAnim = AnimState.Activating;
        isEngineOn = true;
        AC.sound.Play(transform.position, "MachineActivation", 1f);
        // The engine loop starts a second after activation unless it is already playing.
        this.CustomInvoke(() => 
        { 
            if (!(engineSound.isPlaying))
            {
                engineSound.Play();
            }
        }, 1f);
    }

    public void Activating()
    {
        // Meant to be polled; the machine becomes Idle and lights up once the animator is playing
        // the clip named "Landed".
        if (activeAnimState == "Landed")
        {
            activeAnim = AnimState.Idle;
            ambientLight.enabled = true;
        }
    }

    public void Steer(float move)
    {
        if (!isGrounded)
        {
            rb2.AddForce(transform.right * move * STEER * Time.fixedDeltaTime);
            // The body tilts against the input by up to 10 degrees. Example: move 1 gives -10. On
            // the ground no force is applied and the tilt returns to 0.
            targetSteeringAngle = 10f * -move;
        }
        else
        {
            targetSteeringAngle = 0f;
        }

    }

    public void Engine(float power)
    {
        if (energy > 10f)
        {
            // Upward thrust works only below 15 units of altitude, which caps how high the machine
            // can climb.
            if (power > 0.1 && SC.System.elysium.DistanceToSurface(this.transform) < 15f)
            {
                animator.SetBool("Up", true);
                animator.SetBool("Down", false);
                rb2.AddForce(transform.up * ENGINE_POWER * Time.fixedDeltaTime);
            }
            else if (power < -0.1)
            {
                animator.SetBool("Up", false);
                animator.SetBool("Down", true);
                // Downward thrust is half the strength of upward thrust.
                rb2.AddForce(transform.up * 0.5f * -ENGINE_POWER * Time.fixedDeltaTime);
            }
            else
            {
                animator.SetBool("Up", false);
                animator.SetBool("Down", false);
            }
            // Energy drains whenever energy is above 10, even with no thrust input.
            energy -= MOVE_COST * Time.deltaTime;
        }
        else
        {
            animator.SetBool("Up", false);
            animator.SetBool("Down", false);
            // Out of energy: a grounded machine ejects its pilot. Emergency tanking is tried
            // whenever the station's shared energy exceeds 10.
            if (isGrounded)
            {
                Disable();
            }

            if (SystemStatus.status.energy > 10f)
            {
                EmergencyTanking();
            }
        }


        // Pitch is 0.8 plus |power| / 6, capped at 0.125. Example: power 0.5 gives 0.883, and
        // power 1 reaches the cap at 0.925.
        engineSound.pitch = 0.8f + Mathf.Clamp(Mathf.Abs(power) / 6f, 0f, 0.125f);
    }

    public void Wings()
    {
        // Wing speed ramps by 500 degrees per second each second, up to 2000, so full speed takes
        // 4 seconds; it ramps down the same way with the engine off.
        wingsSpeed += isEngineOn ? 500f * Time.deltaTime : 500f * -Time.deltaTime;
        wingsSpeed = Mathf.Clamp(wingsSpeed, 0, 2000f);

        wings[0].Rotate(0f, 0f, wingsSpeed * Time.deltaTime);
        // The two wings spin in opposite directions.
        wings[1].Rotate(0f, 0f, -wingsSpeed * Time.deltaTime);
    }

    public void Aiming(Vector2 target)
    {
        float distance = Vector2.Distance(weaponTransform.transform.position, target);

        isAim = true;

        // Targets within 2 units of the weapon only set isAim; the aim pose and cursor are left
        // unchanged.
        if (distance > 2f)
        {
            SC.System.uiController.cursor.UpdateMode(2);

            Vector2 direction = target - (Vector2)weapon.transform.position;
            float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;

            // This is body rotation minus aim direction, a value in (-180, 180].
            angle = Mathf.DeltaAngle(angle, transform.rotation.eulerAngles.z);

            animator.SetLayerWeight(1, 1f);

            angle -= Mathf.CeilToInt(angle / 360f) * 360f;
            // Maps the value into [0, 360). Example: -30 stays -30 after the ceil step (ceil of
            // -0.08 is 0) and becomes 330. A value of 120 has 360 subtracted and then added back.
            angle += angle < 0f ? 360f : 0f;

            animator.SetFloat("Aim", angle);
        }
    }

    public void HideWeapon()
    { 
        // The fade starts only if no fade is running and the aim layer is visible, so repeated
        // calls don't stack coroutines.
        if (!hidingWeapon && animator.GetLayerWeight(1) != 0f)
        {
            StartCoroutine(HideWeaponCoroutine());
        }

        isAim = false;
    }

    private IEnumerator HideWeaponCoroutine()
    {
        hidingWeapon = true;

        float timer = 0f;
        float duration = 0.5f;

        while (timer < duration)
        {
            timer += Time.deltaTime;

            // Fades the aim layer linearly from full to zero over 0.5 seconds, one step per frame.
            animator.SetLayerWeight(1, 1f - timer / duration);

            yield return null;
        }

        animator.SetLayerWeight(1, 0f);

        hidingWeapon = false;
    }

    public void Shot()
    {
        if (energy > SHOT_COST)
        {
            if (!isGrounded)
            {
                // Energy drains on every call while airborne, even when the 0.5-second cooldown
                // blocks the actual shot.
                energy -= SHOT_COST * Time.deltaTime;

                if (SC.System.controledObject == this)
                {
                    (statusUI as FadeStatusUI).SetHealthEnergy(GetPercentHealth(), GetPercentEnergy());
                }

                if (shotTimer > SHOT_FREQUENCY)
                {
                    weapon.Shot();
                    animator.SetTrigger("Shot");
                    AC.sound.Play(transform.position, "HeavyCarabineShot", 1f);
                    shotTimer = 0f;

                    weaponParticle.Play();

                    // Shakes the camera along the weapon's up direction.
                    SC.System.mainCameraControl.SetShakeVector(weaponTransform.transform.up);
                }
            }
        }
        else
        {
            if (isGrounded)
            {
                Disable();
            }

            if (SystemStatus.status.energy > 10f)
            {
                EmergencyTanking();
            }
        }
    }

    public void AutoLegs()
    {
        float distance = SC.System.elysium.DistanceToSurface(this.transform);

        // Below 2.5 units the legs extend fully and the tilt is pulled to 0 at 20 degrees per
        // second. Between 2.5 and 3 units they are half out. Above 3 units they retract.
        if (distance < 2.5f)
        {
            animator.SetBool("LegsOn", true);
            animator.SetBool("LegsHalf", true);
           
            targetSteeringAngle = 0f;
            steeringAngle = Mathf.MoveTowards(steeringAngle, targetSteeringAngle, 20f * Time.deltaTime);
        }
        else if (distance < 3f)
        {
            animator.SetBool("LegsOn", false);
            animator.SetBool("LegsHalf", true);
        }
        else
        {
            animator.SetBool("LegsOn", false);
            animator.SetBool("LegsHalf", false);
        }
    }
}
