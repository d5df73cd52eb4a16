/*
 * Two-level state machine for alien AI. An AlienState (normal, attack or protect) decides which
 * task the alien works on, asking the controller through AlienAI for new tasks and breaking or
 * pausing old ones. It then passes each callback to its active AlienSubState, which moves, waits
 * or fights. Frame timers advance in NormalBehaviour, while movement and shooting run in
 * FixedBehaviour. AlienAttack's public timers and side flag are shared and written by whichever
 * combat sub-state is active, and sub-states switch each other by calling SetSubState on their
 * parent.
 */
using GeneralNameSpace;
using UnityEngine;

/// <summary>
/// InitAlienAI must set alienAI before any behaviour or sub-state runs, since every override reads
/// it.
/// </summary>
public abstract class AlienState
{
    public AlienAI alienAI { get; protected set; }
    public float timeCounter { get; protected set; }
    public abstract void InitAlienAI(AlienAI alienAI);
    public AlienSubState activeState { get; protected set; }
    /// <summary>
    /// The outgoing sub-state gets OnStateExit before it is replaced, which lets combat sub-states
    /// put away the weapon and laser. The new sub-state is initialised with this parent state.
    /// </summary>
    public virtual void SetSubState<T>() where T : AlienSubState, new()
    {
        activeState?.OnStateExit();
        activeState = new T();
        activeState.InitSubAlienAI(this);
    }

    public abstract void FixedBehaviour();
    public abstract void NormalBehaviour();
    public abstract void GetDamage(SpaceDamage dmg);
    public abstract void OnTriggerEnter(Collider2D collision);
    public abstract void OnTriggerExit(Collider2D collision);
    public abstract void OnTriggerStay(Collider2D collision);
    public abstract void OnStateExit();
}
/// <summary>
/// The empty default handlers let each sub-state override only the callbacks it needs. Concrete
/// sub-states declare their own alienStateAI of the parent's concrete type, which hides the field
/// declared here.
/// </summary>
public abstract class AlienSubState
{
    protected Alien alienAPI;
    protected AlienState alienStateAI;
    protected float timeCounter;
    public abstract void InitSubAlienAI(AlienState alienStateAI);

    public abstract void FixedBehaviour();
    public abstract void NormalBehaviour();
    public virtual void GetDamage(SpaceDamage dmg)
    { }
    public virtual void OnTriggerEnter(Collider2D collision)
    {
    }
    public virtual void OnTriggerExit(Collider2D collision)
    {
    }
    public virtual void OnTriggerStay(Collider2D collision)
    {

    }
    public virtual void OnStateExit()
    {
    }
}
/// <summary>
/// Idle state. The alien patrols and waits, and looks for work every 3 seconds, whenever something
/// stays in range, or when it is hit.
/// </summary>
public class AlienNormal : AlienState
{
    public override void InitAlienAI(AlienAI alienAI)
    {
        this.alienAI = alienAI;
    }

    public override void FixedBehaviour()
    {
        activeState?.FixedBehaviour();
    }

    public override void NormalBehaviour()
    {
        // The counter restarts at 0 rather than subtracting 3, so time beyond the threshold is
        // dropped.
        timeCounter += Time.deltaTime;
        if (timeCounter > 3f)
        {
            alienAI.AssignTask(alienAI);
            timeCounter = 0f;
        }
        activeState?.NormalBehaviour();
    }

    public override void GetDamage(SpaceDamage dmg)
    {
        // Damage with no sender, or from the alien itself, is ignored. RegisterNewTask both
        // filters the sender by type and registers the task that GetTask then looks up.
        if (dmg.sender != null && dmg.sender != alienAI.alien && alienAI.RegisterNewTask(dmg.sender))
        {
            alienAI.AssignTask(alienAI, alienAI.GetTask(dmg.sender, AITaskType.Destroy));
        }
        activeState?.GetDamage(dmg);
    }

    public override void OnTriggerEnter(Collider2D collision)
    {
        activeState?.OnTriggerEnter(collision);
    }

    public override void OnTriggerExit(Collider2D collision)
    {
        activeState?.OnTriggerExit(collision);
    }

