/*
 * Drives the robot onto the destroy task target's angle and detonates once it is within one
 * degree, shooting at the target at the fire rate on the way.
 */
using UnityEngine;

public class RobotDetonateState : RobotSubState
{

    RobotAttack robotStateAI;
    DestroyTask localTask;
    float targetAngle;
    float deltaTarget;
    float shotTimer;

    public override void InitSubRobotAI(RobotState robotStateAI)
    {
        this.robotStateAI = robotStateAI as RobotAttack;
        localTask = (DestroyTask)robotStateAI.robotAI.task;
        robotAPI = robotStateAI.robotAI.robot;
        timeCounter = 0f;
    }
    public override void FixedBehaviour()
    {
        deltaTarget = robotAPI.DeltaAngle(localTask.target.elysiumRotation.eulerAngles.z);
        if (deltaTarget > 1)
        {
            robotAPI.MoveToAngle(localTask.target.elysiumRotation.eulerAngles.z);

        }
        else
        {
            // Called on every physics step while the robot stays within a degree of the target.
            robotAPI.Detonate();
        }

        shotTimer += Time.fixedDeltaTime;
        robotAPI.Aim(localTask.target.transform.position);

        // Uses the same limit as the attack state: one shot per 1/FREQUENCY seconds while within
        // RANGE.
        if (deltaTarget < robotAPI.settings.RANGE && shotTimer > 1 / robotAPI.settings.FREQUENCY)
        {
            robotAPI.Shot();
            shotTimer = 0f;
        }
    }
    public override void NormalBehaviour()
    {

    }
}
