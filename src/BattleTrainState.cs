/*
 * Base class for the train's AI states. BattleTrainAI calls InitBattleTrainAI once after creating
 * a state, then forwards Update, FixedUpdate, damage and trigger events to it. The optional hooks
 * do nothing unless a state overrides them.
 */
using UnityEngine;

public abstract class BattleTrainState {
    public BattleTrainAI battleTrainAI { get; protected set; }
    public float timeCounter { get; protected set; }

    public abstract void InitBattleTrainAI(BattleTrainAI battleTrainAI);

    public abstract void FixedBehaviour();

    public abstract void NormalBehaviour();

    public virtual void GetDamage(SpaceDamage dmg) {

    }

    public virtual void OnTriggerEnter(Collider2D collision) {

    }

    public virtual void OnTriggerExit(Collider2D collision) {

    }

    public virtual void OnTriggerStay(Collider2D collision) {

    }

    public virtual void OnStateExit() {

    }
}
