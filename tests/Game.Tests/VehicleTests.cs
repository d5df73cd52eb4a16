/*
 * Drives the vehicles through a scene built with space, buildings and vehicles. The machine port
 * is built, a machine is bought with parts, boarded with E, woken with 1, driven by axis input,
 * fired with mouse buttons and left with E again. Other tests cover the vehicle dialog's buttons,
 * the port refusing sales, fuelling from colony energy, the robot tasks an empty or damaged
 * machine raises, the mine's cost and the timing of the waking key. Every test ends by checking
 * that the scene logged no exceptions.
 */
using GeneralNameSpace;
using UnityEngine;
using Xunit;

/// <summary>S7: the vehicles, bought at the machine port, boarded, driven, fired and left.</summary>
public class VehicleTests
{
    /// <summary>
    /// activeAnim is read through dynamic, so the member is bound at run time on the machine's
    /// concrete type.
    /// </summary>
    static AnimState Anim(ControlableMachine m) => (AnimState)((dynamic)m).activeAnim;

    /// <summary>
    /// This overload of GetComponentsInChildren skips inactive objects, so only active bullets
    /// under the space root are counted.
    /// </summary>
    static int Shots(SpaceScene s) => s.sc.spaceT.GetComponentsInChildren<WeaponBullet>().Length;

    /// <summary>Boards the machine from the astronaut standing at it, wakes it with a key and lets
    /// its start-up animation reach the clip the machine waits for.</summary>
    static void BoardAndWake(SpaceScene s, ControlableMachine m, string clip = "Idle")
    {
        // E boards before 1 is tapped, so the waking key reaches a machine that is already the
        // controlled object.
        s.MeetAstronaut(m);
        s.KeyTap(KeyCode.E);
        s.KeyTap(KeyCode.Alpha1);
        m.GetComponent<Animator>().Play(clip);
        s.Frames(3);
    }

    /// <summary>
    /// Each row pairs a port slot with the control mode that boarding it must give, and says
    /// whether the firing input makes bullets. The Transporter and the Lounger are the two rows
    /// that fire none.
    /// </summary>
    [Theory]
    [InlineData(0, PlayerControl.Mech, true)]
    [InlineData(1, PlayerControl.Transporter, false)]
    [InlineData(2, PlayerControl.Guard, true)]
    [InlineData(3, PlayerControl.Arachnid, true)]
    [InlineData(4, PlayerControl.Lounger, false)]
    [InlineData(5, PlayerControl.ElectroTank, true)]
    [InlineData(6, PlayerControl.MineLayer, true)]
    [InlineData(7, PlayerControl.Racer, true)]
    [InlineData(8, PlayerControl.Dragonfly, true)]
    public void EachVehicleIsBoughtBoardedDrivenFiredAndLeft(int index, PlayerControl control, bool fires)
    {
        var s = new SpaceScene().Space().Buildings().Vehicles();
        s.Frames(5);
        s.BuildMachinePort();
        // The slot is opened before buying, so the purchase does not depend on which machines
        // start unlocked.
        SystemStatus.status.machinesUnlockStatus[index] = true;
        ControlableMachine m = s.BuyMachine(index);

        Assert.Equal(s.spawner.machinesPrefabs[index].type, m.type);
        // The parts start at 1000 and the purchase takes the prefab's cost. For example, the Mech
        // at slot 0 costs 300, which leaves 700.
        Assert.Equal(1000 - (int)s.spawner.machinesPrefabs[index].cost, SystemStatus.status.parts);
        Assert.True(SystemStatus.status.machinesData[index].isActive && SystemStatus.status.machinesData[index].isBuildedFirstTime);

        s.Seconds(6);
        // Every machine except the Dragonfly is pinned to the ground before boarding. The
        // Dragonfly is woken into its Landed clip instead of Idle.
        if (control != PlayerControl.Dragonfly) SpaceScene.SetGrounded(m);
        BoardAndWake(s, m, control == PlayerControl.Dragonfly ? "Landed" : "Idle");
        Assert.Same(m, s.sc.controledObject);
        Assert.Equal(control, s.sc.PlayerControl);
        Assert.Equal(AnimState.Idle, Anim(m));

        Input.SetAxis("Horizontal", 1);
        Input.SetAxis("Vertical", 1);
        // The car is driven for fifty frames of 0.02 s with both axes full. That is enough for the
        // body to gain velocity and for the energy to fall below full.
        s.Seconds(1, 0.02f);
        Assert.True(m.GetPercentEnergy() < 1, "driving spends energy");
        Assert.NotEqual(Vector2.zero, m.GetComponent<Rigidbody2D>().velocity);

        // Button 1 is held through the shot while button 0 is down for a single frame. The 1.2 s
        // that follow give any bullet time to appear before the count.
        Input.SetMouseButton(1, true);
        Input.SetMouseButton(0, true);
        s.Frames(1);
        Input.SetMouseButton(0, false);
        s.Seconds(1.2f, 0.02f);
        Assert.Equal(fires, Shots(s) > 0);
        // The Mech has its own status panel. Every other machine reports through the shared energy
        // bar, which must show the drain.
        if (control == PlayerControl.Mech) Assert.True(s.ui.mechStatus.gameObject.activeSelf);
        else Assert.True(s.ui.uniStatus.energyValue.fillAmount < 1, "the HUD shows the energy spent");

        Input.SetMouseButton(1, false);
        Input.SetAxis("Horizontal", 0);
        Input.SetAxis("Vertical", 0);
        SpaceScene.SetGrounded(m);
        s.Frames(30);
        s.KeyTap(KeyCode.E);
        // Leaving hands control back to an astronaut and hides the Mech panel, and this is checked
        // for every row, not only the Mech's.
        Assert.NotNull(s.ControlledAstronaut);
        Assert.Equal(PlayerControl.Astronaut, s.sc.PlayerControl);
        Assert.False(s.ui.mechStatus.gameObject.activeSelf);
        s.AssertNoExceptions();
    }

