/*
 * Wanders around the elysium in small random steps. It asks the controller for a task every 2
 * seconds, and at once when a robot enters its trigger or a robot attacker damages it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class WeaverPatrolState : WeaverState
{
    float patrolTargetAngle, deltaPatrolAngle;
    float waitTimer;

    public override void InitWeaverAI(WeaverAI weaverAI) 
    {
        this.weaverAI = weaverAI;
        timeCounter = 0;
        weaverAI.weaver.DisableLaser();
        patrolTargetAngle = GetRandomPatrolAngle();
    }
    
    public override void FixedBehaviour()
    {
        deltaPatrolAngle = weaverAI.weaver.DeltaAngle(patrolTargetAngle, true);
        // Within 1 degree the weaver stops. After 1 second of fixed time there, it picks a new
        // nearby angle.
        if (deltaPatrolAngle > 1f)
        {
            weaverAI.weaver.MoveToAngle(patrolTargetAngle);
        }
        else
        {
            weaverAI.weaver.Idle();
            waitTimer += Time.fixedDeltaTime;
            if (waitTimer > 1f)
            {
                patrolTargetAngle = GetRandomPatrolAngle();
                waitTimer = 0;
            }
        }
    }

    public override void NormalBehaviour()
    {
        timeCounter += Time.deltaTime;
        if (timeCounter > 2f)
        {    
            weaverAI.AssignTask(weaverAI);
            timeCounter = 0;
        }
    }

    public override void OnTriggerStay(Collider2D collision)
    {
        SpaceObject spaceObject = collision.GetComponent<SpaceObject>();
        if (spaceObject != null && spaceObject != weaverAI.weaver && weaverAI.RegisterNewTask(spaceObject))
        {
            weaverAI.AssignTask(weaverAI);
        }
    }

    public override void GetDamage(SpaceDamage dmg)
    {
        if (dmg.sender != null && dmg.sender != weaverAI.weaver && weaverAI.RegisterNewTask(dmg.sender)) 
        {
            // The sender's Destroy task is fetched and assigned straight away, without waiting for
            // the 2-second request.
            weaverAI.AssignTask(weaverAI, weaverAI.GetTask(dmg.sender, GeneralNameSpace.AITaskType.Destroy));
        }
    }

/*_______________________State_Specific____________________*/ 
    float GetRandomPatrolAngle()
    {
        // The next angle is the current facing bearing plus up to 20 degrees either way. For
        // example, rotation 0 gives 90 plus the offset, so an offset of 15 gives 105.
        return (weaverAI.weaver.transform.eulerAngles.z + 90f + Random.Range(-20f, 20f)) % 360f;
    }
}
