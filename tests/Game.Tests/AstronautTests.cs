/*
 * Drives the controlled astronaut of a SpaceScene only through simulated input: axes, keys, mouse
 * buttons and mouse position. After each input the test advances frames or seconds and asserts on
 * the animation state, velocity, fuel, weapon mode, time scale, health and the HUD. Each test
 * builds its own scene. Some tests write unlock flags into the shared static SystemStatus.status
 * before acting. Every test ends with AssertNoExceptions, so an error raised during the simulated
 * frames fails it even when the other assertions pass.
 */
using GeneralNameSpace;
using UnityEngine;
using Xunit;

/// <summary>S2: the astronaut, driven by its keys through AstronautInputPC.</summary>
public class AstronautTests
{
    /// <summary>
    /// Builds a scene with space and vehicles and lets 1.5 simulated seconds pass. It then marks
    /// the controlled astronaut grounded, so every test starts from a standing astronaut. The
    /// astronaut goes out through the out parameter because the scene is the return value.
    /// </summary>
    static SpaceScene Begin(out Astronaut a)
    {
        var s = new SpaceScene().Space().Vehicles();
        s.Seconds(1.5f);
        a = s.ControlledAstronaut;
        SpaceScene.SetGrounded(a);
        return s;
    }

    /// <summary>
    /// Reads the Rigidbody2D velocity of the component's game object; it serves for the astronaut,
    /// boxes and missiles alike.
    /// </summary>
    static Vector2 Velocity(Component c) => c.GetComponent<Rigidbody2D>().velocity;

    /// <summary>
    /// Projects a world point, offset from the astronaut's current position, through the main
    /// camera and stores it as the mouse position. An offset of (-10, 0) therefore aims ten units
    /// to the astronaut's left wherever it stands.
    /// </summary>
    static void Aim(SpaceScene s, Vector3 offset) => Input.mousePosition = s.sc.mainCamera.WorldToScreenPoint(s.ControlledAstronaut.transform.position + offset);

    [Fact]
    public void AstronautWalksFliesAimsAndFires()
    {
        var s = Begin(out Astronaut a);

        // Holding the horizontal axis at 1 for ten frames must switch the animation to Moving,
        // turn the astronaut right and give it a positive x velocity.
        Input.SetAxis("Horizontal", 1);
        s.Frames(10);
        Assert.Equal(AnimState.Moving, a.activeAnim);
        Assert.True(a.isRight && Velocity(a).x > 0, "walks right");

        Input.SetAxis("Horizontal", 0);
        Input.SetAxis("Vertical", 1);
        // The vertical velocity is sampled before the jetpack frames, so the check measures the
        // rise caused by the vertical axis alone.
        float before = Velocity(a).y;
        s.Frames(10);
        Assert.True(Velocity(a).y > before, "the jetpack lifts");
        Assert.True(a.GetPercentFuel() < 1, "and burns fuel");
        // Fuel use reaches the HUD as the energy bar's fill amount dropping below full.
        Assert.True(s.ui.astronautStatus.energyValue.fillAmount < 1, "the HUD shows it");

        Input.SetAxis("Vertical", 0);
        // Aiming to the left while the right button is held must flip the astronaut (isRight
        // false) and enable the LineRenderer found under the weapon's parent.
        Aim(s, new Vector3(-10, 0));
        Input.SetMouseButton(1, true);
        s.Frames(2);
        Assert.False(a.isRight);
        Assert.True(a.weapon.transform.parent.GetComponentInChildren<LineRenderer>().enabled, "the laser sight shows");
        // The left button is held for exactly one frame and then released. The fired LaserMissile
        // is then looked up under spaceT and must be moving.
        Input.SetMouseButton(0, true);
        s.Frames(1);
        Input.SetMouseButton(0, false);
        s.Frames(2);
        LaserMissile shot = s.sc.spaceT.GetComponentInChildren<LaserMissile>();
        Assert.NotNull(shot);
        Assert.True(Velocity(shot).magnitude > 0);
        s.AssertNoExceptions();
    }

