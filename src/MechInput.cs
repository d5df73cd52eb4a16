/*
 * Reads keyboard and mouse for a Mech and turns them into calls on it. Update latches one-shot
 * presses (activate, get out, shot, fury) and overwrites the held inputs every frame. FixedUpdate
 * then uses or drops those flags according to mech.activeAnim. EnableInput has to be called first,
 * since FixedUpdate reads mech straight away. While active, holding right mouse aims at the
 * candidate target nearest the cursor and fires on a click; walking takes priority over fury, fury
 * over shield, and shield over idle.
 */
using System.Collections.Generic;
using GeneralNameSpace;
using UnityEngine;

public class MechInput : InputPC {
    private Mech mech; // ссылка на меха
    private Vector2 mousePos; // координаты мыши
    private Vector2 move; // направление движения
    private bool aiming = false; // флаг наведения оружия на объект
    private bool activated = false; // флаг нажатия клавиши
    private bool waiting = false; // флаг режима ожидания
    private bool shot = false; // флаг выстрела
    private bool getout = false; // флаг выхода из меха
    private bool fury = false; // флаг взрыва
    private bool shield = false; // флаг щита

    public List<SpaceObject> aimTargets; // список потенциальных целей

    public void EnableInput(Mech mech) {
        this.mech = mech;
        aimTargets = new List<SpaceObject>();
    }
    // выявляем нажатия клавиш для переключения между режимами аимминга и стрельбы
    private void Update() {
        // Latched until a physics step uses or drops it, so a press between physics steps is not
        // lost.
        if (Input.anyKeyDown) activated = true; // пользователь нажал на любую клавишу
        // Aiming, shield and movement are held states rebuilt every frame, unlike the latched
        // one-shot flags.
        aiming = Input.GetMouseButton(1); // пользователь нажал на правую кнопку мыши
        // выход из меха
        if (Input.GetKeyDown(KeyCode.E)) getout = true;
        if (Input.GetMouseButtonDown(0)) shot = true; // выстрел
        if (Input.GetKeyDown(KeyCode.Space)) fury = true; // фурия
        shield = Input.GetKey(KeyCode.LeftAlt);
        move.x = Input.GetAxis("Horizontal"); // направление движения
        mousePos = SC.System.MousePos(); // позиция мыши на карте в глобальных координатах
    }
    private void FixedUpdate() {
        switch (mech.activeAnim) {
            // While the mech waits, any key press starts activation; shots and fury are thrown
            // away.
            case AnimState.Waiting:
                shot = false;
                fury = false;
                if (activated) {
                    mech.Activate();
                    activated = false;
                }
                getout = false;
                break;
            // All presses are dropped while activation plays, and Activating is polled until the
            // Idle clip takes over.
            case AnimState.Activating:
                shot = false;
                getout = false;
                fury = false;
                activated = false;
                mech.Activating();
                break;
            case AnimState.Idle:
            case AnimState.Moving:
            case AnimState.Aiming:
                activated = false;
                // Getting out works only in Idle; a press made while moving or aiming stays
                // latched and takes effect once the mech is idle.
                if (getout && mech.activeAnim == AnimState.Idle) {
                    mech.Disable();
                    getout = false;
                }

                if (aiming) {
                    // Aiming cancels the shield for this step, so Shield cannot be called below.
                    shield = false;
                    mech.AimingAnimated(mousePos);
                    SC.System.uiController.cursor.UpdateMode(5);
                    aimTargets.Clear();
                    aimTargets.AddRange(mech.GetAliens());
                    if (aimTargets != null && aimTargets.Count > 0) {
                        // A linear search for the candidate nearest the cursor; with targets 3 and
                        // 1 units away, index becomes 1.
                        float distance = (SC.System.MousePos() - (Vector2)aimTargets[0].transform.position).magnitude;
                        int index = 0;
                        for (int i = 1; i < aimTargets.Count; i++) {
                            float newDist = (SC.System.MousePos() - (Vector2)aimTargets[i].transform.position).magnitude;
                            if (newDist < distance) {
                                distance = newDist;
                                index = i;
                            }
                        }
                        (mech.statusUI as MechStatusUI).AutoRocketTarget(aimTargets[index].transform.position, true);
                        (mech.statusUI as MechStatusUI).SetInfo(GC.main.localization.GetText(aimTargets[index].type.ToString().ToUpperInvariant()), mech.GetDangerInfo(aimTargets[index]), aimTargets[index].GetPercentHealth());
                        if (shot) {
                            // The gun is chosen by the side the cursor is on, not the side the
                            // target is on.
                            mech.Shot(aimTargets[index].transform, mech.WeaponChanger(mousePos));
                            shot = false;
                            (mech.statusUI as MechStatusUI).SetShotIcon(true);
                        }
                        else (mech.statusUI as MechStatusUI).SetShotIcon(false);
                    } else {
                        (mech.statusUI as MechStatusUI).AutoRocketTarget(Vector2.zero, false);
                        (mech.statusUI as MechStatusUI).SetInfoOff();
                        if (shot) {
                            // With no candidate in range, the rocket is fired with a null target.
                            mech.Shot(null, mech.WeaponChanger(mousePos));
                            shot = false;
                            (mech.statusUI as MechStatusUI).SetShotIcon(true);
                        }
                        else (mech.statusUI as MechStatusUI).SetShotIcon(false);
                    }
                } else {
                    // Releasing aim lowers the weapons and drops any pending shot.
                    mech.WeaponHide();
                    shot = false;
                    (mech.statusUI as MechStatusUI).AutoRocketTarget(Vector2.zero, false);
                    (mech.statusUI as MechStatusUI).SetInfoOff();
                    (mech.statusUI as MechStatusUI).SetShotIcon(false);
                    SC.System.uiController.cursor.UpdateMode(0);
                }
                // Walking wins over fury, fury over shield, and shield over idle.
                if (move.x != 0) mech.Move(move);
                else if (fury) {
                    mech.Fury();
                    fury = false;
                }
                else if (shield) mech.Shield();
                else mech.Idle();
                // Fury is cleared on every step, so a Space press made while walking is lost.
                fury = false;
                break;
        }
    }
}