    public override void OnTriggerStay(Collider2D collision)
    {
        var spaceObject = collision.GetComponent<SpaceObject>();
        // Any registrable object staying in the trigger makes the alien ask the controller for a
        // task, without naming which one.
        if (spaceObject != null && spaceObject != alienAI.alien && alienAI.RegisterNewTask(spaceObject))
        {
            alienAI.AssignTask(alienAI);
        }
        activeState?.OnTriggerStay(collision);
    }

    public override void OnStateExit()
    {
        activeState?.OnStateExit();
    }
}
/// <summary>
/// Works a DestroyTask. The combat sub-states read and write its public timers and changeSide, and
/// timeCounter measures how long the target has been absent from the trigger.
/// </summary>
public class AlienAttack : AlienState
{
    public DestroyTask localTask;
    public float shotTimer, sideTimer, timeInSide;
    public bool changeSide;
    public SpaceObject aimingTarget;
    public override void InitAlienAI(AlienAI alienAI)
    {
        this.alienAI = alienAI;
        try
        {
            localTask = (DestroyTask)alienAI.task;
        }
        catch (System.InvalidCastException)
        {
            Debug.Log("AlienAI " + alienAI);
            Debug.Log("Task " + alienAI.task);
            Debug.Log("Object " + alienAI.alien.name);
            Debug.Break();
        }
        shotTimer = 0f;
        timeCounter = 0f;
    }

    public override void FixedBehaviour()
    {
        try
        {
            // When CheckStatus returns true, the alien asks for a new task and skips the sub-state
            // for this step. Null references in this block are caught, logged and pause the
            // editor.
            if (localTask.CheckStatus())
            {
                alienAI.AssignTask(alienAI);
                return;
            }
            activeState?.FixedBehaviour();
        }
        catch (System.NullReferenceException)
        {
            Debug.Log("AlienAI " + alienAI);
            Debug.Log("Task " + localTask);
            Debug.Log("Object " + alienAI.alien.name);
            Debug.Break();
        }
    }

    public override void NormalBehaviour()
    {
        if (localTask.CheckStatus())
        {
            alienAI.AssignTask(alienAI);
            return;
        }
        // OnTriggerStay resets this counter while the target stays in the trigger, so the task is
        // broken once the target has been out of it for more than 10 seconds.
        timeCounter += Time.deltaTime;
        if (timeCounter > 10f)
        {
            alienAI.BreakTask(alienAI, localTask);
        }
        activeState?.NormalBehaviour();
    }

    public override void GetDamage(SpaceDamage dmg)
    {
        // Damage from the current target or from the alien itself keeps the task. Otherwise the
        // current task is dropped without a replacement and the attacker becomes the new target.
        if (dmg.sender != null && dmg.sender != localTask.target && dmg.sender != alienAI.alien && alienAI.RegisterNewTask(dmg.sender))
        {
            alienAI.BreakTask(alienAI, localTask, false);
            alienAI.AssignTask(alienAI, alienAI.GetTask(dmg.sender, AITaskType.Destroy));
        }
        activeState?.GetDamage(dmg);
    }

    public override void OnTriggerEnter(Collider2D collision)
    {
        activeState?.OnTriggerEnter(collision);
    }

    public override void OnTriggerExit(Collider2D collision)
    {
        var spaceObject = collision.GetComponent<SpaceObject>();
        // The target leaving the trigger ends the task at once, without asking for a replacement.
        if (spaceObject != null && spaceObject == localTask.target)
        {
            alienAI.BreakTask(alienAI, localTask, false);
        }
        activeState?.OnTriggerExit(collision);
    }

    public override void OnTriggerStay(Collider2D collision)
    {
        var spaceObject = collision.GetComponent<SpaceObject>();
        // RegisterNewTask runs before the timer test, so eligible objects are registered on every
        // stay even when the alien does not switch. The switch itself happens only after the
        // target has been out of the trigger for more than 1 second.
        if (spaceObject != null && spaceObject != alienAI.alien && alienAI.RegisterNewTask(spaceObject) && timeCounter > 1f)
        {
            alienAI.BreakTask(alienAI, localTask, false);
            alienAI.AssignTask(alienAI, alienAI.GetTask(spaceObject, AITaskType.Destroy));
        }
        if (spaceObject != null && spaceObject == localTask.target)
        {
            timeCounter = 0f;
        }
        activeState?.OnTriggerStay(collision);
    }

