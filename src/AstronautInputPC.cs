/*
 * Turns keyboard and mouse input into Astronaut commands. Update samples devices every frame into
 * fields. FixedUpdate applies them according to the astronaut's animation state and clears the
 * one-shot flags it consumes. LateUpdate handles aiming, the laser sight and the quick-info and
 * radar toggles. EnableInput must run before the first FixedUpdate or LateUpdate, because both
 * dereference the astronaut.
 */
using UnityEngine;

public class AstronautInputPC : InputPC
{
    private Astronaut astronaut;
    private Vector2 lastMapPosition;

    private Vector2 movement;
    private Vector2 mousePos;

    private Vector2 move;
    private bool rocket;
    /// <summary>
    /// `shot` is latched in Update and cleared in FixedUpdate, so a click taken between physics
    /// steps is not lost.
    /// </summary>
    private bool aim, shot;
    private bool action;
    /// <summary>
    /// Set in FixedUpdate and read in LateUpdate: true only while aiming with the weapon off
    /// cooldown.
    /// </summary>
    private bool laser;
    private bool quickInfo;
    private bool radarUI;
    private bool nextMode;
    private bool prevMode;
    private bool slowMotion;
    private bool kick;

    /// <summary>
    /// 0 means no key pressed; 1 to 4 map to AstronautMode values 0 to 3.
    /// </summary>
    private int equipment;

    /// <summary>
    /// Both timers grow with frame time in Update and are reset by FixedUpdate only when a shot or
    /// kick is used.
    /// </summary>
    private float shotTimer;
    private float kickTimer;

    public void EnableInput(Astronaut astronaut)
    {
        this.astronaut = astronaut;
    }

