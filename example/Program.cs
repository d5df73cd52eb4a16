/*
 * Runs the Menu scene at a fixed 1/60 s per frame and turns console commands into button clicks or
 * waits. Main routes SceneManager loads to LoadScene, which lets MenuScene.Build fill the four
 * static button fields that Click and Show read. The quitting event sets the flag that ends both
 * the frame loop in Run and the command loop.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: does the engine's part for the Menu scene (builds its objects the way Unity loads
/// them, runs frames at a fixed step) and turns typed commands into clicks on the menu's buttons.
/// </summary>
static class Program
{
    const float FrameStep = 1f / 60f;
    static Button continueButton, newGameButton, confirmButton, exitButton;
    static bool quit;

    static void Main()
    {
        SceneManager.sceneLoader = LoadScene;
        Application.quitting += () => quit = true;
        SceneManager.LoadScene("Menu");
        // One frame loads the scene, the next runs Start.
        Run(2);
        Show();
        Console.WriteLine("Commands: continue, new, confirm, exit, wait <seconds>");
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            Console.WriteLine("> " + line.Trim());
            if (words[0] == "continue") Click(continueButton);
            else if (words[0] == "new") Click(newGameButton);
            else if (words[0] == "confirm") Click(confirmButton);
            else if (words[0] == "exit") Click(exitButton);
            else if (words[0] == "wait" && words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds) && seconds >= 0f)
                Run(Mathf.CeilToInt(seconds / FrameStep));
            else { Console.WriteLine("Commands: continue, new, confirm, exit, wait <seconds>"); continue; }
            if (quit) Console.WriteLine("The application quits.");
            else Show();
        }
    }

    static void Run(int frames)
    {
        // Stops as soon as quitting has fired, so no frame runs after Quit.
        for (int i = 0; i < frames && !quit; i++) EngineLoop.Step(FrameStep);
    }

    /// <summary>Clicks as a pointer would: only a shown, usable button takes it.</summary>
    static void Click(Button button)
    {
        // button is null while no Menu scene has been built.
        if (button == null || !button.gameObject.activeInHierarchy || !button.interactable)
        {
            Console.WriteLine("That button is not shown or not usable: no click.");
            return;
        }
        button.onClick.Invoke();
        // One frame runs after the click, so the state Show prints next includes one frame of the
        // menu's reaction.
        Run(1);
    }

    static void Show()
    {
        string language = GC.main != null ? GC.main.localization.currentLanguage.ToString() : "none";
        string buttons = continueButton == null ? "no menu in this scene" :
            "Continue: " + State(continueButton) + " | New game: " + State(newGameButton) +
            " | Confirm new game: " + State(confirmButton) + " | Exit: " + State(exitButton);
        Console.WriteLine("[" + SceneManager.GetActiveScene().name + "] language: " + language + " | " + buttons);
    }

    static string State(Button b) =>
        !b.gameObject.activeInHierarchy ? "hidden" : b.interactable ? "shown, usable" : "shown, not usable";

    static void LoadScene(string name)
    {
        if (name == "Menu") MenuScene.Build(out continueButton, out newGameButton, out confirmButton, out exitButton);
        else Console.WriteLine("The " + name + " scene is not shipped: nothing is built.");
    }
}
