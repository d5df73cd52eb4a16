/*
 * Drives the Menu scene through the MenuScene helper. Each test starts with Reset, which points
 * GAME_DATA_PATH at a new temporary folder and resets the engine. A test may then write settings
 * or a save before Load builds the menu and runs its load and Start frames. M1 to M4 cover
 * settings applied on start, Continue, New Game and Exit. LocalizationTests reuses the same setup
 * for language texts.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests
{
    [Theory, InlineData(true), InlineData(false)]
    public void M1_StartAppliesTheWrittenSettingsOrTheDefaults(bool written)
    {
        string folder = MenuScene.Reset();
        var settings = new GameData { language = (int)Localization.LanguageMode.polish, effectsVolume = -5f, musicVolume = -8f };
        // The settings are written as JSON to settings.set in the folder Reset returned. Without
        // that file, the values of a new GameData are expected.
        if (written) File.WriteAllText(Path.Combine(folder, "settings.set"), JsonUtility.ToJson(settings));
        GameData expected = written ? settings : new GameData();

        MenuScene.Load();

        Assert.Equal((Localization.LanguageMode)expected.language, GC.main.localization.currentLanguage);
        // Both volumes must come back from the master mixer with the exact values expected.
        Assert.True(AC.sound.masterMixer.GetFloat("EffectsVolume", out float effects) && effects == expected.effectsVolume);
        Assert.True(AC.sound.masterMixer.GetFloat("MusicVolume", out float music) && music == expected.musicVolume);
    }

    [Theory, InlineData(true), InlineData(false)]
    public void M2_ContinueIsUsableOnlyWithASave(bool saved)
    {
        MenuScene.Reset();
        // The save written here is what makes Continue usable. Continue is shown either way; only
        // its interactable state changes.
        if (saved) PersistentData.SaveSystem(new SystemData());
        MenuScene.Load();

        Assert.True(MenuScene.continueButton.gameObject.activeInHierarchy);
        Assert.Equal(saved, MenuScene.continueButton.interactable);
        if (!saved) return;
        // Continue loads Space and keeps the save.
        MenuScene.Click(MenuScene.continueButton);
        Assert.Equal("Space", SceneManager.GetActiveScene().name);
        Assert.True(PersistentData.DoesSystemDataExists());
    }

    [Theory, InlineData(true), InlineData(false)]
    public void M3_NewGameAsksToConfirmOnlyWithASave(bool saved)
    {
        MenuScene.Reset();
        if (saved) PersistentData.SaveSystem(new SystemData());
        MenuScene.Load();

        // With a save, New Game hides its own button and stays in Menu until the confirm button is
        // clicked. Either way, the save ends up deleted and Space is loaded.
        MenuScene.Click(MenuScene.newGameButton);
        if (saved)
        {
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            Assert.False(MenuScene.newGameButton.gameObject.activeInHierarchy);
            MenuScene.Click(MenuScene.confirmButton);
        }
        Assert.False(PersistentData.DoesSystemDataExists());
        Assert.Equal("Space", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void M4_ExitQuits()
    {
        MenuScene.Reset();
        MenuScene.Load();
        bool quit = false;
        // Exit is observed through Application.quitting. The handler is removed in finally, so it
        // does not stay on the static event after this test.
        Action onQuit = () => quit = true;
        Application.quitting += onQuit;
        try { MenuScene.Click(MenuScene.exitButton); }
        finally { Application.quitting -= onQuit; }
        Assert.True(quit);
    }
}

public class LocalizationTests
{
    [Fact]
    public void SwitchingLanguageChangesTheTexts()
    {
        MenuScene.Reset();
        MenuScene.Load();
        Localization localization = GC.main.localization;
        bool told = false;
        // SetLanguage must raise onLanguageSet. The same key turns from "Day" into "Dzień".
        localization.onLanguageSet += () => told = true;

        Assert.Equal("Day", localization.GetText("DAY"));
        localization.SetLanguage((int)Localization.LanguageMode.polish);
        Assert.True(told);
        Assert.Equal(Localization.LanguageMode.polish, localization.currentLanguage);
        Assert.Equal("Dzień", localization.GetText("DAY"));
    }

    [Fact]
    public void AnUnknownKeyShowsUnknown()
    {
        MenuScene.Reset();
        MenuScene.Load();
        // A key with no entry reads as "unknown".
        Assert.Equal("unknown", GC.main.localization.GetText("NO_SUCH_KEY"));
    }
}
