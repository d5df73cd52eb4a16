/*
 * Samples keyboard and mouse in Update and acts on them in FixedUpdate according to the Arachnid's
 * activeAnim state. Key-down presses are latched into flags and cleared only when consumed, so a
 * press between physics steps is not lost. EnableInput must set the arachnid before the first
 * FixedUpdate.
 */
using GeneralNameSpace;
using UnityEngine;

public class ArachnidInput : InputPC {
    Arachnid arachnid;
    /// <summary>
    /// activated, getout and shot are latched presses. aim follows whether the right mouse button
    /// is held.
    /// </summary>
    bool activated, getout, shot, aim;
    Vector2 move, mousePos;
    /// <summary>
    /// Seconds since the last shot. It grows every frame and is reset only when a shot fires.
    /// </summary>
    float shotTimer;

    public void EnableInput(Arachnid arachnid) {
        this.arachnid = arachnid;
    }

    private void Update() {
        if (Input.anyKeyDown) activated = true;
        SC.System.uiController.TurnQuickInfo(Input.GetKey(KeyCode.Tab));
        if (Input.GetKeyDown(KeyCode.E)) {
            getout = true;
        }
        if (Input.GetMouseButtonDown(0)) {
            shot = true;
        }
        aim = Input.GetMouseButton(1);
        move.x = Input.GetAxis("Horizontal");
        mousePos = SC.System.MousePos();
        shotTimer += Time.deltaTime;
    }

    private void FixedUpdate() {
        // While Waiting, any key activates the machine and E presses are thrown away. While
        // Activating, all presses are discarded.
        switch (arachnid.activeAnim) {
            case AnimState.Waiting:
                getout = false;
                if (activated) {
                    arachnid.Activate();
                    activated = false;
                }
                break;
            case AnimState.Activating:
                getout = false;
                activated = false;
                arachnid.Activating();
                break;
            case AnimState.Idle:
            case AnimState.Moving:
                activated = false;
                if (getout) {
                    // Leaving is allowed only from Idle. A press made while Moving stays latched
                    // until a step without movement makes the state Idle.
                    if (arachnid.activeAnim == AnimState.Idle) {
                        arachnid.Disable();
                        getout = false;
                    }
                }
                if (aim) {
                    arachnid.Aiming(mousePos);
                    // A click stays latched while aim is held, so an early click fires once the
                    // cooldown passes. For example, a click 0.2 s after a shot fires at 0.5 s.
                    if (shotTimer > Arachnid.SHOT_FREQUENCY) {
                        arachnid.Laser(true);
                        if (shot) {
                            arachnid.Shot();
                            shot = false;
                            arachnid.Laser(false);
                            shotTimer = 0;
                        }
                    }
                }
                else {
                    // Releasing aim drops any pending click and hides the laser.
                    shot = false;
                    arachnid.Laser(false);
                    SC.System.uiController.cursor.UpdateMode(0);
                }
                // GetAxis is smoothed, so movement continues for a few steps after the key is
                // released, until the value reaches 0.
                if (move.x != 0) {
                    arachnid.Move(move);
                }
                else {
                    arachnid.Idle();
                }
                break;

        }
    }
}
