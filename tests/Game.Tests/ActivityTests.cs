/*
 * Checks the daily activities against a SpaceScene built with space, robots and activities. Each
 * test spawns or starts an activity, then drives it by hand with OnCollisionEnter2D and
 * OnTriggerEnter2D messages, because stub physics sends none, and advances the scene by frames or
 * seconds. Results are read from the static SystemStatus.status (day and xp) and from counts of
 * objects by type. Those counts cover the whole scene, so every check compares a value before and
 * after the action. Each test ends with scene.AssertNoExceptions.
 */
using System;
using System.Linq;
using GeneralNameSpace;
using UnityEngine;
using Xunit;

/// <summary>S10: the daily activities and what each one does.</summary>
public class ActivityTests
{
    /// <summary>
    /// Builds the space, robot and activity parts and runs two frames before any test acts on the
    /// scene.
    /// </summary>
    static SpaceScene Scene()
    {
        var scene = new SpaceScene().Space().Robots().Activities();
        scene.Frames(2);
        return scene;
    }

    /// <summary>
    /// Counts every live object of type T in the whole scene, so tests compare differences rather
    /// than absolute numbers.
    /// </summary>
    static int Count<T>(SpaceScene scene) where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>().Length;

    /// <summary>
    /// Builds the collision that stub physics never delivers: other's collider, with one contact at
    /// other's position and an upward normal.
    /// </summary>
    static Collision2D Hit(Component other) => new Collision2D
    {
        collider = other.GetComponent<Collider2D>(),
        contacts = new[] { new ContactPoint2D { point = other.transform.position, normal = Vector2.up } },
    };

    [Fact]
    public void DayBringsCapsulesAndOneRandomActivityNotPickedTheDayBefore()
    {
        SpaceScene scene = Scene();
        SystemStatus.status.day = 11;
        // Counts for the six kinds an activity can spawn; the index whose count grows across a day
        // shows which activity ran.
        Func<SpaceScene, int>[] random = { Count<Portal>, Count<Garbage>, Count<TinyMonster>, Count<Monolith>, Count<BattleTrain>, Count<EnergyRock> };
        int[] before = random.Select(c => c(scene)).ToArray();

        scene.sc.SetDay();

        Assert.Equal(12, SystemStatus.status.day);
        Assert.InRange(Count<Capsule>(scene), 1, 2);
        // Indexes whose count grew; on the first day exactly one must grow, next to the one or two
        // capsules that arrive.
        int[] grown = Enumerable.Range(0, random.Length).Where(i => random[i](scene) > before[i]).ToArray();
        Assert.Single(grown);
        Portal portal = UnityEngine.Object.FindObjectOfType<Portal>();
        // A chosen portal must sit on one of the Field objects under elysium's sixth child.
        if (portal) Assert.Contains(scene.sc.elysium.transform.GetChild(5).GetComponentsInChildren<Field>(), f => f.spaceObject == portal);

        for (int day = 0; day < 5; day++)
        {
            // When no count grew on the previous day, previous is -1, which matches no index, so
            // any activity is allowed.
            int previous = grown.Length == 1 ? grown[0] : -1;
            before = random.Select(c => c(scene)).ToArray();
            scene.sc.SetDay();
            grown = Enumerable.Range(0, random.Length).Where(i => random[i](scene) > before[i]).ToArray();
            // On each of five more days at most one kind grows, and never the kind that grew the
            // day before.
            Assert.True(grown.Length <= 1 && !grown.Contains(previous));
        }
        scene.AssertNoExceptions();
    }

