/*
 * Drives a Plate through a swappable state object that acts like a small state machine. Init
 * enables the collider, takes the shared aliens AI controller and, 3 seconds later, asks it for a
 * task for this agent. When a task arrives through SetTask, its type selects the patrol or attack
 * state. Unity's update and trigger callbacks are forwarded to whichever state is active. The
 * states call back into PlateAI to register targets and to assign or break tasks with the
 * controller.
 */
using UnityEngine;
using GeneralNameSpace;

public class PlateAI : AgentAI
{
    public Plate plate { get; private set; }
    /// <summary>
    /// Stays null until the first SetTask, so the null-conditional forwarding below makes the plate
    /// do nothing until a task has been given.
    /// </summary>
    public PlateState activeState { get; private set; }

    // References ==============================================================
    CapsuleCollider2D coll;
    // =========================================================================



    // Init ====================================================================
    public void Init(Plate plate)
    {
        this.plate = plate;

        coll = GetComponent<CapsuleCollider2D>();
        // The collider has to be enabled for the trigger callbacks below to fire; the states rely
        // on them to find and lose targets.
        coll.enabled = true;

        // Take AI
        aiController = SC.System.aliensAI;

        // Wait for enemy init and assign task
        this.CustomInvoke(() => 
        {
            // Until this delayed request runs, activeState stays null and the plate does nothing.
            aiController.AssignTask(this);
        }, 3.0f);
    }
    // =========================================================================
    // =========================================================================



    // Update ==================================================================
    void Update()
    {
        activeState?.NormalBehaviour();
    }
    void FixedUpdate()
    {
        activeState?.FixedBehaviour();
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {
        activeState?.OnTriggerEnter(collision);
    }
    public void OnTriggerExit2D(Collider2D collision)
    {
        activeState?.OnTriggerExit(collision);
    }
    public void OnTriggerStay2D(Collider2D collision)
    {
        activeState?.OnTriggerStay(collision);
    }
    // =========================================================================



    // Remove ==================================================================
    public void RemoveAI()
    {
        // Passes false for newTask, then destroys only this component; the plate's game object
        // stays alive.
        aiController.BreakTask(this, task, false);
        Destroy(this);
    }
    // =========================================================================



    // Main logic ==============================================================
    public void SetState<T>() where T : PlateState, new()
    {
        // The old state gets OnStateExit before it is replaced. The new state is built with its
        // parameterless constructor (the new() constraint) and only then bound with InitPlateAI.
        activeState?.OnStateExit();
        activeState = new T();
        activeState.InitPlateAI(this);
    }
    public override void SetTask(TaskAI task)
    {
        // Must be stored before SetState, because PlateAttackState.InitPlateAI reads plateAI.task
        // and casts it to DestroyTask.
        this.task = task;

        // Any other task type keeps the current state unchanged.
        switch (task.type)
        {
            case AITaskType.Default:
                SetState<PlatePatrolState>();
                break;
            case AITaskType.Destroy:
                SetState<PlateAttackState>();
                break;
        }
    }
    /// <summary>
    /// The type argument is not used: each listed space type is registered with the controller as a
    /// Destroy task and returns true. Every other type registers nothing and returns false.
    /// </summary>
    public bool RegisterNewTask(SpaceObject spaceObject, AITaskType type = AITaskType.Default)
    {
        switch (spaceObject.type)
        {
            case SpaceType.Astronaut:
            case SpaceType.Elysium:
            case SpaceType.Trolley:
            case SpaceType.Mech:
            case SpaceType.Transporter:
            case SpaceType.Arachnid:
            case SpaceType.Guard:
            case SpaceType.Lounger:
            case SpaceType.ElectroTank:
            case SpaceType.Minelayer:
            case SpaceType.Monolith:
            case SpaceType.Racer:
            case SpaceType.Dragonfly:
                aiController.RegisterNewTask(this, spaceObject, AITaskType.Destroy);
                return true;
        }

        return false;
    }

    /// <summary>
    /// These overloads simply pass through to the controller, so states only ever talk to the
    /// controller via plateAI.
    /// </summary>
    public void AssignTask(AgentAI agent)
    {
        aiController.AssignTask(agent);
    }
    public void AssignTask(AgentAI agent, TaskAI task)
    {
        aiController.AssignTask(agent, task);
    }
    public void BreakTask(AgentAI agent, TaskAI task, bool newTask = true)
    {
        aiController.BreakTask(agent, task, newTask);
    }
    public TaskAI GetTask(SpaceObject obj, AITaskType type)
    {
        return aiController.GetTask(obj, type);
    }
    // =========================================================================
}




/// <summary>
/// Base for plate behaviours. Each state receives its PlateAI in InitPlateAI and keeps its own
/// timeCounter, which starts fresh whenever SetState builds a new instance.
/// </summary>
public abstract class PlateState
{
    public PlateAI plateAI { get; protected set; }
    public float timeCounter { get; protected set; }