    public override void OnStateExit()
    {
        activeState?.OnStateExit();
    }
}
/// <summary>
/// Works a ProtectTask. Unlike AlienAttack it has no give-up timer, and when it goes after an
/// intruder it pauses the guarding task rather than breaking it.
/// </summary>
public class AlienProtect : AlienState
{
    public ProtectTask localTask;
    public override void InitAlienAI(AlienAI alienAI)
    {
        this.alienAI = alienAI;
        // Same fallback as AlienAttack: a wrong task type is logged and pauses the editor.
        try
        {
            localTask = (ProtectTask)alienAI.task;
        }
        catch (System.InvalidCastException)
        {
            Debug.Log("AlienAI " + alienAI);
            Debug.Log("Task " + alienAI.task);
            Debug.Log("Object " + alienAI.alien.name);
            Debug.Break();
        }

        timeCounter = 0f;
    }

    public override void FixedBehaviour()
    {
        try
        {
            if (localTask.CheckStatus())
            {
                alienAI.AssignTask(alienAI);
                return;
            }
            activeState?.FixedBehaviour();
        }
        catch (System.NullReferenceException)
        {
            Debug.Log("AlienAI " + alienAI);
            Debug.Log("Task " + localTask);
            Debug.Log("Object " + alienAI.alien.name);
            Debug.Break();
        }
    }

    public override void NormalBehaviour()
    {
        if (localTask.CheckStatus())
        {
            alienAI.AssignTask(alienAI);
            return;
        }
        activeState?.NormalBehaviour();
    }

    public override void GetDamage(SpaceDamage dmg)
    {
        // Same rule as AlienAttack: damage from the guarded target or from the alien itself is
        // ignored.
        if (dmg.sender != null && dmg.sender != localTask.target && dmg.sender != alienAI.alien && alienAI.RegisterNewTask(dmg.sender))
        {
            alienAI.BreakTask(alienAI, localTask, false);
            alienAI.AssignTask(alienAI, alienAI.GetTask(dmg.sender, AITaskType.Destroy));
        }
        activeState?.GetDamage(dmg);
    }

    public override void OnTriggerEnter(Collider2D collision)
    {
        activeState?.OnTriggerEnter(collision);
    }

    public override void OnTriggerExit(Collider2D collision)
    {
        activeState?.OnTriggerExit(collision);
    }

    public override void OnTriggerStay(Collider2D collision)
    {
        var spaceObject = collision.GetComponent<SpaceObject>();
        // EnergyBox and Capsule objects are skipped here, so guarded kinds do not pull the alien
        // into a Destroy task from this handler.
        if (spaceObject != null && spaceObject != alienAI.alien && !(spaceObject is EnergyBox) && !(spaceObject is Capsule) && alienAI.RegisterNewTask(spaceObject))
        {
            var desTask = alienAI.GetTask(spaceObject, AITaskType.Destroy);
            // The alien joins only when fewer than two agents are listed in intrested. For
            // example, with one agent already interested it joins, and with two it keeps guarding.
            if (desTask != null && desTask.intrested.Count < 2)
            {
                alienAI.PauseTask(alienAI, localTask);
                alienAI.AssignTask(alienAI, desTask);
            }
        }
        activeState?.OnTriggerStay(collision);
    }

    public override void OnStateExit()
    {
        activeState?.OnStateExit();
    }
}
/// <summary>
/// Turns to a nearby random angle, then hands over to AlienWaitState, which returns here, giving a
/// patrol-and-wait loop.
/// </summary>
public class AlienPatrolState : AlienSubState
{
    AlienNormal alienStateAI;
    float patrolTargetAngle;
    public override void InitSubAlienAI(AlienState alienStateAI)
    {
        this.alienStateAI = alienStateAI as AlienNormal;
        this.alienAPI = alienStateAI.alienAI.alien;
        timeCounter = 0f;
        patrolTargetAngle = RandomTargetAngle();
    }

    public override void FixedBehaviour()
    {
        // Movement stops once the alien is within 2 degrees. SetSubState then replaces this
        // object, so nothing may follow that call.
        if (alienAPI.DeltaAngle(patrolTargetAngle) > 2f)
        {
            alienAPI.MoveToAngle(patrolTargetAngle, 1f);
            return;
        }
        alienStateAI.SetSubState<AlienWaitState>();
    }

