/*
 * Base class for UFO states: UfoAI calls InitUfoAI right after construction, FixedBehaviour on
 * each physics step, NormalBehaviour on each frame, the trigger hooks on overlaps, and OnStateExit
 * just before a state is replaced. Any hook a state does not need stays empty.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class UfoState
{
    public UfoAI ufoAI { get; protected set; }
    public abstract void InitUfoAI(UfoAI alienAI);
    public abstract void FixedBehaviour();
    public abstract void NormalBehaviour();
    public float timeCounter { get; protected set; }

    public virtual void GetDamage(SpaceDamage dmg) { }
    public virtual void OnTriggerEnter(Collider2D collision) { }
    public virtual void OnTriggerExit(Collider2D collision) { }
    public virtual void OnTriggerStay(Collider2D collision) { }
    public virtual void OnStateExit() { }
}
