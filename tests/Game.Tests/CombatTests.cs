/*
 * Covers combat. Scenes include robots and enemies. Hits are delivered by sending
 * OnCollisionEnter2D with a hand-built Collision2D, or by calling GetDamage directly. The tests
 * check health, health bars, damage texts, explosions, blood, blood masks, death, XP and the kill
 * statistic. Some tests change static game state (GameStatus.status.enableBlood,
 * BloodMask.COUNTER_ON_PLANET), so counters are sampled before acting and compared relative to
 * that value.
 */
using System.Linq;
using Assets;
using GeneralNameSpace;
using UnityEngine;
using Xunit;

/// <summary>S11: weapons, hits on body parts, health bars, damage popups, explosions, blood, death
/// and XP.</summary>
public class CombatTests
{
    static SpaceScene Scene()
    {
        var scene = new SpaceScene().Space().Robots().Enemies();
        scene.Frames(2);
        return scene;
    }

    /// <summary>
    /// A collision carrying the part's collider and one contact at the part's position with an
    /// upward normal. relativeVelocity keeps its default unless a test sets it.
    /// </summary>
    static Collision2D Hit(Component part) => new Collision2D
    {
        collider = part.GetComponent<Collider2D>(),
        contacts = new[] { new ContactPoint2D { point = part.transform.position, normal = Vector2.up } },
    };

    /// <summary>
    /// Finds every loaded object of the type, used to count explosions, blood effects and masks.
    /// </summary>
    static T[] All<T>() where T : Object => Object.FindObjectsOfType<T>();

    [Fact]
    public void AstronautShootsAnAlienDeadForXp()
    {
        SpaceScene scene = Scene();
        Astronaut astronaut = (Astronaut)scene.sc.controledObject;
        var alien = (Alien)scene.spawner.Create(SpaceType.AlienPistol, astronaut.transform.position + new Vector3(6, 0, 0));
        // The head is the AlienBody whose weightDamage is 1.
        AlienBody head = alien.GetComponentsInChildren<AlienBody>().First(b => b.weightDamage == 1f);
        // XP and the kill statistic (stats[2]) are sampled, so the kill's reward is checked as a
        // difference.
        int xp = SystemStatus.status.xp;
        float kills = SystemStatus.status.stats[2];
        Input.mousePosition = scene.sc.mainCamera.WorldToScreenPoint(alien.transform.position);
        Input.SetMouseButton(1, true);
        // The right button is held for 3.5 seconds with the mouse on the alien before the first
        // shot.
        scene.Seconds(3.5f);

        // Each shot fires a missile and sends its collision with the head. After the first shot,
        // health 90 with a fill of 0.9 means each shot removes 10 of 100, so ten shots reach zero.
        for (int shot = 1; shot <= 10; shot++)
        {
            Input.SetMouseButton(0, true);
            scene.Frames(2);
            Input.SetMouseButton(0, false);
            LaserMissile missile = scene.sc.spaceT.GetComponentInChildren<LaserMissile>();
            missile.gameObject.SendMessage("OnCollisionEnter2D", Hit(head));
            scene.Seconds(0.6f);
            if (shot == 1)
            {
                Assert.Equal(90f, alien.health);
                var bar = (HealthObjectUI)scene.ui.objectsUI[alien];
                Assert.True(bar.gameObject.activeSelf);
                Assert.Equal(0.9f, bar.healthImage.fillAmount, 3);
                Assert.Contains(scene.ui.damageTexts_Transform.GetComponentsInChildren<TMPro.TextMeshProUGUI>(), t => t.text == "Headshot");
                // The first hit makes the alien's AI run a DestroyTask aimed at the astronaut.
                Assert.Same(astronaut, (alien.alienAI.task as DestroyTask)?.target);
            }
        }

        Assert.True(alien.isDead);
        // The kill gives 40 XP and one more kill. The bar entry, the AI and the alien body go
        // away, blood appears and a "40" resource text is shown.
        Assert.Equal((xp + 40, kills + 1), (SystemStatus.status.xp, SystemStatus.status.stats[2]));
        Assert.False(scene.ui.objectsUI.ContainsKey(alien));
        Assert.False(alien.alienAI);
        Assert.NotEmpty(All<BloodBoom>());
        Assert.Contains(scene.ui.damageTexts_Transform.GetComponentsInChildren<ResourceText>(), r => r.GetComponent<TMPro.TextMeshProUGUI>().text == "40");
        Input.SetMouseButton(1, false);
        // Twenty-seven seconds later the dead alien's object is destroyed.
        scene.Seconds(27);
        Assert.False(alien);
        scene.AssertNoExceptions();
    }

