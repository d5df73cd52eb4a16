/*
 * Base for Destroyer behaviours. DestroyerAI builds each one with new T(), calls InitDestroyerAI
 * first, and then drives FixedBehaviour and NormalBehaviour every frame. The other hooks default
 * to doing nothing.
 */
using UnityEngine;
using GeneralNameSpace;

public abstract class DestroyerState
{
    public DestroyerAI destroyerAI { get; protected set; }
    /// <summary>
    /// The subclasses use this as an inactivity or polling timer and reset it in InitDestroyerAI.
    /// </summary>
    public float timeCounter { get; protected set; }

    public abstract void InitDestroyerAI(DestroyerAI destroyerAI);
    public abstract void FixedBehaviour();
    public abstract void NormalBehaviour();

    public virtual void GetDamage(SpaceDamage dmg) { }
    public virtual void OnTriggerEnter(Collider2D collision) { }
    public virtual void OnTriggerExit(Collider2D collision) { }
    public virtual void OnTriggerStay(Collider2D collision) { }
    public virtual void OnStateExit() { }
}
