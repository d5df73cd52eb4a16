/*
 * Keeps one game-control object alive across scenes, using the same first-wins singleton pattern
 * as AC. Awake loads saved settings, subscribes to scene loads and applies the saved language.
 * Start pushes the saved volumes to AC and attaches GlobalInput. Other methods load scenes, quit,
 * and create or destroy objects for callers.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using System;

public class GC : MonoBehaviour
{
    public static GC main;
    public Camera mainCamera { get; private set; }
    public Localization localization { get; private set; }

    private void Awake()
    {
        if(main == null)
        {
            main = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);

        // Runs only for the surviving instance, so the scene-loaded handler is subscribed once.
        AwakeGC();        
    }
    private void AwakeGC()
    {
        GameStatus.LoadStatus();

        SceneManager.sceneLoaded += OnSceneLoaded;

        localization = GetComponent<Localization>();
        localization.SetLanguage(GameStatus.status.language);
    }
    private void Start()
    {
        // AC.sound is assigned in AC's Awake, and in Unity every Awake in a scene runs before any
        // Start.
        AC.sound.SetEffectVolume(GameStatus.status.effectsVolume);
        AC.sound.SetMusicVolume(GameStatus.status.musicVolume);

        gameObject.AddComponent<GlobalInput>();
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Refreshed on every load, since each scene brings its own camera; AspectDistance uses
        // this reference.
        mainCamera = FindObjectOfType<Camera>();
    }

    public void Exit()
    {
        Application.Quit();
    }

    public void Restart()
    {
        SceneManager.LoadScene("Space");
    }
    public void MainMenu()
    {
        SceneManager.LoadScene("Menu");
    }

    public float AspectDistance()
    {
        // The distance from the viewport's bottom-left corner to its centre in world units, which
        // is half the visible diagonal.
        return Vector3.Distance(mainCamera.ViewportToWorldPoint(new Vector3(0f, 0f, 0f)), mainCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 0f)));
    }

    public GameObject CreatePrefab(GameObject prefab)
    {
        return Instantiate(prefab);
    }
    public void DestroyObject(GameObject obj, float time = 1f)
    {
        Destroy(obj, time);
    }
}