    public override void NormalBehaviour()
    {
    }
    float RandomTargetAngle()
    {
        // Takes the current z rotation plus 90, shifts it 10 to 20 degrees either way, and wraps
        // it to 0 to 360. For example, z = 300 with +15 gives 405 % 360 = 45. eulerAngles.z is
        // never negative, so the sum is at least 70 and % cannot give a negative angle.
        return ((alienAPI.transform.rotation.eulerAngles.z + 90f) + (Random.value > 0.5f ? 1f : -1f) * Random.Range(10f, 20f)) % 360f;
    }
}
public class AlienWaitState : AlienSubState
{
    AlienNormal alienStateAI;
    float timeToWait;
    public override void InitSubAlienAI(AlienState alienStateAI)
    {
        this.alienStateAI = alienStateAI as AlienNormal;
        this.alienAPI = alienStateAI.alienAI.alien;
        timeCounter = 0;
        // A fresh wait of 2 to 4 seconds is drawn on each entry, so consecutive pauses differ.
        timeToWait = Random.Range(2f, 4f);
    }

    public override void FixedBehaviour()
    {
        alienAPI.Idle();
    }

    public override void NormalBehaviour()
    {
        timeCounter += Time.deltaTime;
        if (timeCounter > timeToWait)
        {
            alienStateAI.SetSubState<AlienPatrolState>();
        }
    }
}
/// <summary>
/// Holds one side of the target at an angular offset, aims and fires when in range, and changes
/// side when the line of fire stays blocked.
/// </summary>
public class AlienCarabineCombat : AlienSubState
{
    AlienAttack alienStateAI;
    float offsetAngle, randomOffsetAngleScaler, deltaAngleTarget, deltaAngleTargetOffset, deltaDistanceTarget;
    float dotTarget;

    public override void InitSubAlienAI(AlienState alienStateAI)
    {
        this.alienStateAI = alienStateAI as AlienAttack;
        this.alienAPI = alienStateAI.alienAI.alien;
        // One bound is a float, so the float overload is used and the scaler lies between 3 and
        // 3.5.
        randomOffsetAngleScaler = Random.Range(3, 3.5f);
        this.alienStateAI.timeInSide = Random.Range(3f, 8f);
        timeCounter = 0f;
    }

    public override void FixedBehaviour()
    {
        // The sign of dotTarget says on which side of the alien's right vector the target lies.
        // changeSide flips that vector, so the chosen side of the target flips too.
        dotTarget = Vector3.Dot((alienStateAI.changeSide ? -alienAPI.transform.right : alienAPI.transform.right), alienStateAI.localTask.target.transform.position - alienAPI.transform.position);
        // The offset grows with the agent's number on the task so that several aliens spread out.
        // With a scaler of 3.2, agent 0 gets 1 × 3.2 + 10 = 13.2 degrees and agent 2 gets 3 × 3.2
        // + 10 = 19.6.
        offsetAngle = (alienStateAI.localTask.GetAgentNumber(alienStateAI.alienAI) + 1) * randomOffsetAngleScaler + 10f;
        deltaAngleTarget = alienAPI.DeltaAngle(alienStateAI.localTask.target.elysiumRotation.eulerAngles.z);
        deltaAngleTargetOffset = alienAPI.DeltaAngle(alienStateAI.localTask.target.elysiumRotation.eulerAngles.z + offsetAngle * (dotTarget > 0 ? 1f : -1f));
        deltaDistanceTarget = alienAPI.DeltaDistance(alienStateAI.localTask.target);
        // Within 1 degree of the offset angle the alien stops and calls Position; otherwise it
        // keeps moving. A side change ends once the alien passes within 1 degree of the target's
        // own angle.
        if (deltaAngleTargetOffset < 1f)
        {
            alienAPI.Idle();
            alienAPI.Position();
        }
        else
        {
            alienAPI.MoveToAngle(alienStateAI.localTask.target.elysiumRotation.eulerAngles.z + offsetAngle * (dotTarget > 0 ? 1f : -1f));
            if (alienStateAI.changeSide && deltaAngleTarget < 1f)
            {
                alienStateAI.changeSide = false;
                alienStateAI.sideTimer = 0f;
            }
        }
        // Firing needs a distance above 1 and below AspectDistance() + 1. Outside that band the
        // weapon is hidden and the laser turned off.
        if (deltaDistanceTarget < SC.System.AspectDistance() + 1f && deltaDistanceTarget > 1f)
        {
            alienAPI.Aiming(alienStateAI.localTask.target.transform.position);
            // shotTimer grows per frame in NormalBehaviour, and the laser is queried only once it
            // exceeds SHOT_FREQUENCY.
            if (alienStateAI.shotTimer > alienAPI.SHOT_FREQUENCY)
            {
                alienStateAI.aimingTarget = alienAPI.GetLaserAim();
                if (alienStateAI.aimingTarget != null)
                {
                    // A hit on the target or on any robot-type object counts as a clear shot. Any
                    // other object in the line adds a fixed step to sideTimer, only on steps where
                    // a shot was ready, and once timeInSide is passed the alien heads for the
                    // other side.
                    if (alienStateAI.aimingTarget == alienStateAI.localTask.target || SC.System.IsRobotType(alienStateAI.aimingTarget.type))
                    {
                        alienStateAI.shotTimer = 0f;
                        alienAPI.Shot();
                        alienAPI.DisableLaser();
                        alienStateAI.changeSide = false;
                        alienStateAI.sideTimer = 0f;
                    }
                    else
                    {
                        alienStateAI.sideTimer += Time.fixedDeltaTime;
                        if (alienStateAI.sideTimer > alienStateAI.timeInSide)
                        {
                            alienStateAI.changeSide = true;
                        }
                    }
                }
            }


        }
        else
        {
            alienAPI.InLayerHideWeapon();
            alienAPI.DisableLaser();
        }
    }

