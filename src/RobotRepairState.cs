/*
 * Moves a robot to its repair task's machine and, within a distance of 3, repairs it by adding
 * REPAIR_SPEED health per second while playing the repair sound. After 60 seconds of the parent
 * state's counter, a new task is assigned.
 */
using UnityEngine;

public class RobotRepairState : RobotSubState
{
    RobotRepair robotStateAI;
    RepairTask localTask;
    float distanceToMachine;
    bool isRepairing;

    public override void InitSubRobotAI(RobotState robotStateAI)
    {
        this.robotStateAI = robotStateAI as RobotRepair;
        localTask = (RepairTask)robotStateAI.robotAI.task;
        robotAPI = robotStateAI.robotAI.robot;
    }

    public override void FixedBehaviour()
    {
        distanceToMachine = robotAPI.DeltaDistance(localTask.machine);
        if (distanceToMachine > 3)
        {
            robotAPI.MoveToAngle(localTask.machine);
            isRepairing = false;
        }
        else
        {
            robotAPI.Repair();
            localTask.machine.AddHealth(robotAPI.settings.REPAIR_SPEED * Time.deltaTime);
            // isRepairing resets whenever the robot has to move again, so the sound plays once on
            // each new arrival rather than on every step.
            if (!isRepairing)
            {
                AC.sound.Play(robotAPI.transform.position, "RobotRepair");
            }
            isRepairing = true;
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
}
