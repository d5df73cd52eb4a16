using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The Menu scene's persistent object and menu, built as a loaded scene is.</summary>
static class MenuScene
{
    public static Button continueButton, newGameButton, confirmButton, exitButton;

    /// <summary>A fresh engine and an empty data folder; returns the folder.</summary>
    public static string Reset()
    {
        string folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", folder);
        EngineLoop.Reset();
        return Application.persistentDataPath;
    }

    /// <summary>Loads Menu and runs the load frame and the Start frame.</summary>
    public static void Load()
    {
        SceneManager.sceneLoader = name => { if (name == "Menu") Build(); };
        SceneManager.LoadScene("Menu");
        EngineLoop.Step(0.02f);
        EngineLoop.Step(0.02f);
    }

    /// <summary>Clicks a shown, usable button and runs a frame.</summary>
    public static void Click(Button button)
    {
        Assert.True(button.gameObject.activeInHierarchy && button.interactable, button.name + " takes clicks");
        button.onClick.Invoke();
        EngineLoop.Step(0.02f);
    }

    static void Build()
    {
        SpaceScene.Persistent();
        var menuObject = new GameObject("Menu");
        menuObject.SetActive(false);
        Menu menu = menuObject.AddComponent<Menu>();
        menu.continueButton = continueButton = Button(menuObject, menu.Game);
        menu.newGameButton = newGameButton = Button(menuObject, menu.NewGame);
        menu.confirmNewGameButton = confirmButton = Button(menuObject, menu.ConfirmNewGame);
        exitButton = Button(menuObject, menu.Exit);
        menu.fadeInImage = menuObject.AddComponent<Image>();
        menu.menuBackground = new GameObject("MenuBackground");
        menu.menuBackground.transform.SetParent(menuObject.transform);

        menuObject.SetActive(true);
    }

    static Button Button(GameObject parent, UnityEngine.Events.UnityAction onClick)
    {
        var go = new GameObject(onClick.Method.Name);
        go.transform.SetParent(parent.transform);
        Button button = go.AddComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }
}
