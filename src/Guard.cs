/*
 * Implements a walking security robot the player can board. Awake caches its components and sets
 * the health and energy capacity, and FixedUpdate keeps the robot turned toward the elysium
 * transform; GuardInput calls the public STRATEGY methods according to activeAnim. Control runs
 * through Enable, which calls RunGuard and sets Waiting, then Activate, then Activating polled
 * until the animator reaches its Idle clip, and then Move, Aiming, Shot and HideWeapon. Disable
 * puts activeAnim back to Waiting and spawns an astronaut that takes over. Walking and firing both
 * drain energy, and running dry forces Disable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;
using GeneralNameSpace;

/* Security robot*/
public class Guard : ControlableMachine
{
    /// <summary>
    /// State that GuardInput switches on every physics step; only this class changes it.
    /// </summary>
    public AnimState activeAnim { get; private set; }
    /// <summary>
    /// Name of the first clip playing on animator layer 0; Activating compares it with "Idle" to
    /// learn when the start-up animation has ended.
    /// </summary>
    public string activeAnimState => animator.GetCurrentAnimatorClipInfo(0)[0].clip.name;
    public bool isGrounded { get; private set; }
    /// <summary>
    /// True when the robot faces right; Move uses it to pick the sign of the push along
    /// transform.right.
    /// </summary>
    public bool isRight { get; private set; }
    private RocketGun weapon;
    private ParticleSystem weaponParticle;
    private LineRenderer laser;
    private UnityEngine.Experimental.Rendering.Universal.Light2D ambientLight; 
    /// <summary>
    /// Set while HideWeaponGo runs, so HideWeapon never starts a second fade on top of it.
    /// </summary>
    private bool hidingWeapon;
    /// <summary>
    /// Seconds since the last rocket, grown in Update and reset by Shot.
    /// </summary>
    private float shotTimer;
    /// <summary>
    /// End of the laser line in the line renderer's own coordinates. The beam runs along negative
    /// x, so (-30, 0) is the full 30-unit range used when the ray hits nothing.
    /// </summary>
    private Vector2 laserEnd = new Vector2(-30, 0);

    private const float MOVE_SPEED = 1400;
    private const float TANK = 400;
    /// <summary>
    /// Minimum seconds between rockets; Shot fires only once shotTimer exceeds this value.
    /// </summary>
    private const float SHOT_FREQUENCY = 1;

    #region CORE
    private void Awake()
    {
        type = SpaceType.Guard;
        rb2 = GetComponent<Rigidbody2D>();
        animator = GetComponent<Animator>();
        collider = GetComponent<Collider2D>();

        sprites = new List<SpriteRenderer>(GetComponentsInChildren<SpriteRenderer>());

        laser = GetComponentInChildren<LineRenderer>();
        weapon = GetComponentInChildren<RocketGun>();
        weaponParticle = weapon.GetComponentInChildren<ParticleSystem>();
        ambientLight = GetComponentInChildren<UnityEngine.Experimental.Rendering.Universal.Light2D>();
        // The lamp stays off until Activating sees the Idle clip.
        ambientLight.enabled = false;

        statusUI = SC.System.uiController.uniStatus;
        // Energy capacity; AddEnergy clamps the stored energy to this value.
        fullEnergy = TANK;

        health = fullHealth = 3000;
        
    }

    private void Start()
    {
        // Start runs after every Awake, so the RocketGun receives this robot only once its
        // components are cached.
        weapon.SetWeapon(this);
    }

    private void FixedUpdate()
    {
        // Refreshed every physics step from contact between the collider and the ground layer.
        isGrounded = collider.IsTouchingLayers(SC.System.groundLayer);
        // Turning on every step keeps the feet pointed at the elysium transform wherever the robot
        // walks around it.
        FixedRotateToElysium();
    }

    private void Update()
    {
        // Counted with frame time in Update, while GuardInput calls Shot from FixedUpdate; the
        // cooldown therefore follows real elapsed time.
        shotTimer += Time.deltaTime;
    }

