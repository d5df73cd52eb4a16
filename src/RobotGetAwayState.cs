/*
 * Makes a robot flee to random angles away from its heading for ten seconds. It then goes to
 * regeneration if health is low and a port exists, and otherwise back to attack.
 */
using UnityEngine;

public class RobotGetAwayState : RobotSubState
{

    RobotAttack robotStateAI;
    DestroyTask localTask;
    float escapeTargetAngle;

    public override void InitSubRobotAI(RobotState robotStateAI)
    {
        this.robotStateAI = robotStateAI as RobotAttack;
        localTask = (DestroyTask)robotStateAI.robotAI.task;
        robotAPI = robotStateAI.robotAI.robot;
        timeCounter = 0f;
        escapeTargetAngle = RandomTargetAngle();
        robotAPI.TurnLight(false);
    }

    public override void FixedBehaviour()
    {
        // Coming within 2 degrees idles the robot and draws a fresh escape angle.
        if (robotAPI.DeltaAngle(escapeTargetAngle) > 2)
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
        if (timeCounter > 10)
        {
            // With COURAGE 0.3, the robot only heads to a port below 70 percent health.
            if (robotAPI.GetPercentHealth() < (1f - robotAPI.settings.COURAGE) && SC.System.elysium.architecture.GetBuildingsOfType<RobotPort>().Length != 0)
            {
                robotStateAI.SetSubState<RobotRegenerationState>();
            }
            else
            {
                robotStateAI.SetSubState<RobotAttackState>();
            }
        }
    }
    float RandomTargetAngle()
    {
        var angle = robotStateAI.robotAI.robot.transform.rotation.eulerAngles.z;
        // Adds 90 to the heading, then 25 to 40 degrees either way, and wraps the result: heading
        // 300 plus 120 is 420, which becomes 60.
        return (angle + 90 + (Random.value > 0.5f ? 1 : -1) * Random.Range(25f, 40f)) % (360);
    }
}