    public override void NormalBehaviour()
    {
        alienStateAI.shotTimer += Time.deltaTime;
    }

    /// <summary>
    /// Runs when this sub-state is replaced, so the weapon and laser do not stay out in the next
    /// state.
    /// </summary>
    public override void OnStateExit()
    {
        alienAPI.HideWeapon();
        alienAPI.DisableLaser();
    }
}
/// <summary>
/// Positions and fires like the carabine, but its offset is redrawn after every shot and it waits
/// only 3 to 5 seconds of blocked shots before changing side.
/// </summary>
public class AlienShotgunCombat : AlienSubState
{
    AlienAttack alienStateAI;
    float offsetAngle, randomOffsetAngleScaler, deltaAngleTarget, deltaAngleTargetOffset, deltaDistanceTarget;
    float dotTarget;

    public override void InitSubAlienAI(AlienState alienStateAI)
    {
        this.alienStateAI = alienStateAI as AlienAttack;
        this.alienAPI = alienStateAI.alienAI.alien;
        timeCounter = 0f;
        // sideTimer is cleared on entry, so blocked time from an earlier combat sub-state does not
        // count here.
        this.alienStateAI.sideTimer = 0f;
        this.alienStateAI.timeInSide = Random.Range(3f, 5f);
        offsetAngle = RandomOffset();
    }
    public override void FixedBehaviour()
    {
        dotTarget = Vector3.Dot((alienStateAI.changeSide ? -alienAPI.transform.right : alienAPI.transform.right), alienStateAI.localTask.target.transform.position - alienAPI.transform.position);
        deltaAngleTarget = alienAPI.DeltaAngle(alienStateAI.localTask.target.elysiumRotation.eulerAngles.z);
        deltaAngleTargetOffset = alienAPI.DeltaAngle(alienStateAI.localTask.target.elysiumRotation.eulerAngles.z + offsetAngle * (dotTarget > 0 ? 1f : -1f));
        deltaDistanceTarget = alienAPI.DeltaDistance(alienStateAI.localTask.target);
        if (deltaAngleTargetOffset < 1f)
        {
            alienAPI.Idle();
            alienAPI.Position();
        }
        else
        {
            alienAPI.MoveToAngle(alienStateAI.localTask.target.elysiumRotation.eulerAngles.z + offsetAngle * (dotTarget > 0 ? 1f : -1f));
            if (alienStateAI.changeSide && deltaAngleTarget < 1f)
            {
                alienStateAI.changeSide = false;
                alienStateAI.sideTimer = 0f;
            }
        }
        if (deltaDistanceTarget < SC.System.AspectDistance() + 1f && deltaDistanceTarget > 1f)
        {
            alienAPI.Aiming(alienStateAI.localTask.target.transform.position);
            if (alienStateAI.shotTimer > alienAPI.SHOT_FREQUENCY)
            {
                alienStateAI.aimingTarget = alienAPI.GetLaserAim();
                if (alienStateAI.aimingTarget != null)
                {
                    if (alienStateAI.aimingTarget == alienStateAI.localTask.target || SC.System.IsRobotType(alienStateAI.aimingTarget.type))
                    {
                        alienStateAI.shotTimer = 0f;
                        alienAPI.Shot();
                        alienAPI.DisableLaser();
                        offsetAngle = RandomOffset();
                        alienStateAI.changeSide = false;
                        alienStateAI.sideTimer = 0f;
                    }
                    else
                    {
                        alienStateAI.sideTimer += Time.fixedDeltaTime;
                        if (alienStateAI.sideTimer > alienStateAI.timeInSide)
                        {
                            alienStateAI.changeSide = true;
                        }
                    }
                }
            }

        }
        else
        {
            alienAPI.InLayerHideWeapon();
            alienAPI.DisableLaser();
        }

    }

