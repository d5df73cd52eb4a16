/*
 * Drives the main menu. Continue is enabled only when saved system data exists. Starting a new
 * game over existing data first asks for confirmation, then deletes the data. Starting a game runs
 * a one-second fade to black alongside an asynchronous load of the Space scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

public class Menu : MonoBehaviour {
    public Button continueButton, newGameButton, confirmNewGameButton;
    public Image fadeInImage;
    public GameObject menuBackground;
    AsyncOperation asyncLevel;

    public void Start() {
        continueButton.interactable = PersistentData.DoesSystemDataExists();
        newGameButton.gameObject.SetActive(true);
        confirmNewGameButton.gameObject.SetActive(false);
    }

    public void Exit() {
         GC.main.Exit();
    }

    public void Game() {
        StartCoroutine(LoadFirstScene());
        // The two coroutines run together, and the scene load does not wait for the fade to
        // finish.
        StartCoroutine(LoadAsync());
    }

    public void NewGame() {
        // With no save to lose, a new game starts at once without the confirmation step.
        if (!PersistentData.DoesSystemDataExists()) {
            Game();
            return;
        }
        newGameButton.gameObject.SetActive(false);
        confirmNewGameButton.gameObject.SetActive(true);
    }

    public void ConfirmNewGame() {
        PersistentData.DeleteSystemData();
        Game();
    }

    static IEnumerator LoadAsync() {
        AsyncOperation asyncLevel = SceneManager.LoadSceneAsync("Space");
        // With activation allowed, the scene switches as soon as loading completes.
        asyncLevel.allowSceneActivation = true;
        yield return null;
    }

    IEnumerator LoadFirstScene() {
        fadeInImage.enabled = true;
        fadeInImage.color = new Color(0, 0, 0, 0);
        float timer = 0;
        float duration = 1;
        while (timer < duration) {
            // Unscaled time keeps the fade running even when Time.timeScale is zero.
            timer += Time.unscaledDeltaTime;
            // Alpha rises linearly: half a second in, the overlay is 50 percent black.
            fadeInImage.color = new Color(0, 0, 0, timer/duration);
            yield return null;
        }
        menuBackground.gameObject.SetActive(false);
    }
}