    [Fact]
    public void Lime03IsBoardedLeftWithTheAstronautKeptAndLaunched()
    {
        var s = new SpaceScene().Space().Buildings().Vehicles();
        s.Seconds(3.5f);
        // Lime03 is not sold at the port, whose lists hold the nine machines: it stands in the scene.
        Lime03 craft = Object.Instantiate(s.lime03, s.ControlledAstronaut.transform.position, Quaternion.identity, s.sc.spaceT).GetComponent<Lime03>();
        // The shotgun mode and 30 damage are set before boarding. Leaving can then be checked to
        // keep both: the health lands between 69 and 72, and the mode is still Shotgun.
        SystemStatus.status.isShotgunUnlocked = true;
        s.KeyTap(KeyCode.Alpha3);
        s.ControlledAstronaut.GetComponentInChildren<SpaceBody>().GetDamage(new SpaceDamage(null, null, Vector2.zero, 30, 0, Vector2.zero));
        s.Frames(1);

        s.MeetAstronaut(craft);
        Assert.True(s.ui.machineDialog.gameObject.activeSelf);
        s.KeyTap(KeyCode.E);
        Assert.Same(craft, s.sc.controledObject);
        Assert.Equal(PlayerControl.Lime03, s.sc.PlayerControl);
        s.KeyTap(KeyCode.Alpha1);
        // Waking is not instant. The craft sits in Activating and reaches Idle within 2.1 s.
        Assert.Equal(AnimState.Activating, craft.activeAnim);
        s.Seconds(2.1f);
        Assert.Equal(AnimState.Idle, craft.activeAnim);

        s.KeyTap(KeyCode.E);
        Assert.Equal(PlayerControl.Astronaut, s.sc.PlayerControl);
        Assert.Equal(AstronautMode.Shotgun, s.ControlledAstronaut.mode);
        Assert.InRange(s.ControlledAstronaut.health, 69f, 72f);

        s.MeetAstronaut(craft);
        s.KeyTap(KeyCode.E);
        s.KeyTap(KeyCode.Alpha1);
        s.Seconds(2.1f);
        // On the second boarding, 3.5 s of full upward input must switch the craft to Moving, with
        // upward velocity and no gravity, and the camera size must end at 11 to one decimal place.
        Input.SetAxis("Vertical", 1);
        s.Seconds(3.5f);
        Assert.Equal(AnimState.Moving, craft.activeAnim);
        Assert.True(craft.GetComponent<Rigidbody2D>().velocity.y > 0 && !craft.affectedGravity, "launched");
        Assert.Equal(11f, s.sc.mainCamera.orthographicSize, 1);
        s.AssertNoExceptions();
    }

