/*
 * DroneAI drives these states: Update calls NormalBehaviour, FixedUpdate calls FixedBehaviour, and
 * trigger and damage events call the virtual hooks. Patrol flies to points just outside
 * ELYSIUM_RADIUS near the drone's own polar angle, scans for 2 s at each, polls for a task every 2
 * s, and registers objects it sees or that hit it. Attack uses the DestroyTask to move near the
 * target and fires when in range and aimed. It releases the task when the target leaves the
 * trigger or stays out of it for 30 s.
 */
using UnityEngine;
using GeneralNameSpace;

public abstract class DroneState
{
    public DroneAI droneAI { get; protected set; }
    public float timeCounter { get; protected set; }

    public abstract void InitDroneAI(DroneAI droneAI);
    public abstract void FixedBehaviour();
    public abstract void NormalBehaviour();

    public virtual void GetDamage(SpaceDamage dmg) { }
    public virtual void OnTriggerEnter(Collider2D collision) { }
    public virtual void OnTriggerExit(Collider2D collision) { }
    public virtual void OnTriggerStay(Collider2D collision) { }
    public virtual void OnStateExit() { }
}

/*********************************** PATROL STATE ***********************************/
public class DronePatrolState : DroneState
{
    private Vector2 patrolTarget;
    private float targetDistance;
    private float scanTimer;

    public override void InitDroneAI(DroneAI droneAI)
    {
        this.droneAI = droneAI;
        timeCounter = 0f;
        scanTimer = 0f;
        patrolTarget = GetPatrolTarget();
    }

    public override void FixedBehaviour()
    {
        targetDistance = droneAI.drone.DeltaDistance(patrolTarget);
        
        if(targetDistance > 1f)
        {
            droneAI.drone.MoveTo(patrolTarget, 1);
            droneAI.drone.Scan(false);
        }
        else
        {
            droneAI.drone.Idle();
            droneAI.drone.Scan(true);
            scanTimer += Time.fixedDeltaTime;
            if (scanTimer > 2f)
            {
                patrolTarget = GetPatrolTarget();
                scanTimer = 0f;
            }
        }
    }

    public override void NormalBehaviour()
    {
        timeCounter += Time.deltaTime;

        if(timeCounter > 2f)
        {
            // Asks the controller for work every 2 s. The assigned task then switches the state
            // through SetTask.
            droneAI.AssignTask(droneAI);
            timeCounter = 0f;
        }
    }

    public override void OnTriggerStay(Collider2D collision)
    {
        var spaceObject = collision.GetComponent<SpaceObject>();
        if (spaceObject != null)
            if (spaceObject != droneAI.drone)
                if (droneAI.RegisterNewTask(spaceObject, AITaskType.Default))
                    droneAI.AssignTask(droneAI);
    }

    public override void GetDamage(SpaceDamage dmg)
    {
        if (dmg.sender != null)
            if (dmg.sender != droneAI.drone)
                if (droneAI.RegisterNewTask(dmg.sender, AITaskType.Default))
                    droneAI.AssignTask(droneAI, droneAI.GetTask(dmg.sender, AITaskType.Destroy));      
    }

    /// <summary>
    /// Rotates a point at ELYSIUM_RADIUS plus 8 to 11 around elysiumT, since integer Random.Range
    /// excludes its maximum. The angle is the drone's polar angle plus -15 to 14 degrees. Example:
    /// a drone at polar 30° gets a point between 15° and 44°.
    /// </summary>
    private Vector2 GetPatrolTarget() => SC.System.elysiumT.position + Quaternion.Euler(0f, 0f, droneAI.drone.transform.eulerAngles.z + 90f + Random.Range(-15, 15)) * new Vector3(SC.ELYSIUM_RADIUS + Random.Range(8, 12), 0f, 0f);
}

/*********************************** ATTACK STATE ***********************************/
public class DroneAttackState : DroneState
{
    private DestroyTask localTask;
    private float shotCounter, positionCounter;
    private float deltaDistanceTarget;
    private Vector2 targetPosition;

