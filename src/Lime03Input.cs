/*
 * Reads the keyboard in Update into latched flags and axes, then acts on them in FixedUpdate
 * according to the craft's activeAnim, so key presses made between physics steps are not lost. Any
 * key while Waiting activates the craft. In Idle, up launches it and E exits it. In Moving, the
 * axes drive throttle and steering.
 */
using UnityEngine;
using GeneralNameSpace;

public class Lime03Input : InputPC {
    Lime03 craft;
    bool activated;
    bool getout;
    Vector2 move;

    public void EnableInput(Lime03 craft) {
        this.craft = craft;
    }

    void Update() {
        if (Input.anyKeyDown) activated = true;
        if(Input.GetKeyDown(KeyCode.E)) {
            getout = true;
        }
        move.x = Input.GetAxis("Horizontal");
        move.y = Input.GetAxis("Vertical");
    }

    void FixedUpdate() {
        switch (craft.activeAnim) {
            case AnimState.Waiting:
                // Clears any E press made while waiting, so it cannot trigger an exit later in
                // Idle.
                getout = false;
                if (activated) {
                    craft.Activate();
                    activated = false;
                }
                break;
            case AnimState.Idle:
                activated = false;
                // Launch is checked first and clears getout, so up and E in the same step launch
                // rather than exit.
                if(move.y > 0) {
                    craft.StartProcedure();
                    getout = false;
                }
                if (getout) {
                    craft.Disable();
                    getout = false;
                }
                break;
            case AnimState.Moving:
                craft.Power(move.y);
                craft.Steer(move.x);
                break;
            case AnimState.Activating:
            default:
                break;
        }
    }
}
