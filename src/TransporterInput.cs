/*
 * Reads keyboard and mouse each frame into flags and applies them to one Transporter on the
 * physics step, depending on its activeAnim. Any key while Waiting starts activation, and
 * Activating is polled until the vehicle is Idle. In Idle or Moving, light, acceleration and brake
 * are driven every step. EnableInput must assign the transporter before FixedUpdate runs.
 */
using UnityEngine;
using GeneralNameSpace;

public class TransporterInput : InputPC
{
    public void EnableInput(Transporter transporter)
    {
        this.transporter = transporter;
    }

    private void Update()
    {
        // INPUT
        if (Input.anyKeyDown) activated = true;
        SC.System.uiController.TurnQuickInfo(Input.GetKey(KeyCode.Tab));

        // getout is latched on the key-down frame and cleared in FixedUpdate, so a press between
        // two physics steps is still seen.
        if (Input.GetKeyDown(KeyCode.E))
        {
            getout = true;
        }

        ambientLight = Input.GetMouseButton(1);

        brake = Input.GetKey(KeyCode.LeftShift);

        move.x = Input.GetAxis("Horizontal");

        mousePos = SC.System.MousePos();
    }
    private void FixedUpdate()
    {
        switch (transporter.activeAnim)
        {
            case AnimState.Waiting:
                // Flags raised in states that can't use them are cleared so an old press doesn't
                // act later.
                getout = false;

                if (activated)
                {
                    transporter.Activate();

                    activated = false;
                }
                break;

            case AnimState.Activating:
                getout = false;
                activated = false;

                transporter.Activating();
                break;

            case AnimState.Idle:
            case AnimState.Moving:
                activated = false;
                SC.System.uiController.cursor.UpdateMode(0);

                // Getting out is allowed only when standing Idle, not while Moving.
                if (getout && transporter.activeAnim == AnimState.Idle)
                {
                    transporter.Disable();
                }

                getout = false;

                if (ambientLight)
                    transporter.Light(mousePos);

                // Accelerate runs before Brake, so braking works on the force just built up this
                // step.
                transporter.Accelerate(move);

                transporter.Brake(brake);
                break;
        }
    }

    private Transporter transporter;

    private bool activated = false;
    private bool getout = false;
    private bool brake = false;
    private bool ambientLight = false;
    private Vector2 move;
    private Vector2 mousePos;
}
