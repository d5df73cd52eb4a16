/*
 * Tests robots from purchase to destruction. Scene builds a space scene with buildings and robots,
 * and Buy works the robot port menu the way a player would. The tests then step frames or seconds
 * and read the robot's AI task and its nested active state. Tasks are pushed in three ways: by
 * registering a box with the robots controller, by sending trigger-stay messages for what the
 * trolley or the AI collider touches, and by damaging a robot's body part. Save entries live in
 * SystemStatus.status.robotsData, where a robotIndex of -1 marks a free slot.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>S8: robots bought at the port menu, their AI tasks and states, the robot dialog.</summary>
public class RobotTests
{
    /// <summary>
    /// Two frames run before any test drives the scene.
    /// </summary>
    static SpaceScene Scene()
    {
        var scene = new SpaceScene().Space().Buildings().Robots();
        scene.Frames(2);
        return scene;
    }

    /// <summary>Opens the port's window on slot 0 and clicks build for robot 0 in colour 1.</summary>
    static Robot Buy(SpaceScene scene)
    {
        RobotsPortMenu menu = scene.robotsPortMenu;
        // The player enters the port on slot 0 first, then the robots window opens and colour 1 is
        // chosen before build is clicked.
        menu.OnPlayerEntered(scene.sc.elysium.architecture.GetSlot(0));
        menu.RobotsWindow();
        menu.SwitchColor(1);
        menu.buildButton.onClick.Invoke();
        // A refused purchase spawns nothing, so this returns null. Because it takes the first
        // Robot found, it relies on no robot existing beforehand.
        return scene.sc.spaceT.GetComponentInChildren<Robot>();
    }

    [Fact]
    public void BoughtRobotIsSavedAndTakesItsFirstTask()
    {
        SpaceScene scene = Scene();
        // After the purchase 50 parts remain, so starting from 150 a robot costs 100.
        SystemStatus.AddParts(150);

        Robot robot = Buy(scene);

        Assert.NotNull(robot);
        Assert.Equal(50, SystemStatus.status.parts);
        // dataIndex points at the robot's save entry, which records robot 0, colour 1 and the
        // robot's name.
        SystemData.RobotSaveData data = SystemStatus.status.robotsData[robot.dataIndex];
        Assert.Equal((0, 1, robot.name), (data.robotIndex, data.colorIndex, data.name));
        Assert.True(scene.ui.objectsUI.ContainsKey(robot));
        // After buying, the port menu stays open but its main window closes.
        Assert.True(scene.robotsPortMenu.gameObject.activeSelf && !scene.robotsPortMenu.mainWindow.gameObject.activeSelf);

        // After 3.5 seconds the robot holds a DefaultTask, and its normal state is either
        // patrolling or waiting.
        scene.Seconds(3.5f);
        Assert.IsType<DefaultTask>(robot.robotAI.task);
        Assert.IsType<RobotNormal>(robot.robotAI.activeState);
        Assert.True(robot.robotAI.activeState.activeState is RobotPatrolState || robot.robotAI.activeState.activeState is RobotWaitState);
        scene.AssertNoExceptions();
    }

    /// <summary>
    /// 99 parts is below the 100-part price. 500 parts is enough, but all ten save slots are
    /// filled, so each case is refused for a different reason.
    /// </summary>
    [Theory]
    [InlineData(99, false)]
    [InlineData(500, true)]
    public void PurchaseIsRefusedWithoutPartsOrAFreeSlot(int parts, bool full)
    {
        SpaceScene scene = Scene();
        SystemStatus.AddParts(parts);
        // Setting robotIndex to 0 on all ten entries marks every slot as taken.
        if (full) for (int i = 0; i < 10; i++) SystemStatus.status.robotsData[i].robotIndex = 0;

        Assert.Null(Buy(scene));
        Assert.Equal(parts, SystemStatus.status.parts);
        // Counts the used slots: ten when they were filled by hand, zero otherwise, which shows
        // the purchase took none.
        Assert.Equal(full ? 10 : 0, SystemStatus.status.robotsData.Count(d => d.robotIndex != -1));
        scene.AssertNoExceptions();
    }

    [Fact]
    public void RobotTakesTasksFromTheControllerWhatItSeesAndWhatHitsIt()
    {
        SpaceScene scene = Scene().Enemies();
        SystemStatus.AddParts(150);
        Robot robot = Buy(scene);
        scene.Seconds(3.5f);
        scene.sc.controledObject.AddHealth(-20);
        var box = (Box)scene.spawner.Create(GeneralNameSpace.SpaceType.HealthBox, robot.transform.position);

        // RegisterNewTask returns true when the controller accepts the box as a load task.
        Assert.True(scene.sc.robotsAI.RegisterNewTask(box, GeneralNameSpace.AITaskType.Load));
        // After 1.2 seconds the robot holds a LoadTask for this box, is in the load state, and a
        // trolley it owns exists.
        scene.Seconds(1.2f);
        Assert.Same(box, (robot.robotAI.task as LoadTask)?.box);
        Assert.IsType<RobotLoadState>(robot.robotAI.activeState.activeState);
        Trolley trolley = scene.sc.spaceT.GetComponentInChildren<Trolley>();
        Assert.Same(robot, trolley.owner);

        // Child 1 of the trolley receives the box. Loading it turns the robot's task into a
        // CollectTask that holds the trolley.
        trolley.transform.GetChild(1).gameObject.SendMessage("OnTriggerStay2D", box.GetComponent<Collider2D>());
        Assert.Same(box, trolley.box);
        Assert.Same(trolley, (robot.robotAI.task as CollectTask)?.trolley);
        Assert.IsType<RobotCollectState>(robot.robotAI.activeState.activeState);

        EnergyBox seen = scene.sc.spaceT.GetComponentInChildren<EnergyBox>();
        // An energy box touching the AI's collider registers a load task for it, which GetTask
        // then finds.
        robot.robotAI.gameObject.SendMessage("OnTriggerStay2D", seen.GetComponent<Collider2D>());
        Assert.NotNull(scene.sc.robotsAI.GetTask(seen, GeneralNameSpace.AITaskType.Load));

        var alien = (Alien)scene.spawner.Create(GeneralNameSpace.SpaceType.AlienPistol, robot.transform.position + new Vector3(4, 0, 0));
        // Two frames pass before the alien's gun is read.
        scene.Frames(2);
        LaserGun gun = alien.GetComponentInChildren<LaserGun>();
        SpaceBody part = robot.GetComponentInChildren<SpaceBody>();
        // 20 damage makes the robot fight: it gets a DestroyTask on the alien and the attack
        // state, and it lets go of the trolley.
        part.GetDamage(new SpaceDamage(alien, gun, robot.transform.position, 20, 0, Vector2.zero));
        Assert.Same(alien, (robot.robotAI.task as DestroyTask)?.target);
        Assert.IsType<RobotAttackState>(robot.robotAI.activeState.activeState);
        Assert.Null(trolley.owner);

        // Damage adds up: 20, then 220, then 290 moves the robot from attacking to getting away to
        // detonating.
        part.GetDamage(new SpaceDamage(alien, gun, robot.transform.position, 200, 0, Vector2.zero));
        Assert.IsType<RobotGetAwayState>(robot.robotAI.activeState.activeState);
        part.GetDamage(new SpaceDamage(alien, gun, robot.transform.position, 70, 0, Vector2.zero));
        Assert.IsType<RobotDetonateState>(robot.robotAI.activeState.activeState);
        scene.AssertNoExceptions();
    }

    [Fact]
    public void RobotDialogShowsInfoAndRemovesTheRobot()
    {
        SpaceScene scene = Scene();
        SystemStatus.AddParts(150);
        Robot robot = Buy(scene);
        scene.Seconds(3.5f);
        GameObject interactions = scene.sc.controledObject.transform.GetChild(1).gameObject;

        // Child 1 of the controlled object receives the robot's collider, which opens the robot
        // dialog for that robot.
        interactions.SendMessage("OnTriggerStay2D", robot.GetComponent<Collider2D>());
        RobotDialog dialog = scene.ui.robotDialog;
        Assert.True(dialog.CheckRobot(robot));
        Assert.Equal(robot.name, dialog.title.text);
        dialog.info.onClick.Invoke();
        Assert.True(scene.ui.objectInfo.gameObject.activeSelf);

        int index = robot.dataIndex;
        // The checks wait one frame after the remove click.
        dialog.remove.onClick.Invoke();
        scene.Frames(1);

        // Unity's bool conversion is false for a destroyed object.
        Assert.False(robot);
        Assert.False(dialog.gameObject.activeSelf);
        // The robot's save entry is freed.
        Assert.Equal(-1, SystemStatus.status.robotsData[index].robotIndex);
        Assert.False(scene.ui.objectsUI.ContainsKey(robot));
        scene.Seconds(2);
        scene.AssertNoExceptions();
    }

    /// <summary>A robot that drops its trolley to fight is not handed the trolley back once the
    /// fight is won; one that detonates frees its save slot, as death does.</summary>
    [Fact]
    public void RobotKeepsOffTheTaskItDroppedAndItsDetonationFreesItsSlot()
    {
        SpaceScene scene = Scene().Enemies();
        SystemStatus.AddParts(150);
        Robot robot = Buy(scene);
        scene.Seconds(3.5f);
        scene.sc.controledObject.AddHealth(-20);
        var box = (Box)scene.spawner.Create(GeneralNameSpace.SpaceType.HealthBox, robot.transform.position);
        scene.sc.robotsAI.RegisterNewTask(box, GeneralNameSpace.AITaskType.Load);
        scene.Seconds(1.2f);
        Trolley trolley = scene.sc.spaceT.GetComponentInChildren<Trolley>();
        trolley.transform.GetChild(1).gameObject.SendMessage("OnTriggerStay2D", box.GetComponent<Collider2D>());
        // The collect task is kept so the test can check later that it went back to the
        // controller.
        var collect = (CollectTask)robot.robotAI.task;
        SpaceBody part = robot.GetComponentInChildren<SpaceBody>();

        var alien = (Alien)scene.spawner.Create(GeneralNameSpace.SpaceType.AlienPistol, robot.transform.position + new Vector3(4, 0, 0));
        scene.Frames(2);
        part.GetDamage(new SpaceDamage(alien, alien.GetComponentInChildren<LaserGun>(), robot.transform.position, 20, 0, Vector2.zero));
        Assert.IsType<DestroyTask>(robot.robotAI.task);
        // Passing true to GetComponentInChildren includes inactive children, so the robot's gun is
        // found even if it is disabled. 1000 damage ends the fight.
        alien.GetComponentInChildren<SpaceBody>().GetDamage(new SpaceDamage(robot, robot.GetComponentInChildren<LaserGun>(true), alien.transform.position, 1000, 0, Vector2.zero));
        scene.Frames(2);
        // Once the fight is won the robot takes some other task, and the collect task it dropped
        // stays in the controller's list.
        Assert.NotSame(collect, robot.robotAI.task);
        Assert.Contains(collect, scene.sc.robotsAI.tasks);

        int index = robot.dataIndex;
        // The second alien is placed on the robot. 20 and then 250 damage, 270 in all, push the
        // robot into detonation.
        alien = (Alien)scene.spawner.Create(GeneralNameSpace.SpaceType.AlienPistol, robot.transform.position);
        scene.Frames(2);
        LaserGun gun = alien.GetComponentInChildren<LaserGun>();
        part.GetDamage(new SpaceDamage(alien, gun, robot.transform.position, 20, 0, Vector2.zero));
        part.GetDamage(new SpaceDamage(alien, gun, robot.transform.position, 250, 0, Vector2.zero));
        Assert.IsType<RobotDetonateState>(robot.robotAI.activeState.activeState);
        // Two frames after detonating, the robot is gone and its save slot reads -1.
        scene.Frames(2);
        Assert.False(robot, "detonated");
        Assert.Equal(-1, SystemStatus.status.robotsData[index].robotIndex);
        scene.AssertNoExceptions();
    }
}
