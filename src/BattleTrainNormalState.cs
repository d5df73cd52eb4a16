/*
 * Drives the train leftward on every physics step. Move with -Vector2.right faces the body left
 * and pushes along -transform.right. A hit doubles the push to a factor of 2. The factor drops
 * back to 1 after more than 3 seconds without another hit, because GetDamage zeroes the counter.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class BattleTrainNormalState : BattleTrainState {
    private float moveFactor = 1;
    private bool right;
    private float moveCounter;

    public override void InitBattleTrainAI(BattleTrainAI battleTrainAI) {
        this.battleTrainAI = battleTrainAI;
        this.timeCounter = 0;
        right = Random.value > 0.5f;
    }

    public override void FixedBehaviour() {
        battleTrainAI.battleTrain.Move(-Vector2.right, moveFactor);
    }

    public override void NormalBehaviour() {
        moveCounter += Time.deltaTime;
        if(moveCounter > 3) {
            moveCounter = 0;
            moveFactor = 1;
        }
    }

    public override void GetDamage(SpaceDamage dmg) {
        moveCounter = 0;
        moveFactor = 2;
    }
}