    public override void NormalBehaviour()
    {
        alienStateAI.shotTimer += Time.deltaTime;
    }
    float RandomOffset()
    {
        // Both bounds are ints, so Unity's integer overload is used and the result is a whole
        // number from 7 to 12; 13 is excluded.
        return Random.Range(7, 13);
    }
    public override void OnStateExit()
    {
        alienAPI.HideWeapon();
        alienAPI.DisableLaser();
    }
}
/// <summary>
/// Stands still facing the target for 3 seconds after entry or after any damage, then positions,
/// aims and fires like the other combat sub-states.
/// </summary>
public class AlienPistolCombat : AlienSubState
{
    AlienAttack alienStateAI;
    float offsetAngle, randomOffsetAngleScaler, deltaAngleTarget, deltaAngleTargetOffset, deltaDistanceTarget;
    float dotTarget;

    public override void InitSubAlienAI(AlienState alienStateAI)
    {
        this.alienStateAI = alienStateAI as AlienAttack;
        this.alienAPI = alienStateAI.alienAI.alien;
        timeCounter = 0f;
        this.alienStateAI.timeInSide = Random.Range(3f, 8f);
        offsetAngle = RandomOffset();
    }
    public override void FixedBehaviour()
    {
        dotTarget = Vector3.Dot((alienStateAI.changeSide ? -alienAPI.transform.right : alienAPI.transform.right), alienStateAI.localTask.target.transform.position - alienAPI.transform.position);
        deltaAngleTarget = alienAPI.DeltaAngle(alienStateAI.localTask.target.elysiumRotation.eulerAngles.z);
        deltaAngleTargetOffset = alienAPI.DeltaAngle(alienStateAI.localTask.target.elysiumRotation.eulerAngles.z + offsetAngle * (dotTarget > 0 ? 1f : -1f));
        deltaDistanceTarget = alienAPI.DeltaDistance(alienStateAI.localTask.target);
        // timeCounter counts up per frame and GetDamage resets it, so the alien keeps idling here
        // while it is being hit.
        if (timeCounter > 3f)
        {
            // The pistol needs a minimum distance of 2 rather than 1.
            if (deltaDistanceTarget < SC.System.AspectDistance() + 1f && deltaDistanceTarget > 2f)
            {
                alienAPI.Aiming(alienStateAI.localTask.target.transform.position);
                if (alienStateAI.shotTimer > alienAPI.SHOT_FREQUENCY)
                {
                    alienStateAI.aimingTarget = alienAPI.GetLaserAim();
                    if (alienStateAI.aimingTarget != null)
                    {
                        if (alienStateAI.aimingTarget == alienStateAI.localTask.target || SC.System.IsRobotType(alienStateAI.aimingTarget.type))
                        {
                            alienStateAI.shotTimer = 0f;
                            alienAPI.Shot();
                            alienAPI.DisableLaser();
                            offsetAngle = RandomOffset();
                            alienStateAI.changeSide = false;
                            alienStateAI.sideTimer = 0f;
                        }
                        else
                        {
                            alienStateAI.sideTimer += Time.fixedDeltaTime;
                            if (alienStateAI.sideTimer > alienStateAI.timeInSide)
                            {
                                alienStateAI.changeSide = true;
                            }
                        }
                    }
                }
                // Unlike the carabine, moving or idling comes after the shot check, and Position
                // is not called once the alien is in place.
                if (deltaAngleTargetOffset > 1f)
                {
                    alienAPI.MoveToAngle(alienStateAI.localTask.target.elysiumRotation.eulerAngles.z + offsetAngle * (dotTarget > 0 ? 1f : -1f));
                    if (alienStateAI.changeSide && deltaAngleTarget < 1f)
                    {
                        alienStateAI.changeSide = false;
                        alienStateAI.sideTimer = 0f;
                    }
                }
                else
                {
                    alienAPI.Idle();
                }
            }
            else
            {
                // Out of range the alien hides the weapon but keeps heading for its offset angle.
                alienAPI.InLayerHideWeapon();
                alienAPI.DisableLaser();
                alienAPI.MoveToAngle(alienStateAI.localTask.target.elysiumRotation.eulerAngles.z + offsetAngle * (dotTarget > 0 ? 1f : -1f));
                if (alienStateAI.changeSide && deltaAngleTarget < 1f)
                {
                    alienStateAI.changeSide = false;
                    alienStateAI.sideTimer = 0f;
                }
            }
        }
        else
        {
            alienAPI.Idle();
            alienAPI.InLayerHideWeapon();
            alienAPI.DisableLaser();
            // FaceTo gets true when the target lies along the alien's right vector.
            alienAPI.FaceTo(Vector3.Dot(alienAPI.transform.right, alienStateAI.localTask.target.transform.position - alienAPI.transform.position) > 0);
            alienAPI.Position();
        }
    }

