/*
 * Tests the night wave and the enemies it brings. A point budget buys a list of enemy types, and a
 * UFO spawned above the planet drops them as Fly carries it round. An empty UFO escapes and is
 * removed once unseen. Each enemy AI moves from patrol to attack when a target is sent into its
 * trigger by hand, and its states are read by type name through reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GeneralNameSpace;
using UnityEngine;
using Xunit;

/// <summary>S9: the night wave bought from its budget, dropped by the UFO, and each enemy's AI.</summary>
public class WaveTests
{
    /// <summary>
    /// These are the point prices of the enemy types a wave can buy. They check the bought total
    /// against the budget, and their keys pick out dropped enemies by type.
    /// </summary>
    static readonly Dictionary<SpaceType, int> Points = new Dictionary<SpaceType, int>
    {
        [SpaceType.Drone] = 1, [SpaceType.AlienCarabine] = 5, [SpaceType.AlienPistol] = 11, [SpaceType.AlienShotgun] = 19,
        [SpaceType.Weaver] = 33, [SpaceType.Well] = 23, [SpaceType.Destroyer] = 71, [SpaceType.Plate] = 49,
    };

    /// <summary>The UFO flies by forces the stand-in does not integrate, so the test carries it
    /// round the planet at its hover height, three degrees a frame the way its force pushes.</summary>
    static void Fly(SpaceScene scene, Ufo ufo, Func<bool> until)
    {
        Animator animator = ufo.GetComponent<Animator>();
        Rigidbody2D body = ufo.GetComponent<Rigidbody2D>();
        float angle = ufo.elysiumRotation.eulerAngles.z;
        // The loop runs at most 3000 frames of 0.1 s and stops as soon as the condition holds.
        for (int i = 0; i < 3000 && !until(); i++)
        {
            // The angle moves only while the animator's Move flag is set. It drops 3° when the
            // velocity points along the UFO's right and rises 3° when it points against it.
            if (animator.GetBool("Move")) angle -= 3f * Mathf.Sign(Vector2.Dot(body.velocity, ufo.transform.right));
            // Velocity is zeroed every frame, so the position set here is the only motion.
            body.velocity = Vector2.zero;
            ufo.transform.position = scene.sc.elysiumT.position + Quaternion.Euler(0, 0, angle) * new Vector3(54, 0, 0);
            // Subtracting 90° keeps the UFO's up pointing away from the planet's centre and its
            // right along the clockwise path.
            ufo.transform.rotation = Quaternion.Euler(0, 0, angle - 90);
            scene.Frames(1, 0.1f);
        }
    }

    [Fact]
    public void NightWaveIsBoughtFromItsBudgetAndDroppedByTheUfo()
    {
        var scene = new SpaceScene().Space().Enemies();
        scene.Frames(2);
        SystemStatus.status.day = 1;

        scene.sc.SetNight();

        WaveController wave = scene.sc.waveController;
        Ufo ufo = scene.sc.spaceT.GetComponentInChildren<Ufo>();
        List<SpaceType> bought = wave.waveObjects;
        // Day 1 gives a budget of 14 points. The bought list must cost between 1 and 14 by the
        // Points table, and it must match the UFO's build count.
        Assert.Equal(14, wave.currentWavePoints);
        Assert.InRange(bought.Sum(t => Points[t]), 1, 14);
        Assert.Equal(bought.Count, ufo.GetBuildCount());
        // The UFO appears 74 units from the planet's centre, while Fly holds it at 54.
        Assert.Equal(74f, Vector2.Distance(ufo.transform.position, scene.sc.elysiumT.position), 3);

        SpaceObject[] Dropped() => scene.sc.spaceT.GetComponentsInChildren<SpaceObject>().Where(o => Points.ContainsKey(o.type)).ToArray();
        Fly(scene, ufo, () => Dropped().Length > 0);

        // Exactly one enemy drops first, 47 units out, and it is the last type bought. This means
        // the UFO builds from the end of its list.
        SpaceObject enemy = Dropped().Single();
        Assert.Equal(bought.Last(), enemy.type);
        Assert.Equal(47f, Vector2.Distance(enemy.transform.position, scene.sc.elysiumT.position), 1);
        Assert.Equal(bought.Count - 1, ufo.GetBuildCount());
        scene.Seconds(5.5f);
        Assert.IsType<UfoSearchState>(ufo.ufoAI.activeState);
        Assert.NotNull(enemy.GetComponentInChildren<AgentAI>().task);
        scene.AssertNoExceptions();
    }

    [Fact]
    public void EmptyUfoFliesAwayAndIsRemovedOutOfSight()
    {
        var scene = new SpaceScene().Space().Enemies();
        scene.Frames(2);
        // With an empty list, the UFO has nothing to drop and should switch to its escape state.
        Ufo ufo = scene.spawner.CreateUfo(new SpaceType[0], scene.sc.elysiumT.position + new Vector3(74, 0, 0));
        scene.Frames(1);

        Fly(scene, ufo, () => ufo.ufoAI.activeState is UfoEscapeState);
        Assert.IsType<UfoEscapeState>(ufo.ufoAI.activeState);
        scene.Frames(1);
        Assert.True(ufo);
        // Hiding the sprite makes the UFO count as out of sight, and within two frames it must be
        // destroyed.
        ufo.GetComponent<SpriteRenderer>().enabled = false;
        scene.Frames(2);

        Assert.False(ufo);
        scene.AssertNoExceptions();
    }

    static string State(AgentAI ai)
    {
        object state = ai.GetType().GetProperty("activeState").GetValue(ai);
        // The name is matched with Contains. "AlienNormal/" therefore needs an outer state whose
        // name ends in AlienNormal, while the other rows need only part of a name.
        return state.GetType().Name + (state is AlienState alien ? "/" + alien.activeState.GetType().Name : "");
    }

    [Theory]
    [InlineData(SpaceType.AlienPistol, "AlienNormal/", "AlienPistolCombat")]
    [InlineData(SpaceType.AlienCarabine, "AlienNormal/", "AlienCarabineCombat")]
    [InlineData(SpaceType.AlienShotgun, "AlienNormal/", "AlienShotgunCombat")]
    [InlineData(SpaceType.Drone, "DronePatrolState", "DroneAttackState")]
    [InlineData(SpaceType.Weaver, "WeaverPatrolState", "WeaverAttackState")]
    [InlineData(SpaceType.Destroyer, "DestroyerPatrolState", "DestroyerAttackState")]
    [InlineData(SpaceType.Plate, "PlatePatrolState", "PlateAttackState")]
    public void EnemyPatrolsThenAttacksATargetInSight(SpaceType type, string patrol, string attack)
    {
        var scene = new SpaceScene().Space().Robots().Enemies();
        scene.Frames(2);
        Vector3 up = scene.sc.controledObject.transform.position + new Vector3(2, 0, 0);
        // The enemy is spawned two units right of the controlled object and given 5.5 s to settle
        // into its default task and patrol state.
        AgentAI ai = scene.spawner.Create(type, up).GetComponentInChildren<AgentAI>();
        scene.Seconds(5.5f);
        Assert.IsType<DefaultTask>(ai.task);
        Assert.Contains(patrol, State(ai));

        Trolley trolley = scene.spawner.CreateTrolley(up + new Vector3(3, 0, 0));
        // A trolley three units further on is sent into the AI's trigger. One frame later the task
        // must be a DestroyTask on that trolley, and the state must be an attack state.
        ai.gameObject.SendMessage("OnTriggerStay2D", trolley.GetComponent<Collider2D>());
        scene.Frames(1);

        Assert.Same(trolley, (ai.task as DestroyTask)?.target);
        Assert.Contains(attack, State(ai));
        scene.AssertNoExceptions();
    }

    [Fact]
    public void WellBlowsUpWhenARobotComesNear()
    {
        var scene = new SpaceScene().Space().Robots().Enemies();
        scene.Frames(2);
        var well = (Well)scene.spawner.Create(SpaceType.Well, scene.sc.controledObject.transform.position);
        scene.Seconds(5.5f);
        Assert.IsType<WellPatrolState>(well.wellAI.activeState);

        // A trolley entering the trigger leaves the well alive. Only the controlled object
        // entering destroys it and leaves an Explosion behind.
        well.wellAI.gameObject.SendMessage("OnTriggerEnter2D", scene.spawner.CreateTrolley(well.transform.position).GetComponent<Collider2D>());
        Assert.False(well.isDead);
        well.wellAI.gameObject.SendMessage("OnTriggerEnter2D", scene.sc.controledObject.GetComponent<Collider2D>());
        scene.Frames(1);

        Assert.False(well);
        Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<Explosion>());
        scene.AssertNoExceptions();
    }
}
