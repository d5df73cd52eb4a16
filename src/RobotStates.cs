/*
 * Drives robot behaviour through top-level RobotState classes. Each one reacts to damage and to
 * objects in its trigger by registering tasks on robotAI, and sometimes asks robotAI to assign
 * one. Most callbacks are then forwarded to an optional activeState sub-state. Sub-states share
 * data through their parent and switch among themselves with the parent's SetSubState. RobotNormal
 * holds searchedObjects, intrestingObject and patrolLightAngle for the patrol, wait, interested,
 * escape and rest sub-states. RobotBox holds the trolley that the load sub-state claims, and the
 * collect sub-state pushes the trolley named by its CollectTask. Patrol hands over to wait once
 * its turn is reached, and wait hands back to patrol after 2 to 4 seconds.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using GeneralNameSpace;


/// <summary>
/// Default mode: it patrols, picks up work from objects in range, flees when badly hurt and
/// investigates objects at random.
/// </summary>
public class RobotNormal : RobotState
{
    /// <summary>
    /// Objects already investigated; OnTriggerStay skips any object in this list, so each one is
    /// investigated at most once per stay in this state.
    /// </summary>
    public List<SpaceObject> searchedObjects;
    /// <summary>
    /// Target handed to RobotIntrestedState; set just before that sub-state is entered and cleared
    /// to null when its investigation ends.
    /// </summary>
    public SpaceObject intrestingObject;
    /// <summary>
    /// Angle that the patrol, wait and interested sub-states ease the light toward each frame.
    /// </summary>
    public float patrolLightAngle;

    /// <summary>
    /// Seconds since a task was last requested; every path here that asks robotAI for a task resets
    /// it to zero.
    /// </summary>
    private float newTaskCounter;

    /// <summary>
    /// Entering this state resets the poll timer, turns the light on and replaces searchedObjects,
    /// so objects investigated during an earlier stay can be investigated again.
    /// </summary>
    public override void InitRobotAI(RobotAI robotAI)
    {
        this.robotAI = robotAI;
        newTaskCounter = 0;

        robotAI.robot.TurnLight(true);

        searchedObjects = new List<SpaceObject>();
    }
    public override void FixedBehaviour()
    {
        activeState?.FixedBehaviour();
    }
    public override void NormalBehaviour()
    {
        // Once the counter passes one second and the robot is not in the "Explore" animation,
        // robotAI is polled for a task and the sub-state skips its update for that frame. At 60
        // fps, polling happens roughly every 61 frames.
        newTaskCounter += Time.deltaTime;

        if(newTaskCounter > 1 && robotAI.robot.activeAnimState != "Explore")
        {
            robotAI.AssignTask(robotAI);
            newTaskCounter = 0;
        }
        else
        {
            activeState?.NormalBehaviour();
        }
    }
    /// <summary>
    /// Only damage from a non-null sender that is neither this robot nor a robot type counts. With
    /// COURAGE 0.7 the robot flees below 30% health. Otherwise it registers a Destroy task and
    /// assigns it at once, but only if registration succeeded. The sub-state receives the damage in
    /// every case.
    /// </summary>
    public override void GetDamage(SpaceDamage dmg)
    {
        if (dmg.sender != null && dmg.sender != robotAI.robot && !SC.System.IsRobotType(dmg.sender.type))
        {
            if (robotAI.robot.GetPercentHealth() < 1f - robotAI.robot.settings.COURAGE)
            {
                // Prevents re-entering the escape sub-state on every further hit while the robot
                // is already fleeing.
                if (!(activeState is RobotEscapeState))
                {
                    SetSubState<RobotEscapeState>();
                }
            }
            else if (robotAI.RegisterNewTask(dmg.sender, AITaskType.Destroy))
            {
                robotAI.AssignTask(robotAI, robotAI.GetTask(dmg.sender, AITaskType.Destroy));
                newTaskCounter = 0;
            }
        }
        activeState?.GetDamage(dmg);
    }
    public override void OnTriggerEnter(Collider2D collision)
    {
        activeState?.OnTriggerEnter(collision);
    }
    public override void OnTriggerExit(Collider2D collision)
    {
        activeState?.OnTriggerExit(collision);
    }
    /// <summary>
    /// Checked in priority order: machines to repair, energy boxes, junk boxes, parts boxes,
    /// trolleys. A failed registration falls through to the later branches. A junk box always stops
    /// at its own branch, even with no scrapheap built, so it never reaches the curiosity branch.
    /// </summary>
    public override void OnTriggerStay(Collider2D collision)
    {
        SpaceObject obj = collision.GetComponent<SpaceObject>();
        
        if (obj != null && obj != robotAI.robot)
        {
            if (obj is ControlableMachine && robotAI.RegisterNewTask(obj, AITaskType.Repair))
            {
                robotAI.AssignTask(robotAI);
                newTaskCounter = 0;
            }
            else if (obj is EnergyBox && robotAI.RegisterNewTask(obj, AITaskType.Load))
            {
                robotAI.AssignTask(robotAI);
                newTaskCounter = 0;
            }
            else if (obj is JunkBox)
            {
                if (SystemStatus.status.isScrapheapBuilded && robotAI.RegisterNewTask(obj, AITaskType.Load))
                {
                    robotAI.AssignTask(robotAI);
                    newTaskCounter = 0;
                }
            }
            else if (obj is PartsBox && robotAI.RegisterNewTask(obj, AITaskType.Load))
            {
                robotAI.AssignTask(robotAI);
                newTaskCounter = 0;
            }
            else if (obj is Trolley && robotAI.RegisterNewTask(obj, AITaskType.Collect))
            {
                robotAI.AssignTask(robotAI);
                newTaskCounter = 0;
            }
            else if (!robotAI.task.CheckStatus() && UnityEngine.Random.value < robotAI.robot.settings.CURIOSITY)
            {
                if (activeState is RobotPatrolState || activeState is RobotWaitState)
                {
                    if (!searchedObjects.Contains(obj))
                    {
                        intrestingObject = obj;
                        SetSubState<RobotIntrestedState>();
                    }
                }
            }
        }
        activeState?.OnTriggerStay(collision);
    }
    /// <summary>
    /// Turns the light off that InitRobotAI turned on.
    /// </summary>
    public override void OnStateExit()
    {
        robotAI.robot.TurnLight(false);
    }
    /// <summary>
    /// The integer overload of Random.Range excludes its maximum, so the result is a whole number
    /// of degrees from 0 to 179.
    /// </summary>
    public float RandomLightAngle()
    {
        return UnityEngine.Random.Range(0, 180);
    }
}
/// <summary>
/// Hauling mode, used with the load and collect sub-states that move boxes on a trolley.
/// </summary>
public class RobotBox : RobotState
{
    /// <summary>
    /// Trolley claimed by RobotLoadState.SearchTrolley; its ownership is released in OnStateExit.
    /// </summary>
    public Trolley trolley;


    public override void InitRobotAI(RobotAI robotAI)
    {
        this.robotAI = robotAI;
    }
    /// <summary>
    /// When the current task's CheckStatus() is true, a new task is requested in place of running
    /// the sub-state's physics step.
    /// </summary>
    public override void FixedBehaviour()
    {
        if (robotAI.task.CheckStatus())
        {
            robotAI.AssignTask(robotAI);
        }
        else
        {
            activeState?.FixedBehaviour();
        }
    }
    /// <summary>
    /// Left empty, so sub-states get no per-frame update while hauling; the load and collect
    /// sub-states do all their work in FixedBehaviour.
    /// </summary>
    public override void NormalBehaviour()
    {
        
    }
    /// <summary>
    /// Unlike RobotNormal there is no courage check: a successfully registered Destroy task
    /// replaces the current task at once, which is broken with false first.
    /// </summary>
    public override void GetDamage(SpaceDamage dmg)
    {
        if (dmg.sender != null && dmg.sender != robotAI.robot && !SC.System.IsRobotType(dmg.sender.type))
        {
            if (robotAI.RegisterNewTask(dmg.sender, AITaskType.Destroy))
            {
                robotAI.BreakTask(robotAI, robotAI.task, false);
                robotAI.AssignTask(robotAI, robotAI.GetTask(dmg.sender, AITaskType.Destroy));
            }
        }
        activeState?.GetDamage(dmg);
    }
    public override void OnTriggerEnter(Collider2D collision)
    {
        activeState?.OnTriggerEnter(collision);
    }
    public override void OnTriggerExit(Collider2D collision)
    {
        activeState?.OnTriggerExit(collision);
    }
    /// <summary>
    /// Tasks are only registered, never assigned, so the hauling job in progress carries on.
    /// </summary>
    public override void OnTriggerStay(Collider2D collision)
    {
        SpaceObject obj = collision.GetComponent<SpaceObject>();

        if (obj != null && obj != robotAI.robot)
        {
            if (obj is ControlableMachine)
            {
                robotAI.RegisterNewTask(obj, AITaskType.Repair);
            }
            else if (obj is EnergyBox || obj is PartsBox)
            {
                robotAI.RegisterNewTask(obj, AITaskType.Load);
            }
            else if (obj is JunkBox)
            {
                if (SystemStatus.status.isScrapheapBuilded)
                {
                    robotAI.RegisterNewTask(obj, AITaskType.Load);
                }
            }
            else if (obj is Trolley)
            {
                robotAI.RegisterNewTask(obj, AITaskType.Collect);
            }
        }

        activeState?.OnTriggerStay(collision);
    }
    /// <summary>
    /// Order on exit: release the trolley, stop pushing, switch off the light, then let the
    /// sub-state clean up, e.g. collect releases its own trolley.
    /// </summary>
    public override void OnStateExit()
    {
        trolley?.ResetOwner();
        robotAI.robot.UnPush();
        robotAI.robot.TurnLight(false);
        activeState?.OnStateExit();
    }
}
/// <summary>
/// Mode for TankTask work. The task is rechecked every physics step, and damage or nearby objects
/// only register tasks.
/// </summary>
public class RobotTank : RobotState
{
    public override void InitRobotAI(RobotAI robotAI)
    {
        this.robotAI = robotAI;
    }
    /// <summary>
    /// Requests a new task as soon as CheckStatus() on the current one is true; otherwise the
    /// sub-state moves the robot.
    /// </summary>
    public override void FixedBehaviour()
    {
        if (robotAI.task.CheckStatus())
        {
            robotAI.AssignTask(robotAI);
        }
        else
        {
            activeState?.FixedBehaviour();
        }
    }
    public override void NormalBehaviour()
    {
        activeState?.NormalBehaviour();
    }
    /// <summary>
    /// Registers the attacker as a Destroy target without interrupting the current task.
    /// </summary>
    public override void GetDamage(SpaceDamage dmg)
    {
        if (dmg.sender != null && dmg.sender != robotAI.robot && !SC.System.IsRobotType(dmg.sender.type))
        {
            robotAI.RegisterNewTask(dmg.sender, AITaskType.Destroy);
        }
        activeState?.GetDamage(dmg);
    }
    public override void OnTriggerEnter(Collider2D collision)
    {
        activeState?.OnTriggerEnter(collision);
    }
    public override void OnTriggerExit(Collider2D collision)
    {
        activeState?.OnTriggerExit(collision);
    }
    /// <summary>
    /// Same scan as RobotBox: objects in range only add tasks to robotAI.
    /// </summary>
    public override void OnTriggerStay(Collider2D collision)
    {
        SpaceObject obj = collision.GetComponent<SpaceObject>();
        
        if (obj != null && obj != robotAI.robot)
        {
            if (obj is ControlableMachine)
            {
                robotAI.RegisterNewTask(obj, AITaskType.Repair);
            }
            else if (obj is EnergyBox || obj is PartsBox)
            {
                robotAI.RegisterNewTask(obj, AITaskType.Load);
            }
            else if (obj is JunkBox)
            {
                if (SystemStatus.status.isScrapheapBuilded)
                {
                    robotAI.RegisterNewTask(obj, AITaskType.Load);
                }
            }
            else if (obj is Trolley)
            {
                robotAI.RegisterNewTask(obj, AITaskType.Collect);
            }
        }

        activeState?.OnTriggerStay(collision);
    }
    public override void OnStateExit()
    {
        activeState?.OnStateExit();
    }
}
/// <summary>
/// Combat mode. Its damage reaction depends on remaining health and on who fired.
/// </summary>
public class RobotAttack : RobotState
{
    public override void InitRobotAI(RobotAI robotAI)
    {
        this.robotAI = robotAI;
    }
    public override void FixedBehaviour()
    {
        if (robotAI.task.CheckStatus())
        {
            robotAI.AssignTask(robotAI);
        }
        else
        {
            activeState?.FixedBehaviour();
        }
    }
    public override void NormalBehaviour()
    { 
        activeState?.NormalBehaviour();
    }
    /// <summary>
    /// Checks run from lowest health up. Below 5% the robot detonates. Below 1 - COURAGE it gets
    /// away. Otherwise a new attacker that is not the current Destroy target replaces that target.
    /// Example: COURAGE 0.6 and health 0.3 gives 0.3 &lt; 0.4, so it gets away; health 0.04
    /// detonates, because that test runs first.
    /// </summary>
    public override void GetDamage(SpaceDamage dmg)
    {
        if (dmg.sender != null && dmg.sender != robotAI.robot && !SC.System.IsRobotType(dmg.sender.type))
        {
            if (robotAI.robot.GetPercentHealth() < 0.05f)
            {
                SetSubState<RobotDetonateState>();
            }
            else if (robotAI.robot.GetPercentHealth() < 1f - robotAI.robot.settings.COURAGE)
            {
                SetSubState<RobotGetAwayState>();
            }
            else if (dmg.sender != (robotAI.task as DestroyTask).target && robotAI.RegisterNewTask(dmg.sender, AITaskType.Destroy))
            {
                robotAI.BreakTask(robotAI, robotAI.task, false);
                robotAI.AssignTask(robotAI, robotAI.GetTask(dmg.sender, AITaskType.Destroy));
            }
        }
        activeState?.GetDamage(dmg);
    }
    public override void OnTriggerEnter(Collider2D collision)
    {
        activeState?.OnTriggerEnter(collision);
    }
    public override void OnTriggerExit(Collider2D collision)
    {
        activeState?.OnTriggerExit(collision);
    }
    /// <summary>
    /// Objects in range only register tasks, so combat is not interrupted by work.
    /// </summary>
    public override void OnTriggerStay(Collider2D collision)
    {
        SpaceObject obj = collision.GetComponent<SpaceObject>();

        if (obj != null && obj != robotAI.robot)
        {
            if (obj is ControlableMachine)
            {
                robotAI.RegisterNewTask(obj, AITaskType.Repair);
            }
            else if (obj is EnergyBox || obj is PartsBox)
            {
                robotAI.RegisterNewTask(obj, AITaskType.Load);
            }
            else if (obj is JunkBox)
            {
                if (SystemStatus.status.isScrapheapBuilded)
                {
                    robotAI.RegisterNewTask(obj, AITaskType.Load);
                }
            }
            else if (obj is Trolley)
            {
                robotAI.RegisterNewTask(obj, AITaskType.Collect);
            }
        }
        
        activeState?.OnTriggerStay(collision);
    }
    public override void OnStateExit()
    {
        activeState?.OnStateExit();
    }
}
/// <summary>
/// Repair mode. It follows the same recheck-or-delegate loop as RobotTank.
/// </summary>
public class RobotRepair : RobotState
{
     public override void InitRobotAI(RobotAI robotAI)
    {
        this.robotAI = robotAI;
    }
    public override void FixedBehaviour()
    {
        if (robotAI.task.CheckStatus())
        {
            robotAI.AssignTask(robotAI);
        }
        else
        {
            activeState?.FixedBehaviour();
        }
    }
    public override void NormalBehaviour()
    {
        activeState?.NormalBehaviour();
    }
    /// <summary>
    /// The attacker is registered as a Destroy task while the repair goes on.
    /// </summary>
    public override void GetDamage(SpaceDamage dmg)
    {
        if (dmg.sender != null && dmg.sender != robotAI.robot && !SC.System.IsRobotType(dmg.sender.type))
        {
           robotAI.RegisterNewTask(dmg.sender, AITaskType.Destroy);
        }
        activeState?.GetDamage(dmg);
    }
    public override void OnTriggerEnter(Collider2D collision)
    {
        activeState?.OnTriggerEnter(collision);
    }
    public override void OnTriggerExit(Collider2D collision)
    {
        activeState?.OnTriggerExit(collision);
    }
    /// <summary>
    /// Same registration-only scan as the other work modes.
    /// </summary>
    public override void OnTriggerStay(Collider2D collision)
    {
        SpaceObject obj = collision.GetComponent<SpaceObject>();

        if (obj != null && obj != robotAI.robot)
        {
            if (obj is ControlableMachine)
            {
                robotAI.RegisterNewTask(obj, AITaskType.Repair);
            }
            else if (obj is EnergyBox || obj is PartsBox)
            {
                robotAI.RegisterNewTask(obj, AITaskType.Load);
            }
            else if (obj is JunkBox)
            {
                if (SystemStatus.status.isScrapheapBuilded)
                {
                    robotAI.RegisterNewTask(obj, AITaskType.Load);
                }
            }
            else if (obj is Trolley)
            {
                robotAI.RegisterNewTask(obj, AITaskType.Collect);
            }
        }

        activeState?.OnTriggerStay(collision);
    }
    public override void OnStateExit()
    {
        activeState?.OnStateExit();
    }
}
/// <summary>
/// Sub-state of RobotNormal: turns the robot to a nearby random angle, then hands over to
/// RobotWaitState.
/// </summary>
public class RobotPatrolState : RobotSubState
{
    /// <summary>
    /// Parent cast to RobotNormal so its shared patrol fields are reachable.
    /// </summary>
    private RobotNormal robotStateAI;

    private float patrolTargetAngle;

    /// <summary>
    /// Requests a rest when health is below 99% and at least one RobotPort exists. There is no
    /// return after that request, so the target angle and light setup below still run.
    /// </summary>
    public override void InitSubRobotAI(RobotState robotStateAI)
    {
        this.robotStateAI = robotStateAI as RobotNormal;
        robotAPI = robotStateAI.robotAI.robot;

        timeCounter = 0f;

        if (robotAPI.GetPercentHealth() < 0.99f && SC.System.elysium.architecture.GetBuildingsOfType<RobotPort>().Length != 0)
        {
            robotStateAI.SetSubState<RobotRestState>();
        }

        patrolTargetAngle = RandomTargetAngle();

        robotAPI.TurnLight(true);
        this.robotStateAI.patrolLightAngle = this.robotStateAI.RandomLightAngle();
    }
    public override void FixedBehaviour()
    {
        // Turns at 0.8 speed until within 2 degrees of the target, then idles and hands over to
        // waiting.
        if (robotAPI.DeltaAngle(patrolTargetAngle, true) > 2f)
        {
            robotAPI.MoveToAngle(patrolTargetAngle, 0.8f, false);
        }
        else
        {
            robotAPI.Idle();
            robotStateAI.SetSubState<RobotWaitState>();
        }
    }
    public override void NormalBehaviour()
    {
        // Using deltaTime as the lerp factor closes about that fraction of the remaining gap each
        // frame, so the light swings slowly.
        robotAPI.AngleLight(Mathf.LerpAngle(robotAPI.GetLightAngle(), robotStateAI.patrolLightAngle, Time.deltaTime));
    }

    /// <summary>
    /// The robot's z rotation plus 90, plus or minus 10 to 20 degrees, wrapped to 360. Example: z =
    /// 300 with +15 gives 405 % 360 = 45. The smallest sum is 0 + 90 - 20 = 70, so the float
    /// remainder is never negative.
    /// </summary>
    private float RandomTargetAngle()
    {
        return (robotStateAI.robotAI.robot.transform.rotation.eulerAngles.z + 90 + (UnityEngine.Random.value > 0.5f ? 1 : -1) * UnityEngine.Random.Range(10f, 20f)) % 360f;
    }
}
/// <summary>
/// Sub-state of RobotNormal: stands still for a random time while the light drifts, then returns to
/// patrol.
/// </summary>
public class RobotWaitState : RobotSubState
{
    private RobotNormal robotStateAI;

    // Ожидание
    private float timeToWait;

    public override void InitSubRobotAI(RobotState robotStateAI)
    {
        this.robotStateAI = robotStateAI as RobotNormal;
        robotAPI = robotStateAI.robotAI.robot;

        timeCounter = 0f;

        // Random.Range with floats gives a wait between 2 and 4 seconds inclusive, drawn again on
        // every entry.
        timeToWait = RandomTime(2f, 4f);
        this.robotStateAI.patrolLightAngle = this.robotStateAI.RandomLightAngle();
    }
    public override void FixedBehaviour()
    {
        robotAPI.Idle();
    }
    /// <summary>
    /// Waiting time is counted with frame time, while FixedBehaviour only keeps the robot idle.
    /// </summary>
    public override void NormalBehaviour()
    {
        timeCounter += Time.deltaTime;
        robotAPI.AngleLight(Mathf.LerpAngle(robotAPI.GetLightAngle(), robotStateAI.patrolLightAngle, Time.deltaTime));
        // времени ничего не происходит, прекращаем ожидание
        if (timeCounter > timeToWait)
        {
            robotStateAI.SetSubState<RobotPatrolState>();
        }
    }

    private float RandomTime(float min, float max)
    {
        return UnityEngine.Random.Range(min, max);
    }
}
/// <summary>
/// Sub-state of RobotNormal: turns toward intrestingObject, lights it for a while, then marks it as
/// searched.
/// </summary>
public class RobotIntrestedState : RobotSubState
{
    /// <summary>
    /// Fixed-step seconds spent aligned with the target; the investigation ends once this passes
    /// timeToWait, which is 2.5 seconds.
    /// </summary>
    private float timeOverTarget;
    private float timeToWait;

    /// <summary>
    /// Ensures ExploreLight and RandomSound fire once per visit, not on every aligned step.
    /// </summary>
    private bool investigated = false;

    private RobotNormal robotStateAI;


    public override void InitSubRobotAI(RobotState robotStateAI)
    {
        this.robotStateAI = robotStateAI as RobotNormal;
        robotAPI = robotStateAI.robotAI.robot;

        timeToWait = 2.5f;

        timeCounter = timeOverTarget = 0;
    }
    /// <summary>
    /// A null target ends the visit at once. Otherwise the robot turns until within 2 degrees, then
    /// idles and accumulates aligned time.
    /// </summary>
    public override void FixedBehaviour()
    {
        if (robotStateAI.intrestingObject != null)
        {
            if (timeOverTarget < timeToWait)
            {
                if (robotAPI.DeltaAngle(robotStateAI.intrestingObject, true) > 2f)
                {
                    robotAPI.MoveToAngle(robotStateAI.intrestingObject, 1f, false);
                }
                else
                {
                    robotAPI.Idle();
                    timeOverTarget += Time.fixedDeltaTime;

                    // The vector runs from the object to the light, and the +90 turns its angle
                    // into the light angle. Example: with the light straight above the object, dir
                    // is (0, d), Atan2 gives 90 and the light angle becomes 180.
                    Vector3 dir = robotAPI.GetLightTransform().position - robotStateAI.intrestingObject.transform.position;

                    float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
                    robotStateAI.patrolLightAngle = angle + 90;

                    if (!investigated)
                    {
                        investigated = true;
                        robotAPI.ExploreLight();
                        robotAPI.RandomSound();
                    }
                }
            }
            else
            {
                // Adding the object to searchedObjects keeps RobotNormal from choosing it again.
                robotStateAI.searchedObjects.Add(robotStateAI.intrestingObject);
                robotStateAI.intrestingObject = null;
                robotStateAI.SetSubState<RobotPatrolState>();
            }
        }
        else
        {
            robotStateAI.SetSubState<RobotPatrolState>();
        }
    }
    public override void NormalBehaviour()
    {
        // The light eases twice as fast here as in patrol and wait.
        robotAPI.AngleLight(Mathf.LerpAngle(robotAPI.GetLightAngle(), robotStateAI.patrolLightAngle, 2f * Time.deltaTime));
        timeCounter += Time.deltaTime;
        // A 10-second limit in frame time ends the visit even if the robot never lines up.
        if (timeCounter > 10f)
        {
            robotStateAI.searchedObjects.Add(robotStateAI.intrestingObject);
            robotStateAI.intrestingObject = null;
            robotStateAI.SetSubState<RobotPatrolState>();
        }
    }

    
}
/// <summary>
/// Sub-state of RobotNormal: with the light off, it keeps moving to fresh random angles for 10
/// seconds, then returns to patrol.
/// </summary>
public class RobotEscapeState : RobotSubState
{
    private RobotNormal robotStateAI;

    private float escapeTargetAngle;

    public override void InitSubRobotAI(RobotState robotStateAI)
    {
        this.robotStateAI = robotStateAI as RobotNormal;
        robotAPI = robotStateAI.robotAI.robot;

        timeCounter = 0f;

        escapeTargetAngle = RandomTargetAngle();

        robotAPI.TurnLight(false);
    }
    /// <summary>
    /// On reaching the angle a new one is drawn at once, so the robot keeps moving until the timer
    /// in NormalBehaviour ends the escape.
    /// </summary>
    public override void FixedBehaviour()
    {
        if (robotAPI.DeltaAngle(escapeTargetAngle, true) > 2f)
        {
            robotAPI.MoveToAngle(escapeTargetAngle, 1f, true);
        }
        else
        {
            robotAPI.Idle();
            escapeTargetAngle = RandomTargetAngle();
        }
    }
    public override void NormalBehaviour()
    {
        timeCounter += Time.deltaTime;

        if (timeCounter > 10f)
        {
            robotStateAI.SetSubState<RobotPatrolState>();
        }
    }

    /// <summary>
    /// Wider than patrol: 25 to 40 degrees either side of z + 90. Example: z = 0 gives 50 to 65 or
    /// 115 to 130.
    /// </summary>
    private float RandomTargetAngle()
    {
        return (robotStateAI.robotAI.robot.transform.rotation.eulerAngles.z + 90 + (UnityEngine.Random.value > 0.5f ? 1 : -1) * UnityEngine.Random.Range(25f, 40f)) % 360;
    }
}
/// <summary>
/// Sub-state of RobotNormal: goes to the angularly nearest RobotPort and calls Regeneration there
/// until healed or timed out.
/// </summary>
public class RobotRestState : RobotSubState
{
    private RobotNormal robotStateAI;
    private float deltaTarget;
    private RobotPort port;

    public override void InitSubRobotAI(RobotState robotStateAI)
    {
        this.robotStateAI = robotStateAI as RobotNormal;
        robotAPI = robotStateAI.robotAI.robot;

        // The port found here is looked up again on every physics step, because ports can appear
        // or disappear.
        port = GetNearestRobotPort();
    }
    public override void FixedBehaviour()
    {
        // Assigning inside the condition relies on Unity's object-to-bool conversion, which is
        // false for null or a destroyed object.
        if (port = GetNearestRobotPort())
        {
            deltaTarget = robotAPI.DeltaAngle(port.elysiumRotation.eulerAngles.z, true);

            // Within 2 degrees of the port, the robot regenerates in place of moving.
            if (deltaTarget > 2f)
            {
                robotAPI.MoveToAngle(port.elysiumRotation.eulerAngles.z, 1f, false);
            }
            else
            {
                robotAPI.Regeneration();
            }
        }
        else
        {
            // Execution still goes on to the timer check below, which can request patrol a second
            // time in the same step.
            robotStateAI.SetSubState<RobotPatrolState>();
        }

        timeCounter += Time.fixedDeltaTime;
        // Leaves after 100 seconds of fixed time or at 99% health. This is the same threshold that
        // patrol uses to send the robot here, so a healed robot is not sent straight back.
        if (timeCounter > 100f || robotAPI.GetPercentHealth() >= 0.99f)
        {
            robotStateAI.SetSubState<RobotPatrolState>();
        }
    }
    public override void NormalBehaviour()
    {
        
    }

    /// <summary>
    /// Chooses by angular distance around the base, not straight-line distance. 360 serves as an
    /// upper bound, and with strict &lt; the earlier port wins a tie. The empty list is checked
    /// after the loop, which then never ran.
    /// </summary>
    private RobotPort GetNearestRobotPort()
    {
        List<Building> buildings = new List<Building>(SC.System.elysium.architecture.GetBuildingsOfType<RobotPort>());
        float distance = 360;
        int index = 0;

        for (int i = 0; i < buildings.Count; ++i)
        {
            float dist = robotAPI.DeltaAngle(buildings[i].elysiumRotation.eulerAngles.z, true);
            if (dist < distance)
            {
                distance = dist;
                index = i;
            }
        }

        if (buildings.Count == 0)
        {
            return null;
        }

        return buildings[index] as RobotPort;
    }
}
/// <summary>
/// Sub-state of RobotBox: gets an empty trolley, moves to the side of it facing away from the box,
/// and pushes it toward the task's box.
/// </summary>
public class RobotLoadState : RobotSubState
{
    private RobotBox robotStateAI;
    /// <summary>
    /// Cast from robotAI.task at entry, so this sub-state expects the current task to be a
    /// LoadTask.
    /// </summary>
    private LoadTask localTask;

    private float deltaDistanceTrolley;
    private float dotBox;
    private Vector2 targetTrolleyPosition;

    public override void InitSubRobotAI(RobotState robotStateAI)
    {
        this.robotStateAI = robotStateAI as RobotBox;
        localTask = (LoadTask)robotStateAI.robotAI.task;

        robotAPI = robotStateAI.robotAI.robot;

        // Claims a trolley before the first physics step uses robotStateAI.trolley.
        SearchTrolley();
    }
    public override void FixedBehaviour()
    {
        if (robotStateAI.trolley != null && !robotStateAI.trolley.hasBox)
        {
            // The sign of the dot product along the robot's right axis says which side of the
            // robot the box is on, and it picks both the approach side and the push direction.
            dotBox = Vector2.Dot(robotAPI.transform.right, (robotAPI.transform.position - localTask.box.transform.position));

            // Example: with TROLLEY_OFFSET 1.5 and dotBox > 0, the target is the trolley position
            // plus 1.5 along the trolley's right axis, and the push below is (-MOVE_SPEED, 0).
            targetTrolleyPosition = robotStateAI.trolley.transform.position + (dotBox > 0 ? 1 : -1) * robotAPI.settings.TROLLEY_OFFSET * robotStateAI.trolley.transform.right;

            deltaDistanceTrolley = robotAPI.DeltaDistance(targetTrolleyPosition);

            // Three distance bands: beyond 1 at full speed, from 0.35 to 1 at 0.8 speed, both
            // without pushing, and within 0.35 the robot heads for the box and pushes.
            if (deltaDistanceTrolley > 1f)
            {
                robotAPI.MoveToAngle(targetTrolleyPosition, 1f, false);

                robotAPI.UnPush();
            }
            else if (deltaDistanceTrolley > 0.35f)
            {
                robotAPI.MoveToAngle(targetTrolleyPosition, 0.8f, false);

                robotAPI.UnPush();
            }
            else
            {
                robotAPI.MoveToAngle(localTask.box, 1f, false);

                robotAPI.Push(!(dotBox > 0));

                robotStateAI.trolley.Push(new Vector2((dotBox > 0 ? -1 : 1) * robotAPI.settings.MOVE_SPEED, 0));
            }
        }
        else
        {
            // Once the trolley holds a box or is gone, robotAI is asked for the next task.
            robotStateAI.robotAI.AssignTask(robotStateAI.robotAI);
        }
    }
    public override void NormalBehaviour()
    {
        
    }

    /// <summary>
    /// Runs only when there is no trolley or the current one is full. It takes the first empty
    /// trolley under spaceT that is unowned or already owned by this robot, and otherwise builds
    /// one. GetComponentsInChildren returns an empty array when nothing matches, so that case leads
    /// to building.
    /// </summary>
    private void SearchTrolley()
    {
        if (robotStateAI.trolley == null || robotStateAI.trolley.hasBox)
        {
            Trolley[] trolleys = SC.System.spaceT.GetComponentsInChildren<Trolley>();
            if (trolleys != null)
            {
                for (int i = 0; i < trolleys.Length; ++i)
                {
                    if (!trolleys[i].hasBox && (trolleys[i].owner == null || trolleys[i].owner == robotAPI))
                    {
                        robotStateAI.trolley = trolleys[i];
                        robotStateAI.trolley.SetOwner(robotAPI);
                        return;
                    }
                }
            }
            robotStateAI.trolley = robotAPI.BuildTrolley();
            robotStateAI.trolley.SetOwner(robotAPI);
        }
    }
}
/// <summary>
/// Sub-state of RobotBox: pushes the task's loaded trolley toward a destination chosen by the box
/// type.
/// </summary>
public class RobotCollectState : RobotSubState
{
    private RobotBox robotStateAI;
    private CollectTask localTask;

    private float deltaAngleTrolley;
    private float dotTargetBuilding;

    private Vector2 targetTrolleyPosition;

    private SpaceObject targetBuilding;

    
    public override void InitSubRobotAI(RobotState robotStateAI)
    {
        this.robotStateAI = robotStateAI as RobotBox;
        localTask = (CollectTask)robotStateAI.robotAI.task;

        robotAPI = robotStateAI.robotAI.robot;

        // Takes ownership of the trolley on entry; OnStateExit gives it up.
        localTask.trolley.SetOwner(robotAPI);

        targetBuilding = GetTargetBuilding();
    }
    public override void FixedBehaviour()
    {
        // The destination is recomputed every physics step, so the nearest building can change as
        // the trolley moves.
        targetBuilding = GetTargetBuilding();

        dotTargetBuilding = Vector2.Dot(localTask.trolley.transform.right, (localTask.trolley.transform.position - targetBuilding.transform.position));

        // As in RobotLoadState, the robot stands offset along the trolley's right axis on the side
        // away from the destination.
        targetTrolleyPosition = localTask.trolley.transform.position + (dotTargetBuilding > 0 ? 1 : -1) * robotAPI.settings.TROLLEY_OFFSET * localTask.trolley.transform.right;

        deltaAngleTrolley = robotAPI.DeltaAngle(targetTrolleyPosition, true);

        // The same 1 and 0.35 bands as loading, but measured with DeltaAngle.
        if (deltaAngleTrolley > 1f)
        {
            robotAPI.MoveToAngle(targetTrolleyPosition, 1f, false);

            robotAPI.UnPush();
        }
        else if (deltaAngleTrolley > 0.35f)
        {
            robotAPI.MoveToAngle(targetTrolleyPosition, 0.8f, false);

            robotAPI.UnPush();
        }
        else
        {
            if (targetBuilding != null)
            {
                robotAPI.MoveToAngle(targetBuilding, 1f, false);

                robotAPI.Push(!(dotTargetBuilding > 0));

                localTask.trolley.Push(new Vector2((dotTargetBuilding > 0 ? -1 : 1) * robotAPI.settings.MOVE_SPEED, 0));
            }
            else
            {
                targetBuilding = GetTargetBuilding();
            }
        }
    }

    public override void NormalBehaviour()
    {

    }

    /// <summary>
    /// Chooses the destination by box type: energy and parts go to a Warehouse or Hub, health goes
    /// to controledObject, and junk goes to the nearest Scrapheap. Any other box also goes to
    /// controledObject.
    /// </summary>
    private SpaceObject GetTargetBuilding()
    {
        if (localTask.trolley.box is EnergyBox || localTask.trolley.box is PartsBox)
        {
            List<Building> buildings = new List<Building>();
            buildings.AddRange(SC.System.elysium.architecture.GetBuildingsOfType<Warehouse>());
            buildings.AddRange(SC.System.elysium.architecture.GetBuildingsOfType<Hub>());

            float distance = Vector3.Distance(localTask.trolley.transform.position, buildings[0].transform.position);
            int index = 0;

            for (int i = 1; i < buildings.Count; ++i)
            {
                float dist = Vector3.Distance(localTask.trolley.transform.position, buildings[i].transform.position);
                // A later building must be more than 1 unit closer to win. Example: distances 10
                // then 9.5 keep the first, while 10 then 8.9 switch. Warehouses are listed before
                // hubs, so a warehouse wins near ties.
                if (dist + 1 < distance)
                {
                    index = i;
                    distance = dist;
                }
            }

            return buildings[index];
        }
        else if (localTask.trolley.box is HealthBox)
        {
            return SC.System.controledObject;
        }
        else if (localTask.trolley.box is JunkBox)
        {
            List<Building> buildings = new List<Building>();
            buildings.AddRange(SC.System.elysium.architecture.GetBuildingsOfType<Scrapheap>());

            if (buildings.Count > 0)
            {
                float distance = Vector3.Distance(localTask.trolley.transform.position, buildings[0].transform.position);
                int index = 0;

                for (int i = 1; i < buildings.Count; ++i)
                {
                    float dist = Vector3.Distance(localTask.trolley.transform.position, buildings[i].transform.position);
                    if (dist < distance)
                    {
                        index = i;
                        distance = dist;
                    }
                }

                return buildings[index];
            }
            else
            {
                // With no scrapheap, a new task is requested if CheckStatus() is true, and
                // controledObject is used as the destination meanwhile.
                if (localTask.CheckStatus())
                {
                    robotStateAI.robotAI.AssignTask(robotStateAI.robotAI);
                }
                return SC.System.controledObject;
            }
        }
        return SC.System.controledObject;
    }

    public override void OnStateExit()
    {
        localTask.trolley.ResetOwner();
    }
}
/// <summary>
/// Sub-state of RobotTank: drives to the task's machine, builds one distributor there, then idles.
/// </summary>
public class RobotTankState : RobotSubState
{
    private RobotTank robotStateAI;
    private TankTask localTask;

    private float distanceToMachine;

    /// <summary>
    /// Ensures BuildDistributor runs once per sub-state instance.
    /// </summary>
    private bool isDistributorBuilded = false;

    public override void InitSubRobotAI(RobotState robotStateAI)
    {
        this.robotStateAI = robotStateAI as RobotTank;
        localTask = (TankTask)robotStateAI.robotAI.task;

        robotAPI = robotStateAI.robotAI.robot;
    }

    public override void FixedBehaviour()
    {
        // Если дистанция до цели больше двух едениц, то мы двигаемся в сторону цели
        distanceToMachine = robotAPI.DeltaDistance(localTask.machine);

        if (distanceToMachine > 2f)
        {
            robotAPI.MoveToAngle(localTask.machine, 1f, false);
        }
        else if (!isDistributorBuilded)
        {
            robotAPI.BuildDistributor();
            isDistributorBuilded = true;
        }
        else
        {
            robotAPI.Idle();
        }
    }

    /// <summary>
    /// Counts on the parent RobotTank's timeCounter, not its own. After 60 seconds robotAI is asked
    /// for another task.
    /// </summary>
    public override void NormalBehaviour()
    {
        robotStateAI.timeCounter += Time.deltaTime;
        if (robotStateAI.timeCounter > 60)
        {
            robotStateAI.robotAI.AssignTask(robotStateAI.robotAI);
        }
    }
}