    [Fact]
    public void CapsuleOpenedByTheAstronautGivesXpByLandingTimeThenAnEnergyBox()
    {
        SpaceScene scene = Scene();
        Astronaut astronaut = (Astronaut)scene.sc.controledObject;
        var capsule = (Capsule)scene.spawner.Create(SpaceType.Capsule, astronaut.transform.position + new Vector3(0, 3, 0));
        int xp = SystemStatus.status.xp, boxes = Count<EnergyBox>(scene);

        // The capsule lands on elysiumT's second child; landing starts the time that the xp reward
        // is measured against.
        capsule.gameObject.SendMessage("OnCollisionEnter2D", Hit(scene.sc.elysiumT.GetChild(1)));
        // The 10 seconds between landing and opening fix the reward expected below at +90 xp.
        scene.Seconds(10);
        // The trigger on the capsule's second child opens the capsule when the astronaut enters
        // it.
        capsule.transform.GetChild(1).gameObject.SendMessage("OnTriggerEnter2D", astronaut.GetComponent<Collider2D>());
        scene.Seconds(3);

        Assert.Equal(xp + 90, SystemStatus.status.xp);
        Assert.Equal(boxes + 1, Count<EnergyBox>(scene));
        Assert.True(capsule.isDead);
        // Sixteen seconds later the capsule object is destroyed and its entry is gone from
        // objectsUI.
        scene.Seconds(16);
        Assert.False(capsule);
        Assert.False(scene.ui.objectsUI.ContainsKey(capsule));
        scene.AssertNoExceptions();
    }

    [Fact]
    public void PortalsStandOnFreeFieldsAtMostTwoAndSendAliensUntilDestroyed()
    {
        SpaceScene scene = Scene();
        // Three requests give only two portals, so a third portal is never placed.
        for (int i = 0; i < 3; i++) new PortalAcitity().CreateActivity();
        Portal[] portals = UnityEngine.Object.FindObjectsOfType<Portal>();
        Assert.Equal(2, portals.Length);
        Field field = portals[0].GetComponentInParent<Field>();
        Assert.Same(portals[0], field.spaceObject);

        // Over 26 seconds the portals send between 2 and 4 aliens.
        scene.Seconds(26);
        Assert.InRange(Count<Alien>(scene), 2, 4);

        int xp = SystemStatus.status.xp;
        // 3000 damage from the controlled object kills the first portal; one frame later it is
        // destroyed, its field is freed and 250 xp is granted.
        portals[0].GetComponentInChildren<SpaceBody>().GetDamage(new SpaceDamage(scene.sc.controledObject, null, portals[0].transform.position, 3000, 0, Vector2.zero));
        scene.Frames(1);
        Assert.False(portals[0]);
        Assert.Null(field.spaceObject);
        Assert.Equal(xp + 250, SystemStatus.status.xp);
        scene.AssertNoExceptions();
    }

    [Fact]
    public void MonolithTouchedByTheAstronautGivesXpAndCallsDrones()
    {
        SpaceScene scene = Scene();
        Astronaut astronaut = (Astronaut)scene.sc.controledObject;
        new MonolithActivity().CreateActivity();
        Monolith monolith = UnityEngine.Object.FindObjectOfType<Monolith>();
        int xp = SystemStatus.status.xp;

        // A trolley entering the trigger gives no xp; only the astronaut's collider counts.
        monolith.transform.GetChild(1).gameObject.SendMessage("OnTriggerEnter2D", scene.spawner.CreateTrolley(monolith.transform.position).GetComponent<Collider2D>());
        scene.Seconds(6);
        Assert.Equal(xp, SystemStatus.status.xp);

        monolith.transform.GetChild(1).gameObject.SendMessage("OnTriggerEnter2D", astronaut.GetComponent<Collider2D>());
        // After 5.05 seconds the single xp point has arrived but no drone has; the drone appears
        // within the next 2 seconds.
        scene.Seconds(5.05f);
        Assert.Equal(xp + 1, SystemStatus.status.xp);
        Assert.Equal(0, Count<Drone>(scene));
        scene.Seconds(2);
        Assert.Equal(1, Count<Drone>(scene));
        scene.AssertNoExceptions();
    }

    [Fact]
    public void GarbageTakesInABoxAndPutsOutJunk()
    {
        SpaceScene scene = Scene();
        new GarbageActivity().CreateActivity();
        Garbage garbage = UnityEngine.Object.FindObjectOfType<Garbage>();
        // After 3.5 seconds the garbage AI has reached its patrol state.
        scene.Seconds(3.5f);
        Assert.IsType<GarbagePatrolState>(garbage.garbageAI.activeState);
        int junk = Count<JunkBox>(scene);
        var box = (Box)scene.spawner.Create(SpaceType.PartsBox, garbage.transform.position);

        // A box entering the AI's trigger is destroyed within 1.5 seconds, and the animator's
        // Production flag is set.
        garbage.garbageAI.gameObject.SendMessage("OnTriggerEnter2D", box.GetComponent<Collider2D>());
        scene.Seconds(1.5f);
        Assert.True(box.isDead);
        Assert.True(garbage.GetComponent<Animator>().GetBool("Production"));

        // CreateJunk is called directly, and each call adds one JunkBox.
        garbage.CreateJunk();
        Assert.Equal(junk + 1, Count<JunkBox>(scene));
        scene.AssertNoExceptions();
    }

