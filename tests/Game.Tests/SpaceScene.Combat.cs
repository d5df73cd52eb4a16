/*
 * Builds inactive prefab hierarchies for robots, enemies, daily activities, weapons and effects,
 * and stores them in the spawner's fields. Each builder stacks on the helpers from the main file:
 * Body gives a root with sprite, body, circle collider, animator and script, and Agent or Ground
 * then adds the look as child 0 and a trigger as child 1. A setter callback fills fields only once
 * both children exist. Activities calls Enemies, which calls Effects, so one Activities call
 * builds all three, and Enemies keeps the laser missile that Activities reuses for the battle
 * train's turret. Activities also reads the planet and the energy rock made by Space(), so Space()
 * has to run first.
 */
using System;
using Assets;
using GeneralNameSpace;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Experimental.Rendering.Universal;
using UnityEngine.UI;

/// <summary>
/// Prefabs of robots, enemies, activities, weapons and effects (S8-S11). Each object keeps the
/// child order its script reads; the robot port and its menu come from Buildings().
/// </summary>
public partial class SpaceScene
{
    /// <summary>The robot port's menu, from Buildings().</summary>
    public RobotsPortMenu robotsPortMenu => (RobotsPortMenu)spawner.buildingsPrefabs[1].menu;
    /// <summary>
    /// Set by Enemies and read by Activities for the battle train's turret, so Activities works
    /// only because it calls Enemies before it needs this field.
    /// </summary>
    GameObject laserMissile;

    /// <summary>A body part on a trigger-less collider, forwarding hits to its owner.</summary>
    public static T Part<T>(Transform parent, string name, float weight = 1f) where T : SpaceBody => Child<T>(parent, name, b =>
    {
        // The part is a named child of the parent with its own renderer, body and box collider;
        // the collider keeps its default isTrigger of false, so hits land on the part itself.
        Add<SpriteRenderer>(b.gameObject, r => { r.sortingLayerName = "Space"; r.sprite = new Sprite(); });
        Add<Rigidbody2D>(b.gameObject);
        Add<BoxCollider2D>(b.gameObject);
        // A head built with weight 1 and a torso with 0.5 give the same hit two different damage
        // weights.
        b.weightDamage = weight;
    });

    /// <summary>A space object with its look on child 0 (sprite and one body part) and its AI
    /// trigger on child 1.</summary>
    GameObject Agent<T, TAI, TC>(string name, Action<T, Transform> set = null, bool hull = true) where T : MonoBehaviour where TAI : MonoBehaviour where TC : Collider2D
    {
        // Body adds no children, so the look created next becomes child 0 and the AI object child
        // 1, which is the order the scripts read.
        GameObject go = Body<T>(name);
        Transform look = Obj("Appearance", go.transform).transform;
        Add<SpriteRenderer>(look.gameObject, r => r.sortingLayerName = "Space");
        // Aliens pass hull false because they get a head and a torso in place of the single hull.
        if (hull) Part<SpaceBody>(look, "Hull");
        // The trigger collider goes on the AI object, not the root, so the root's own circle
        // collider stays solid.
        Add<TAI>(Obj("AI", go.transform), ai => Add<TC>(ai.gameObject, c => c.isTrigger = true));
        // Runs last so the callback can hang guns and lights under a look that already holds its
        // sprite and hull.
        set?.Invoke(go.GetComponent<T>(), look);
        return go;
    }

    /// <summary>A laser gun firing the missile prefab, with its muzzle flash.</summary>
    public LaserGun Laser(Transform parent, GameObject missile, LaserGunMode mode = LaserGunMode.Pistol) => Child<LaserGun>(parent, "Gun", g =>
    {
        g.prefab = missile;
        g.settings = new LaserGunSettings { speed = 40f, damage = 10f, lifeTime = 2f, forcePower = 100, mode = mode };
        // The flash is a child of the gun object rather than a component on it.
        Child<ParticleSystem>(g.transform, "Flash");
    });

