/*
 * Implements a wheeled loader robot that carries one box at a time and aims a headlight. Each
 * physics step it turns toward the elysium transform, spins its wheels by speed and, while the
 * player controls it, shifts the camera ahead. LoungerInput calls Accelerate, Brake and Light;
 * Accelerate and Brake build an acceleration value, clamped to 0..2200, that is applied as an
 * impulse along the facing direction. A trigger child forwards stay events to OnInteract, which
 * loads a box into the slot and unloads it at hubs, warehouses or the scrapheap. Enable, Activate,
 * Activating and Disable follow the same Waiting, Activating and Idle cycle as the guard robot.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;
using GeneralNameSpace;
using Assets;

/* Loader and lighter robot, with access to warehouses and hubs*/
public class Lounger : ControlableMachine
{
    /// <summary>
    /// The head pipe carries the headlight and is the origin for Light's aim and beam distance.
    /// </summary>
    [Header("ELEMENTS")]
    public Transform headPipe;
    public SpriteRenderer boxRnd;
    public AudioSource engineSound;
    public Transform[] wheels;

    private UnityEngine.Experimental.Rendering.Universal.Light2D reflectorLight;
    private TriggerHandler interactions;

    /// <summary>
    /// State that LoungerInput switches on every physics step.
    /// </summary>
    public AnimState activeAnim;
    /// <summary>
    /// Force built up by Accelerate and reduced by coasting and Brake; it is clamped to
    /// 0..MAX_FORCE before each use.
    /// </summary>
    public float acceleration;
    /// <summary>
    /// What the single cargo slot holds; a box is picked up only while the slot is Empty.
    /// </summary>
    public LoungerSlotStatus slotStatus;
    /// <summary>
    /// Amount carried, taken from the picked box's health and delivered on unloading.
    /// </summary>
    public float slotValue;

    public string activeAnimState => animator.GetCurrentAnimatorClipInfo(0)[0].clip.name;
    public bool isRight { get; private set; }

    private const float MAX_FORCE = 2200;
    private const float ACCELERATION = 5000;
    private const float BRAKE_POWER = 4000;
    private const float TANK = 400;

    #region CORE
    private void Awake()
    {
        type = SpaceType.Lounger;
        rb2 = GetComponent<Rigidbody2D>();

        sprites = new List<SpriteRenderer>(GetComponentsInChildren<SpriteRenderer>());

        animator = GetComponent<Animator>();
        // The search includes inactive children; the light stays off until Activating reaches
        // Idle.
        reflectorLight = headPipe.GetComponentInChildren<UnityEngine.Experimental.Rendering.Universal.Light2D>(true);
        reflectorLight.enabled = false;

        // Attaches a trigger relay to the second child at runtime; OnInteract then runs on every
        // physics step that a collider stays inside the trigger.
        interactions = transform.GetChild(1).gameObject.AddComponent<TriggerHandler>();
        interactions.TriggerStayed += OnInteract;
        statusUI = SC.System.uiController.uniStatus;
        health = fullHealth = 1000;
        fullEnergy = TANK;
    }

    private void FixedUpdate()
    {
        FixedRotateToElysium();
        FixedWheelMotion();
        // While the loader is controlled, the camera leads by its speed, clamped to plus or minus
        // 5 and flipped by facing, and sits 3 units low. At speed 8 facing right, the x offset is
        // -5.
        if (SC.System.controledObject == this)
            SC.System.mainCameraControl.SetDynamicOffset(new Vector2(Mathf.Clamp(rb2.velocity.magnitude * ((isRight) ? -1 : 1), -5, 5), -3));
    }

    private void FixedRotateToElysium()
    {
        // Same turn as the guard robot: adding 90 degrees points local up away from the elysium
        // transform.
        Vector2 direction = SC.System.elysiumT.transform.position - transform.position;
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        rb2.SetRotation(angle + 90);
    }

    private void FixedWheelMotion()
    {
        for (int j = 0; j < wheels.Length; j++)
        {
            // Each wheel turns by 100 degrees per second for each unit of speed, so speed 3 with a
            // 0.02 s step gives 6 degrees. The sign of the turn does not depend on travel
            // direction.
            wheels[j].Rotate(0, 0, Time.fixedDeltaTime * Mathf.Abs(rb2.velocity.magnitude) * 100);
        }
    }

