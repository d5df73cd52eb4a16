/*
 * Base for a robot's top-level AI state, owned by RobotAI. It holds one RobotSubState at a time,
 * and subclasses receive per-frame, physics, damage and trigger calls.
 */
using UnityEngine;

public abstract class RobotState
{
    public RobotAI robotAI { get; protected set; }
    public float timeCounter { get; set; }
    public RobotSubState activeState { get; protected set; }

    public abstract void InitRobotAI(RobotAI robotAI);
    public abstract void FixedBehaviour();
    public abstract void NormalBehaviour();

    /// <summary>
    /// Exits the old substate before replacing it; robotAI must already be set by InitRobotAI,
    /// since this writes its testActivity.
    /// </summary>
    public virtual void SetSubState<T>() where T : RobotSubState, new()
    {
        activeState?.OnStateExit();

        robotAI.testActivity = $"{ToString()} {typeof(T)}";
        activeState = new T();
        activeState.InitSubRobotAI(this);
    }

    public virtual void GetDamage(SpaceDamage dmg) { }

    public virtual void OnTriggerEnter(Collider2D collision) { }
    public virtual void OnTriggerExit(Collider2D collision) { }
    public virtual void OnTriggerStay(Collider2D collision) { }

    public virtual void OnStateExit() { }
}