    [Fact]
    public void VehicleDialogShowsInfoEntersAndRemovesSoThePortRebuildsIt()
    {
        var s = new SpaceScene().Space().Buildings().Vehicles();
        s.Frames(5);
        s.BuildMachinePort();
        ControlableMachine m = s.BuyMachine(1);
        // Taking 300 energy leaves this machine at half, so the info panel's energy bar must read
        // 0.5.
        m.AddEnergy(-300);
        s.Seconds(1);
        ControlableMachineDialog dialog = s.ui.machineDialog;

        s.MeetAstronaut(m);
        Assert.True(dialog.gameObject.activeSelf);
        // The dialog's buttons are driven by invoking their onClick events directly.
        dialog.info.onClick.Invoke();
        Assert.True(s.ui.objectInfo.gameObject.activeSelf);
        Assert.Equal(0.5f, s.ui.objectInfo.energyImage.fillAmount, 2);
        dialog.enter.onClick.Invoke();
        Assert.Same(m, s.sc.controledObject);
        s.KeyTap(KeyCode.Alpha1);
        m.GetComponent<Animator>().Play("Idle");
        s.Frames(3);
        s.KeyTap(KeyCode.E);
        Assert.NotNull(s.ControlledAstronaut);

        SystemStatus.status.isHubBuilded = true;
        SystemStatus.SaveStatus();
        s.Seconds(2.1f);
        s.MeetAstronaut(m);
        dialog.remove.onClick.Invoke();
        s.Frames(1);
        // Unity's truth test on an object is false once the object is destroyed, so this checks
        // that the machine is gone, not that the reference is null.
        Assert.False(m, "removed");
        Assert.False(dialog.gameObject.activeSelf);
        Assert.False(s.ui.objectsUI.ContainsKey(m));
        Assert.False(SystemStatus.status.machinesData[1].isActive);

        int parts = SystemStatus.status.parts;
        ControlableMachine again = s.BuyMachine(1);
        // The rebuilt machine costs the same 100 parts and comes back with the half energy it had
        // when removed, not full.
        Assert.Equal(parts - 100, SystemStatus.status.parts);
        Assert.Equal(0.5f, again.GetPercentEnergy(), 2);
        s.AssertNoExceptions();
    }

    [Fact]
    public void PortSellsNothingWithoutPartsOrWhileTheVehicleIsOut()
    {
        var s = new SpaceScene().Space().Buildings().Vehicles();
        s.Frames(5);
        // With 100 parts, slot 0 at 300 cannot be paid for. The failed purchase changes neither
        // the parts nor the slot.
        s.BuildMachinePort(100);
        Assert.Null(s.BuyMachine(0));
        Assert.Equal(100, SystemStatus.status.parts);
        Assert.False(SystemStatus.status.machinesData[0].isActive);

        SystemStatus.status.parts = 1000;
        Assert.NotNull(s.BuyMachine(0));
        // A second purchase while the first machine is out returns null and costs nothing, so 1000
        // − 300 leaves 700 after both calls.
        Assert.Null(s.BuyMachine(0));
        Assert.Equal(700, SystemStatus.status.parts);
        s.AssertNoExceptions();
    }

    [Fact]
    public void PortFuelsTheDockedVehicleFromColonyEnergy()
    {
        var s = new SpaceScene().Space().Buildings().Vehicles();
        s.Frames(5);
        MachinePort port = (MachinePort)s.BuildMachinePort().building;
        ControlableMachine m = s.BuyMachine(0);
        m.AddEnergy(-200);
        SystemStatus.status.energy = 150;
        s.Frames(1);
        // The tank button stays disabled until the machine is reported inside the port's trigger,
        // and the test sends that message by hand.
        Assert.False(s.portMenu.tankButton.interactable);

        port.gameObject.SendMessage("OnTriggerStay2D", m.GetComponent<Collider2D>());
        s.Frames(1);
        Assert.True(s.portMenu.tankButton.interactable);
        s.portMenu.Tank();
        // About 100 energy moves per second. After one second the machine reads about 600 and the
        // colony about 50 of its 150. By the next second the colony is nearly empty and tanking
        // has stopped.
        s.Seconds(1, 0.02f);
        Assert.InRange(m.energy, 595f, 605f);
        Assert.InRange(SystemStatus.status.energy, 45f, 55f);
        s.Seconds(1, 0.02f);
        Assert.False(port.isTanking);
        Assert.True(SystemStatus.status.energy < 2f, "stops when the colony runs dry");
        s.AssertNoExceptions();
    }