    /// <summary>
    /// Handles one collider staying in the trigger: it first tries to load a box, then tries to
    /// unload at a building slot.
    /// </summary>
    private void OnInteract(Collider2D collision)
    {
        var box = collision.gameObject.GetComponent<SpaceObject>();
        // Only one box can be carried at a time; a box whose type matches no case is ignored.
        if (slotStatus == LoungerSlotStatus.Empty && box is Box)
        {
            switch (box.type)
            {
                case SpaceType.JunkBox:
                    // Junk is picked up only once the scrapheap is built; otherwise the box stays
                    // where it is.
                    if (SystemStatus.status.isScrapheapBuilded)
                    {
                        slotStatus = LoungerSlotStatus.Junk;
                        // The box's health becomes the carried amount, and its sprite is shown on
                        // the loader before the box is collected.
                        slotValue = box.health;
                        boxRnd.sprite = box.GetComponentInChildren<SpriteRenderer>().sprite;
                        (box as JunkBox).Collect();
                        AC.sound.Play(transform.position, "Collect", 1);
                    }
                    break;
                case SpaceType.EnergyBox:
                    {
                        slotStatus = LoungerSlotStatus.Energy;
                        slotValue = box.health;
                        boxRnd.sprite = box.GetComponentInChildren<SpriteRenderer>().sprite;
                        (box as EnergyBox).Collect();
                        AC.sound.Play(transform.position, "Collect", 1);
                    }
                    break;
                case SpaceType.PartsBox:
                    {
                        slotStatus = LoungerSlotStatus.Parts;
                        slotValue = box.health;
                        boxRnd.sprite = box.GetComponentInChildren<SpriteRenderer>().sprite;
                        (box as PartsBox).Collect();
                        AC.sound.Play(transform.position, "Collect", 1);
                    }
                    break;
            }
        }
        var slot = collision.gameObject.GetComponent<BuildingSlot>();
        if (slot)
        {
            // Hubs and warehouses accept energy and parts; the cargo stays loaded while the
            // matching store reports its maximum.
            if (slot.building is Hub || slot.building is Warehouse)
            {
                if (slotStatus == LoungerSlotStatus.Energy && !SystemStatus.CheckEnergyMax())
                {

                    boxRnd.sprite = null;
                    this.slotStatus = LoungerSlotStatus.Empty;
                    SystemStatus.AddEnergy(slotValue);
                    ResourceInfo.Add(transform.position, slotValue, ResourceInfoMode.Energy);
                    slotValue = 0;
                }
                if (slotStatus == LoungerSlotStatus.Parts && !SystemStatus.CheckPartsMax())
                {
                    boxRnd.sprite = null;
                    this.slotStatus = LoungerSlotStatus.Empty;
                    // Parts are truncated to whole numbers: carrying 12.7 adds 12.
                    SystemStatus.AddParts((int)slotValue);
                    ResourceInfo.Add(transform.position, slotValue, ResourceInfoMode.Parts);
                    slotValue = 0;
                }
                (slot.building as Warehouse)?.EnergyDiodsUpdate();
                // Returning here skips the scrapheap branch below, after the warehouse diods have
                // been refreshed.
                return;
            }
            if (slot.building is Scrapheap)
            {
                // The scrapheap takes only junk; slotValue is reset without being counted
                // anywhere.
                if (this.slotStatus == LoungerSlotStatus.Junk)
                {
                    (slot.building as Scrapheap).AddJunkBox();
                    boxRnd.sprite = null;
                    this.slotStatus = LoungerSlotStatus.Empty;
                    slotValue = 0;
                }
            }
        }
    }

    /// <summary>
    /// Same damage handling as the guard robot, with a smaller parts burst. Death destroys the
    /// loader and ejects the player if inside. A surviving loader refreshes its UI, may register a
    /// Destroy task against an alien sender, and calls Repair below 0.2 health.
    /// </summary>
    public override void GetDamage(SpaceDamage dmg, SpaceBody part)
    {
        if (isDead) return;
        health -= dmg.damage;
        if (health <= 0)
        {
            isDead = true;
            SC.System.spawner.CreateExplosion(ExplosionType.Huge, transform.position);
            SC.System.spawner.CreatePartsExplosion(transform.position, 30, 0.25f);
            SystemStatus.status.machinesData[dataIndex].isActive = false;
            if (this == SC.System.controledObject)
            {
                Disable();
                SC.System.uiController.BrokenGlassEffect();
                SC.System.mainCameraControl.SetCameraShake(0.15f);
            }
            else
            {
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
                SC.System.uiController.objectsUI[this]?.UpdateObjectUI();
            }
            SC.System.spawner.CreateExplosion(ExplosionType.Sparks, dmg.damagePoint);

            if (dmg.sender && SC.System.IsAlienType(dmg.sender.type) && !dmg.weapon.isAnonymous)
            {
                SC.System.robotsAI.RegisterNewTask(dmg.sender, AITaskType.Destroy);
            }

            if (GetPercentHealth() < 0.2f)
            {
                Repair();
            }
        }
    }

