/*
 * Runs a robot's combat behaviour against a destroy task's target. On each physics step it circles
 * to a random angular offset on one side of the target, aims, and fires when its laser hits the
 * target or an alien. If something else keeps blocking the line of fire, it swaps sides. The frame
 * update hands control back to task assignment once the parent state's counter passes 60 seconds.
 */
using UnityEngine;

public class RobotAttackState : RobotSubState
{
    RobotAttack robotStateAI;
    DestroyTask localTask;
    float targetAngle;
    float deltaTargetOffset;
    float deltaTarget;
    float shotTimer;
    float dotTarget;
    /// <summary>
    /// Seconds of blocked line of fire on the current side, compared against timeInSide and cleared
    /// after a shot or a completed side switch.
    /// </summary>
    public float sideTimer;
    public float timeInSide;
    /// <summary>
    /// When true, the side test uses the robot's left instead of its right, which flips the sign of
    /// dotTarget and sends the robot to the opposite offset.
    /// </summary>
    public bool changeSide;
    public SpaceObject aimingTarget;

    public override void InitSubRobotAI(RobotState robotStateAI)
    {
        try
        {
            this.robotStateAI = (RobotAttack)robotStateAI;
            localTask = (DestroyTask)robotStateAI.robotAI.task;
        }
        catch (System.InvalidCastException)
        {
            Debug.Log(robotStateAI.robotAI.robot.name + " incorect set " + robotStateAI.robotAI.task);
            // Pauses the editor when the state or task has the wrong type; the setup below still
            // runs.
            Debug.Break();
        }

        robotAPI = robotStateAI.robotAI.robot;
        robotAPI.TurnLight(false);
        targetAngle = GetRandomTargetAngle();
        timeInSide = Random.Range(3f, 8f);
        sideTimer = 0f;
        timeCounter = 0f;
        targetAngle = GetRandomTargetAngle();
    }
    public override void FixedBehaviour()
    {
        //straf van zaide to side
        dotTarget = Vector3.Dot((changeSide ? -robotAPI.transform.right : robotAPI.transform.right),
            localTask.target.transform.position - robotAPI.transform.position);
        // The goal is the target's angle shifted by targetAngle toward the current side: a target
        // at 100 degrees with targetAngle 10 and a positive dot gives 110.
        deltaTargetOffset = robotAPI.DeltaAngle(localTask.target.elysiumRotation.eulerAngles.z + (targetAngle * (dotTarget > 0 ? 1 : -1)));
        deltaTarget = robotAPI.DeltaAngle(localTask.target.elysiumRotation.eulerAngles.z);
        if (deltaTargetOffset > 1)
        {
            robotAPI.MoveToAngle(localTask.target.elysiumRotation.eulerAngles.z +
                (targetAngle * (dotTarget > 0 ? 1 : -1)));
            // A side switch ends once the robot is within a degree of the target itself, meaning
            // it has crossed over.
            if (changeSide && deltaTarget < 1f)
            {
                changeSide = false;
                sideTimer = 0;
            }
        }
        else
        {
            robotAPI.Idle();
            // On arrival a new offset between 4 and RANGE is drawn, so the robot keeps moving
            // around the target.
            targetAngle = GetRandomTargetAngle();
        }

        shotTimer += Time.fixedDeltaTime;
        robotAPI.Aim(localTask.target.transform.position);
        // Fires only within RANGE of the target and at most FREQUENCY times a second; FREQUENCY 2
        // allows one shot every 0.5 seconds.
        if (deltaTarget < robotAPI.settings.RANGE && shotTimer > 1 / robotAPI.settings.FREQUENCY)
        {
            aimingTarget = robotAPI.GetLaserAim();
            if (aimingTarget != null)
            {
                if (aimingTarget == localTask.target || SC.System.IsAlienType(aimingTarget.type))
                {
                    if (aimingTarget != SC.System.controledObject)
                    {
                        robotAPI.Shot();
                        shotTimer = 0f;
                        changeSide = false;
                        sideTimer = 0f;
                    }
                }
                else
                {
                    // The line of fire hits something else; after timeInSide seconds (3 to 8,
                    // drawn at setup) of this, the robot switches sides.
                    sideTimer += Time.fixedDeltaTime;
                    if (sideTimer > timeInSide)
                    {
                        changeSide = true;
                    }

                }
            }
        }
    }
    public override void NormalBehaviour()
    {
        robotStateAI.timeCounter += Time.deltaTime;
        if (robotStateAI.timeCounter > 60.0f)
        {
            robotStateAI.robotAI.AssignTask(robotStateAI.robotAI);
        }
    }
    public override void OnStateExit()
    {
        robotAPI.HideWeapon();
    }
    float GetRandomTargetAngle()
    {
        return Random.Range(4f, robotAPI.settings.RANGE);
    }
}