    /// <summary>
    /// Each key selects a gun before one trigger press: Alpha1 yields one missile, Alpha2 and
    /// Alpha3 yield three each.
    /// </summary>
    [Theory]
    [InlineData(KeyCode.Alpha1, 1)]
    [InlineData(KeyCode.Alpha2, 3)]
    [InlineData(KeyCode.Alpha3, 3)]
    public void EachGunFiresItsVolley(KeyCode key, int missiles)
    {
        var s = Begin(out Astronaut a);
        // Both locked guns are unlocked first, so the key tap is not ignored for a locked gun.
        SystemStatus.status.isCarabineUnlocked = SystemStatus.status.isShotgunUnlocked = true;
        s.KeyTap(key);
        s.Seconds(1);
        Aim(s, new Vector3(10, 0));
        Input.SetMouseButton(1, true);
        s.Frames(2);
        Input.SetMouseButton(0, true);
        s.Frames(1);
        Input.SetMouseButton(0, false);
        // Thirty frames after the release allow the whole volley to appear before the
        // LaserMissiles under spaceT are counted.
        s.Frames(30);
        Assert.Equal(missiles, s.sc.spaceT.GetComponentsInChildren<LaserMissile>().Length);
        s.AssertNoExceptions();
    }

    [Fact]
    public void ModesSwitchByKeysAndWheelSkippingLockedGuns()
    {
        var s = Begin(out Astronaut a);
        // One wheel notch: a single frame with the scroll axis at turn, then the axis goes back to
        // 0 for two frames. A positive turn steps forward through the modes, a negative one
        // backward.
        void Wheel(float turn) { Input.SetAxis("Mouse ScrollWheel", turn); s.Frames(1); Input.SetAxis("Mouse ScrollWheel", 0); s.Frames(2); }

        // The scene starts in Pistol. Alpha2 leaves the mode there while the carabine is locked,
        // and the HUD mode entry at index 1 stays disabled.
        s.KeyTap(KeyCode.Alpha2);
        Assert.Equal(AstronautMode.Pistol, a.mode);
        Assert.False(s.ui.astronautStatus.modeElement[1].enabled);
        s.KeyTap(KeyCode.Q);
        Assert.Equal(AstronautMode.Hammer, a.mode);
        // Hammer mode carries no weapon at all.
        Assert.Null(a.weapon);
        Wheel(1);
        Assert.Equal(AstronautMode.Pistol, a.mode);

        SystemStatus.status.isShotgunUnlocked = true;
        // With the shotgun unlocked but the carabine still locked, one forward notch from Pistol
        // skips to Shotgun. The traced order is Hammer, Pistol, Carabine, Shotgun.
        Wheel(1);
        Assert.Equal(AstronautMode.Shotgun, a.mode);
        // Alpha2 again has no effect, now leaving Shotgun in place, because the carabine is still
        // locked.
        s.KeyTap(KeyCode.Alpha2);
        Assert.Equal(AstronautMode.Shotgun, a.mode);
        // Going backward from Shotgun skips the locked carabine to Pistol, then reaches Hammer.
        Wheel(-1);
        Assert.Equal(AstronautMode.Pistol, a.mode);
        Wheel(-1);
        Assert.Equal(AstronautMode.Hammer, a.mode);
        s.AssertNoExceptions();
    }

    [Fact]
    public void SlowMotionBurnsFuelAndLocksOnAnEmptyTankUntilItRefills()
    {
        var s = Begin(out Astronaut a);
        // The astronaut is made airborne before LeftShift is held, so slow motion is exercised in
        // flight while moving right.
        SpaceScene.SetGrounded(a, false);
        Input.SetAxis("Horizontal", 1);
        Input.SetKey(KeyCode.LeftShift, true);
        s.Frames(5);
        // Five frames with shift held drop the time scale to 0.2.
        Assert.Equal(0.2f, Time.timeScale);
        Assert.True(a.isSlowMotion);

        // Two hundred more frames empty the tank; with fuel at 0 the time scale returns to 1
        // although shift is still held.
        s.Frames(200);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0f, a.GetPercentFuel());
        // Releasing the horizontal axis lets the tank refill over 30 frames. Slow motion stays off
        // during that time even with shift still down.
        Input.SetAxis("Horizontal", 0);
        s.Frames(30);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(a.GetPercentFuel() > 0, "idling refills the tank");
        // Twenty frames later, with shift still held, slow motion is back at 0.2.
        s.Frames(20);
        Assert.Equal(0.2f, Time.timeScale);