    /// <summary>
    /// Applies damage. A lethal hit destroys the robot. Any other hit refreshes the display, may
    /// order the robot AI to attack an alien sender, and starts Repair below a fifth of health. A
    /// dead robot ignores further hits.
    /// </summary>
    public override void GetDamage(SpaceDamage dmg, SpaceBody part)
    {
        if (isDead) return;
        health -= dmg.damage;
        if (health <= 0)
        {
            isDead = true;
            SC.System.spawner.CreateExplosion(ExplosionType.Huge, transform.position);
            SC.System.spawner.CreatePartsExplosion(transform.position, 50, 0.4f);
            // Marks this machine's saved entry as inactive before the object is destroyed.
            SystemStatus.status.machinesData[dataIndex].isActive = false;
            if (this == SC.System.controledObject)
            {
                // If the player was inside, Disable ejects an astronaut at this spot, so control
                // survives the destruction.
                Disable();
                SC.System.uiController.BrokenGlassEffect();
                SC.System.mainCameraControl.SetCameraShake(0.15f);
            }
            else
            {
                // Otherwise the floating world UI for this robot is closed and unregistered.
                SC.System.uiController.objectsUI[this].DisableObjectUI();
                SC.System.uiController.RemoveObjectUI(this);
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
                // The world UI is refreshed only when the machine dialog is not showing this
                // machine.
                SC.System.uiController.objectsUI[this]?.UpdateObjectUI();
            }
            SC.System.spawner.CreateExplosion(ExplosionType.Sparks, dmg.damagePoint);

            // Retaliation needs a sender of an alien type and a weapon not marked anonymous; the
            // robot AI then gets a Destroy task against that sender.
            if (dmg.sender && SC.System.IsAlienType(dmg.sender.type) && !dmg.weapon.isAnonymous)
            {
                SC.System.robotsAI.RegisterNewTask(dmg.sender, AITaskType.Destroy);
            }

            // A surviving robot below 0.2 of its health starts Repair.
            if (GetPercentHealth() < 0.2f)
            {
                Repair();
            }
        }
    }

    /// <summary>
    /// Adds energy, clamping the result to 0..fullEnergy: with 350 stored, adding 100 leaves 400.
    /// The controlling player's status bar, or else the world UI, is then refreshed.
    /// </summary>
    public override void AddEnergy(float value)
    {
        energy += value;
        energy = Mathf.Clamp(energy, 0, fullEnergy);

        if (SC.System.controledObject == this)
        {
            (statusUI as FadeStatusUI).SetHealthEnergy(GetPercentHealth(), GetPercentEnergy());
        }
        else
        {
            SC.System.uiController.objectsUI[this]?.UpdateObjectUI();
        }
    }

    private void FixedRotateToElysium()
    {
        // Takes the bearing from the robot to elysium; adding 90 degrees to its angle makes the
        // local up axis point straight away from elysium. Example: elysium directly below gives an
        // angle of -90 and a rotation of 0, so the robot stands upright.
        Vector2 direction = SC.System.elysiumT.transform.position - transform.position;
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        rb2.SetRotation(angle + 90);
    }

    /// <summary>
    /// Shows or hides the aiming laser. When on, it raycasts up to 30 units along the laser's
    /// negative right axis against laserLayer and stretches the line to the hit point. Example: a
    /// hit 12 units away gives an end of (-12, 0).
    /// </summary>
    private void Laser(bool on)
    {
        laser.enabled = on;
        if (on)
        {
            RaycastHit2D hit = Physics2D.Raycast(laser.transform.position, -laser.transform.right, 30, SC.System.laserLayer);
            if (hit.collider != null)
            {
                laserEnd = new Vector2(-(hit.point - (Vector2)laser.transform.position).magnitude, 0);
            }
            else
            {
                laserEnd = new Vector2(-30, 0);
            }
            laser.SetPosition(0, Vector2.zero);
            laser.SetPosition(1, laserEnd);
        }
    }
    #endregion

    #region STRATEGY
    /// <summary>
    /// Calls RunGuard and sets Waiting, so GuardInput waits for a key press before starting
    /// activation.
    /// </summary>
    public override void Enable()
    {
        SC.System.RunGuard(this);
        activeAnim = AnimState.Waiting;
    }

    public void Disable()
    {
        // Going back to Waiting means GuardInput reacts only to a fresh key press. A pending
        // Activate trigger is cleared so the animator cannot consume it after Disactivate.
        activeAnim = AnimState.Waiting;
        animator.ResetTrigger("Activate");
        animator.SetTrigger("Disactivate");
        animator.SetBool("Move", false);
        AC.sound.Play(transform.position, "MachineDeActivation", 1);
        HideWeapon();
        // Spawns an astronaut at the robot's position and runs it, which moves control away from
        // this robot.
        SC.System.RunAstronaut(SC.System.spawner.CreateAstronaut(transform.position));
        (statusUI as FadeStatusUI).FadeOutUI();
        ambientLight.enabled = false;
        // isReady becomes true only through CustomInvoke, with a delay argument of 2.
        this.CustomInvoke(() => { isReady = true; }, 2);
    }

    public void Activate()
    {
        animator.SetTrigger("Activate");
        // The Activating state makes GuardInput poll Activating on every physics step until the
        // animation finishes.
        activeAnim = AnimState.Activating;
        SC.System.uiController.objectsUI[this].DisableObjectUI();
        AC.sound.Play(transform.position, "MachineActivation", 1);
    }

    public void Activating()
    {
        // Control starts only once layer 0 is playing the Idle clip; the lamp turns on at the same
        // moment.
        if (activeAnimState == "Idle")
        {
            activeAnim = AnimState.Idle;
            ambientLight.enabled = true;
        }
    }

