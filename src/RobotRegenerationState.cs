/*
 * Sends a robot to the angularly nearest robot port, firing at its target on the way, and then
 * regenerates there with its weapon hidden. It returns to the attack sub-state when no port
 * exists, after 100 seconds of counter time, or at 99 percent health.
 */
using System.Collections.Generic;
using UnityEngine;

public class RobotRegenerationState : RobotSubState
{

    RobotAttack robotStateAI;
    DestroyTask localTask;
    float deltaTarget;
    float deltaPort;
    float shotTimer;
    RobotPort port;


    public override void InitSubRobotAI(RobotState robotStateAI)
    {
        this.robotStateAI = robotStateAI as RobotAttack;
        localTask = (DestroyTask)robotStateAI.robotAI.task;
        robotAPI = robotStateAI.robotAI.robot;
        port = GetNearestRobotPort();
    }

    public override void FixedBehaviour()
    {
        // Picks the nearest port again on every physics step, so the destination follows the
        // robot; if no port is found, regeneration ends.
        if (port = GetNearestRobotPort())
        {
            deltaPort = robotAPI.DeltaAngle(port.elysiumRotation.eulerAngles.z);

            if (deltaPort > 2)
            {
                robotAPI.MoveToAngle(port.elysiumRotation.eulerAngles.z);
                shotTimer += Time.fixedDeltaTime;
                robotAPI.Aim(localTask.target.transform.position);
                deltaTarget = robotAPI.DeltaAngle(localTask.target.elysiumRotation.eulerAngles.z);
                if (deltaTarget < robotAPI.settings.RANGE && shotTimer > 1 / robotAPI.settings.FREQUENCY)
                {
                    robotAPI.Shot();
                    shotTimer = 0f;
                }
            }
            else
            {
                robotAPI.HideWeapon();
                // Within 2 degrees of the port, the robot stops aiming and shooting and
                // regenerates instead.
                robotAPI.Regeneration();
            }
        }
        else
        {
            robotStateAI.SetSubState<RobotAttackState>();
        }
        timeCounter += Time.fixedDeltaTime;
        //if time > MAX or all regeneration finished
        if (timeCounter > 100f || robotAPI.GetPercentHealth() >= 0.99f)
        {
            robotStateAI.SetSubState<RobotAttackState>();
        }
    }
    public override void NormalBehaviour()
    {

    }

    RobotPort GetNearestRobotPort()
    {
        var listObjects = new List<Building>(SC.System.elysium.architecture.GetBuildingsOfType<RobotPort>());
        if (listObjects.Count == 0)
        {
            return null;
        }
        // Starts at 360 so any port with a smaller delta wins; ties keep the earlier port, and if
        // no delta is below 360 the first port is returned.
        float deltaA = 360;
        int pos = 0;
        for (int i = 0; i < listObjects.Count; i++)
        {
            float dA = robotAPI.DeltaAngle(listObjects[i].elysiumRotation.eulerAngles.z);
            if (dA < deltaA)
            {
                deltaA = dA;
                pos = i;
            }
        }
        return (listObjects[pos] as RobotPort);
    }
}
