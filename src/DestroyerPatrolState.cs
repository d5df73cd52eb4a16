/*
 * Makes the Destroyer wander and look for work. It picks a goal polar angle within 20 degrees of
 * its current one and drives until within 1 degree. It then idles for a second and picks again.
 * Every 2 seconds it asks the controller for a task. Nearby or attacking objects that the AI
 * accepts as Destroy targets trigger an immediate assignment.
 */
using UnityEngine;
using GeneralNameSpace;

public class DestroyerPatrolState : DestroyerState
{
    float patrolTargetAngle;
    float deltaPatrolAngle;

    float waitTimer;
    public override void InitDestroyerAI(DestroyerAI destroyerAI)
    {
        this.destroyerAI = destroyerAI;
        timeCounter = 0f;
        patrolTargetAngle = GetRandomPatrolAngle();
    }

    public override void FixedBehaviour()
    {
        deltaPatrolAngle = destroyerAI.destroyer.DeltaAngle(patrolTargetAngle, true);

        if (deltaPatrolAngle > 1f)
        {
            destroyerAI.destroyer.FaceTo(patrolTargetAngle);
            destroyerAI.destroyer.MoveToAngle(patrolTargetAngle);
        }
        else
        {
            destroyerAI.destroyer.Idle();
            // waitTimer only grows while idling at the goal, and it resets only when a new goal is
            // chosen.
            waitTimer += Time.fixedDeltaTime;

            if (waitTimer > 1f)
            {
                patrolTargetAngle = GetRandomPatrolAngle();
                waitTimer = 0f;
            }
        }

    }

    public override void NormalBehaviour()
    {
        timeCounter += Time.deltaTime;

        // Polls the controller every 2 seconds; if it hands back an attack task, SetTask replaces
        // this state.
        if (timeCounter > 2f)
        {
            destroyerAI.AssignTask(destroyerAI);
            timeCounter = 0f;
        }
    }

    public override void OnTriggerStay(Collider2D collision)
    {
        SpaceObject spaceObject = collision.GetComponent<SpaceObject>();

        if (spaceObject != null && spaceObject != destroyerAI.destroyer)
        {
            if (destroyerAI.RegisterNewTask(spaceObject))
            {
                destroyerAI.AssignTask(destroyerAI);
            }
        }
    }

    public override void GetDamage(SpaceDamage dmg)
    {
        if (dmg.sender != null && dmg.sender != destroyerAI.destroyer)
        {
            // Unlike the attack state, no current task is broken first here; the attacker's task
            // is simply assigned.
            if(destroyerAI.RegisterNewTask(dmg.sender))
            {
                destroyerAI.AssignTask(destroyerAI, destroyerAI.GetTask(dmg.sender, AITaskType.Destroy));
            }
        }
    }

    private float GetRandomPatrolAngle()
    {
        // z + 90 is the current polar angle. Example: z 350 with an offset of +15 gives 455 % 360
        // = 95. The sum is at least 70, so the result stays in [0, 360).
        return (destroyerAI.destroyer.transform.eulerAngles.z + 90f + Random.Range(-20f, 20f)) % 360f;
    }
}
