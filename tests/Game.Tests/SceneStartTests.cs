/*
 * Runs whole scenes through time. A new game is checked for its day-1 state and spawned objects.
 * Then a Hub, a robot, a tank and resource amounts are added, and the day-night cycle is stepped
 * until day 2 writes save.ias. A second SpaceScene on the same data path loads that save and must
 * reproduce what was saved. The assembly-level xUnit attribute turns off test parallelization, so
 * tests that share static state such as SystemStatus.status run one after another.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>S1: a new game starts, runs its day cycle and autosaves once a Hub stands; the next
/// start loads the save back.</summary>
public class SceneStartTests
{
    /// <summary>
    /// Lists each box's type and position and sorts the list, so child order does not matter. Two
    /// scenes match only when the same boxes stand at the same places.
    /// </summary>
    static string Boxes(SC sc) => string.Join(";", sc.spaceT.GetComponentsInChildren<Box>()
        .Select(b => b.type + " " + b.transform.position).OrderBy(b => b));

    [Fact]
    public void NewGameCyclesDayAndNightAutosavesAndLoadsBack()
    {
        SpaceScene scene = new SpaceScene().Space().SaveObjects();
        scene.Frames(2);
        SC sc = scene.sc;
        Assert.True(sc.setNewGame && sc.isDay);
        Assert.Equal(1, SystemStatus.status.day);
        Assert.IsType<Astronaut>(sc.controledObject);
        // Box and rock counts are checked as ranges, not exact values.
        Assert.InRange(sc.spaceT.GetComponentsInChildren<EnergyBox>().Length, 15, 20);
        Assert.InRange(sc.spaceT.GetComponentsInChildren<PartsBox>().Length, 15, 20);
        Assert.InRange(sc.spaceT.GetComponentsInChildren<Rock>().Length, 6, 12);
        // Concat<SpaceObject> joins the two arrays through their common base type, and at least
        // one energy rock or tiny monster must exist.
        Assert.NotEmpty(sc.spaceT.GetComponentsInChildren<EnergyRock>().Concat<SpaceObject>(sc.spaceT.GetComponentsInChildren<TinyMonster>()));

        // The build menu builds the Hub; the robot and vehicle ports add their saved entries.
        sc.elysium.architecture.GetSlot(3).Build(0);
        // The point lies 44 units from the planet's centre, rotated 80 degrees. The robot and tank
        // are placed there so their position and angle can be compared after loading.
        Vector2 at = sc.elysiumT.position + Quaternion.Euler(0, 0, 80) * new Vector2(44, 0);
        Robot robot = scene.spawner.CreateRobot(0, 0, at);
        robot.name = "Bob";
        // Save slot 2 is filled by hand to match the robot's data index.
        robot.SetDataIndex(2);
        SystemStatus.status.robotsData[2] = new SystemData.RobotSaveData { robotIndex = 0, colorIndex = 0, name = "Bob" };
        ControlableMachine tank = scene.spawner.CreateMachine(5, at);
        tank.SetDataIndex(5);
        // After 450 energy is removed, the loaded tank reports 25 percent.
        tank.AddEnergy(-450);
        SystemStatus.status.machinesData[5].isActive = true;
        SystemStatus.AddXP(70);
        SystemStatus.AddParts(250);
        SystemStatus.AddEnergy(333);

        // Time advances in 0.25-second steps. At 97.5 seconds it is still day and the light is
        // near 0.375.
        scene.Seconds(97.5f, 0.25f);
        Assert.True(sc.isDay);
        Assert.InRange(sc.pointLight.intensity, 0.365f, 0.385f);
        // At 132.5 seconds night has fallen with one alien, and nothing has been saved yet.
        scene.Seconds(35f, 0.25f);
        Assert.False(sc.isDay);
        Assert.Single(sc.GetAliens());
        Assert.False(File.Exists(PersistentData.GetSystemDataPath()));
        // The boxes and slot unlock flags are captured before dawn so they can be compared with
        // the save made at daybreak.
        scene.Seconds(120f, 0.25f);
        string boxes = Boxes(sc);
        bool[] unlocked = SystemStatus.status.buildingSlotData.Select(d => d.isUnlocked).ToArray();
        // Eight more seconds, 260.5 in all, bring day 2, which writes save.ias and sets the save
        // animation.
        scene.Seconds(8f, 0.25f);
        Assert.True(sc.isDay);
        Assert.Equal(2, SystemStatus.status.day);
        Assert.True(File.Exists(Path.Combine(scene.dataPath, "save.ias")));
        Assert.True(scene.ui.saveAnimator.GetBool("Save"));
        scene.AssertNoExceptions();

        // Reusing the first scene's data path makes the second scene start from that save.
        SpaceScene next = new SpaceScene(scene.dataPath).Space().SaveObjects();
        next.Frames(2);
        sc = next.sc;
        Assert.False(sc.setNewGame);
        Assert.IsType<Hub>(sc.elysium.architecture.GetSlot(3).building);
        Assert.Single(sc.elysium.architecture.GetBuildingsOfType<Building>());
        // The unlock flags of all 40 slots match the ones captured before the save.
        Assert.Equal(unlocked, Enumerable.Range(0, 40).Select(i => sc.elysium.architecture.GetSlot(i).isUnlocked));
        Robot loaded = sc.spaceT.GetComponentsInChildren<Robot>().Single();
        Assert.Equal(("Bob", 2, (Vector3)at), (loaded.name, loaded.dataIndex, loaded.transform.position));
        ControlableMachine machine = sc.spaceT.GetComponentsInChildren<ControlableMachine>().Single();
        // xUnit's precision argument compares to 3 decimal places here, and to 2 in the angle
        // check below.
        Assert.Equal(0.25f, machine.GetPercentEnergy(), 3);
        Assert.Equal(36f, Mathf.DeltaAngle(sc.elysium.architecture.GetSlot(3).building.elysiumRotation.eulerAngles.z, machine.elysiumRotation.eulerAngles.z), 2);
        Assert.Equal(boxes, Boxes(sc));
        // 333 energy, 250 parts, 70 XP and day 2 all survive the round trip.
        Assert.Equal((333f, 250, 70, 2), (SystemStatus.status.energy, SystemStatus.status.parts, SystemStatus.status.xp, SystemStatus.status.day));
        next.AssertNoExceptions();
    }

    [Fact]
    public void NoSaveBeforeTheHubStands()
    {
        SpaceScene scene = new SpaceScene().Space();
        scene.Frames(2);
        // With no Hub built, SaveStatus writes no file.
        SystemStatus.SaveStatus();
        Assert.False(File.Exists(PersistentData.GetSystemDataPath()));
    }

    [Fact]
    public void AnAngleGivesTheFieldWhoseSectorHoldsIt()
    {
        SpaceScene scene = new SpaceScene().Space();
        scene.Frames(2);
        SC sc = scene.sc;
        // Angles count from the planet's up, as SC counts them when it picks a field for rocks or
        // boxes; each of the 40 fields covers 9 degrees.
        for (float angle = 0.5f; angle < 360f; angle += 1f)
        {
            Field field = sc.elysium.fields.GetField(angle);
            // Rotating right by angle + 90 turns an angle counted from up into a direction: angle
            // 0 gives up, and 90 gives left.
            Vector3 up = Quaternion.Euler(0, 0, angle + 90) * Vector3.right;
            Vector3 toField = (field.transform.position - sc.elysiumT.position).normalized;
            // The field's direction must lie within 4.5 degrees of the angle, half of its 9-degree
            // sector.
            Assert.True(Vector3.Dot(toField, up) > System.Math.Cos(4.5 * System.Math.PI / 180), angle + " gives field " + field.index);
        }
    }
}