    [Fact]
    public void EnergyRockCracksOnThePlanetIntoAnEnergyBox()
    {
        SpaceScene scene = Scene();
        var rock = (EnergyRock)scene.spawner.Create(SpaceType.EnergyRock, scene.sc.controledObject.transform.position + new Vector3(0, 5, 0));
        int boxes = Count<EnergyBox>(scene);

        // Landing on elysium's second child breaks the rock within one frame into one EnergyBox
        // and one RockPart.
        rock.gameObject.SendMessage("OnCollisionEnter2D", Hit(scene.sc.elysiumT.GetChild(1)));
        scene.Frames(1);

        Assert.False(rock);
        Assert.Equal(boxes + 1, Count<EnergyBox>(scene));
        Assert.Equal(1, Count<RockPart>(scene));
        scene.AssertNoExceptions();
    }

    [Fact]
    public void BattleTrainTurretsTurnOnARobotSideAttacker()
    {
        SpaceScene scene = Scene();
        new TrainActivity().CreateActivity();
        BattleTrain train = UnityEngine.Object.FindObjectOfType<BattleTrain>();
        scene.Seconds(1.5f);
        Assert.IsType<BattleTrainNormalState>(train.battleTrainAI.activeState);
        BattleTrainGun gun = train.GetComponentInChildren<BattleTrainGun>();
        SpaceBody barrel = gun.GetComponentInChildren<SpaceBody>();

        // Damage from a trolley leaves the gun without a target; damage from the controlled object
        // makes that object's transform the target.
        barrel.GetDamage(new SpaceDamage(scene.spawner.CreateTrolley(train.transform.position), null, gun.transform.position, 10, 0, Vector2.zero));
        Assert.Null(gun.target);
        barrel.GetDamage(new SpaceDamage(scene.sc.controledObject, null, gun.transform.position, 10, 0, Vector2.zero));
        Assert.Same(scene.sc.controledObject.transform, gun.target);

        int xp = SystemStatus.status.xp, boxes = Count<EnergyBox>(scene);
        // 15000 damage to the train's first SpaceBody destroys it, giving 350 xp and nine energy
        // boxes.
        train.GetComponentsInChildren<SpaceBody>()[0].GetDamage(new SpaceDamage(scene.sc.controledObject, null, train.transform.position, 15000, 0, Vector2.zero));
        scene.Frames(1);
        Assert.False(train);
        Assert.Equal((xp + 350, boxes + 9), (SystemStatus.status.xp, Count<EnergyBox>(scene)));
        scene.AssertNoExceptions();
    }

    [Fact]
    public void TurretsOfTwoBattleTrainsSpareEachOwnTrain()
    {
        SpaceScene scene = Scene();
        Vector3 at = scene.sc.controledObject.transform.position;
        // One train on each side, 10 units from the controlled object; each fires its own laser,
        // and the missile must not lower that same train's health.
        foreach (int side in new[] { -1, 1 })
        {
            SpaceObject train = scene.spawner.Create(SpaceType.BattleTrain, at + new Vector3(10 * side, 0, 0));
            scene.Frames(1);
            train.GetComponentInChildren<LaserGun>().Shot();
            scene.Frames(1);
            // The missile found under spaceT is sent a collision with the body of the train that
            // fired it.
            scene.sc.spaceT.GetComponentInChildren<LaserMissile>().gameObject.SendMessage("OnCollisionEnter2D", Hit(train.GetComponentInChildren<SpaceBody>()));
            scene.Frames(1);
            Assert.Equal(train.fullHealth, train.health);
        }
        scene.AssertNoExceptions();
    }
}
