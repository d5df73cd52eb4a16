/*
 * Checks the work each building does once it stands. A test places one or two buildings with
 * SpaceScene.BuildAt(slot, type index). It then drives them by simulated time, by SendMessage
 * trigger calls carrying colliders of spawned objects, or by dialog clicks. The effects are read
 * back from SystemStatus, spawned boxes, robots, rockets and animator parameters. Energy boxes are
 * matched to a building by position, so only boxes still at the building's box transform count.
 */
using System.IO;
using System.Linq;
using GeneralNameSpace;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>S5: each building's own work once it stands.</summary>
public class BuildingWorkTests
{
    static SpaceScene Start()
    {
        var scene = new SpaceScene().Space().Buildings();
        scene.Seconds(2.5f);
        return scene;
    }

    /// <summary>
    /// Unity's Vector3 equality allows only a tiny tolerance, so a box that has moved away from its
    /// spawn point is no longer counted.
    /// </summary>
    static EnergyBox[] BoxesAt(SpaceScene scene, Transform place) =>
        scene.sc.spaceT.GetComponentsInChildren<EnergyBox>().Where(b => b.transform.position == place.position).ToArray();

    [Fact]
    public void HubOpensTheColonyAndItsStats()
    {
        SpaceScene scene = Start();
        // A hub at slot 10 unlocks the ten slots 5 to 14, both in the scene and in the saved slot
        // data.
        Hub hub = (Hub)scene.BuildAt(10, 0);
        Architecture architecture = scene.sc.elysium.architecture;
        for (int i = 0; i < 40; i++)
        {
            Assert.Equal(i >= 5 && i <= 14, architecture.GetSlot(i).isUnlocked);
            Assert.Equal(i >= 5 && i <= 14, SystemStatus.status.buildingSlotData[i].isUnlocked);
        }
        // It also unlocks building types 1 to 3, while type 0 and type 4 stay locked.
        Assert.Equal(new[] { false, true, true, true, false }, SystemStatus.status.buildingUnlockStatus.Take(5));

        // Half a second later the first signal circle has started growing, with an x scale between
        // 0.001 and 0.5.
        scene.Seconds(0.5f);
        Assert.InRange(hub.signalCircles[0].transform.localScale.x, 0.001f, 0.5f);
        // Stat 0 is set to 7 before dialog button 2 opens the stats. The value text is the second
        // child of the first row.
        SystemStatus.status.stats[0] = 7;
        scene.ClickBuildingDialog(0, 2);
        Assert.Equal("7", ((HubMenu)hub.menu).statsContent.GetChild(0).GetChild(1).GetComponent<TextMeshProUGUI>().text);
        // SaveStatus must write a file at the path from PersistentData.GetSystemDataPath.
        SystemStatus.SaveStatus();
        Assert.True(File.Exists(PersistentData.GetSystemDataPath()));
        scene.AssertNoExceptions();
    }

    [Fact]
    public void DomeAndWindMillMakeEnergyBoxes()
    {
        SpaceScene scene = Start();
        // A dome at slot 5 (type 4) and a windmill at slot 15 (type 5).
        Dome dome = (Dome)scene.BuildAt(5, 4);
        WindMill mill = (WindMill)scene.BuildAt(15, 5);
        // By 66.5 seconds only the mill has made a box.
        scene.Seconds(66.5f);
        Assert.Single(BoxesAt(scene, mill.boxTransform));
        Assert.Empty(BoxesAt(scene, dome.boxTransform));
        // By 105 seconds the dome has made one too, and it leaves with a nonzero velocity.
        scene.Seconds(38.5f);
        Assert.Single(BoxesAt(scene, dome.boxTransform));
        Assert.NotEqual(Vector2.zero, BoxesAt(scene, dome.boxTransform)[0].GetComponent<Rigidbody2D>().velocity);
        scene.AssertNoExceptions();
    }

    [Fact]
    public void ScrapheapTurnsThreeJunkBoxesIntoEnergy()
    {
        SpaceScene scene = Start();
        Scrapheap heap = (Scrapheap)scene.BuildAt(20, 7);
        ScrapheapMenu menu = (ScrapheapMenu)heap.menu;
        // Three junk boxes are spawned at the heap, but only two are reported to it at first.
        JunkBox[] junk = Enumerable.Range(0, 3).Select(i => (JunkBox)scene.spawner.Create(SpaceType.JunkBox, heap.transform.position)).ToArray();
        scene.Frames(1);
        heap.gameObject.SendMessage("OnTriggerStay2D", junk[0].GetComponent<Collider2D>());
        heap.gameObject.SendMessage("OnTriggerStay2D", junk[1].GetComponent<Collider2D>());
        // The junk dialog then reads "2/3", and four seconds later no energy box has appeared.
        menu.DialogJunkInfo();
        Assert.Equal("2/3", menu.dialogTitle.text);
        scene.Seconds(4);
        Assert.Empty(BoxesAt(scene, heap.boxTransform));

        // Reporting the third box completes the set. Within 3.1 seconds all three junk boxes are
        // destroyed, one energy box sits at the heap's box point and the junk counter is back to
        // 0.
        heap.gameObject.SendMessage("OnTriggerStay2D", junk[2].GetComponent<Collider2D>());
        scene.Seconds(3.1f);
        Assert.All(junk, j => Assert.False(j));
        Assert.Single(BoxesAt(scene, heap.boxTransform));
        Assert.Equal(0, heap.junkBoxes);
        scene.AssertNoExceptions();
    }