    public override void InitDroneAI(DroneAI droneAI)
    {
        this.droneAI = droneAI;      
        timeCounter = 0f;
        localTask = (DestroyTask)this.droneAI.task;
        targetPosition = GetTargetPosition();
        droneAI.drone.Scan(false);
    }

    public override void FixedBehaviour()
    {
        if(localTask.CheckStatus())
        {
            droneAI.AssignTask(droneAI);
            return;
        }

        deltaDistanceTarget = droneAI.drone.DeltaDistance(targetPosition);
        // Beyond 30 units the drone slides tangentially toward the target point's angle. Between 1
        // and 30 units it flies straight at the point.
        if(deltaDistanceTarget > 30f)
        {
            droneAI.drone.MoveToAngle(targetPosition, 1);
        }
        else if(deltaDistanceTarget > 1f)
        {
            droneAI.drone.MoveTo(targetPosition, 1); 
        }
        else
        {
            droneAI.drone.Idle();
            positionCounter += Time.fixedDeltaTime;
            if(positionCounter > 2f)
            {
                // Restarting positionCounter at 0 to 0.5 makes the next reposition come after 1.5
                // to 2 s.
                positionCounter = Random.Range(0, 0.5f);
                targetPosition = GetTargetPosition();               
            }
        }

        // The range check uses the distance to the chosen position, not to the target. shotCounter
        // grows in NormalBehaviour, so shots are more than SHOT_FREQUENCY (1 s) apart. Firing
        // needs both Aim and AimLaser to succeed.
        if (deltaDistanceTarget < SC.System.AspectDistance() + 1f && shotCounter > Drone.SHOT_FREQUENCY)
        {
            bool aiming = droneAI.drone.Aim(localTask.target.transform.position);
            if (aiming && droneAI.drone.AimLaser())
            {
                droneAI.drone.Shot();
                shotCounter = 0f;
            }
        }
    }

    public override void NormalBehaviour()
    {
        shotCounter += Time.deltaTime;
        timeCounter += Time.deltaTime;

        // timeCounter is reset whenever the target is inside the trigger, so this gives up after
        // 30 s without seeing it.
        if(timeCounter > 30f)
        {
            droneAI.BreakTask(droneAI, localTask);
        }
    }

    public override void OnTriggerExit(Collider2D collision)
    {
        var spaceObject = collision.GetComponent<SpaceObject>();
        if (spaceObject != null)
            if (spaceObject == localTask.target)
                droneAI.BreakTask(droneAI, localTask);
    }

    public override void OnTriggerStay(Collider2D collision)
    {
        var spaceObject = collision.GetComponent<SpaceObject>();
        {
            if (spaceObject != null && spaceObject == localTask.target)
                timeCounter = 0f;
        }
        if (spaceObject != null && spaceObject != droneAI.drone)
            droneAI.RegisterNewTask(spaceObject);   
    }

    public override void GetDamage(SpaceDamage dmg)
    {
        if (dmg.sender != null)
            if (dmg.sender != droneAI.drone)
                if (localTask.target != dmg.sender)
                    if (droneAI.RegisterNewTask(dmg.sender, AITaskType.Default))
                    {
                        // Switching to an attacker releases the current task without requesting a
                        // replacement, then assigns the attacker's Destroy task directly.
                        droneAI.BreakTask(droneAI, localTask, false);
                        droneAI.AssignTask(droneAI, droneAI.GetTask(dmg.sender, AITaskType.Destroy));
                    }
    }

    /// <summary>
    /// Built the same way as the patrol point, but around the target's z angle plus 90 with -10 to
    /// 9 degrees of spread, at radius plus 7 to 10.
    /// </summary>
    private Vector2 GetTargetPosition() => SC.System.elysiumT.position + Quaternion.Euler(0f, 0f, localTask.target.transform.eulerAngles.z + 90f + Random.Range(-10, 10)) * new Vector3(SC.ELYSIUM_RADIUS + Random.Range(7, 11), 0f, 0f);
}
