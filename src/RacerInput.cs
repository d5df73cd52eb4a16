/*
 * Uses the same latched-input pattern for a Racer. Tab toggles the quick info panel on every
 * frame. The left click is latched until a physics step uses it, while aim, brake, the horizontal
 * axis and the mouse position are sampled fresh on each frame.
 */
using UnityEngine;
using GeneralNameSpace;

public class RacerInput: InputPC {
    Racer racer;
    bool activated;
    bool getout, brake, aim, shot;
    Vector2 move, mousePos;

    public void EnableInput(Racer racer) {
        this.racer = racer;
    }

    void Update() {
        if (Input.anyKeyDown) activated = true;
        SC.System.uiController.TurnQuickInfo(Input.GetKey(KeyCode.Tab));
        if(Input.GetKeyDown(KeyCode.E)) {
            getout = true;
        }
        if(Input.GetMouseButtonDown(0)) {
            shot = true;
        }
        aim = Input.GetMouseButton(1);
        brake = Input.GetKey(KeyCode.LeftAlt);
        move.x = Input.GetAxis("Horizontal");
        mousePos = SC.System.MousePos();
    }

    void FixedUpdate() {
        switch (racer.activeAnim) {
            case AnimState.Waiting:
                // Waiting and Activating both discard pending exit and shot presses, so they do
                // not fire once the racer becomes usable.
                getout = false;
                shot = false;
                if(activated) {
                    racer.Activate();
                    activated = false;
                }
                break;
            case AnimState.Activating:
                getout = false;
                shot = false;
                activated = false;
                racer.Activating();
                break;
            case AnimState.Idle:
            case AnimState.Moving:
                activated = false;
                // An exit is honoured only when Idle. getout is cleared in both cases, so E
                // pressed while moving is dropped.
                if(getout && racer.activeAnim == AnimState.Idle) {
                    racer.Disable();
                }
                getout = false;
                racer.Engine(move, brake);
                // Holding the right button switches the cursor to mode 2 and aims, and a left
                // click fires only while aiming. Otherwise the weapon is hidden and any pending
                // shot is dropped.
                if(aim) {
                    SC.System.uiController.cursor.UpdateMode(2);
                    racer.Aiming(mousePos);
                    if(shot) {
                        racer.Shot();
                        shot = false;
                    }
                } else {
                    SC.System.uiController.cursor.UpdateMode(0);
                    racer.HideWeapon();
                    shot = false;
                }
                break;
            default:
                break;
        }
    }
}
