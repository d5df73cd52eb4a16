/*
 * Reads keyboard and mouse each frame for a boarded loader and drives it from FixedUpdate by the
 * loader's activeAnim, in the same way as the guard input. Any key wakes the loader, Activating is
 * polled until Idle, and in Idle or Moving the input steers, brakes, aims the light or exits.
 * Presses latched in Update are cleared once the physics step consumes them.
 */
using UnityEngine;

/* Loader and lighter robot Inputs PC*/
public class LoungerInput : InputPC
{
    Lounger lounger;

    /// <summary>
    /// Must be called before FixedUpdate runs, since FixedUpdate reads lounger without a null
    /// check.
    /// </summary>
    public void EnableInput(Lounger lounger)
    {
        this.lounger = lounger;
    }

    #region CORE
    Vector2 move;
    Vector2 mousePos;

    bool activated;
    bool getout;
    bool brake;
    bool ambientLight;

    private void Update()
    {
        if (Input.anyKeyDown) activated = true;
        SC.System.uiController.TurnQuickInfo(Input.GetKey(KeyCode.Tab));
        if (Input.GetKeyDown(KeyCode.E))
        {
            getout = true;
        }
        ambientLight = Input.GetMouseButton(1);
        brake = Input.GetKey(KeyCode.LeftAlt);
        move.x = Input.GetAxis("Horizontal");
        mousePos = SC.System.MousePos();
    }

    private void FixedUpdate()
    {
        
        switch (lounger.activeAnim)
        {
            case GeneralNameSpace.AnimState.Waiting:
               
                getout = false;
                if (activated)
                {
                    lounger.Activate();
                    activated = false;
                }
                break;
            case GeneralNameSpace.AnimState.Activating:
               
                getout = false;
                activated = false;
                lounger.Activating();
                break;
            case GeneralNameSpace.AnimState.Idle:
            case GeneralNameSpace.AnimState.Moving:
               
              
                activated = false;
                SC.System.uiController.cursor.UpdateMode(0);
                if (getout && lounger.activeAnim == GeneralNameSpace.AnimState.Idle)
                {
                    lounger.Disable();
                }
                
                // getout is cleared every step, so an E press made while moving is dropped rather
                // than kept for later.
                getout = false;
                if (ambientLight)
                {
                    lounger.Light(mousePos);
                }
                // Called every step, even with no input, so the loader coasts down and its impulse
                // keeps being applied.
                lounger.Accelerate(move);
                lounger.Brake(brake);
                break;
        }
    }
    #endregion
}