    [Theory]
    [InlineData("Rocket", 70f)]
    [InlineData("AutoRocket", 50f)]
    [InlineData("Granate", 80f)]
    [InlineData("LaserBomb", 60f)]
    [InlineData("Magnet", 40f)]
    public void ProjectileDamagesTheBodyItHitsButNotItsOwner(string kind, float damage)
    {
        SpaceScene scene = Scene();
        SpaceObject owner = scene.sc.controledObject;
        var target = (Destroyer)scene.spawner.Create(SpaceType.Destroyer, owner.transform.position + new Vector3(5, 0, 0));
        // The gun is created from the kind name and given the astronaut as owner.
        Weapon gun = scene.Gun(kind, owner.transform);
        gun.SetWeapon(owner);
        scene.Frames(1);
        float health = owner.health;

        WeaponBullet Fire()
        {
            // An AutoRocketGun is fired with a null target transform; every other gun is fired
            // with a plain Shot().
            if (gun is AutoRocketGun) gun.Shot((Transform)null); else gun.Shot();
            scene.Frames(1);
            // The last WeaponBullet under spaceT is taken as the one just fired.
            return scene.sc.spaceT.GetComponentsInChildren<WeaponBullet>().Last();
        }
        // A shell hitting its own owner leaves the owner's health unchanged.
        Fire().gameObject.SendMessage("OnCollisionEnter2D", Hit(owner.GetComponentInChildren<SpaceBody>()));
        scene.Frames(2);
        Assert.Equal(health, owner.health);

        int booms = All<Explosion>().Length;
        WeaponBullet shell = Fire();
        shell.gameObject.SendMessage("OnCollisionEnter2D", Hit(target.GetComponentInChildren<SpaceBody>()));
        scene.Frames(2);

        // A hit on the Destroyer removes exactly the listed damage and creates one new Explosion.
        // The shell is gone within 1.5 seconds.
        Assert.Equal(target.fullHealth - damage, target.health);
        Assert.Equal(booms + 1, All<Explosion>().Length);
        scene.Seconds(1.5f);
        Assert.False(shell);
        scene.AssertNoExceptions();
    }

    [Fact]
    public void MineGoesOffOnlyUnderAnEnemy()
    {
        SpaceScene scene = Scene();
        SpaceObject astronaut = scene.sc.controledObject;
        Mina mine = scene.spawner.CreateMina(astronaut.transform.position);
        var drone = (Drone)scene.spawner.Create(SpaceType.Drone, astronaut.transform.position + new Vector3(2, 0, 0));
        scene.Frames(1);
        float health = astronaut.health;

        // A mine touched by the astronaut stays armed and does no damage.
        mine.gameObject.SendMessage("OnCollisionEnter2D", Hit(astronaut.GetComponentInChildren<SpaceBody>()));
        scene.Frames(1);
        Assert.True(mine);
        Assert.Equal(health, astronaut.health);

        int xp = SystemStatus.status.xp;
        // Touched by the drone, it destroys both itself and the drone and grants 15 XP.
        mine.gameObject.SendMessage("OnCollisionEnter2D", Hit(drone.GetComponentInChildren<SpaceBody>()));
        scene.Frames(1);
        Assert.False(mine);
        Assert.False(drone);
        Assert.Equal(xp + 15, SystemStatus.status.xp);
        scene.AssertNoExceptions();
    }