    /// <summary>
    /// Adds energy and clamps the result to 0..400, then refreshes the player's status bar or the
    /// world UI.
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

    #endregion

    #region STRATEGY
    /// <summary>
    /// Calls RunLounger, sets Waiting and clears isReady, which Disable sets back after a delay.
    /// </summary>
    public override void Enable()
    {
        SC.System.RunLounger(this);
        activeAnim = AnimState.Waiting;
        isReady = false;
    }

    public void Disable()
    {
        // Zeroing acceleration means later Accelerate calls apply no leftover impulse.
        acceleration = 0;
        activeAnim = AnimState.Waiting;
        // Clearing a pending Activate stops the animator from replaying the start-up after
        // Disactivate.
        animator.ResetTrigger("Activate");
        animator.SetTrigger("Disactivate");
        animator.SetBool("Accelerate", false);
        animator.SetBool("Brake", false);
        animator.SetFloat("LightAngle", 0);
        AC.sound.Play(transform.position, "MachineDeActivation", 1);
        if (engineSound.isPlaying)
        {
            engineSound.Stop();
        }
        // Resets the weights to the base layer only, removing the headlight layer that Light
        // raised.
        animator.SetLayerWeight(0, 1);
        animator.SetLayerWeight(1, 0);

        reflectorLight.enabled = false;
        (statusUI as FadeStatusUI).FadeOutUI();
        // Spawns and runs an astronaut at this position, moving control away from the loader.
        // isReady returns to true through CustomInvoke with a delay of 2.
        SC.System.RunAstronaut(SC.System.spawner.CreateAstronaut(transform.position));
        this.CustomInvoke(() => { isReady = true; }, 2);
    }

    public void Activate()
    {
        animator.SetTrigger("Activate");
        animator.SetFloat("LightAngle", 0);
        activeAnim = AnimState.Activating;
        AC.sound.Play(transform.position, "MachineActivation", 1);
        // The engine loop starts through CustomInvoke with a delay of 1, and is not restarted if
        // it is already playing.
        this.CustomInvoke(() => { if (!engineSound.isPlaying) { engineSound.Play(); } }, 1);
    }

    public void Activating()
    {
        // Control and the headlight begin when layer 0 plays the Idle clip.
        if (activeAnimState == "Idle")
        {
            activeAnim = AnimState.Idle;
            reflectorLight.enabled = true;
        }
    }

