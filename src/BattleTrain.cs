/*
 * An enemy train that stays upright relative to Elysium, is pushed sideways by its AI state, spins
 * its wheels to match its speed, and bursts into explosions and energy boxes when destroyed. Awake
 * collects the child BattleTrainAI and every child BattleTrainGun, and Start passes the train to
 * the AI, whose active state then calls Move on each physics step. Damage is reported outward: the
 * active state is told, and each gun may be pointed at the robot that hit the train.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Random = UnityEngine.Random;
using GeneralNameSpace;
using Assets;

public class BattleTrain : Enemy {
    public BattleTrainAI battleTrainAI { get; private set; }
    private BattleTrainGun[] battleTrainGuns;

    private const float MOVE_SPEED = 1500f;

    [Header("Elements")]
    public Transform[] wheels;

    private void Awake() {
        type = SpaceType.BattleTrain;

        rb2 = GetComponent<Rigidbody2D>();
        animator = GetComponent<Animator>();
        collider = GetComponent<Collider2D>();
        battleTrainAI = transform.GetComponentInChildren<BattleTrainAI>();
        battleTrainGuns = transform.GetComponentsInChildren<BattleTrainGun>();
        sprites = new List<SpriteRenderer>(GetComponentsInChildren<SpriteRenderer>());

        // Gives the train 15000 health.
        health = fullHealth = 15*1000;
        xp = 350;
    }

    private void Start() {
        battleTrainAI.Init(this);
    }

    private void FixedUpdate() {
        FixedRotateToElysium();
        FixedWheelMotion();
    }

    private void FixedWheelMotion() {
        // Velocity is expressed in the local space of the first child, the body that FaceTo
        // mirrors, so the sign of dir.x tells the wheels which way to turn. With speed 4, a step
        // of 0.02 and dir.x of 1, each wheel turns -0.02 * 4 * 70 = -5.6 degrees per step.
        Vector2 dir = rb2.transform.GetChild(0).InverseTransformDirection(rb2.velocity.normalized);
        for(int i = 0; i < wheels.Length; i++) {
            wheels[i].Rotate(0, 0, Time.fixedDeltaTime * Mathf.Abs(rb2.velocity.magnitude) * -dir.x * 70);
        }
    }

    public override void GetDamage(SpaceDamage dmg, SpaceBody part) {
        if(!isDead) {
            health -= dmg.damage;
            if(health <= 0) {
                isDead = true;
                // Expects at least four grandchildren under the first child. Each one gets a huge
                // explosion and a burst of parts, and indices 1 to 3 also drop three energy boxes
                // each at random points within one unit, for nine boxes in all.
                for(int i = 0; i < 4; i++) {
                    SC.System.spawner.CreateExplosion(ExplosionType.Huge, transform.GetChild(0).GetChild(i).transform.position);
                    SC.System.spawner.CreatePartsExplosion(transform.GetChild(0).GetChild(i).transform.position, 10, 0.2f);
                    
                    if(i > 0) {
                        for(int j = 0; j < 3; j++) {
                            SC.System.spawner.Create(SpaceType.EnergyBox, (Vector2)(transform.GetChild(0).GetChild(i).transform.position) + Random.insideUnitCircle);
                        }
                    }
                }
                SC.System.uiController.objectsUI[this].DisableObjectUI();
                SystemStatus.AddXP(xp);
                ResourceInfo.Add(part.transform.position, xp, ResourceInfoMode.XP);
                // The AI's task is released through RemoveAI before the GameObject is destroyed.
                battleTrainAI.RemoveAI();
                Destroy(gameObject);
            } else {
                DamageInfo.Add(part.transform.position, dmg.damage.ToString());
                SC.System.uiController.objectsUI[this]?.UpdateObjectUI();
                SC.System.spawner.CreatePartsExplosion(transform.position, Random.Range(2, 5), 0.1f);
                SC.System.spawner.CreateExplosion(ExplosionType.Sparks, dmg.damagePoint);
                battleTrainAI.activeState?.GetDamage(dmg);

                // Each surviving gun is alerted with a 50% chance. A gun only takes the sender as
                // its target if the sender is a robot type (see TrainGetDamage).
                if(dmg.sender != null) {
                    for(int i = 0; i < battleTrainGuns.Length; i++) {
                        if(battleTrainGuns[i] != null && Random.value > 0.5f ) {
                            battleTrainGuns[i].TrainGetDamage(dmg.sender);
                        }
                    }
                }
            }
        }
    }

    private void FixedRotateToElysium() {
        // Adding 90 degrees to the angle toward Elysium turns the train's local up to point
        // directly away from Elysium. Its underside therefore faces Elysium.
        Vector2 dir = SC.System.elysiumT.transform.position - transform.position;
        float deg = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        rb2.SetRotation(deg + 90);
    }


    public void Move(Vector2 move, float speed) {
        // Only the sign of move.x matters. Mathf.Sign(0) is 1, so a zero input counts as
        // rightward. With speed 2 and a step of 0.02, the force is 1500 * 2 * 0.02 = 60 along
        // transform.right.
        FaceTo(Mathf.Sign(move.x) > 0);
        rb2.AddForce(Mathf.Sign(move.x) *  transform.right * MOVE_SPEED * speed * Time.fixedDeltaTime, ForceMode2D.Force);
    }

    public void FaceTo(bool right) {
        // The first child is turned 180 degrees about Y when facing right, which mirrors the
        // visible body without changing the rigidbody's rotation.
        transform.GetChild(0).localRotation = Quaternion.Euler(0f, right ? 180f : 0f, 0f);
    }

    public void Aiming(Vector2 target) {

    }
}