    /// <summary>A weapon of the kind (Rocket, AutoRocket, Granate, LaserBomb, Magnet) with its
    /// projectile prefab.</summary>
    public Weapon Gun(string kind, Transform parent)
    {
        (Weapon gun, Type bullet) = kind switch
        {
            "Rocket" => (Child<RocketGun>(parent, kind, g => g.settings = new RocketGunSettings { speed = 20, damage = 70, lifeTime = 3, forcePower = 300 }), typeof(Rocket)),
            "AutoRocket" => (Child<AutoRocketGun>(parent, kind, g => g.settings = new AutoRocketGunSettings { speed = 20, startSpeed = 5, rotationSpeed = 10, damage = 50, lifeTime = 4, forcePower = 300 }), typeof(AutoRocket)),
            "Granate" => (Child<GranateGun>(parent, kind, g => g.settings = new GranateGunSettings { minStartSpeed = 10, maxStartSpeed = 20, damage = 80, lifeTime = 3, forcePower = 500 }), typeof(Granate)),
            "LaserBomb" => (Child<LaserBombGun>(parent, kind, g => g.settings = new LaserBombGunSettings { speed = 20, damage = 60, lifeTime = 3, reflect = 1, forcePower = 200 }), typeof(LaserBombMissile)),
            _ => ((Weapon)Child<MagneticGun>(parent, kind, g => g.settings = new MagneticGunSettings { startSpeed = 15, damage = 40, lifeTime = 3, forcePower = 100 }), typeof(Magnet)),
        };
        // The shell is a blank prefab named after the kind, for example "GranateShell", and
        // becomes the gun's projectile prefab in the same assignment.
        GameObject shell = gun.prefab = Prefab(kind + "Shell");
        // EndsWith matches both "Rocket" and "AutoRocket", so only those two shells get a smoke
        // trail.
        if (kind.EndsWith("Rocket")) Child<ParticleSystem>(shell.transform, "Smoke");
        Add<SpriteRenderer>(shell);
        Add<Rigidbody2D>(shell);
        Add<BoxCollider2D>(shell);
        Child<Light2D>(shell.transform, "Light");
        // The projectile script comes last, after the renderer, body, collider and light it sits
        // beside; the shell is not made by Body, so it has no animator and no circle collider.
        shell.AddComponent(bullet);
        return gun;
    }

    /// <summary>The robots for sale (spawner.robotsPrefabs), the trolley they push, the robot port
    /// menu and the robot dialog.</summary>
    public SpaceScene Robots()
    {
        // One missile prefab is shared by every robot's laser.
        GameObject missile = Body<LaserMissile>("RobotLaser");
        GameObject robot = Agent<Robot, RobotAI, CircleCollider2D>("Robot", (r, look) =>
        {
            r.settings = new RobotSettings { HEALTH = 300, MOVE_SPEED = 1600, ACCURACY = 1, FREQUENCY = 1, RANGE = 10, SHOT_DAMAGE = 30, COURAGE = 0.7f, CURIOSITY = 0.5f, VISION = 20, REPAIR_SPEED = 40 };
            Child<Light2D>(look, "Antenna");
            Laser(look, missile);
        });
        // Both prefab entries point at the same robot object, and the two image slots are left
        // null.
        spawner.robotsPrefabs = new[] { new RobotPrefab { prefabs = new[] { robot, robot }, images = new Sprite[2], thumbnailColor = new Sprite(), cost = 100 } };
        spawner.trolley = Body<Trolley>("Trolley");
        Add<CapsuleCollider2D>(spawner.trolley);
        // The trolley's Cart is child 0, and its hidden Box sits below it.
        Transform cart = Obj("Cart", spawner.trolley.transform).transform;
        Add<Animator>(cart.gameObject);
        Child<SpriteRenderer>(cart, "Box").gameObject.SetActive(false);
        // The Interactions trigger becomes the trolley's child 1.
        Add<CircleCollider2D>(Obj("Interactions", spawner.trolley.transform), c => c.isTrigger = true);

        return this;
    }


