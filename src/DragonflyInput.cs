/*
 * Reads player input for a dragonfly every frame and applies it every physics step, depending on
 * the dragonfly's animation state. Update latches one-shot presses (any key, E, left click) into
 * flags and overwrites the held values (right button, axes, mouse position). FixedUpdate then uses
 * or clears those flags, so each press is acted on at most once. EnableInput has to run before the
 * first FixedUpdate, because FixedUpdate dereferences the stored dragonfly.
 */
using UnityEngine;
using GeneralNameSpace;

public class DragonflyInput : InputPC
{
    private Dragonfly dragonfly;
    private bool activated, getout, aim, shot;
    private Vector2 move, mousePos;

    public void EnableInput(Dragonfly dragonfly)
    {
        this.dragonfly = dragonfly;
    }

    void Update()
    {
        // Latched until a physics step uses or drops it, so a wake press is not lost between
        // physics steps.
        if (Input.anyKeyDown) activated = true;
        SC.System.uiController.TurnQuickInfo(Input.GetKey(KeyCode.Tab));
        if (Input.GetKeyDown(KeyCode.E))
        {
            getout = true;
        }
        if (Input.GetMouseButtonDown(0))
        {
            shot = true;
        }
        aim = Input.GetMouseButton(1);

        move.x = Input.GetAxis("Horizontal");
        move.y = Input.GetAxis("Vertical");

        mousePos = SC.System.MousePos();
    }
    private void FixedUpdate()
    {
        switch (dragonfly.activeAnim)
        {
            case AnimState.Waiting:
                // Presses made while waiting are dropped so they cannot trigger an exit or a shot
                // once the dragonfly comes up.
                getout = false;
                shot = false;
                if (activated)
                {
                    dragonfly.Activate();
                    activated = false;
                }
                break;
            case AnimState.Activating:                
                getout = false;
                shot = false;
                activated = false;

                dragonfly.Activating();
                break;
            case AnimState.Idle:
            case AnimState.Moving:
                activated = false;
                
                // Exiting needs both Idle and grounded. getout is cleared below either way, so
                // pressing E while moving is discarded rather than held until the dragonfly stops.
                if (getout && dragonfly.activeAnim == AnimState.Idle && dragonfly.isGrounded)
                {
                    dragonfly.Disable(); 
                }
                getout = false;

                if (aim)
                {
                    SC.System.uiController.cursor.UpdateMode(2);
                    dragonfly.Aiming(mousePos);
                    if (shot)
                    {
                        dragonfly.Shot();
                        shot = false;
                    }
                }
                else
                {
                    SC.System.uiController.cursor.UpdateMode(0);
                    dragonfly.HideWeapon();
                    // Clearing shot here means a left click made without the right button held is
                    // not kept for when aiming starts.
                    shot = false;
                }

                dragonfly.Engine(move.y);
                dragonfly.Steer(move.x);
                break;
        }
    }
}
