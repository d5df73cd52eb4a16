/*
 * Drives the Destroyer to a standoff angle beside a DestroyTask target and fires at it. Each
 * physics step first checks the task. If the task is still running, the state faces the target,
 * moves until within 1 degree of a goal angle, and fires when close enough and reloaded.
 * NormalBehaviour advances the shot and visibility timers and breaks the task once the target has
 * been out of the trigger for 5 seconds. A hit from a third party can switch the target to the
 * attacker.
 */
using UnityEngine;
using GeneralNameSpace;

public class DestroyerAttackState : DestroyerState
{
    DestroyTask localTask;
    float shotCounter;

    float deltaDistanceTarget;
    float deltaAngleTarget;
    float dotTarget;

    public override void InitDestroyerAI(DestroyerAI destroyerAI)
    {
        this.destroyerAI = destroyerAI;
        timeCounter = 0f;
        localTask = (DestroyTask)this.destroyerAI.task;
    }

    public override void FixedBehaviour()
    {
        // While CheckStatus is true the target is not read; instead the agent asks the controller
        // for its next task.
        if (localTask.CheckStatus())
        {
            destroyerAI.AssignTask(destroyerAI);
        }
        else
        {
            dotTarget = Vector3.Dot(destroyerAI.destroyer.transform.right, localTask.target.transform.position - destroyerAI.destroyer.transform.position);

            deltaDistanceTarget = destroyerAI.destroyer.DeltaDistance(localTask.target.transform.position);
            // The goal angle is the target's elysiumRotation z offset by 20 degrees. The sign of
            // dotTarget picks which side: +20 when the target lies on the unit's right, -20
            // otherwise.
            deltaAngleTarget = destroyerAI.destroyer.DeltaAngle(localTask.target.elysiumRotation.eulerAngles.z + 20f * (dotTarget > 0f ? 1f : -1f), true);

            destroyerAI.destroyer.FaceTo(localTask.target.transform.position);

            // Within a 1-degree dead zone the unit stops and idles instead of pushing back and
            // forth.
            if (deltaAngleTarget > 1f)
            {
                destroyerAI.destroyer.MoveToAngle(localTask.target.elysiumRotation.eulerAngles.z + 20f * (dotTarget > 0f ? 1f : -1f));
            }
            else
            {
                destroyerAI.destroyer.Idle();
            }

            // shotCounter grows in Update. Example: with a 2.5 s cooldown, the first physics step
            // after 2.5 s in which the target is within AspectDistance() + 1 fires, and the
            // counter then restarts at zero.
            if (deltaDistanceTarget < SC.System.AspectDistance() + 1f && shotCounter > Destroyer.SHOT_FREQUENCY)
            {
                destroyerAI.destroyer.Shot();
                shotCounter = 0f;
            }

        }
    }

    public override void NormalBehaviour()
    {
        shotCounter += Time.deltaTime;
        timeCounter += Time.deltaTime;

        // OnTriggerStay resets timeCounter while the target is inside the trigger, so this fires
        // after 5 seconds with the target out of range.
        if (timeCounter > 5f)
        {
            destroyerAI.BreakTask(destroyerAI, localTask);
        }
    }

    public override void OnTriggerExit(Collider2D collision)
    {
        SpaceObject spaceObject = collision.GetComponent<SpaceObject>();

        if (spaceObject != null)
        {
            // Leaving the trigger ends the task at once, without waiting for the 5-second timeout.
            if (spaceObject == localTask.target)
            {
                destroyerAI.BreakTask(destroyerAI, localTask);
            }
        }
    }

    public override void OnTriggerStay(Collider2D collision)
    {
        SpaceObject spaceObject = collision.GetComponent<SpaceObject>();

        if (spaceObject != null)
        {
            if (spaceObject == localTask.target)
            {
                timeCounter = 0f;
            }
        }

        // Every other space object inside the trigger, the current target included, is offered as
        // a Destroy task on each stay callback.
        if (spaceObject != null && spaceObject != destroyerAI.destroyer)
        {
            destroyerAI.RegisterNewTask(spaceObject);
        }
    }

    public override void GetDamage(SpaceDamage dmg)
    {
        // The sender must be neither this unit nor the current target. If the controller accepts
        // it, the current task is dropped without requesting a new one, and the attacker's Destroy
        // task is assigned directly.
        if (dmg.sender != null && dmg.sender != destroyerAI.destroyer && dmg.sender != localTask.target)
        {
            if (destroyerAI.RegisterNewTask(dmg.sender))
            {
                destroyerAI.BreakTask(destroyerAI, localTask, false);
                destroyerAI.AssignTask(destroyerAI, destroyerAI.GetTask(dmg.sender, AITaskType.Destroy));
            }
        }
    }
}
