/*
 * Runs a walking combat machine that the player can pilot. Awake finds its parts among the child
 * objects, and each physics step turns the body so its feet point at the centre of elysiumT.
 * ArachnidInput moves it through the activeAnim states each FixedUpdate: Waiting, then Activate,
 * then Activating until the Idle clip plays, then Idle or Moving. Walking and shooting use energy,
 * and damage lowers health. Running out of energy, or the player leaving, calls Disable, which
 * spawns an astronaut and gives control to it. Dying destroys the object and passes control on the
 * same way if it was the controlled object.
 */
using System.Collections;
using System.Collections.Generic;
using GeneralNameSpace;
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;

public class Arachnid : ControlableMachine {
    const float MOVE_SPEED = 1600f;
    public AnimState activeAnim { get; private set; }
    /// <summary>
    /// Reads the name of the first clip playing on animator layer 0. Activating compares it with
    /// "Idle" to tell when the activation animation has finished. At least one clip must be
    /// playing, or the array index throws.
    /// </summary>
    public string activeAnimState { get { return animator.GetCurrentAnimatorClipInfo(0)[0].clip.name; } }


    Transform appearance;
    LaserGun weapon;
    ParticleSystem weaponParticle;
    LineRenderer laser;
    Light2D ambientLight;
    /// <summary>
    /// Energy capacity. Awake assigns it to fullEnergy.
    /// </summary>
    const float TANK = 300;
    /// <summary>
    /// Minimum seconds between shots. ArachnidInput checks its own timer against this value before
    /// it shows the laser or fires.
    /// </summary>
    public const float SHOT_FREQUENCY = 0.5f;
    /// <summary>
    /// Stops HideWeapon from starting a second fade while one is still running.
    /// </summary>
    bool hidingWeapon;
    public bool isGrounded { get; private set; }


    /// <summary>
    /// Every reference below comes from this object or its children, so the prefab must have its
    /// appearance as child 0. The LaserGun must hold a ParticleSystem and a LineRenderer, and a
    /// Light2D must be present. The light stays off until activation finishes.
    /// </summary>
    private void Awake() {
        type = SpaceType.Arachnid;
        rb2 = GetComponent<Rigidbody2D>();
        appearance = transform.GetChild(0);
        animator = GetComponent<Animator>();
        collider = GetComponent<Collider2D>();
        sprites = new List<SpriteRenderer>(appearance.GetComponentsInChildren<SpriteRenderer>());
        weapon = GetComponentInChildren<LaserGun>();
        weaponParticle = weapon.GetComponentInChildren<ParticleSystem>();
        laser = weapon.GetComponentInChildren<LineRenderer>();
        ambientLight = GetComponentInChildren<Light2D>();
        ambientLight.enabled = false;

        statusUI = SC.System.uiController.uniStatus;

        health = fullHealth = 1000;
        fullEnergy = TANK;
    }

    private void Start() {
        weapon.SetWeapon(this);
    }

    private void FixedUpdate() {
        // Updated every physics step. Move applies force only when this is true.
        isGrounded = collider.IsTouchingLayers(SC.System.groundLayer);
        FixedRotateToElysium();
    }

    /// <summary>
    /// Calls made after death do nothing. A lethal hit explodes the machine and destroys it, then
    /// returns early, so the sparks, AI task and repair below run only for hits it survives. If it
    /// was the controlled object, Disable first hands control to a new astronaut. Otherwise its
    /// floating object UI is switched off.
    /// </summary>
    public override void GetDamage(SpaceDamage dmg, SpaceBody part) {
        if (!isDead) {
            health -= dmg.damage;
            if (health <= 0) {
                isDead = true;
                SystemStatus.status.machinesData[dataIndex].isActive = false;
                SC.System.spawner.CreateExplosion(ExplosionType.Normal, transform.position);
                SC.System.spawner.CreatePartsExplosion(transform.position, 25, 0.2f);
                if (this == SC.System.controledObject) {
                    Disable();
                    SC.System.uiController.BrokenGlassEffect();
                    SC.System.mainCameraControl.SetCameraShake(0.15f);
                }
                else {
                    SC.System.uiController.objectsUI[this].DisableObjectUI();
                }

                Destroy(gameObject);
                return;
            }
            else {
                if (SC.System.controledObject == this) {
                    ((FadeStatusUI)statusUI).SetHealthEnergy((GetPercentHealth()), GetPercentEnergy());
                    SC.System.uiController.BrokenGlassEffect();
                    SC.System.mainCameraControl.SetCameraShake(0.15f);
                }
                else {
                    if (!SC.System.uiController.machineDialog.CheckMachine(this)) {
                        SC.System.uiController.objectsUI[this]?.UpdateObjectUI();
                    }
                }
            }

            SC.System.spawner.CreateExplosion(ExplosionType.Sparks, dmg.damagePoint);
            // The sender is checked for null first, so dmg.weapon is read only when an alien
            // sender exists. A hit from a non-anonymous alien weapon registers a Destroy task
            // against that alien.
            if (dmg.sender && SC.System.IsAlienType(dmg.sender.type) && !dmg.weapon.isAnonymous) {
                SC.System.robotsAI.RegisterNewTask(dmg.sender, AITaskType.Destroy);
            }
            // For example, health 150 of 1000 gives 0.15, which is below 0.2, so Repair is called.
            if (GetPercentHealth() < 0.2f) {
                Repair();
            }
        }
    }