    [Theory]
    [InlineData(SpaceType.AlienCarabine, 35)]
    [InlineData(SpaceType.AlienShotgun, 50)]
    [InlineData(SpaceType.Weaver, 150)]
    [InlineData(SpaceType.Well, 80)]
    [InlineData(SpaceType.Destroyer, 350)]
    [InlineData(SpaceType.Plate, 100)]
    public void EnemyKilledGivesItsXpAndLeavesItsHealthBar(SpaceType type, int xp)
    {
        SpaceScene scene = Scene();
        SpaceObject astronaut = scene.sc.controledObject;
        SpaceObject enemy = scene.spawner.Create(type, astronaut.transform.position + new Vector3(4, 0, 0));
        // Five and a half seconds pass before the kill. XP is sampled afterwards, so only the
        // kill's reward is measured.
        scene.Seconds(5.5f);
        int before = SystemStatus.status.xp;
        Weapon gun = astronaut.GetComponentInChildren<LaserGun>(true);

        // Ten thousand damage to the body with weightDamage 1, credited to the astronaut and its
        // laser gun, kills any listed enemy in one hit.
        enemy.GetComponentsInChildren<SpaceBody>().First(b => b.weightDamage == 1f).GetDamage(new SpaceDamage(astronaut, gun, enemy.transform.position, 10000, 0, Vector2.zero));
        scene.Frames(1);

        Assert.True(enemy.isDead);
        Assert.Equal(before + xp, SystemStatus.status.xp);
        // Passes if the bar entry is gone, destroyed or inactive.
        Assert.False(scene.ui.objectsUI.TryGetValue(enemy, out ObjectUI bar) && bar && bar.gameObject.activeSelf);
        Assert.Null(enemy.GetComponentInChildren<AgentAI>());
        scene.AssertNoExceptions();
    }

    [Fact]
    public void EffectsFarFromTheCameraOrBloodSwitchedOffAreNotMade()
    {
        SpaceScene scene = Scene();
        Vector3 near = scene.sc.mainCameraT.position, far = near + new Vector3(500, 0, 0);
        int booms = All<Explosion>().Length;

        // At 500 units from the camera neither an explosion nor blood is made.
        scene.spawner.CreateExplosion(ExplosionType.Huge, far);
        scene.spawner.CreateGreenBlood(far, 10);
        Assert.Equal(booms, All<Explosion>().Length);
        Assert.Empty(All<BloodBoom>());

        // With blood switched off, red blood near the camera makes nothing. Switching it back on
        // gives exactly one blood effect and one explosion.
        GameStatus.status.enableBlood = false;
        scene.spawner.CreateRedBlood(near, 10);
        Assert.Empty(All<BloodBoom>());
        GameStatus.status.enableBlood = true;
        scene.spawner.CreateRedBlood(near, 10);
        scene.spawner.CreateExplosion(ExplosionType.Huge, near);
        Assert.Single(All<BloodBoom>());
        Assert.Equal(booms + 1, All<Explosion>().Length);
        scene.AssertNoExceptions();
    }

    [Fact]
    public void BloodMaskFadesAfterTwentySecondsAndOnlyPlanetMasksCountTowardTheCap()
    {
        SpaceScene scene = Scene();
        Transform ground = scene.sc.elysiumT.GetChild(1), body = scene.sc.controledObject.GetComponentInChildren<SpaceBody>().transform;
        // The static planet counter is sampled, since masks from other scenes may already have
        // moved it.
        int count = BloodMask.COUNTER_ON_PLANET;

        // A green mask on the planet ground (elysium child 1) adds one to the counter.
        scene.spawner.CreateGreenBloodMask(scene.sc.mainCameraT.position, ground);
        scene.Frames(1);
        Assert.Equal(count + 1, BloodMask.COUNTER_ON_PLANET);
        scene.Seconds(10);
        // A red mask is placed on the astronaut's body at the 10-second mark.
        scene.spawner.CreateRedBloodMask(body.position, body, 0.5f);
        // At 23.5 seconds the green mask, now past twenty seconds old, has faded and the counter
        // is back to its start. The 13.5-second-old red mask remains and never changed the
        // counter.
        scene.Seconds(13.5f);
        Assert.Single(All<BloodMask>());
        Assert.Equal(count, BloodMask.COUNTER_ON_PLANET);

        // Ten seconds later the red mask is 23.5 seconds old and gone as well.
        scene.Seconds(10);
        Assert.Empty(All<BloodMask>());
        Assert.Equal(count, BloodMask.COUNTER_ON_PLANET);
        scene.AssertNoExceptions();
    }