    private void Update()
    {
        shotTimer += Time.deltaTime;
        kickTimer += Time.deltaTime;

        aim = Input.GetMouseButton(1);
        move.x = Input.GetAxis("Horizontal");
        move.y = Input.GetAxis("Vertical");
        quickInfo = Input.GetKey(KeyCode.Tab);
        radarUI = Input.GetKey(KeyCode.LeftAlt);
        slowMotion = Input.GetKey(KeyCode.LeftShift);
        kick = Input.GetKey(KeyCode.F);

        mousePos = SC.System.MousePos();

        // GetKeyDown is true for one frame only, so the press is kept until FixedUpdate consumes
        // it.
        if (Input.GetKeyDown(KeyCode.E))
        {
            action = true;
        }

        // A left click counts as a shot only if the right button is already held.
        if (aim)
        {
            if (Input.GetMouseButtonDown(0))
            {
                shot = true;
            }
        }

        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            equipment = 1;
        }
        else if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            equipment = 2;
        }
        else if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            equipment = 3;
        }
        else if (Input.GetKeyDown(KeyCode.Alpha4) || Input.GetKeyDown(KeyCode.Q))
        {
            equipment = 4;
        }
        else
        {
            equipment = 0;
        }

        // The scroll direction is sampled per frame like the equipment keys, so it can also be
        // missed between physics steps; each is cleared once used, so one press or notch acts
        // once even when a frame holds several physics steps.
        nextMode = Input.GetAxis("Mouse ScrollWheel") > 0f;
        prevMode = Input.GetAxis("Mouse ScrollWheel") < 0f;
    }

    /// <summary>
    /// In the grounded states an action replaces movement for that step. In the airborne states
    /// both an action and movement are applied.
    /// </summary>
    private void FixedUpdate()
    {
        switch (astronaut.activeAnim)
        {
            case GeneralNameSpace.AnimState.Idle:
            case GeneralNameSpace.AnimState.Moving:
                if (!aim)
                {
                    if (equipment != 0)
                    {
                        // Key 1 becomes mode value 0; the cast relies on the order of
                        // AstronautMode.
                        astronaut.SelectMode((GeneralNameSpace.AstronautMode)(equipment - 1));
                        equipment = 0;
                    }

                    if (nextMode)
                    {
                        astronaut.NextMode();
                        nextMode = false;
                    }
                    if (prevMode)
                    {
                        astronaut.PrevMode();
                        prevMode = false;
                    }
                }

                if (action)
                {
                    astronaut.PerformAction();
                    action = false;
                }
                else
                {
                    if (move != Vector2.zero)
                    {
                        // On the ground, only horizontal input walks; pressing only down still
                        // stops the backpack.
                        if (move.x != 0f)
                        {
                            astronaut.Move(move);
                        }
                        if (move.y > 0f)
                        {
                            astronaut.RocketBackpackJump(move);
                        }
                        else
                        {
                            astronaut.RocketBackpackStop();
                        }
                    }
                    else
                    {
                        astronaut.Idle();

                        // A kick needs idle input and at least 0.5 s since the last kick. Holding
                        // F kicks again each time the timer passes 0.5 s.
                        if (kick && kickTimer > 0.5f)
                        {
                            astronaut.Kick();
                            kickTimer = 0f;
                        }
                    }
                }

                if (aim)
                {
                    // The laser sight shows only when the cooldown is over. For example, with a
                    // frequency of 0.3 the sight stays off for 0.3 s after each shot.
                    if (shotTimer > astronaut.GetWeaponFrequency())
                    {
                        laser = true;
                        if (shot)
                        {
                            astronaut.Shot();
                            shot = false;
                            shotTimer = 0f;
                        }
                    }
                    else
                    {
                        laser = false;
                    }
                }
                else
                {
                    astronaut.HideWeapon();
                    laser = false;
                }

                if (slowMotion)
                {
                    astronaut.SlowMotion();
                }
                else
                {
                    astronaut.NormalMotion();
                }

                // A click made during cooldown is dropped here rather than queued.
                shot = false;
                kick = false;
                break;
            case GeneralNameSpace.AnimState.Jumping:
            case GeneralNameSpace.AnimState.Floating:
                if (!aim)
                {
                    if (equipment != 0)
                    {
                        astronaut.SelectMode((GeneralNameSpace.AstronautMode)(equipment - 1));
                        equipment = 0;
                    }

                    if (nextMode)
                    {
                        astronaut.NextMode();
                        nextMode = false;
                    }
                    if (prevMode)
                    {
                        astronaut.PrevMode();
                        prevMode = false;
                    }
                }

                if (action)
                {
                    astronaut.PerformAction();
                    action = false;
                }

                if (move != Vector2.zero)
                {
                    astronaut.Move(move);
                    if (move.y > 0f)
                    {
                        astronaut.RocketBackpackJump(move);
                    }
                    else
                    {
                        astronaut.RocketBackpackStop();
                    }
                }
                else
                {
                    astronaut.Idle();
                }

                if (aim)
                {
                    if (shotTimer > astronaut.GetWeaponFrequency())
                    {
                        laser = true;
                        if (shot)
                        {
                            astronaut.Shot();
                            shot = false;
                            shotTimer = 0f;
                        }
                    }
                    else
                    {
                        laser = false;
                    }
                }
                else
                {
                    astronaut.HideWeapon();
                    laser = false;
                }

                if (slowMotion)
                {
                    astronaut.SlowMotion();
                }
                else
                {
                    astronaut.NormalMotion();
                }

                shot = false;
                break;
            // While pushing, only movement is applied; latched action, shot and mode flags wait
            // until another state reads them.
            case GeneralNameSpace.AnimState.Pushing:
                if (move != Vector2.zero)
                {
                    astronaut.Move(move);
                    if (move.y > 0f)
                    {
                        astronaut.RocketBackpackJump(move);
                    }
                    else
                    {
                        astronaut.RocketBackpackStop();
                    }
                }
                else
                {
                    astronaut.Idle();
                }
                break;
            // These states ignore input entirely, and flags already set stay pending.
            case GeneralNameSpace.AnimState.Fury:
            case GeneralNameSpace.AnimState.Aiming:
            case GeneralNameSpace.AnimState.Shooting:
                break;
        }

    }
    /// <summary>
    /// Runs after every Update, so aiming uses this frame's mouse position. In states not listed,
    /// the quick-info and radar UI keep their last value.
    /// </summary>
    private void LateUpdate()
    {
        switch (astronaut.activeAnim)
        {
            case GeneralNameSpace.AnimState.Idle:
            case GeneralNameSpace.AnimState.Moving:
            case GeneralNameSpace.AnimState.Jumping:
            case GeneralNameSpace.AnimState.Floating:
                if (aim)
                {
                    astronaut.Aim(mousePos);
                }

                // The hammer mode never shows a laser, even while aiming.
                if (astronaut.weapon != null && astronaut.mode != GeneralNameSpace.AstronautMode.Hammer)
                {
                    if (laser)
                    {
                        astronaut.AimLaser();
                    }
                    else
                    {
                        astronaut.DisableLaser();
                    }
                }
                else
                {
                    astronaut.DisableLaser();
                }

                SC.System.uiController.TurnQuickInfo(quickInfo);
                SC.System.uiController.EnableRadar(radarUI);
                break;
        }

    }
}