    [Fact]
    public void WarehouseRaisesTheStoresWhileItStands()
    {
        SpaceScene scene = Start();
        // While a warehouse stands, both stores hold 2000.
        Warehouse warehouse = (Warehouse)scene.BuildAt(20, 6);
        scene.Frames(1);
        Assert.Equal(2000, SystemStatus.status.energyMax);
        Assert.Equal(2000, SystemStatus.status.partsMax);

        // A delivered box lights the diodes for the new share: 1000 of 2000 lights two of five.
        GameStatus.status.enableResourcesInfo = false;
        SystemStatus.AddEnergy(900);
        EnergyBox box = (EnergyBox)scene.spawner.Create(SpaceType.EnergyBox, warehouse.transform.position);
        scene.Frames(1);
        warehouse.gameObject.SendMessage("OnTriggerStay2D", box.GetComponent<Collider2D>());
        Assert.Equal(1000, SystemStatus.status.energy);
        Transform diodes = warehouse.transform.GetChild(0).GetChild(0);
        Assert.Equal(new[] { true, true, false, false, false }, Enumerable.Range(0, 5).Select(i => diodes.GetChild(i).gameObject.activeSelf));

        // Energy is pushed above 1000 and the warehouse removed. A second later the maximum is
        // back to 1000 and the stored energy is capped at it.
        SystemStatus.AddEnergy(1000);
        scene.ClickBuildingDialog(6, 1, confirm: true);
        scene.Seconds(1);
        Assert.Equal(1000, SystemStatus.status.energyMax);
        Assert.Equal(1000, SystemStatus.status.energy);
        scene.AssertNoExceptions();
    }

    [Fact]
    public void RobotPortRepairsARobotInside()
    {
        SpaceScene scene = Start();
        // The robot is placed at the port and loses 100 health before it enters.
        RobotPort port = (RobotPort)scene.BuildAt(20, 1);
        Robot robot = scene.PortRobot(port.transform.position);
        scene.Frames(1);
        robot.AddHealth(-100);

        port.gameObject.SendMessage("OnTriggerEnter2D", robot.GetComponent<Collider2D>());
        // After entering, 50 trigger-stay calls raise its health to 215.
        scene.TriggerStays(port, robot, 50);
        Assert.Equal(215f, robot.health, 1);
        scene.AssertNoExceptions();
    }

    [Fact]
    public void CannonFiresAtAnAlienAndTheShieldPullsTheRocket()
    {
        SpaceScene scene = Start();
        // A cannon at slot 0 (type 9) and a missile shield at slot 2 (type 10), with the alien 8
        // units to the cannon's right.
        Cannon cannon = (Cannon)scene.BuildAt(0, 9);
        MissileShield shield = (MissileShield)scene.BuildAt(2, 10);
        SpaceObject alien = scene.AlienTarget(cannon.transform.position + new Vector3(8, 0));
        scene.Frames(1);
        // One trigger stay is enough for the cannon to take the alien as its target.
        cannon.gameObject.SendMessage("OnTriggerStay2D", alien.GetComponent<Collider2D>());
        Assert.Same(alien, cannon.target);
        // At 4.8 seconds no rocket exists yet and the gun points within 100 degrees of 240. At 5.2
        // seconds exactly one AutoRocket has been fired.
        scene.Seconds(4.8f);
        Assert.Empty(scene.sc.spaceT.GetComponentsInChildren<AutoRocket>());
        Assert.True(Mathf.Abs(Mathf.DeltaAngle(cannon.gunTransform.eulerAngles.z, 240f)) < 100f);
        scene.Seconds(0.4f);
        AutoRocket rocket = Assert.Single(scene.sc.spaceT.GetComponentsInChildren<AutoRocket>());

        // The rocket heads right; the alien is below it and the shield above it.
        rocket.transform.rotation = Quaternion.identity;
        rocket.transform.position = shield.transform.position + new Vector3(0, -10);
        alien.transform.position = rocket.transform.position + new Vector3(0, -10);
        Rigidbody2D body = rocket.GetComponent<Rigidbody2D>();
        // The spin is sampled before three trigger stays with the shield. The angular velocity
        // drops during them and rises again over the next ten free frames.
        float spin = body.angularVelocity;
        scene.TriggerStays(shield, rocket, 3);
        Assert.True(body.angularVelocity < spin);
        spin = body.angularVelocity;
        scene.Frames(10);
        Assert.True(body.angularVelocity > spin);
        // The shield keeps the rocket in its rockets list.
        Assert.Contains(rocket, shield.rockets);
        scene.AssertNoExceptions();
    }

