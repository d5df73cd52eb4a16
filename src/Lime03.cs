/*
 * A craft the player flies, moved through staged animation states (Waiting, Activating, Idle,
 * Starting, Moving) that Lime03Input reads from activeAnim. Activate opens the craft and reaches
 * Idle after a delay. StartProcedure launches it through a 3-second coroutine, and Power and Steer
 * then apply thrust and torque on each physics step while Moving. Disable spawns the astronaut and
 * resets the animator. While rotation is frozen, FixedUpdate keeps the craft upright against
 * Elysium.
 */
using UnityEngine;
using GeneralNameSpace;
using System.Collections;

public class Lime03 : ControlableMachine {
    public AnimState activeAnim { get; private set; }
    public bool isGrounded { get; private set; }

    [Header("ELEMENTS")]
    public ParticleSystem[] engineParticles;
    public ParticleSystem thrusterParticle;

    /// <summary>
    /// Engine power stays between 9000 and 15000 and ramps by 2000 per second while the throttle is
    /// held.
    /// </summary>
    const float MAX_ENGINE_POWER = 15 * 1000;
    const float MIN_ENGINE_POWER = 9 * 1000;
    const float ACCELERATION = 2 * 1000;
    const float TORQUE = 700;
    public float aceleration;

    void Awake() {
        type = SpaceType.Lime03;
        rb2 = GetComponent<Rigidbody2D>();
        collider = GetComponent<Collider2D>();
        animator = GetComponent<Animator>();
        // Sets every animator layer to full weight so all part animations play together.
        for (int i = 0; i < animator.layerCount; i++) {
            animator.SetLayerWeight(i, 1);
        }
    }

    void Start() {
        animator.SetBool("LegsCoreOpen", true);
        animator.SetBool("LegsOpen", true);
        animator.SetBool("CoverOpen", true);
        animator.SetBool("LeftWing", true);
        animator.SetBool("RightWing", true);
        animator.SetBool("BoxesOpen", true);
        animator.SetBool("ThrottleOpen", true);
        animator.SetBool("Active", false);
        
        for (int i = 0; i < engineParticles.Length; i++) {
            engineParticles[i].Stop();
        }
        thrusterParticle.Stop();

        // freezeRotation also marks the craft as parked. FixedUpdate aligns it to Elysium only
        // while this is true, and Activate and the launch coroutine clear it.
        rb2.freezeRotation = true;
    }

    void FixedUpdate() {
        if(rb2.freezeRotation) {
            FixedRotateToElysium();
        } 
        // isGrounded is refreshed on every physics step from contact with the ground layer mask.
        isGrounded = collider.IsTouchingLayers(SC.System.groundLayer); 
    }

    void FixedRotateToElysium() {
        Vector2 dir = SC.System.elysiumT.transform.position - transform.position;
        float deg = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        // Adding 90 degrees points the local up away from Elysium, the same rule the train uses.
        rb2.SetRotation(deg + 90);

    }

    public override void GetDamage(SpaceDamage dmg, SpaceBody part) {
        if(!isDead) {
            health -= dmg.damage;
        }
    }

    public override void AddHealth(float value) {
        health += value;
        // Keeps health within 0 to fullHealth.
        health = Mathf.Clamp(health, 0, fullHealth);
    }

    public override void Enable() {
        SC.System.RunLime03(this);
        activeAnim = AnimState.Waiting;
    }

    public void Disable() {
        activeAnim = AnimState.Waiting;
        rb2.velocity = Vector3.zero;
        // A new astronaut is spawned at the craft's position and given control.
        SC.System.RunAstronaut(SC.System.spawner.CreateAstronaut(transform.position));
        animator.SetBool("LegsCoreOpen", true);
        animator.SetBool("LegsOpen", true);
        animator.SetBool("CoverOpen", true);
        animator.SetBool("LeftWing", true);
        animator.SetBool("RightWing", true);
        animator.SetBool("BoxesOpen", true);
        animator.SetBool("ThrottleOpen", true);
        animator.SetBool("Active", false);
        // isReady becomes true only after the delay of 2 following the exit.
        this.CustomInvoke(() => {
            isReady = true;
        }, 2f);
    }

    public void Activate() {
        rb2.freezeRotation = false;
        activeAnim = AnimState.Activating;
        animator.SetBool("LegsCoreOpen", true);
        animator.SetBool("LegsOpen", true);
        animator.SetBool("CoverOpen", true);
        animator.SetBool("LeftWing", false);
        animator.SetBool("RightWing", false);
        animator.SetBool("BoxesOpen", false);
        // During the delay the state is Activating, which Lime03Input ignores; Activated then
        // moves the craft to Idle.
        this.CustomInvoke(() => {
            Activated();
        }, 2);
    }

    public void Activated() {
        activeAnim = AnimState.Idle;
        animator.SetBool("Active", true);
        animator.SetBool("ThrottleOpen",true);
    }

    public void StartProcedure() {
        activeAnim = AnimState.Starting;
        // Launching stops the background smoke and starts the thruster at the minimum engine
        // power.
        SC.System.backgroundSpaceSmoke.Stop();
        thrusterParticle.Play();
        aceleration = MIN_ENGINE_POWER;
        StartCoroutine(go());
    }

    IEnumerator go() {
        yield return new WaitForSeconds(3f);
        rb2.freezeRotation = false;
        // A single launch impulse of up * dt * 9000, which is 180 at a step of 0.02.
        rb2.AddForce(transform.up * Time.fixedDeltaTime * aceleration , ForceMode2D.Impulse);
        affectedGravity = false;
        // Moving is reached only after the 3-second wait, so throttle input during Starting has no
        // effect.
        activeAnim = AnimState.Moving;
    }


    public void Power(float value) {
        // A positive throttle raises power, and zero or negative lowers it. At a step of 0.02 that
        // is 40 per step, so climbing from 9000 to 15000 takes 150 steps, or 3 seconds.
        if(value > 0) {
            aceleration += ACCELERATION * Time.fixedDeltaTime;
            thrusterParticle.Play();
        } else {
            aceleration -= ACCELERATION * Time.fixedDeltaTime;
            thrusterParticle.Stop();
        }
        aceleration = Mathf.Clamp(aceleration, MIN_ENGINE_POWER, MAX_ENGINE_POWER);
        
        // After the clamp the value is at least 9000, so thrust is applied on every call, even
        // with no throttle.
        if(aceleration > 0) {
            rb2.AddForce(transform.up * Time.fixedDeltaTime * aceleration);
            activeAnim = AnimState.Moving;
        }
    }

    public void Steer(float dir) {
        // A positive dir raises the right wing and applies negative (clockwise) torque. A negative
        // dir raises the left wing and applies positive torque. Zero lowers both wings.
        if(dir != 0) {
            if(dir > 0) {
                animator.SetBool("RightWing", true);
                rb2.AddTorque(-TORQUE * Time.fixedDeltaTime);
            } else {
                animator.SetBool("RightWing", false);
            }

            if(dir < 0) {
                animator.SetBool("LeftWing", true);
                rb2.AddTorque(TORQUE * Time.fixedDeltaTime);
            } else {
                animator.SetBool("LeftWing", false);
            }
        } else {
            animator.SetBool("LeftWing", false);
            animator.SetBool("RightWing", false);
        }
    }
}