    /// <summary>
    /// The total is clamped to the range 0 to fullEnergy. For example, 280 plus 50 gives 300 with
    /// TANK set to 300. A negative value can drain energy down to 0 but no lower.
    /// </summary>
    public override void AddEnergy(float value) {
        energy += value;
        energy = Mathf.Clamp(energy, 0, fullEnergy);
        if (SC.System.controledObject == this) {
            ((FadeStatusUI)statusUI).SetHealthEnergy((GetPercentHealth()), GetPercentEnergy());
        }
        else {
            SC.System.uiController.objectsUI[this]?.UpdateObjectUI();
        }
    }

    /// <summary>
    /// A rotation of the direction angle plus 90 makes local up point away from elysiumT. For
    /// example, directly above the centre the direction is (0,-1), the angle is -90 and the
    /// rotation is 0, so the body stands upright.
    /// </summary>
    void FixedRotateToElysium() {
        Vector2 dir = SC.System.elysiumT.transform.position - appearance.position;
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        rb2.SetRotation(angle+90);
    }

    /// <summary>
    /// Setting Waiting makes ArachnidInput wait for a key press before it calls Activate.
    /// </summary>
    public override void Enable() {
        SC.System.RunArachnid(this);
        activeAnim = AnimState.Waiting;
    }
    /// <summary>
    /// The Activate trigger is reset so that one still pending cannot fire after Disactivate. The
    /// body is stopped and the weapon, laser and light are switched off before control moves to a
    /// newly spawned astronaut.
    /// </summary>
    public void Disable() {
        activeAnim = AnimState.Waiting;
        animator.ResetTrigger("Activate");
        animator.SetTrigger("Disactivate");
        HideWeapon();
        rb2.velocity = Vector2.zero;
        animator.SetBool("Move", false);
        SC.System.RunAstronaut(SC.System.spawner.CreateAstronaut(transform.position));
        ((FadeStatusUI)statusUI).FadeOutUI();
        AC.sound.Play(transform.position, "MachineDeActivation", 1);
        ambientLight.enabled = false;
        Laser(false);
        this.CustomInvoke(() => { isReady = true; }, 2);
    }

    public void Activate() {
        AC.sound.Play(transform.position, "MachineActivation", 1);
        animator.SetTrigger("Activate");
        activeAnim = AnimState.Activating;
    }

    /// <summary>
    /// Polled every physics step while the state is Activating. It switches to Idle only once the
    /// animator has reached the Idle clip.
    /// </summary>
    public void Activating() {
        if (activeAnimState == "Idle") {
            activeAnim = AnimState.Idle;
            ambientLight.enabled = true;
        }
    }

    public void Idle() {
        rb2.velocity = Vector2.zero;
        animator.SetBool("Move", false);
        activeAnim = AnimState.Idle;
    }