    [Fact]
    public void TurretAimsAtTheAlienItHolds()
    {
        SpaceScene scene = Start();
        // A turret at slot 0 (type 8), with the alien placed 10 units straight above its gun.
        Turret turret = (Turret)scene.BuildAt(0, 8);
        SpaceObject alien = scene.AlienTarget(turret.gunTransform.position + new Vector3(0, 10));
        scene.Frames(1);
        Animator animator = turret.GetComponent<Animator>();
        turret.gameObject.SendMessage("OnTriggerEnter2D", alien.GetComponent<Collider2D>());
        // Entering plus two stays set the target and both animator flags. An alien straight above
        // gives an AimAngle of 90.
        scene.TriggerStays(turret, alien, 2);
        Assert.Same(alien, turret.target);
        Assert.True(animator.GetBool("Prepare") && animator.GetBool("Ready"));
        Assert.Equal(90f, animator.GetFloat("AimAngle"), 1);

        // Leaving clears the target and both flags within one frame.
        turret.gameObject.SendMessage("OnTriggerExit2D", alien.GetComponent<Collider2D>());
        scene.Frames(1);
        Assert.Null(turret.target);
        Assert.False(animator.GetBool("Prepare") || animator.GetBool("Ready"));
        scene.AssertNoExceptions();
    }

    [Fact]
    public void RadarAndObservatoryStandAlone()
    {
        SpaceScene scene = Start();
        // A radar at slot 20 (type 11) locks its own type while it stands.
        scene.BuildAt(20, 11);
        scene.Frames(1);
        Assert.False(SystemStatus.status.buildingUnlockStatus[11]);
        // With the radar built, holding LeftAlt for two frames shows the radar UI. Removing the
        // radar hides the UI and unlocks the type again.
        Input.SetKey(KeyCode.LeftAlt, true);
        scene.Frames(2);
        Assert.True(scene.ui.radarUI.gameObject.activeSelf);
        scene.ClickBuildingDialog(11, 1, confirm: true);
        scene.Seconds(1);
        Assert.False(scene.ui.radarUI.gameObject.activeSelf);
        Assert.True(SystemStatus.status.buildingUnlockStatus[11]);

        // An observatory at slot 22 (type 12) likewise locks its type and sets
        // isObservatoryBuilded. Removal reverses both.
        scene.BuildAt(22, 12);
        scene.Frames(1);
        Assert.False(SystemStatus.status.buildingUnlockStatus[12]);
        Assert.True(SystemStatus.status.isObservatoryBuilded);
        scene.ClickBuildingDialog(12, 1, confirm: true);
        scene.Seconds(1);
        Assert.True(SystemStatus.status.buildingUnlockStatus[12]);
        Assert.False(SystemStatus.status.isObservatoryBuilded);
        scene.AssertNoExceptions();
    }

    [Fact]
    public void PlantsHealOrPoison()
    {
        var scene = new SpaceScene().Space().Buildings();
        GameObject health = scene.HealthPlantPrefab(), toxic = scene.ToxicPlantPrefab();
        // All 13 plant prefab entries are replaced with the health plant before the 3.5 seconds in
        // which plants grow.
        for (int i = 0; i < 13; i++) scene.spawner.plants[i] = health;
        scene.Seconds(3.5f);
        Astronaut astronaut = (Astronaut)scene.sc.controledObject;
        Collider2D torso = astronaut.GetComponentInChildren<SpaceBody>().GetComponent<Collider2D>();
        PlantSlot[] slots = scene.sc.elysium.plants.GetAllSlots();

        // A health plant gives half of full health once, then fades away.
        astronaut.SetHealth(20);
        // The second touch adds nothing, so health goes from 20 to 70 once.
        slots[0].plant.gameObject.SendMessage("OnTriggerEnter2D", astronaut.GetComponent<Collider2D>());
        slots[0].plant.gameObject.SendMessage("OnTriggerEnter2D", astronaut.GetComponent<Collider2D>());
        Assert.Equal(70f, astronaut.health, 1);
        // Within 10.5 seconds the used plant is gone.
        scene.Seconds(10.5f);
        Assert.False(slots[0].plant);

        // The prefabs are switched to the toxic plant and slot 2 is regrown, so its new plant is
        // toxic.
        for (int i = 0; i < 13; i++) scene.spawner.plants[i] = toxic;
        slots[2].Grow();
        scene.Frames(1);
        Transform damage = slots[2].plant.transform.GetChild(1);
        // A toxic plant arms on the first touch, then hurts each body once.
        astronaut.SetHealth(100);
        // Three stays of the torso on the plant's damage child, its child 1, take health from 100
        // to 10.
        scene.TriggerStays(damage, torso, 3);
        Assert.Equal(10f, astronaut.health, 0);
        scene.AssertNoExceptions();
    }
}