    /// <summary>
    /// While energy is above 1, spends MOVE_COST per second, turns toward the sign of the input and
    /// pushes with a fixed force of MOVE_SPEED scaled by the physics step. The size of move.x does
    /// not change the force. With energy at or below 1 the robot is disabled, and EmergencyTanking
    /// runs when the shared energy store holds more than 10.
    /// </summary>
    public void Move(Vector2 move, float percent = 1)
    {
        if (energy > 1)
        {
            energy -= MOVE_COST * Time.deltaTime;
            if (SC.System.controledObject == this)
            {
                (statusUI as FadeStatusUI).SetHealthEnergy(GetPercentHealth(), GetPercentEnergy());
            }
            // Zero input keeps the current facing.
            if (move.x != 0 )
            {
                FaceTo(move.x > 0 ? true : false);
            }

            animator.SetBool("Move", true);
            animator.SetFloat("Right", move.x);
            rb2.AddForce(transform.right * ((isRight) ? 1 : -1) * MOVE_SPEED * Time.fixedDeltaTime, ForceMode2D.Force);
            activeAnim = AnimState.Moving;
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
    
    public void Idle()
    {
        animator.SetBool("Move", false);
        activeAnim = AnimState.Idle;
    }
    
    /// <summary>
    /// Turns on the laser. For targets more than 1.5 units from the gun, it faces the target's side
    /// and sends the gun angle, relative to the body rotation, to the Aim parameter. A target
    /// behind the body uses the reversed vector and a negated angle, so the mirrored sprite gets
    /// the same value: with body rotation 0 and the gun at the origin, targets at 45 degrees
    /// up-right and 45 degrees up-left both give Aim -45.
    /// </summary>
    public void Aiming(Vector2 target)
    {
        Laser(true);
        if (Vector2.Distance(weapon.transform.position, target) > 1.5f)
        {
            float finalAngle;
            if (Vector3.Dot(transform.right, target - (Vector2)transform.position) < 0)
            {
                Vector2 direction = (Vector2)weapon.transform.position - target;
                finalAngle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
                finalAngle = -Mathf.DeltaAngle(finalAngle, transform.rotation.eulerAngles.z);
                FaceTo(false);
            }
            else
            {
                Vector2 direction = target - (Vector2)weapon.transform.position;
                finalAngle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
                finalAngle = Mathf.DeltaAngle(finalAngle, transform.rotation.eulerAngles.z);
                FaceTo(true);
            }

            // Full weight on both layers shows the weapon layer at once; HideWeaponGo fades it out
            // again.
            animator.SetLayerWeight(0, 1);
            animator.SetLayerWeight(1, 1);

            animator.SetFloat("Aim", finalAngle);
        }
    }

    /// <summary>
    /// Turns the laser off, and starts the fade only if the weapon layer is visible and no fade is
    /// already running.
    /// </summary>
    public void HideWeapon()
    {
        Laser(false);
        if (!hidingWeapon && animator.GetLayerWeight(1) != 0)
        {
            StartCoroutine(HideWeaponGo());
        }
    }
    
    /// <summary>
    /// Mirrors the art by turning the third-level child 180 degrees about Y when facing right, and
    /// 0 when facing left.
    /// </summary>
    public void FaceTo(bool right)
    {
        isRight = right;
        transform.GetChild(0).GetChild(0).GetChild(0).localRotation = Quaternion.Euler(0, (right) ? 180: 0, 0);
    }

    /// <summary>
    /// Charges SHOT_COST scaled by frame time whenever energy exceeds SHOT_COST, even when the
    /// cooldown then blocks the rocket. The rocket, sound, animation, muzzle particles and camera
    /// kick happen only after more than one second has passed since the last shot. Without enough
    /// energy the robot is disabled, as in Move.
    /// </summary>
    public void Shot()
    {
        if (energy > SHOT_COST)
        {
            energy -= SHOT_COST * Time.deltaTime;
            if (SC.System.controledObject == this)
            {
                (statusUI as FadeStatusUI).SetHealthEnergy(GetPercentHealth(), GetPercentEnergy());
            }

            if (shotTimer > SHOT_FREQUENCY)
            {
                AC.sound.Play(transform.position, "RocketShot", 1);
                weapon.Shot();
                animator.SetTrigger("Shot");
                shotTimer = 0;
                weaponParticle.Play();
                // Camera shake follows the gun's right axis, which is the direction of the shot.
                SC.System.mainCameraControl.SetShakeVector(weapon.transform.right);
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

    public void WalkSound()
    {
        AC.sound.Play(transform.position, "WalkerWalk", 1);
    }
    #endregion

    /// <summary>
    /// Blends the animator layers over 0.5 s from the weapon layer back to the base layer; at 0.25
    /// s both layers weigh 0.5. The last lines set exactly 1 and 0 because the final step can
    /// overshoot the duration.
    /// </summary>
    private IEnumerator HideWeaponGo()
    {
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
}