    /// <summary>The enemies a wave buys (aliens with three guns, drones, weaver, well, destroyer,
    /// plate) and the weapons they fire.</summary>
    public SpaceScene Enemies()
    {
        // Effects runs first so the explosion and blood prefabs exist before any enemy is built.
        Effects();
        GameObject missile = laserMissile = Body<LaserMissile>("Laser");
        // A local builder for each alien kind: its name is "Alien" plus the type, and its look
        // holds a head and a torso in place of a hull.
        GameObject Alien(AlienType kind) => Agent<Alien, AlienAI, CapsuleCollider2D>("Alien" + kind, (a, look) =>
        {
            a.alienType = kind;
            foreach (float weight in new[] { 1f, 0.5f })
            {
                // The weight selects the name, so 1 gives "Head" and 0.5 gives "Torso"; both parts
                // can be knocked off and each carries a Bone sprite.
                AlienBody part = Part<AlienBody>(look, weight == 1f ? "Head" : "Torso", weight);
                part.bone = Child<SpriteRenderer>(part.transform, "Bone");
                part.isRemovable = true;
            }
            // The alien type is cast to a gun mode, so the numeric value of the type selects how
            // the laser fires; the particle system is added to the gun object itself.
            Add<ParticleSystem>(Laser(look, missile, (LaserGunMode)kind).gameObject);
            Child<LineRenderer>(look, "Sight");
        }, hull: false);
        spawner.alienPistol = Alien(AlienType.Pistol);
        spawner.alienCarabine = Alien(AlienType.Carabine);
        spawner.alienShotgun = Alien(AlienType.Shotgun);
        // All three drone fields share one prefab, and its callback only adds a laser.
        spawner.droneRed = spawner.droneOrange = spawner.droneYellow = Agent<Drone, DroneAI, CapsuleCollider2D>("Drone", (d, look) => Laser(look, missile));
        spawner.weaver = Agent<Weaver, WeaverAI, CapsuleCollider2D>("Weaver", (w, look) =>
        {
            Gun("AutoRocket", look);
            Child<ParticleSystem>(look, "Flash");
            Child<LineRenderer>(look, "Sight");
        });
        // The well gets no callback, so it has just the look, the hull and the AI trigger.
        spawner.well = Agent<Well, WellAI, CapsuleCollider2D>("Well");
        spawner.destroyer = Agent<Destroyer, DestroyerAI, CapsuleCollider2D>("Destroyer", (d, look) =>
        {
            d.wheels = new[] { Obj("Wheel", look).transform };
            Child<ParticleSystem>(look, "Flash");
            Gun("Granate", look);
        });
        spawner.plate = Agent<Plate, PlateAI, CapsuleCollider2D>("Plate", (p, look) => Gun("LaserBomb", look));
        return this;
    }

    /// <summary>The daily activities: portal, capsule, garbage, monolith, battle train, and the
    /// energy rock with its box; the planet's collider sits on the Elysium layer.</summary>
    public SpaceScene Activities()
    {
        Enemies();
        // Child 1 of the planet is the "rb2" object that Space() gave the 44-radius collider;
        // putting it on this layer lets SetGrounded's mask match it.
        sc.elysiumT.GetChild(1).gameObject.layer = LayerMask.NameToLayer("Elysium");
        // GetChild(0) is the Appearance object that Ground has already made, so the particle is
        // placed under the look.
        spawner.portal = Ground<Portal>("Portal", p => p.creationParticle = Child<ParticleSystem>(p.transform.GetChild(0), "Creation"));
        spawner.capsule = Ground<Capsule>("Capsule", c => c.boxPos = Obj("BoxPos", c.transform.GetChild(0)).transform);
        spawner.monolith = Ground<Monolith>("Monolith");
        spawner.garbage = Body<Garbage>("Garbage");
        Transform frame = Obj("Frame", spawner.garbage.transform).transform;
        Part<SpaceBody>(frame, "Hull");
        Add<GarbageAI>(Obj("AI", frame), ai => Add<CircleCollider2D>(ai.gameObject, c => c.isTrigger = true));
        Garbage garbage = spawner.garbage.GetComponent<Garbage>();
        garbage.wheels = new[] { Obj("Wheel", frame).transform };
        garbage.junkWheel = Obj("JunkWheel", frame).transform;
        garbage.boxIn = Child<SpriteRenderer>(frame, "BoxIn");
        garbage.boxOut = Child<SpriteRenderer>(frame, "BoxOut");
        spawner.battleTrain = Body<BattleTrain>("BattleTrain");
        Transform wagon = Obj("Wagon", spawner.battleTrain.transform).transform;
        // Four empty points, Point0 to Point3, are created under the wagon before its hull, so
        // they come first in the wagon's child order.
        for (int i = 0; i < 4; i++) Obj("Point" + i, wagon);
        Part<SpaceBody>(wagon, "Hull");
        Add<BattleTrainAI>(Obj("AI", spawner.battleTrain.transform), ai => Add<CapsuleCollider2D>(ai.gameObject, c => c.isTrigger = true));
        spawner.battleTrain.GetComponent<BattleTrain>().wheels = new[] { Obj("Wheel", wagon).transform };
        Child<BattleTrainGun>(wagon, "Turret", g =>
        {
            Add<Animator>(g.gameObject);
            // Reuses the missile that Enemies stored; without the Enemies call above, this would
            // pass the unset field.
            Laser(g.transform, laserMissile);
            Part<SpaceBody>(g.transform, "Barrel");
        });
        // This rock comes from Space(), so its EnergyRock script and root parts are already in
        // place.
        GameObject rock = spawner.energyRocks[0];
        Part<SpaceBody>(rock.transform, "Crust");
        rock.GetComponent<EnergyRock>().box = Child<SpriteRenderer>(rock.transform, "Box").transform;
        GameObject piece = Obj("Piece", rock.transform);
        Add<SpriteRenderer>(piece);
        Add<Rigidbody2D>(piece);
        // The piece starts hidden with its collider off.
        Add<CircleCollider2D>(piece, c => c.enabled = false);
        Add<RockPart>(piece);
        piece.SetActive(false);
        return this;
    }