    [Fact]
    public void EmptyVehicleEjectsItsDriverAndAsksRobotsForFuelAndADamagedOneForRepair()
    {
        var s = new SpaceScene().Space().Buildings().Vehicles();
        s.Frames(5);
        s.BuildMachinePort();
        ControlableMachine m = s.BuyMachine(2);
        SystemStatus.status.energy = 500;
        s.Seconds(1);
        BoardAndWake(s, m);
        // Nearly all the Guard's energy is drained, so two frames of driving run it dry, eject the
        // driver and add a TankTask for it to the robots' list.
        m.AddEnergy(-399.5f);

        Input.SetAxis("Horizontal", 1);
        s.Frames(2);
        Input.SetAxis("Horizontal", 0);
        Assert.NotNull(s.ControlledAstronaut);
        Assert.Contains(s.sc.robotsAI.tasks, t => t is TankTask tank && tank.machine == m);

        // Damage of 85% of full health adds a RepairTask for the same machine.
        m.GetDamage(new SpaceDamage(null, null, m.transform.position, m.fullHealth * 0.85f, 0, Vector2.zero), null);
        Assert.Contains(s.sc.robotsAI.tasks, t => t is RepairTask repair && repair.machine == m);
        s.AssertNoExceptions();
    }

    [Fact]
    public void MineLayerPaysTheWholeShotCostForAMine()
    {
        var s = new SpaceScene().Space().Buildings().Vehicles();
        s.Frames(5);
        s.BuildMachinePort();
        var m = (MineLayer)s.BuyMachine(6);
        s.Seconds(6);
        SpaceScene.SetGrounded(m);
        BoardAndWake(s, m);
        // Energy is read after boarding, so only the shot's cost is measured: a single mine takes
        // the whole 30.
        float energy = m.energy;

        Input.SetMouseButton(0, true);
        s.Frames(1);
        Input.SetMouseButton(0, false);
        s.Seconds(1.2f, 0.02f);

        Assert.Equal(energy - 30f, m.energy, 3);
        Assert.Single(Object.FindObjectsOfType<Mina>());
        s.AssertNoExceptions();
    }

    /// <summary>The waking key is pressed in a frame and let go in the next, both before the
    /// physics step: the input keeps the press, so the step wakes the machine.</summary>
    [Theory]
    [InlineData(0)]
    [InlineData(3)]
    [InlineData(4)]
    [InlineData(5)]
    [InlineData(6)]
    [InlineData(7)]
    [InlineData(9)]
    public void KeyPressedBetweenPhysicsStepsWakesTheBoardedMachine(int index)
    {
        var s = new SpaceScene().Space().Buildings().Vehicles();
        s.Frames(5);
        ControlableMachine m;
        // Index 9 is not a port slot. It stands for Lime03, which is placed at the astronaut
        // instead of bought.
        if (index < 9)
        {
            s.BuildMachinePort();
            SystemStatus.status.machinesUnlockStatus[index] = true;
            m = s.BuyMachine(index);
            s.Seconds(6);
        }
        else
        {
            s.Seconds(3.5f);
            m = Object.Instantiate(s.lime03, s.ControlledAstronaut.transform.position, Quaternion.identity, s.sc.spaceT).GetComponent<Lime03>();
            s.Frames(1);
        }
        s.MeetAstronaut(m);
        s.KeyTap(KeyCode.E);
        Assert.Same(m, s.sc.controledObject);

        Input.SetKey(KeyCode.Alpha1, true);
        // A 0.001 s frame is too short to run a physics step, so the machine is still Waiting
        // after the release. The full frame that follows must switch it to Activating.
        s.Frames(1, 0.001f);
        Input.SetKey(KeyCode.Alpha1, false);
        s.Frames(1, 0.001f);
        Assert.Equal(AnimState.Waiting, Anim(m));
        s.Frames(1);
        Assert.Equal(AnimState.Activating, Anim(m));
        s.AssertNoExceptions();
    }
}