    /// <summary>
    /// While energy is above 1 and the input exceeds 0.01, spends MOVE_COST per second. Input
    /// toward the facing side adds ACCELERATION per second, which is 100 per 0.02 s step and
    /// reaches 2200 after 22 steps. Input against the facing side turns the loader once speed is
    /// under 0.1, and otherwise slows it by 2250 per second. No input coasts down at the same rate
    /// and sets Idle. Energy at or below 1 disables the loader, and EmergencyTanking runs when the
    /// shared store exceeds 10.
    /// </summary>
    public void Accelerate(Vector2 move)
    {
        if (energy > 1)
        {
            if (Mathf.Abs(move.x) > 0.01f)
            {
                energy -= MOVE_COST * Time.deltaTime;
                if (SC.System.controledObject == this)
                {
                    (statusUI as FadeStatusUI).SetHealthEnergy(GetPercentHealth(), GetPercentEnergy());
                }
                
                if ((Mathf.Sign(move.x) > 0) == isRight)
                {
                    acceleration += ACCELERATION * Time.fixedDeltaTime;
                    animator.SetBool("Accelerate", true);
                    activeAnim = AnimState.Moving;
                }
                else
                {
                    if (rb2.velocity.magnitude < 0.1f)
                    {
                        FaceTo(move.x > 0 ? true : false);
                    }
                    else
                    {
                        acceleration -= 2250 * Time.fixedDeltaTime;
                    }
                }
            }
            else
            {
                animator.SetBool("Accelerate", false);
                acceleration -= 2250 * Time.fixedDeltaTime;
                activeAnim = AnimState.Idle;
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

        acceleration = Mathf.Clamp(acceleration, 0, MAX_FORCE);
        // The clamped value is applied on every call. The impulse per step is acceleration times
        // the step: at the 2200 cap and 0.02 s, that is 44 along the facing direction.
        rb2.AddForce(transform.right * acceleration * ((isRight) ? 1 : -1) * Time.fixedDeltaTime, ForceMode2D.Impulse);
        // Pitch varies randomly by 0.05 either way and rises by a quarter of the input size,
        // capped at 0.25, so full input adds 0.25.
        engineSound.pitch = Random.Range(0.95f, 1.05f) + Mathf.Clamp(Mathf.Abs(move.x) / 4, 0, 0.25f);
    }

    /// <summary>
    /// Subtracts BRAKE_POWER per second and clamps the result. LoungerInput calls Brake after
    /// Accelerate, so holding both toward the facing side nets 100 - 80 = 20 per 0.02 s step.
    /// </summary>
    public void Brake(bool brake)
    {
        if (brake)
        {
            acceleration -= BRAKE_POWER * Time.fixedDeltaTime;
            acceleration = Mathf.Clamp(acceleration, 0, MAX_FORCE);
        }
        animator.SetBool("Brake", brake);
    }

    public void Idle()
    {
        animator.SetBool("Accelerate", false);
        animator.SetBool("Brake", false);
        activeAnim = AnimState.Idle;
    }

    /// <summary>
    /// Mirrors the body by turning the first child 180 degrees about Y when facing right.
    /// </summary>
    public void FaceTo(bool right)
    {
        isRight = right;
        transform.GetChild(0).localRotation = Quaternion.Euler(0, (right) ? 180 : 0, 0);
    }
    
    /// <summary>
    /// Points the headlight the same way the guard aims its gun. The angle to the target, relative
    /// to the body rotation, goes to LightAngle; when the target is behind, the angle comes from
    /// the reversed vector and is negated. Both layers get full weight, which shows the light
    /// layer.
    /// </summary>
    public void Light(Vector2 target)
    {
        float finalAngle;
        if (Vector3.Dot(transform.right, target - (Vector2)transform.position) < 0)
        {
            Vector2 direction = (Vector2)headPipe.position - target;
            finalAngle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            finalAngle = -Mathf.DeltaAngle(finalAngle, transform.rotation.eulerAngles.z);
            animator.SetLayerWeight(0, 1);
            animator.SetLayerWeight(1, 1);
            animator.SetFloat("LightAngle", finalAngle);
        }
        else
        {
            Vector2 direction = target - (Vector2)headPipe.position;
            finalAngle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            finalAngle = Mathf.DeltaAngle(finalAngle, transform.rotation.eulerAngles.z);
            animator.SetLayerWeight(0, 1);
            animator.SetLayerWeight(1, 1);
            animator.SetFloat("LightAngle", finalAngle);
        }
        // Beam shape depends on the distance from the pipe to the mouse, not on target. Up to 15
        // units the angles hold at 20 and 30 degrees; beyond that they narrow, reaching 10 degrees
        // at 20 units and 15 degrees near 20.6 units. The inner radius stays at 10 for any
        // distance, and the outer radius grows from 15 at the pipe to 20 at 15 units.
        var distance = Vector2.Distance(headPipe.position, SC.System.MousePos());
        reflectorLight.pointLightInnerAngle = Mathf.Clamp(50 - 30 * (distance / 15), 10, 20);
        reflectorLight.pointLightOuterAngle = Mathf.Clamp(70 - 40 * (distance / 15), 15, 30);
        reflectorLight.pointLightInnerRadius = Mathf.Clamp(10 + 5 * (distance / 15), 5, 10);
        reflectorLight.pointLightOuterRadius = Mathf.Clamp(15 + 5 * (distance / 15), 10, 20);
    }
    #endregion

    /// <summary>
    /// Contents of the single cargo slot.
    /// </summary>
    public enum LoungerSlotStatus
    {
        Empty,
        Energy,
        Parts,
        Junk
    }
}
