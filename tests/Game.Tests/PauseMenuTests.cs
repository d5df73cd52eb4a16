/*
 * Covers the in-game pause menu. Escape opens it, which stops time and disables the astronaut
 * input. Escape closes it again, which restores timeScale 1 and fixedDeltaTime 0.02 and writes
 * what its controls set to settings.set. A second SpaceScene started on the same data path must
 * read those settings back and apply them. The other tests check three more things: Exit and
 * MainMenu save the game, a pause or build pause that overlaps a slow-motion effect still ends in
 * normal time, and leaving for the menu clears the static resource event.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>S13: Escape opens and closes the pause menu; what its controls set is saved to
/// settings.set and comes back on the next start.</summary>
public class PauseMenuTests
{
    [Fact]
    public void SettingsSetInThePauseMenuComeBackOnTheNextStart()
    {
        SpaceScene scene = new SpaceScene().Space();
        scene.Frames(2);
        // The AstronautInputPC on the first child is the input that the pause turns off.
        var input = scene.sc.transform.GetChild(0).GetComponent<AstronautInputPC>();
        scene.Key(KeyCode.Escape);
        GameMenu menu = scene.menu;
        // The menu opens on the about panel with the options panel hidden.
        Assert.True(menu.gameObject.activeSelf && menu.aboutPanel.activeSelf && !menu.optionsPanel.activeSelf);
        Assert.True(GameMenu.isPause && !input.enabled);
        Assert.Equal((0f, 0f), (Time.timeScale, Time.fixedDeltaTime));

        SpaceScene.Click(menu, "Options");
        // The defaults are notifications on and build pause off.
        Assert.True(menu.gamePanel.activeSelf && menu.notificationsToggle.isOn && !menu.buildPauseToggle.isOn);
        // Language index 1 is read back later as polish.
        menu.languageDropdown.value = 1;
        menu.notificationsToggle.isOn = false;
        menu.damageInfoToggle.isOn = false;
        menu.resourcesToggle.isOn = false;
        menu.bloodToggle.isOn = false;
        menu.slowMotionToggle.isOn = false;
        menu.buildPauseToggle.isOn = true;
        SpaceScene.Click(menu, "Graphics");
        // The frame-rate dropdown starts at 1. Setting it to 2 later reads back as an fpsLimit of
        // 90, and resolution index 0 reads back as 1280x720.
        Assert.Equal(1, menu.frameRateDropdown.value);
        menu.resolutionDropdown.value = 0;
        menu.fullscreenToggle.isOn = false;
        menu.frameRateDropdown.value = 2;
        menu.vSyncToggle.isOn = true;
        SpaceScene.Click(menu, "Sound");
        Assert.Equal(-30f, menu.musicSlider.value);
        menu.musicSlider.value = -12;
        menu.effectSlider.value = -6;
        // While the menu is open, no game save exists at GetGameDataPath.
        Assert.False(File.Exists(PersistentData.GetGameDataPath()));

        scene.Key(KeyCode.Escape);
        // settings.set exists right after the closing Escape, before any further frame is run.
        Assert.True(File.Exists(Path.Combine(scene.dataPath, "settings.set")));
        scene.Frames(5);
        Assert.False(menu.gameObject.activeSelf || GameMenu.isPause);
        Assert.True(input.enabled);
        Assert.Equal((1f, 0.02f), (Time.timeScale, Time.fixedDeltaTime));
        scene.AssertNoExceptions();

        // Screen, frame-rate and vSync values are overwritten before the restart. The asserts
        // below can then pass only if the new scene applies the saved settings.
        Screen.SetResolution(1920, 1080, true, 60);
        Application.targetFrameRate = QualitySettings.vSyncCount = 0;
        SpaceScene next = new SpaceScene(scene.dataPath).Space();
        next.Frames(1);
        GameData s = GameStatus.status;
        Assert.Equal((1, false, false, false, false, false, true), (s.language, s.enableNotifications, s.enableDamageInfo, s.enableResourcesInfo, s.enableBlood, s.enableSlowMotion, s.enableBuildPause));
        Assert.Equal((false, 1280, 720, 90, 1, -12f, -6f), (s.fullscreen, s.resolutionX, s.resolutionY, s.fpsLimit, s.vSyncCount, s.musicVolume, s.effectsVolume));
        Assert.Equal((1280, 720, false, 90, 1), (Screen.width, Screen.height, Screen.fullScreen, Application.targetFrameRate, QualitySettings.vSyncCount));
        Assert.Equal(Localization.LanguageMode.polish, GC.main.localization.currentLanguage);
        AC.sound.masterMixer.GetFloat("MusicVolume", out float music);
        AC.sound.masterMixer.GetFloat("EffectsVolume", out float effects);
        Assert.Equal((-12f, -6f), (music, effects));
    }

    [Fact]
    public void MainMenuAndExitResumeAndSave()
    {
        SpaceScene scene = new SpaceScene().Space();
        scene.Frames(2);
        bool quit = false;
        System.Action onQuit = () => quit = true;
        // Exit must raise quitting and write the game save.
        Application.quitting += onQuit;
        scene.Key(KeyCode.Escape);
        SpaceScene.Click(scene.menu, "Exit");
        Application.quitting -= onQuit;
        Assert.True(quit && File.Exists(PersistentData.GetGameDataPath()));

        // The save is deleted so that the later check proves MainMenu writes it again.
        File.Delete(PersistentData.GetGameDataPath());
        scene.Frames(10);
        scene.Key(KeyCode.Escape);
        Assert.True(scene.menu.gameObject.activeSelf && GameMenu.isPause);
        SpaceScene.Click(scene.menu, "MainMenu");
        scene.Frames(1);
        Assert.Equal("Menu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.True(File.Exists(PersistentData.GetGameDataPath()));
        // GC.main survives the return to Menu, while SC.System is gone. The pause flag and
        // timeScale are back to normal.
        Assert.True(GC.main != null && SC.System == null);
        Assert.False(GameMenu.isPause);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void SlowMotionEndingLeavesThePauseAndTheBuildPauseStopped()
    {
        var scene = new SpaceScene().Space().Buildings();
        scene.Seconds(2.5f);
        scene.BuildAt(10, 0);
        LaboratoryMenu laboratory = (LaboratoryMenu)scene.BuildAt(12, 3).menu;
        // Both options are turned on, so slow motion overlaps first the pause menu and then the
        // laboratory's build pause.
        GameStatus.status.enableSlowMotion = GameStatus.status.enableBuildPause = true;

        // An alien killed by the player slows time for 1.5 s; the pause menu opens meanwhile.
        scene.sc.SlowDown(1.5f, 0.03f, 0.1f);
        scene.Seconds(0.5f);
        // Half a second in, timeScale reads 0.1 from the SlowDown call.
        Assert.Equal(0.1f, Time.timeScale);
        scene.Key(KeyCode.Escape);
        // The 1.5 s slow-down would run out during these 2 s, yet time stays stopped while paused.
        scene.Seconds(2f);
        Assert.True(GameMenu.isPause && scene.menu.gameObject.activeSelf);
        Assert.Equal((0f, 0f), (Time.timeScale, Time.fixedDeltaTime));
        scene.Key(KeyCode.Escape);
        // After the pause menu closes, time is back at full speed rather than slowed.
        scene.Frames(10);
        Assert.Equal((1f, 0.02f), (Time.timeScale, Time.fixedDeltaTime));

        // The same with the laboratory's build pause.
        scene.sc.SlowDown(1.5f, 0.03f, 0.1f);
        scene.Seconds(0.5f);
        // Opening the laboratory with build pause enabled sets isBuildPause, and time stays
        // stopped.
        scene.ClickBuildingDialog(3, 2);
        Assert.True(laboratory.mainWindow.gameObject.activeSelf && scene.sc.isBuildPause);
        scene.Seconds(2f);
        Assert.Equal((0f, 0f), (Time.timeScale, Time.fixedDeltaTime));
        // Leaving the laboratory alone restores normal time.
        laboratory.OnPlayerExited();
        Assert.Equal((1f, 0.02f), (Time.timeScale, Time.fixedDeltaTime));
        scene.AssertNoExceptions();
    }

    [Fact]
    public void MainMenuLeavesNoHandlerOfTheClosedSceneOnTheStaticEvents()
    {
        SpaceScene scene = new SpaceScene().Space().Buildings();
        scene.Seconds(2.5f);
        // The slot menu is entered and buildings are put on slots 10 to 13, so the building and
        // slot menus are live when the scene closes.
        scene.ui.buildingSlotMenu.OnPlayerEntered(scene.sc.elysium.architecture.GetSlot(11));
        scene.Frames(1);
        scene.BuildAt(10, 0);
        // Building type b goes on slot 10 + b, which covers slots 11, 12 and 13.
        for (int b = 1; b <= 3; b++) scene.BuildAt(10 + b, b);
        scene.Frames(2);
        scene.Key(KeyCode.Escape);
        SpaceScene.Click(scene.menu, "MainMenu");
        scene.Frames(1);
        Assert.Equal("Menu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        // The menus are gone with the scene; a handler left on the static event would call into
        // them on every later resource change.
        Assert.Null(typeof(SystemStatus).GetField("onUpdateResources", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null));
        scene.AssertNoExceptions();
    }
}