    public abstract void InitPlateAI(PlateAI plateAI);

    public abstract void FixedBehaviour();
    public abstract void NormalBehaviour();

    public virtual void GetDamage(SpaceDamage dmg) { }

    public virtual void OnTriggerEnter(Collider2D collision) { }
    public virtual void OnTriggerExit(Collider2D collision) { }
    public virtual void OnTriggerStay(Collider2D collision) { }

    public virtual void OnStateExit() { }
}

/// <summary>
/// Wanders between random points just outside the elysium and keeps asking for work every 2
/// seconds.
/// </summary>
public class PlatePatrolState : PlateState
{
    Vector2 patrolTarget;
    float targetDistance;
    float scanTimer;
    public override void InitPlateAI(PlateAI plateAI)
    {
        this.plateAI = plateAI;

        timeCounter = 0;
        scanTimer = 0;

        patrolTarget = GetPatrolTarget();
    }

    public override void FixedBehaviour()
    {
        // Beyond 1 unit the plate moves toward the point. Inside it, it idles, and once it has
        // idled for more than 1 second it picks a new point.
        targetDistance = plateAI.plate.DeltaDistance(patrolTarget);

        if (targetDistance > 1.0f)
        {
            plateAI.plate.MoveTo(patrolTarget, 1.0f);
        }
        else
        {
            plateAI.plate.Idle();
            scanTimer += Time.fixedDeltaTime;

            if (scanTimer > 1.0f)
            {
                patrolTarget = GetPatrolTarget();
                scanTimer = 0;
            }
        }
    }
    public override void NormalBehaviour()
    {
        // A periodic task request every 2 seconds, so a queued task can pull the plate out of
        // patrol.
        timeCounter += Time.deltaTime;

        if (timeCounter > 2.0f)
        {
            plateAI.AssignTask(plateAI);
            timeCounter = 0;
        }
    }

    public override void OnTriggerStay(Collider2D collision)
    {
        SpaceObject spaceObject = collision.GetComponent<SpaceObject>();
        
        // Ignores the plate itself. A true result means a hostile type was registered, so an
        // assignment is requested at once.
        if (spaceObject != null && spaceObject != plateAI.plate && plateAI.RegisterNewTask(spaceObject, AITaskType.Default))
        {
            plateAI.AssignTask(plateAI);
        }
    }

    public override void GetDamage(SpaceDamage dmg)
    {
        if (dmg.sender != null && dmg.sender != plateAI.plate)
        {
            if (plateAI.RegisterNewTask(dmg.sender, AITaskType.Default))
            {
                // GetTask with Destroy looks up the task just registered for the sender, and it is
                // handed to this plate directly.
                plateAI.AssignTask(plateAI, plateAI.GetTask(dmg.sender, AITaskType.Destroy));
            }
        }
    }



    /// <summary>
    /// The angle is the plate's z rotation + 90 + an integer in [-15, 14], and the radius is
    /// ELYSIUM_RADIUS + an integer in [8, 11]. For example, at z = 0 with offset 0 the vector (r,
    /// 0) is rotated by 90° to (0, r), giving a point straight up from the elysium centre.
    /// </summary>
    Vector2 GetPatrolTarget()
    {
        return SC.System.elysiumT.position + Quaternion.Euler(0.0f, 0.0f, plateAI.plate.transform.eulerAngles.z + 90 + Random.Range(-15, 15)) * new Vector3(SC.ELYSIUM_RADIUS + Random.Range(8, 12), 0.0f, 0.0f);
    }
}

/// <summary>
/// Chases and shoots the target of a DestroyTask, circling the elysium to an attack point near the
/// target and re-picking that point now and then.
/// </summary>
public class PlateAttackState : PlateState
{
    // Main variables --------------------------------------------------------
    DestroyTask localTask;
    float shotCounter;
    float positionCounter;
    float deltaDistanceTarget;
    Vector2 targetPosition;
    // -----------------------------------------------------------------------