    [Fact]
    public void BloodMasksGoingOffScreenFreeOnlyTheirOwnPlanetCount()
    {
        SpaceScene scene = Scene();
        Transform ground = scene.sc.elysiumT.GetChild(1), body = scene.sc.controledObject.GetComponentInChildren<SpaceBody>().transform;
        int count = BloodMask.COUNTER_ON_PLANET;

        scene.spawner.CreateGreenBloodMask(scene.sc.mainCameraT.position, ground);
        scene.spawner.CreateRedBloodMask(body.position, body, 0.5f);
        // Only the green mask on the ground raised the counter.
        scene.Frames(1);
        Assert.Equal(count + 1, BloodMask.COUNTER_ON_PLANET);
        // The stand-in reports a disabled renderer as not visible, as an off-screen one is.
        foreach (BloodMask mask in All<BloodMask>()) mask.GetComponent<SpriteRenderer>().enabled = false;
        // Within 2.5 seconds both masks are removed. The counter drops by only the one the green
        // mask added.
        scene.Seconds(2.5f);
        Assert.Empty(All<BloodMask>());
        Assert.Equal(count, BloodMask.COUNTER_ON_PLANET);
        scene.AssertNoExceptions();
    }

    [Fact]
    public void FallingRockHurtsByItsImpactSpeedAndShatters()
    {
        SpaceScene scene = Scene();
        Vector3 at = scene.sc.controledObject.transform.position + new Vector3(6, 0, 0);
        SpaceObject alien = scene.spawner.Create(SpaceType.AlienPistol, at);
        SpaceBody body = alien.GetComponentsInChildren<AlienBody>().First(b => b.weightDamage == 1f);
        SpaceObject rock = scene.spawner.Create(SpaceType.Rock, at + new Vector3(0, 3, 0));
        scene.Frames(1);

        // The solver has already stopped the rock when the contact is reported.
        rock.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        Collision2D hit = Hit(body);
        // The contact reports a downward impact speed of 0.5, and the message goes to the rock's
        // child 0.
        hit.relativeVelocity = new Vector2(0, -0.5f);
        rock.transform.GetChild(0).gameObject.SendMessage("OnCollisionEnter2D", hit);
        scene.Frames(1);

        // That impact takes the alien from full health to 50, and the rock shatters.
        Assert.Equal(50f, alien.health, 1);
        Assert.False(rock);

        // A rock has no weapon: a robot it hits takes the damage without passing it to its AI.
        Robot robot = scene.spawner.CreateRobot(0, 0, at);
        rock = scene.spawner.Create(SpaceType.Rock, at + new Vector3(0, 3, 0));
        scene.Frames(1);
        hit = Hit(robot.GetComponentInChildren<SpaceBody>());
        hit.relativeVelocity = new Vector2(0, -0.5f);
        rock.transform.GetChild(0).gameObject.SendMessage("OnCollisionEnter2D", hit);
        scene.Frames(1);
        // The same impact speed costs the robot 50 from its configured health.
        Assert.Equal(robot.settings.HEALTH - 50f, robot.health, 1);
        scene.AssertNoExceptions();
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TripleReflectLaserSplitsIntoThreeEqualCopies(bool offABody)
    {
        SpaceScene scene = Scene();
        SpaceObject astronaut = scene.sc.controledObject;
        var target = (Destroyer)scene.spawner.Create(SpaceType.Destroyer, astronaut.transform.position + new Vector3(5, 0, 0));
        SpaceBody hull = target.GetComponentInChildren<SpaceBody>();
        // The hull is made reflectable and the gun set to one reflection, so a TripleReflect shot
        // can split.
        hull.reflectable = true;
        LaserGun gun = astronaut.GetComponentInChildren<LaserGun>(true);
        gun.settings.reflect = 1;
        scene.Frames(1);

        gun.Shot(LaserGunSpecial.TripleReflect);
        scene.Frames(1);
        // The first missile hits either the Destroyer's hull or the planet ground; either contact
        // leaves exactly three copies.
        scene.sc.spaceT.GetComponentInChildren<LaserMissile>().gameObject.SendMessage("OnCollisionEnter2D", offABody ? Hit(hull) : Hit(scene.sc.elysiumT.GetChild(1)));
        scene.Frames(1);
        LaserMissile[] copies = scene.sc.spaceT.GetComponentsInChildren<LaserMissile>();
        Assert.Equal(3, copies.Length);
        foreach (LaserMissile copy in copies) copy.gameObject.SendMessage("OnCollisionEnter2D", Hit(hull));

        // The copies each deal 8 and the first hit on the body deals 10. A split off the ground
        // costs 24 health, a split off the hull 34.
        Assert.Equal(target.fullHealth - (offABody ? 10f : 0f) - 3 * 8f, target.health, 3);
        scene.AssertNoExceptions();
    }
}
