/*
 * Checks the game-over path from start to end. Started builds a space scene and runs two frames.
 * It then overwrites day, energy, parts and XP on the shared SystemStatus.status, so the penalty
 * is computed from known values. The first test kills the controlled astronaut with damage far
 * above its health. It then follows the penalty, the delayed tip screen with time stopped, and the
 * Next click that brings in a new astronaut. The theory calls GameOver directly to pin the penalty
 * percentage for each day.
 */
using UnityEngine;
using Xunit;

/// <summary>S12: the astronaut's death takes the penalty once, shows a tip and pauses; Next
/// respawns near the place of death.</summary>
public class GameOverTests
{
    /// <summary>
    /// The status values are written after the two start frames, so they replace whatever startup
    /// set and are the ones the penalty is taken from.
    /// </summary>
    static SpaceScene Started(int day, float energy, int parts, int xp)
    {
        var scene = new SpaceScene().Space();
        scene.Frames(2);
        SystemStatus.status.day = day;
        SystemStatus.status.energy = energy;
        SystemStatus.status.parts = parts;
        SystemStatus.status.xp = xp;
        return scene;
    }

    [Fact]
    public void DeathTakesThePenaltyOnceShowsATipAndNextRespawns()
    {
        SpaceScene scene = Started(1, 400, 200, 100);
        scene.Seconds(3.5f);
        var dead = (Astronaut)scene.sc.controledObject;
        // The angle around Elysium is taken before death, so the respawn can be measured against
        // it.
        float deathAngle = dead.elysiumRotation.eulerAngles.z;
        dead.GetComponentInChildren<SpaceBody>().GetDamage(new SpaceDamage(null, null, dead.transform.position, 1000, 0, Vector2.zero));

        Assert.True(dead.isDead);
        // Day 1 takes 5% of each: 400 becomes 380, 200 becomes 190, 100 becomes 95.
        Assert.Equal((380f, 190, 95), (SystemStatus.status.energy, SystemStatus.status.parts, SystemStatus.status.xp));
        Assert.Equal(1f, SystemStatus.status.stats[1]);
        Assert.EndsWith(" 5%", scene.ui.gameOver.text);
        Assert.False(scene.ui.tips.gameObject.activeSelf);
        // After the wait, the tip replaces the faded game-over text and time is stopped. The
        // resources still match the values above, so the penalty was taken only once.
        scene.Seconds(4.2f);
        Assert.True(scene.ui.tips.gameObject.activeSelf);
        Assert.StartsWith("Tip", scene.ui.tips.tipImage.sprite.name);
        Assert.Equal(0f, scene.ui.gameOver.color.a);
        Assert.Equal((0f, 0f), (Time.timeScale, Time.fixedDeltaTime));
        Assert.Equal((380f, 190, 95), (SystemStatus.status.energy, SystemStatus.status.parts, SystemStatus.status.xp));

        SpaceScene.Click(scene.ui.tips, "Next");
        scene.Frames(2);
        var next = scene.sc.controledObject as Astronaut;
        Assert.True(next != null && next != dead && !next.isDead);
        Assert.True(scene.sc.transform.GetChild(0).GetComponent<AstronautInputPC>().enabled);
        Assert.False(scene.ui.tips.gameObject.activeSelf);
        // Next restores normal time: timeScale 1 and fixedDeltaTime 0.02.
        Assert.Equal((1f, 0.02f), (Time.timeScale, Time.fixedDeltaTime));
        float away = Mathf.Abs(Mathf.DeltaAngle(deathAngle, next.elysiumRotation.eulerAngles.z));
        // The new astronaut appears 30 to 44 degrees from the death angle, with a 0.1 degree
        // tolerance, and 45 units from Elysium to two decimal places.
        Assert.InRange(away, 29.9f, 44.1f);
        Assert.Equal(45f, Vector2.Distance(next.transform.position, scene.sc.elysiumT.position), 2);
        scene.AssertNoExceptions();
    }

    [Theory]
    [InlineData(5, 5)]
    [InlineData(6, 10)]
    [InlineData(10, 10)]
    [InlineData(11, 15)]
    public void PenaltyGrowsWithTheDay(int day, int percent)
    {
        // Starting every resource at 1000 makes p% equal to 10p units. For example, day 11 at 15%
        // leaves 850 of each.
        SpaceScene scene = Started(day, 1000, 1000, 1000);
        scene.sc.GameOver();
        Assert.Equal((1000f - 10 * percent, 1000 - 10 * percent, 1000 - 10 * percent), (SystemStatus.status.energy, SystemStatus.status.parts, SystemStatus.status.xp));
        Assert.EndsWith(" " + percent + "%", scene.ui.gameOver.text);
    }
}
