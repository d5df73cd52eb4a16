/*
 * State objects for WellAI. The abstract base sets the per-frame, per-physics-step and trigger
 * hooks. WellPatrolState swings the well toward random target angles near its facing and sets it
 * off when a robot-type object enters its trigger.
 */
using UnityEngine;

public abstract class WellState
{
    public WellAI wellAI
    {
        get; 
        protected set;
    }

    public float timeCounter
    {
        get;
        protected set;
    }

    public abstract void InitWellAI(WellAI wellAI);
    public abstract void FixedBehaviour();
    public abstract void NormalBehaviour();
    public virtual void GetDamage(SpaceDamage dmg) { }
    public virtual void OnTriggerEnter(Collider2D collision) { }
    public virtual void OnTriggerExit(Collider2D collision) { }
    public virtual void OnTriggerStay(Collider2D collision) { }
    public virtual void OnStateExit() { }
}

public class WellPatrolState : WellState
{
    private float patrolTargetAngle;
    private float deltaPatrolAngle;
    private float waitTimer;

    public override void InitWellAI(WellAI wellAI)
    {
        this.wellAI = wellAI;

        timeCounter = 0f;

        patrolTargetAngle = GetRandomPatrolAngle();
    }

    public override void FixedBehaviour()
    {
        // While more than 1 degree from the target it calls MoveToAngle with 1. Once within, it
        // waits over 1 second of fixed steps, then picks a new target.
        deltaPatrolAngle = wellAI.well.DeltaAngle(patrolTargetAngle, true);
        if (deltaPatrolAngle > 1f)
        {
            wellAI.well.MoveToAngle(patrolTargetAngle, 1f);
        }
        else
        {
            waitTimer += Time.fixedDeltaTime;
            if (waitTimer > 1f)
            {
                patrolTargetAngle = GetRandomPatrolAngle();
                waitTimer = 0f;
            }
        }
    }

    public override void NormalBehaviour()
    { }

    public override void OnTriggerEnter(Collider2D collision)
    {
        var spaceObject = collision.GetComponent<SpaceObject>();
        if (spaceObject != null)
        {
            if (SC.System.IsRobotType(spaceObject.type))
            {
                wellAI.well.Boom();
            }
        }
    }

    private float GetRandomPatrolAngle()
    {
        // Target is the current Z angle plus 90 and ±20, wrapped by %: for Z 300 with offset 10
        // that is 400 % 360 = 40.
        return (wellAI.well.transform.eulerAngles.z + 90f + UnityEngine.Random.Range(-20f, 20f)) % 360f;
    }
}
