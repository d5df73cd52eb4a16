/*
 * Drives a player-controllable ground vehicle that carries up to four resource boxes. FixedUpdate
 * keeps it upright relative to Elysium, spins its wheels by speed and, while it is the controlled
 * object, offsets the camera in the direction of travel. Input code calls Activate, then polls
 * Activating until the animator reaches its Idle clip, then calls Accelerate, Brake and Light each
 * physics step and Disable on exit. These calls share the acceleration value, the activeAnim state
 * and the isRight facing. A trigger child reports overlaps to OnInteract, which loads boxes into
 * slots and unloads them at hub, warehouse or scrapheap buildings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;
using GeneralNameSpace;
using Assets;

public class Transporter : ControlableMachine
{
    /// <summary>
    /// One cargo position. Status says what kind of box occupies it, and value holds the box's
    /// health at pickup, which is the amount credited when the slot is unloaded.
    /// </summary>
    public struct TransporterSlot
    {
        public TransporterSlotStatus status;
        public float value;
    }

    public enum TransporterSlotStatus
    {
        Empty, Energy, Parts, Junk
    }

    /// <summary>
    /// Name of the first clip playing on animator layer 0; Activating compares it with "Idle" to
    /// end the start-up sequence.
    /// </summary>
    public string activeAnimState => animator.GetCurrentAnimatorClipInfo(0)[0].clip.name;
    /// <summary>
    /// Set only by FaceTo; it decides the sign of the driving force and of the camera offset.
    /// </summary>
    public bool isRight { get; private set; }

    private MachineDiods diodsController;
    private List<ParticleSystem> exhaustsPipes;
    private TriggerHandler interactions;
    private Light2D reflectorLight;
    /// <summary>
    /// Allocated with four entries in Awake; each index matches the same index in boxesRnds, which
    /// shows the loaded box's sprite.
    /// </summary>
    private TransporterSlot[] slots;

    public AnimState activeAnim = AnimState.Waiting;
    /// <summary>
    /// Driving force, raised and lowered each physics step by Accelerate and Brake and clamped to
    /// 0..MAX_FORCE before it is applied.
    /// </summary>
    public float acceleration = 0;

    private const float MAX_FORCE = 2000;
    private const float ACCELERATION = 1900;
    private const float BRAKE_POWER = 1900;
    /// <summary>
    /// Energy capacity, assigned to fullEnergy in Awake.
    /// </summary>
    private const float TANK = 600;

    [Header("ELEMENTS")]
    public Transform lightPipe;
    public SpriteRenderer[] boxesRnds;
    public Transform[] wheels;
    public AudioSource engineSound;
    public Transform diods;

    void Awake()
    {
        type = SpaceType.Transporter;

        rb2 = GetComponent<Rigidbody2D>();
        sprites = new List<SpriteRenderer>(GetComponentsInChildren<SpriteRenderer>());
        animator = GetComponent<Animator>();

        exhaustsPipes = new List<ParticleSystem>(GetComponentsInChildren<ParticleSystem>());
        reflectorLight = lightPipe.GetComponentInChildren<Light2D>(true);
        // The headlight stays off until Activating sees the Idle clip.
        reflectorLight.enabled = false;

        diodsController = new MachineDiods(diods);
        // The second child is the interaction trigger. TriggerStayed fires OnInteract on every
        // frame of an overlap, so loading and unloading repeat while the transporter stays in
        // range.
        interactions = transform.GetChild(1).gameObject.AddComponent<TriggerHandler>();
        interactions.TriggerStayed += OnInteract;

        statusUI = SC.System.uiController.uniStatus;

        health = fullHealth = 5000;
        fullEnergy = TANK;

        slots = new TransporterSlot[4];
    }

    void FixedUpdate()
    {
        FixedRotateToElysium();
        FixedWheelMotion();

        if (SC.System.controledObject == this)
        {
            // Horizontal offset is speed × 1.5, negated when facing right and clamped to ±5. For
            // example, speed 2 facing left gives (3, -3), and speed 4 gives 6, clamped to (5, -3).
            SC.System.mainCameraControl.SetDynamicOffset(new Vector2(Mathf.Clamp(rb2.velocity.magnitude * 1.5f * (isRight ? -1 : 1), -5f, 5f), -3));
        }
    }
    private void FixedRotateToElysium()
    {
        Vector2 upDirection = SC.System.elysiumT.transform.position - transform.position;
        float angleOfRotation = Mathf.Atan2(upDirection.y, upDirection.x) * Mathf.Rad2Deg;

        // Atan2 gives the angle of the vector toward Elysium. Adding 90 degrees makes local up
        // point away from Elysium and local right run along its surface.
        rb2.SetRotation(angleOfRotation + 90);
    }
    private void FixedWheelMotion()
    {
        for (int wheel = 0; wheel < wheels.Length; wheel++)
        {
            // Turn per step is speed × 100 × fixedDeltaTime degrees; at speed 5 and a 0.02 s step
            // each wheel turns 10 degrees, in the same direction whichever way the vehicle moves.
            wheels[wheel].Rotate(0, 0, Time.fixedDeltaTime * Mathf.Abs(rb2.velocity.magnitude) * 100);
        }
    }

    private void OnInteract(Collider2D collision)
    {
        SpaceObject spaceObject = collision.gameObject.GetComponent<SpaceObject>();

        // Each call loads at most one box, into the lowest empty slot; nothing is loaded when all
        // four slots are occupied.
        if (spaceObject is Box)
        {
            int emptySlot = FindEmptySlot();
            if (emptySlot != -1)
            {
                switch (spaceObject.type)
                {
                    case SpaceType.JunkBox:
                        // Junk stays on the ground until the scrapheap is built, because only the
                        // Scrapheap branch below unloads junk slots.
                        if (!SystemStatus.status.isScrapheapBuilded)
                            break;

                        slots[emptySlot].status = TransporterSlotStatus.Junk;
                        // The box's health becomes the slot's value, which is what the unloading
                        // code later credits.
                        slots[emptySlot].value = spaceObject.health;
                        boxesRnds[emptySlot].sprite = spaceObject.GetComponentInChildren<SpriteRenderer>().sprite;
                        (spaceObject as JunkBox).Collect();
                        AC.sound.Play(transform.position, "Collect");

                        break;
                    case SpaceType.EnergyBox:
                        slots[emptySlot].status = TransporterSlotStatus.Energy;
                        slots[emptySlot].value = spaceObject.health;
                        boxesRnds[emptySlot].sprite = spaceObject.GetComponentInChildren<SpriteRenderer>().sprite;
                        (spaceObject as EnergyBox).Collect();
                        AC.sound.Play(transform.position, "Collect");

                        break;
                    case SpaceType.PartsBox:
                        slots[emptySlot].status = TransporterSlotStatus.Parts;
                        slots[emptySlot].value = spaceObject.health;
                        boxesRnds[emptySlot].sprite = spaceObject.GetComponentInChildren<SpriteRenderer>().sprite;
                        (spaceObject as PartsBox).Collect();
                        AC.sound.Play(transform.position, "Collect");

                        break;
                }
            }
        }

        BuildingSlot buildingSlot = collision.gameObject.GetComponent<BuildingSlot>();

        if (buildingSlot != null)
        {
            // At a hub or warehouse, energy and parts slots are unloaded unless the matching
            // global store reports it is at maximum. Junk slots stay loaded here.
            if (buildingSlot.building is Hub || buildingSlot.building is Warehouse)
            {
                for (int i = 0; i < slots.Length; i++)
                {    // POINTS OF CHECKING BUILED HUB OR WAREHOUSE IN GAME
                    // The maximum check is repeated for each slot rather than once per visit.
                    if (slots[i].status == TransporterSlotStatus.Energy && !SystemStatus.CheckEnergyMax())
                    {
                        boxesRnds[i].sprite = null;
                        slots[i].status = TransporterSlotStatus.Empty;

                        SystemStatus.AddEnergy(slots[i].value);
                        ResourceInfo.Add(transform.transform.position, slots[i].value, ResourceInfoMode.Energy);
                        slots[i].value = 0;
                    }
                    if (slots[i].status == TransporterSlotStatus.Parts && !SystemStatus.CheckPartsMax())
                    {
                        boxesRnds[i].sprite = null;
                        slots[i].status = TransporterSlotStatus.Empty;

                        // Parts are credited as an int, so a value of 12.7 adds 12, while the
                        // floating info receives the float value.
                        SystemStatus.AddParts((int)slots[i].value);
                        ResourceInfo.Add(transform.transform.position, slots[i].value, ResourceInfoMode.Parts);
                        slots[i].value = 0;
                    }
                }

                (buildingSlot.building as Warehouse)?.EnergyDiodsUpdate();
            }
            else if (buildingSlot.building is Scrapheap)
            {
                // Each junk slot counts as one junk box at the scrapheap, whatever its stored
                // value.
                for (int i = 0; i < slots.Length; i++)
                {
                    if (slots[i].status == TransporterSlotStatus.Junk)
                    {
                        boxesRnds[i].sprite = null;
                        slots[i].status = TransporterSlotStatus.Empty;
                        slots[i].value = 0;

                        (buildingSlot.building as Scrapheap).AddJunkBox();
                    }
                }
            }
        }
    }
    /// <summary>
    /// Returns the lowest index with Empty status, or -1 when every slot is occupied.
    /// </summary>
    private int FindEmptySlot()
    {
        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i].status == TransporterSlotStatus.Empty)
                return i;
        }

        return -1;
    }

    /// <summary>
    /// Damage is ignored once isDead is set. A lethal hit marks the machine's saved entry inactive,
    /// ejects the driver if this is the controlled object, and destroys the GameObject. A lesser
    /// hit only refreshes the UI and effects.
    /// </summary>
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

                SystemStatus.status.machinesData[dataIndex].isActive = false;

                if (this == SC.System.controledObject)
                {
                    // Disable also creates an astronaut at this position and passes it to
                    // RunAstronaut, so the driver is out before the vehicle is destroyed.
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
                else
                {
                    if (!SC.System.uiController.machineDialog.CheckMachine(this))
                        SC.System.uiController.objectsUI[this]?.UpdateObjectUI();
                }

                SC.System.spawner.CreateExplosion(ExplosionType.Sparks, dmg.damagePoint);

                // ROBOT WILL ALIENS TARGET THIS TRANSPORTER (TURRETS DOESN'T NOTICE THIS)
                if (dmg.sender && SC.System.IsAlienType(dmg.sender.type) && !dmg.weapon.isAnonymous)
                {
                    SC.System.robotsAI.RegisterNewTask(dmg.sender, AITaskType.Destroy);
                }

                // A hit that leaves less than 20% health calls Repair; for example, 900 of 5000
                // health is 0.18.
                if (GetPercentHealth() < 0.2f)
                {
                    Repair();
                }
            }
        }
    }

    /// <summary>
    /// Energy is clamped to 0..fullEnergy (600), so adding 100 to 550 stores 600, and a negative
    /// value can drain it no lower than zero.
    /// </summary>
    public override void AddEnergy(float value)
    {
        energy += value;
        energy = Mathf.Clamp(energy, 0, fullEnergy);

        if (SC.System.controledObject == this)
            (statusUI as FadeStatusUI).SetHealthEnergy(GetPercentHealth(), GetPercentEnergy());
        else
            SC.System.uiController.objectsUI[this]?.UpdateObjectUI();
    }

    /// <summary>
    /// Returns the animation state to Waiting, where the input waits for a key press before calling
    /// Activate.
    /// </summary>
    public override void Enable()
    {
        SC.System.RunTransporter(this);
        activeAnim = AnimState.Waiting;
        isReady = false;
    }
    /// <summary>
    /// Stops the force, effects, engine and light, and resets animator layer 1 to weight 0. It then
    /// fades the status UI and spawns an astronaut at the vehicle. isReady becomes true two seconds
    /// later.
    /// </summary>
    public void Disable()
    {
        acceleration = 0;
        activeAnim = AnimState.Waiting;

        // Clearing a pending Activate trigger keeps the animator from starting up again right
        // after shutting down.
        animator.ResetTrigger("Activate");
        animator.SetTrigger("Disactivate");

        animator.SetBool("Accelerate", false);
        animator.SetBool("Brake", false);

        exhaustsPipes.ForEach(x => x.Stop());

        AC.sound.Play(transform.position, "MachineDeActivation");

        if (engineSound.isPlaying)
            engineSound.Stop();

        animator.SetFloat("LightAngle", 0);
        animator.SetLayerWeight(0, 1);
        animator.SetLayerWeight(1, 0);

        reflectorLight.enabled = false;

        (statusUI as FadeStatusUI).FadeOutUI();
        SC.System.RunAstronaut(SC.System.spawner.CreateAstronaut(transform.position));
        this.CustomInvoke(() => isReady = true, 2f);
    }
    /// <summary>
    /// Starts the start-up animation and moves to Activating. The engine loop starts one second
    /// later if it is not already playing.
    /// </summary>
    public void Activate()
    {
        animator.SetTrigger("Activate");
        animator.SetFloat("LightAngle", 0);
        activeAnim = AnimState.Activating;
        AC.sound.Play(transform.position, "MachineActivation");

        this.CustomInvoke(() =>
        {
            if (!engineSound.isPlaying)
                engineSound.Play();
        }, 1f);
    }
    /// <summary>
    /// Called every physics step while activeAnim is Activating; the switch to Idle and the
    /// headlight wait until layer 0 plays the clip named Idle.
    /// </summary>
    public void Activating()
    {
        if (activeAnimState == "Idle")
        {
            activeAnim = AnimState.Idle;
            reflectorLight.enabled = true;
        }
    }

    /// <summary>
    /// Called every physics step while Idle or Moving. It needs more than 1 energy; otherwise the
    /// vehicle shuts down and, if the global store holds more than 10, EmergencyTanking runs.
    /// </summary>
    public void Accelerate(Vector2 move)
    {
        if (energy > 1)
        {
            if (Mathf.Abs(move.x) > 0.01f)
            {
                // Drain is ACCELERATION / 1000 = 1.9 energy per second of held input, so a full
                // 600 tank lasts about 316 seconds of driving.
                energy -= ACCELERATION / 1000f * Time.deltaTime;

                if (SC.System.controledObject == this)
                    (statusUI as FadeStatusUI).SetHealthEnergy(GetPercentHealth(), GetPercentEnergy());

                // Input in the facing direction builds force at 1900 per second. Opposite input
                // brakes at a third of BRAKE_POWER while moving. It turns the vehicle round only
                // once speed falls below 0.1.
                if (Mathf.Sign(move.x) > 0 == isRight)
                {
                    acceleration += ACCELERATION * Time.fixedDeltaTime;
                    animator.SetBool("Accelerate", true);
                    activeAnim = AnimState.Moving;

                    // EXHAUST PIPES EFFECTS
                    exhaustsPipes.ForEach(x => x.Play()); ;
                }
                else
                {
                    if (rb2.velocity.magnitude < 0.1f)
                    {
                        FaceTo(move.x > 0 ? true : false);
                    }
                    else
                    {
                        acceleration -= BRAKE_POWER / 3 * Time.fixedDeltaTime;
                    }
                }
            }
            else
            {
                // Without input, force decays at 380 per second (ACCELERATION / 5), so a full 2000
                // fades in about 5.3 seconds.
                animator.SetBool("Accelerate", false);
                exhaustsPipes.ForEach(x => x.Stop());
                acceleration -= ACCELERATION / 5 * Time.fixedDeltaTime;
                activeAnim = AnimState.Idle;
            }
        }
        else
        {
            Disable();

            if (SystemStatus.status.energy > 10)
                this.EmergencyTanking();
        }

        // Force never goes negative, so reversing has to pass through braking and FaceTo. The
        // direction of the push comes only from isRight.
        acceleration = Mathf.Clamp(acceleration, 0, MAX_FORCE);
        rb2.AddForce(transform.right * acceleration * (isRight ? 1 : -1) * Time.fixedDeltaTime, ForceMode2D.Force);
        // Diodes get the force as a 0..1 fraction; 1000 gives 0.5.
        diodsController.AccelerateBackward(acceleration / MAX_FORCE);

        // Pitch is a random 0.8–0.9 plus a quarter of the input strength, capped at 0.25; full
        // input of 1 adds the whole 0.25.
        engineSound.pitch = UnityEngine.Random.Range(0.8f, 0.9f) + Mathf.Clamp(Mathf.Abs(move.x) / 4, 0f, 0.25f);
    }
    /// <summary>
    /// Input calls this after Accelerate in the same step. While held, it removes 1900 per second
    /// and clamps again; the animator Brake flag mirrors the input either way.
    /// </summary>
    public void Brake(bool brake)
    {
        if (brake)
        {
            // EXHAUST PIPES EFFECTS
            exhaustsPipes.ForEach(x => x.Stop());

            acceleration -= BRAKE_POWER * Time.fixedDeltaTime;
            acceleration = Mathf.Clamp(acceleration, 0, MAX_FORCE);
        }

        animator.SetBool("Brake", brake);
    }
    /// <summary>
    /// Clears the movement animation flags and stops the exhaust effects without changing the force
    /// value.
    /// </summary>
    public void Idle()
    {
        animator.SetBool("Accelerate", false);
        animator.SetBool("Brake", false);

        // EXHAUST PIPES EFFECTS
        exhaustsPipes.ForEach(x => x.Stop());

        activeAnim = AnimState.Idle;
    }

    public void FaceTo(bool right)
    {
        isRight = right;

        // Only the first child is flipped by a 180 degree Y rotation, so the rigidbody rotation
        // set by FixedRotateToElysium is untouched.
        transform.GetChild(0).localRotation = Quaternion.Euler(0, right ? 180 : 0, 0);
    }

    /// <summary>
    /// A negative dot product means the target lies against local right. In that case the aim
    /// vector is reversed and the angle negated, so LightAngle stays relative to the body's
    /// rotation on both sides. Both branches give layer 1 full weight.
    /// </summary>
    public void Light(Vector2 target)
    {
        if (Vector3.Dot(transform.right, target - (Vector2)transform.position) < 0)
        {
            Vector2 upDirection = (Vector2)lightPipe.position - target;
            float angle = Mathf.Atan2(upDirection.y, upDirection.x) * Mathf.Rad2Deg;
            angle = -Mathf.DeltaAngle(angle, transform.rotation.eulerAngles.z);

            animator.SetLayerWeight(0, 1);
            animator.SetLayerWeight(1, 1);
            animator.SetFloat("LightAngle", angle);
        }
        else
        {
            Vector2 upDirection = target - (Vector2)lightPipe.position;
            float angle = Mathf.Atan2(upDirection.y, upDirection.x) * Mathf.Rad2Deg;
            angle = Mathf.DeltaAngle(angle, transform.rotation.eulerAngles.z);

            animator.SetLayerWeight(0, 1);
            animator.SetLayerWeight(1, 1);
            animator.SetFloat("LightAngle", angle);
        }

        // LIGHT ADDING
        float distance = Vector2.Distance(lightPipe.position, SC.System.MousePos());

        // Cone and range follow the distance to the mouse. Inner angle is 50 at distance 0,
        // clamped to 30; it is 20 at distance 15 and reaches its floor of 5 from 22.5 on. Outer
        // radius grows from 15 at distance 0 to 20 at distance 15.
        reflectorLight.pointLightInnerAngle = Mathf.Clamp(50 - (30) * (distance / 15), 5, 30);
        reflectorLight.pointLightOuterAngle = Mathf.Clamp(70 - (40) * (distance / 15), 10, 50);

        reflectorLight.pointLightInnerRadius = Mathf.Clamp(10 + (5) * (distance / 15), 5, 30);
        reflectorLight.pointLightOuterRadius = Mathf.Clamp(15 + (5) * (distance / 15), 5, 50);
    }
}