    /// <summary>
    /// Only the sign of move.x sets the push, so axis values of 0.3 and 1 give the same force. With
    /// a 0.02 s fixed step that force is 1600 × 0.02 = 32 per step along appearance.right.
    /// Time.deltaTime equals the fixed step inside FixedUpdate.
    /// </summary>
    public void Move(Vector2 move) {
        if (energy > 1) {
            energy -= MOVE_COST * Time.deltaTime;
            if (SC.System.controledObject == this) {
                ((FadeStatusUI)statusUI).SetHealthEnergy((GetPercentHealth()), GetPercentEnergy());
            }

            if (isGrounded) {
                animator.SetFloat("Right", move.x);
                animator.SetBool("Move", true);
                rb2.AddForce(Mathf.Sign(move.x) * appearance.right * MOVE_SPEED * Time.fixedDeltaTime, ForceMode2D.Force);
                activeAnim = AnimState.Moving;
                // Random.Range with two ints excludes the maximum, so it returns 0 to 99. Only 96
                // to 99 pass, which is a 4% chance per step of dust one unit below along the
                // body's down axis.
                if (collider.IsTouchingLayers(SC.System.groundLayer) && Random.Range(0, 100) > 95) {
                    SC.System.elysium.Dust(transform.position - transform.rotation * new Vector2(0, 1), transform.rotation, 2);
                }
            }
        }
        else {
            // With energy at 1 or below, the machine shuts down. If the global energy store has
            // more than 10, EmergencyTanking is also called.
            Disable();
            if (SystemStatus.status.energy > 10f) {
                EmergencyTanking();
            }
        }
    }

    /// <summary>
    /// Converts the world direction from the weapon to the target into an angle relative to the
    /// body, in the range 0 to 360 excluding 360, for the Aim blend parameter. For example, with
    /// rotation 0 and a target straight to the right, the angle is 0. -DeltaAngle gives 0, and
    /// adding 180 gives 180. The ceiling step subtracts 360 to give -180, and adding 360 back gives
    /// 180.
    /// </summary>
    public void Aiming(Vector2 target) {
        SC.System.uiController.cursor.UpdateMode(2);
        Vector2 dir = target - (Vector2)weapon.transform.position;
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        angle = -Mathf.DeltaAngle(angle, transform.rotation.eulerAngles.z) + 180;
        animator.SetLayerWeight(0, 1);
        animator.SetLayerWeight(1, 1);
        // For values above 0 up to 360, this subtracts 360. The next line adds 360 back to
        // negatives, so 360 becomes 0 and 0 stays 0.
        angle -= Mathf.CeilToInt(angle / 360) * 360;
        angle += (angle < 0) ? 360 : 0;
        animator.SetFloat("Aim", angle);
    }

    public void HideWeapon() {
        SC.System.uiController.cursor.UpdateMode(0);
        // The fade starts only when none is running and the weapon layer is still visible.
        if (!hidingWeapon && animator.GetLayerWeight(1) != 0) {
            StartCoroutine(HidingWeapon());
        }
    }

    /// <summary>
    /// Cross-fades layer 0 up and layer 1 down over 0.5 s. At 0.25 s both weights are 0.5. The last
    /// frame can push timer past duration, so the exact end weights are set after the loop.
    /// </summary>
    IEnumerator HidingWeapon() {
        hidingWeapon = true;
        float timer = 0;
        float duration = .5f;
        while (timer < duration) {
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
    /// The beam runs along the laser transform's -right, so its end point has a negative x equal to
    /// the beam length.
    /// </summary>
    Vector2 laserEnd = new Vector2(-30, 0);
    public void Laser(bool on) {
        laser.enabled = on;
        if (on) {
            // Casts up to 30 units against laserLayer. On a hit the beam is shortened to the
            // distance to the hit point. Otherwise it keeps its full 30-unit length.
            RaycastHit2D ray = Physics2D.Raycast(laser.transform.position, -laser.transform.right, 30, SC.System.laserLayer);
            if (ray.collider != null) {
                laserEnd = new Vector2(-(ray.point - (Vector2)laser.transform.position).magnitude, 0);
            }
            else {
                laserEnd = new Vector2(-30, 0);
            }
            laser.SetPosition(0, Vector2.zero);
            laser.SetPosition(1, laserEnd);
        }
    }
    /// <summary>
    /// Fires only while energy is above SHOT_COST. Otherwise it shuts down the same way Move does
    /// when energy runs out. The camera shake points along the weapon's right axis.
    /// </summary>
    public void Shot() {
        if (energy > SHOT_COST) {
            energy -= SHOT_COST * Time.deltaTime;
            if (SC.System.controledObject == this) {
                ((FadeStatusUI)statusUI).SetHealthEnergy(GetPercentHealth(), GetPercentEnergy());
            }
            weapon.Shot();
            AC.sound.Play(transform.position, "HeavyCarabineShot", 1);
            weaponParticle.Play();
            SC.System.mainCameraControl.SetShakeVector(.3f * weapon.transform.right);
        }
        else {
            Disable();
            if (SystemStatus.status.energy > 10f) {
                EmergencyTanking();
            }
        }
    }
    public void WalkSound() {
        AC.sound.Play(transform.position, "ArachnidWalk", 1);
    }
}
