/*
 * Reads keyboard and mouse each frame for a boarded Guard and drives it from FixedUpdate through a
 * switch on the guard's activeAnim. Any key wakes a Waiting guard, Activating is polled until the
 * guard is Idle, and in Idle or Moving the input moves, aims, fires or exits. One-off presses are
 * latched into flags in Update and cleared when FixedUpdate consumes them, because key-down events
 * last only one frame while physics steps may run zero or several times per frame.
 */
using UnityEngine;

/* Security robot InpyPC*/
public class GuardInput : InputPC
{
    private Guard guard;

    /// <summary>
    /// Must be called before FixedUpdate runs, since FixedUpdate reads guard without a null check.
    /// </summary>
    public void EnableInput(Guard guard)
    {
        this.guard = guard;
    }

    #region CORE
    Vector2 move;
    Vector2 mousePos;

    bool activated;
    bool getout;
    bool shot;
    bool aim;
    
    private void Update()
    {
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

        mousePos = SC.System.MousePos();
    }

    private void FixedUpdate()
    {
        
        switch (guard.activeAnim)
        {
            case GeneralNameSpace.AnimState.Waiting:
               
                getout = false;
                if (activated)
                {
                    guard.Activate();
                    activated = false;
                }
                break;
            case GeneralNameSpace.AnimState.Activating:
                
                getout = false;
                activated = false;
                guard.Activating();
                break;
            case GeneralNameSpace.AnimState.Idle:
            case GeneralNameSpace.AnimState.Moving:
                activated = false;
                // E ejects the player only while the guard stands still. getout stays set while
                // moving, so the exit happens as soon as the guard is Idle.
                if (getout && guard.activeAnim == GeneralNameSpace.AnimState.Idle)
                {
                    guard.Disable();
                    getout = false;
                }
                if (move.x != 0)
                {
                    guard.Move(move);
                }
                else
                {
                    guard.Idle();
                }
                if (aim)
                {
                    SC.System.uiController.cursor.UpdateMode(4);
                    guard.Aiming(mousePos);
                    if (shot)
                    {
                        guard.Shot();
                        shot = false;
                    }
                }
                else
                {
                    SC.System.uiController.cursor.UpdateMode(0);
                    guard.HideWeapon();
                    // A click made without aiming is dropped, so it cannot fire later when aiming
                    // starts.
                    shot = false;
                }
                break;
        }
        
    }
    #endregion
}