        // Releasing shift restores normal time within two frames.
        Input.SetKey(KeyCode.LeftShift, false);
        s.Frames(2);
        Assert.Equal(1f, Time.timeScale);
        s.AssertNoExceptions();
    }

    [Fact]
    public void AstronautPushesAndKicksTheBoxInFront()
    {
        var s = Begin(out Astronaut a);
        // The box is spawned 0.4 units to the astronaut's right and grounded. One frame passes
        // before walking starts.
        Box box = (Box)s.spawner.Create(SpaceType.EnergyBox, a.transform.position + new Vector3(0.4f, 0));
        SpaceScene.SetGrounded(box);
        s.Frames(1);

        Input.SetAxis("Horizontal", 1);
        s.Frames(2);
        // MeetAstronaut is called once the astronaut is walking into the box. Two frames later the
        // astronaut must be Pushing and the box moving.
        s.MeetAstronaut(box);
        s.Frames(2);
        Assert.Equal(AnimState.Pushing, a.activeAnim);
        Assert.NotEqual(Vector2.zero, Velocity(box));

        Input.SetAxis("Horizontal", 0);
        s.Frames(2);
        // The box is stopped and the animator forced to Idle. Any upward box velocity after the F
        // tap can then only come from the kick.
        box.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        a.GetComponent<Animator>().Play("Idle");
        s.KeyTap(KeyCode.F, 20);
        Assert.True(Velocity(box).y > 0, "the kick throws the box up");
        s.AssertNoExceptions();
    }

    [Fact]
    public void AstronautIsSparedWhileSpawningThenHurtThenKilled()
    {
        // This scene has no vehicles and runs only five frames, so the astronaut is still within
        // its spawn period when first hit.
        var s = new SpaceScene().Space();
        s.Frames(5);
        Astronaut a = s.ControlledAstronaut;
        SpaceBody torso = a.GetComponentInChildren<SpaceBody>();
        // Sends damage straight to the astronaut's SpaceBody with no source object or weapon.
        void Hit(float damage) => torso.GetDamage(new SpaceDamage(null, null, torso.transform.position, damage, 0, Vector2.zero));

        // A hit during spawning leaves health at full.
        Hit(30);
        Assert.Equal(a.fullHealth, a.health);

        // After three seconds the same 30 damage counts: health lands near 70, and the HUD health
        // bar's fill matches GetPercentHealth.
        s.Seconds(3);
        Hit(30);
        Assert.InRange(a.health, 69f, 71f);
        Assert.Equal(a.GetPercentHealth(), s.ui.astronautStatus.healthValue.fillAmount);

        // Eighty more damage exceeds the roughly 70 left. Within five frames the astronaut is
        // dead, AstronautInputPC is disabled and the game-over image is fully opaque.
        Hit(80);
        s.Frames(5);
        Assert.True(a.isDead);
        Assert.False(s.sc.GetComponentInChildren<AstronautInputPC>().enabled);
        Assert.Equal(1f, s.ui.gameOver.color.a);
        s.AssertNoExceptions();
    }

    /// <summary>At a frame rate below the physics rate one wheel notch is followed by several
    /// physics steps in one frame; it still turns one mode on.</summary>
    [Fact]
    public void OneWheelNotchTurnsOneModeWhenAFrameHoldsSeveralPhysicsSteps()
    {
        var s = Begin(out Astronaut a);
        // Only the carabine is unlocked here, so one forward notch from Pistol must land on
        // Carabine.
        SystemStatus.status.isCarabineUnlocked = true;
        Assert.Equal(AstronautMode.Pistol, a.mode);

        Input.SetAxis("Mouse ScrollWheel", 1);
        s.Frames(1);
        Input.SetAxis("Mouse ScrollWheel", 0);
        // The notch is read in the first frame. The second frame runs with a 0.04 s step and must
        // not apply it again, so the mode moves exactly one step.
        s.Frames(1, 0.04f);
        Assert.Equal(AstronautMode.Carabine, a.mode);
        s.AssertNoExceptions();
    }
}
