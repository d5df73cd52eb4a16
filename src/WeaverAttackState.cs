/*
 * Chases and shoots the target of a DestroyTask. On each physics step it walks until the target's
 * bearing is within a random margin, aims, and fires once it is in range, reloaded and the laser
 * hits a robot. The task is broken after 5 seconds without trigger contact, when the target leaves
 * the trigger, or when a different robot attacker becomes the new target.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class WeaverAttackState : WeaverState
{
    DestroyTask localTask;
    float shotCounter, deltaDistanceTarget, deltaAngleTarget;
    float randomOffset;

    public override void InitWeaverAI(WeaverAI weaverAI) 
    {
        this.weaverAI = weaverAI;
        timeCounter = 0;

        // Each attack state draws its own stopping margin. With 9.5, for example, walking stops
        // once the bearing gap is at most 9.5 degrees.
        randomOffset = Random.Range(6f, 15f);

        localTask = (DestroyTask)this.weaverAI.task;
    }
    
    public override void FixedBehaviour()
    {
        if (localTask.CheckStatus())
        {
            // When CheckStatus returns true, the weaver asks for a new task instead of acting on
            // this one.
            weaverAI.AssignTask(weaverAI);
        }
        else
        {
            deltaDistanceTarget = weaverAI.weaver.DeltaDistance(localTask.target.transform.position);
            deltaAngleTarget = weaverAI.weaver.DeltaAngle(localTask.target.transform.position, true);
            if (deltaAngleTarget > randomOffset)
            {
                weaverAI.weaver.MoveToAngle(localTask.target.transform.position);
            }
            else
            {
                weaverAI.weaver.Idle();
            }
            weaverAI.weaver.Aiming(localTask.target.transform.position);
            // The && chain short-circuits, so AimLaser, which also switches the beam on, runs only
            // when the weaver is in range and reloaded. shotCounter grows every frame in
            // NormalBehaviour, so shots are at least SHOT_FREQUENCY (3) seconds apart.
            if (deltaDistanceTarget < SC.System.AspectDistance() + 1f && shotCounter > Weaver.SHOT_FREQUENCY && weaverAI.weaver.AimLaser())
            {
                weaverAI.weaver.Shot();
                shotCounter = 0;
                weaverAI.weaver.DisableLaser();
            }
        }

    }

    public override void NormalBehaviour()
    {
        shotCounter += Time.deltaTime;
        timeCounter += Time.deltaTime;
        // OnTriggerStay resets timeCounter while the target overlaps the trigger, so this fires
        // after 5 seconds without contact.
        if (timeCounter > 5f)
        {
            weaverAI.BreakTask(weaverAI, localTask);
        }
    }

    public override void OnTriggerExit(Collider2D collision)
    {
        SpaceObject spaceObject = collision.GetComponent<SpaceObject>();
        if (spaceObject != null && spaceObject == localTask.target)
        {
            weaverAI.BreakTask(weaverAI, localTask);
        }
    }

    public override void OnTriggerStay(Collider2D collision)
    {
        SpaceObject spaceObject = collision.GetComponent<SpaceObject>();
        if (spaceObject != null && spaceObject == localTask.target)
        {
            timeCounter = 0;
        }
        if (spaceObject != null && spaceObject != weaverAI.weaver)
        {
            // Any other robot inside the trigger is also registered as a Destroy task with the
            // controller.
            weaverAI.RegisterNewTask(spaceObject);
        }
    }

    public override void GetDamage(SpaceDamage dmg)
    {
        // Only a sender that differs from both the weaver and the current target, and that is a
        // robot type, causes a switch. The old task is broken without a replacement request, and
        // the sender's Destroy task is assigned at once.
        if (dmg.sender != null && dmg.sender != weaverAI.weaver && dmg.sender != localTask.target && weaverAI.RegisterNewTask(dmg.sender))
        {
            weaverAI.BreakTask(weaverAI, localTask, false);
            weaverAI.AssignTask(weaverAI, weaverAI.GetTask(dmg.sender, GeneralNameSpace.AITaskType.Destroy));
        }
    }
}