    public override void NormalBehaviour()
    {
        alienStateAI.shotTimer += Time.deltaTime;
        timeCounter += Time.deltaTime;
    }
    float RandomOffset()
    {
        // Both bounds are floats, so the result is a float between 6 and 12.
        return Random.Range(6f, 12f);
    }
    public override void GetDamage(SpaceDamage dmg)
    {
        timeCounter = 0f;
    }

    public override void OnStateExit()
    {
        alienAPI.HideWeapon();
        alienAPI.DisableLaser();
    }
}
/// <summary>
/// Stands near the guarded target at a small random angle, which is chosen again after every
/// timeToWait seconds spent standing still.
/// </summary>
public class AlienProtectPatrolState : AlienSubState
{
    AlienProtect alienStateAI;
    float dotTarget, offsetAngleTarget, deltaOffsetAngle, timeToWait;

    public override void InitSubAlienAI(AlienState alienStateAI)
    {
        this.alienStateAI = alienStateAI as AlienProtect;
        this.alienAPI = alienStateAI.alienAI.alien;
        timeCounter = 0f;
        // The wait is drawn once on entry and reused for every later pick of the patrol angle.
        timeToWait = Random.Range(2f, 5f);
        SetPatrolAngle();
    }

    public override void FixedBehaviour()
    {
        deltaOffsetAngle = alienAPI.DeltaAngle(offsetAngleTarget);
        // Time counts only while the alien stands within 2 degrees of its spot, and it uses the
        // fixed step because this runs in FixedBehaviour.
        if (deltaOffsetAngle > 2f)
        {
            alienAPI.MoveToAngle(offsetAngleTarget, 1f);
            return;
        }
        alienAPI.Idle();
        alienAPI.Position();
        timeCounter += Time.fixedDeltaTime;
        if(timeCounter > timeToWait)
        {
            SetPatrolAngle();
            timeCounter = 0f;
        }
    }
    void SetPatrolAngle()
    {
        dotTarget = Vector3.Dot(alienAPI.transform.right, alienStateAI.localTask.target.transform.position - alienAPI.transform.position);
        // Shifts the target's angle by 3 to 12 degrees. A target on the alien's right (dotTarget >
        // 0) gives a negative shift; for example, a target angle of 100 with a draw of 5 gives 95.
        offsetAngleTarget = alienStateAI.localTask.target.elysiumRotation.eulerAngles.z + Random.Range(3f, 12f) * (dotTarget > 0f ? -1f : 1f);
    }

    public override void NormalBehaviour()
    {
    }
}
