/*
 * Base for a second-level state created by RobotState.SetSubState, which passes the parent state
 * to InitSubRobotAI. The hooks default to doing nothing.
 */
using UnityEngine;

public abstract class RobotSubState
{
    protected Robot robotAPI;
    protected RobotState parentState;
    protected float timeCounter;

    public abstract void InitSubRobotAI(RobotState robotStateAI);
    public abstract void FixedBehaviour();
    public abstract void NormalBehaviour();

    public virtual void GetDamage(SpaceDamage dmg) { }

    public virtual void OnTriggerEnter(Collider2D collision) { }
    public virtual void OnTriggerExit(Collider2D collision) { }
    public virtual void OnTriggerStay(Collider2D collision) { }

    public virtual void OnStateExit() { }
}