    /// <summary>A ground object with its look, a body part and a light on child 0, and a trigger
    /// on child 1 (the capsule and the monolith open when the astronaut touches it).</summary>
    GameObject Ground<T>(string name, Action<T> set = null) where T : SpaceObject
    {
        // Same layout as Agent, but with a shell part and a light under the look and a circle
        // trigger for interactions.
        GameObject go = Body<T>(name);
        Transform look = Obj("Appearance", go.transform).transform;
        Part<SpaceBody>(look, "Shell");
        Child<Light2D>(look, "Light");
        Add<CircleCollider2D>(Obj("Interactions", go.transform), c => c.isTrigger = true);
        // The callback receives only the script; it reaches the look through GetChild(0).
        set?.Invoke(go.GetComponent<T>());
        return go;
    }

    /// <summary>Explosions, parts, blood and their masks, and the mine.</summary>
    public SpaceScene Effects()
    {
        // Every explosion made here shares the same radius of 3, damage of 50 and force of 500.
        GameObject Boom(string name)
        {
            GameObject go = Prefab(name);
            Add<Explosion>(go, e => { e.radius_damage = 3f; e.damage = 50f; e.forcePower = 500f; });
            Child<ParticleSystem>(go.transform, "Particles");
            return go;
        }
        spawner.normalBoom = Boom("NormalBoom");
        spawner.hugeBoom = Boom("HugeBoom");
        // Four box explosion fields share one prefab, so a change to one changes them all; each
        // call to Effects builds new prefabs and replaces the ones stored earlier.
        spawner.energyBoom = spawner.healthBoom = spawner.junkBoom = spawner.partsBoom = Boom("BoxBoom");
        spawner.magneticBoom = Boom("MagneticBoom");
        spawner.rockBoom = spawner.sparksBoom = Prefab("Sparks");
        Child<ParticleSystem>(spawner.sparksBoom.transform, "Particles");
        spawner.partsExplosion = Prefab("PartsExplosion");
        // The emission module is a struct handle, so setting burstCount through the copy still
        // changes the particle system.
        Add<ParticleSystem>(spawner.partsExplosion, p => { var e = p.emission; e.burstCount = 1; });
        GameObject Blood(string name, BloodBoom.BloodExplosionColor color)
        {
            GameObject go = Prefab(name);
            Add<ParticleSystem>(go);
            Add<BloodBoom>(go, b => b.explosionColor = color);
            return go;
        }
        spawner.greenBloodBoom = Blood("GreenBlood", BloodBoom.BloodExplosionColor.Green);
        spawner.redBloodBoom = Blood("RedBlood", BloodBoom.BloodExplosionColor.Red);
        // The green and red masks are one prefab.
        spawner.greenBloodMask = spawner.redBloodMask = Prefab("BloodMask");
        Add<SpriteRenderer>(spawner.greenBloodMask);
        Add<BloodMask>(spawner.greenBloodMask);
        spawner.explosionMask = Prefab("ExplosionMask");
        Add<SpriteRenderer>(spawner.explosionMask);
        Add<ExplosionMask>(spawner.explosionMask);
        spawner.mina = Body<Mina>("Mina");
        return this;
    }
}
