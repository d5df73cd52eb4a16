/*
 * Reads keyboard and mouse for the ElectroTank passed to EnableInput and feeds it once per physics
 * step. Update stores held values and latches one-shot presses, because FixedUpdate may run zero
 * or several times per frame. FixedUpdate consumes those latches according to the tank's
 * activeAnim. It reads tank directly, so EnableInput must run before it.
 */
using UnityEngine;
public class ElectroTankInput : InputPC
{
    private ElectroTank tank;
    private bool activated;
    private bool getout;
    private bool brake;
    private bool aim;
    private bool shot;
    private Vector2 move;
    private Vector2 mousePos;
    public void EnableInput(ElectroTank tank)
    {
        this.tank = tank;
    }
    void Update()
    {
        // Any key press, latched like the flags below; only used to start the tank while it is
        // Waiting.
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
        brake = Input.GetKey(KeyCode.LeftAlt);
        move.x = Input.GetAxis("Horizontal");
        mousePos = SC.System.MousePos();
    }
    void FixedUpdate()
    {
        switch (tank.activeAnim)
        {
            case GeneralNameSpace.AnimState.Waiting:
                {
                    // Exit and fire presses made during start-up are dropped so they do not act
                    // once the tank is Idle.
                    getout = false;
                    shot = false;
                    if (activated)
                    {
                        tank.Activate();
                        activated = false;
                    }
                    break;
                }
            case GeneralNameSpace.AnimState.Activating:
                {
                    getout = false;
                    shot = false;
                    activated = false;
                    tank.Activating();
                    break;
                }
            case GeneralNameSpace.AnimState.Idle:
            case GeneralNameSpace.AnimState.Moving:
                {
                    activated = false;
                    // Getting out works only from Idle, not while Moving, and the press is cleared
                    // either way.
                    if (getout && tank.activeAnim == GeneralNameSpace.AnimState.Idle)
                    {
                        tank.Disable();
                    }
                    getout = false;
                    tank.Accelerate(move);
                    tank.Brake(move, brake);
                    // A shot is honoured only while aiming; a click without aim is discarded.
                    if (aim)
                    {
                        SC.System.uiController.cursor.UpdateMode(2);
                        tank.Aiming(mousePos);
                        if (shot)
                        {
                            tank.Shot();
                            shot = false;
                        }
                    }
                    else
                    {
                        SC.System.uiController.cursor.UpdateMode(0);
                        tank.HideWeapon();
                        shot = false;
                    }
                    break;
                }
            default: break;
        }
    }
}