    // Methods ---------------------------------------------------------------
    public override void InitPlateAI(PlateAI plateAI)
    {
        this.plateAI = plateAI;

        timeCounter = 0;
        // The cast holds because SetTask enters this state only for Destroy tasks.
        localTask = (DestroyTask)this.plateAI.task;

        targetPosition = GetTargetPosition();
    }

    public override void FixedBehaviour()
    {
        // If target destroy - assign new task
        if (localTask.CheckStatus())
        {
            plateAI.AssignTask(plateAI);
            return;
        }



        // Three distance bands: more than 30 uses MoveToAngle, between 1 and 30 uses MoveTo, and 1
        // or less idles, repositions and shoots.
        deltaDistanceTarget = plateAI.plate.DeltaDistance(targetPosition);

        // Distance is too far - rotate and move to target
        if (deltaDistanceTarget > 30.0f)
        {
            plateAI.plate.MoveToAngle(targetPosition, 1.0f);
        }
        // Rotate in attack range
        else
        {
            if (deltaDistanceTarget > 1.0f)
            {
                plateAI.plate.MoveTo(targetPosition, 1.0f);
            }
            else
            {
                plateAI.plate.Idle();

                // Scan for change attack position 
                positionCounter += Time.fixedDeltaTime;

                if (positionCounter > 1.0f)
                {
                    positionCounter = Random.Range(0.2f, 0.5f);
                    targetPosition = GetTargetPosition();

                    return;
                }



                // Rotate to target and attack
                if (deltaDistanceTarget < SC.System.AspectDistance() + 1.0f && shotCounter > Plate.SHOT_FREQUENCY &&
                    plateAI.plate.Aim(localTask.target.transform.position))
                {
                    plateAI.plate.Shot();
                    shotCounter = 0;
                }
            }
        }
    }
    public override void NormalBehaviour()
    {
        // shotCounter grows in Update but is read and reset in FixedBehaviour.
        shotCounter += Time.deltaTime;
        timeCounter += Time.deltaTime;

        // OnTriggerStay resets timeCounter while the target is inside the trigger, so this fires
        // after 30 s without contact.
        if (timeCounter > 30.0f)
        {
            plateAI.BreakTask(plateAI, localTask);
        }
    }

    public override void OnTriggerExit(Collider2D collision)
    {
        SpaceObject spaceObject = collision.GetComponent<SpaceObject>();

        // The target leaving the trigger ends the task straight away.
        if (spaceObject != null && spaceObject == localTask.target)
        {
            plateAI.BreakTask(plateAI, localTask);
        }
    }
    public override void OnTriggerStay(Collider2D collision)
    {
        SpaceObject spaceObject = collision.GetComponent<SpaceObject>();

        if (spaceObject != null && spaceObject == localTask.target)
        {
            timeCounter = 0;
        }


        // Any other object inside the trigger is offered to the controller, but the result is
        // ignored and the current target is kept.
        if (spaceObject != null && spaceObject != plateAI.plate)
        {
            plateAI.RegisterNewTask(spaceObject);
        }
    }

    public override void GetDamage(SpaceDamage dmg)
    {
        // Reacts only to a sender that is not this plate and not already the target.
        if (dmg.sender != null && dmg.sender != plateAI.plate && localTask.target != dmg.sender)
        {
            if (plateAI.RegisterNewTask(dmg.sender, AITaskType.Default))
            {
                // The current task is broken with newTask false, then the sender's Destroy task is
                // assigned directly.
                plateAI.BreakTask(plateAI, localTask, false);
                plateAI.AssignTask(plateAI, plateAI.GetTask(dmg.sender, AITaskType.Destroy));
            }
        }
    }


    /// <summary>
    /// Same formula as the patrol point, but using the target's rotation. The offset is an integer
    /// in [-10, 9], and Random.Range(11, 12) on ints always returns 11, so the radius is exactly
    /// ELYSIUM_RADIUS + 11.
    /// </summary>
    Vector2 GetTargetPosition()
    {
        return SC.System.elysiumT.position + Quaternion.Euler(0.0f, 0.0f, localTask.target.transform.eulerAngles.z + 90 + Random.Range(-10, 10)) * 
               new Vector3(SC.ELYSIUM_RADIUS + Random.Range(11, 12), 0.0f, 0.0f);
    }
    // -----------------------------------------------------------------------
}
