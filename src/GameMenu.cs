/*
 * Runs the pause menu. TurnMenu freezes time, disables input and shows the about panel. Resume,
 * MainMenu and Exit all save settings and start HideMenu, which restores time and input after a
 * short real-time wait. Each options page switches on one of five sub-panels and fills its
 * controls from GameStatus.status, while the setter methods write changed values back into that
 * shared status and apply them to the engine at once. Settings reach disk only through
 * SaveSettings on resume. GraphicsOptions must run before Resolution, because it caches the
 * resolution list that the dropdown indices point into.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class GameMenu : MonoBehaviour
{
    /// <summary>
    /// Shared across instances; set when the menu opens, and cleared by HideMenu after its wait or
    /// at once by MainMenu.
    /// </summary>
    public static bool isPause;
    public Scrollbar scrollbar;

    [Header("Options")]
    public GameObject optionsPanel;
    public GameObject gamePanel;
    public GameObject graphicsPanel;
    public GameObject soundPanel;
    public GameObject controlPanel;
    public GameObject creditsPanel;

    [Header("Game")]
    public TMP_Dropdown languageDropdown;
    public Toggle notificationsToggle;
    public Toggle damageInfoToggle;
    public Toggle resourcesToggle;
    public Toggle bloodToggle;
    public Toggle slowMotionToggle;
    public Toggle buildPauseToggle;

    [Header("Graphics Elements")]
    public TMP_Dropdown resolutionDropdown;
    private Resolution[] resolutions;
    public Toggle fullscreenToggle;
    public TMP_Dropdown frameRateDropdown;
    public Toggle vSyncToggle;

    [Header("Audio")]
    public Slider musicSlider;
    public Slider effectSlider;

    [Header("About")]
    public TextMeshProUGUI aboutText;
    public GameObject aboutPanel;

    public void Start()
    {
        // The true argument includes buttons on inactive sub-panels, so every button in the
        // hierarchy gets a hover sound at startup, not only those visible now.
        List<Button> buttons = new List<Button>(transform.GetComponentsInChildren<Button>(true));
        foreach(var item in buttons)
        {
            EventTrigger trigger = item.gameObject.AddComponent<EventTrigger>();
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerEnter;
            entry.callback.AddListener((i) => UI_Sound());
            trigger.triggers.Add(entry);
        }
    }

    public void TurnMenu()
    {
        // Acts as a toggle: it opens the menu when the menu object is inactive, and otherwise
        // resumes.
        if (!gameObject.activeSelf)
        {
            SC.System.DisableAllInput();
            // A zero time scale stops scaled time and physics steps; HideMenu later restores scale
            // 1 and a 0.02 s fixed step.
            Time.timeScale = 0;
            Time.fixedDeltaTime = 0.0f;
            isPause = true;
            SC.System.elysium.architecture.TurnOFF_UI();
            gameObject.SetActive(true);
            // The menu always opens on the about page with the version text, not on the options
            // pages.
            aboutPanel.SetActive(true);
            optionsPanel.SetActive(false);
            ResumeContent();
        }
        else
        {
            Resume();
        }
    }

    private void ResumeContent()
    {
        aboutText.text = "INFINITE ABYSS VER. " + 0.93f.ToString();
    }

    private void UI_Sound()
    {
        AC.sound.Play(SC.System.mainCameraT.position, "UIClick", 0.5f);
    }

    public void Resume()
    {
        // Settings are saved on every close path, since MainMenu and Exit route through here too.
        SaveSettings();
        // Drops any velocity the controlled body held when the pause began.
        SC.System.controledObject.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        StartCoroutine(HideMenu());
    }
    public void Options()
    {
        aboutPanel.SetActive(false);
        optionsPanel.SetActive(true);
        GameOptions();
    }
    public void MainMenu()
    {
        Resume();
        // The scene goes before HideMenu's wait ends, so the static pause flag is cleared here.
        isPause = false;
        GC.main.MainMenu();
    }
    public void Exit()
    {
        Resume();
        GC.main.Exit();
    }
    public void GameOptions()
    {
        gamePanel.SetActive(true);
        graphicsPanel.SetActive(false);
        soundPanel.SetActive(false);
        controlPanel.SetActive(false);
        creditsPanel.SetActive(false);

        // Controls are refilled from the shared status each time the page opens, so they show the
        // current values.
        languageDropdown.value = GameStatus.status.language;
        notificationsToggle.isOn = GameStatus.status.enableNotifications;
        damageInfoToggle.isOn = GameStatus.status.enableDamageInfo;
        resourcesToggle.isOn = GameStatus.status.enableResourcesInfo;
        bloodToggle.isOn = GameStatus.status.enableBlood;
        slowMotionToggle.isOn = GameStatus.status.enableSlowMotion;
        buildPauseToggle.isOn = GameStatus.status.enableBuildPause;

        // Rebuilds the canvas layout now, in the same frame the panels were switched.
        Canvas.ForceUpdateCanvases();
    }
    public void GraphicsOptions()
    {
        gamePanel.SetActive(false);
        graphicsPanel.SetActive(true);
        soundPanel.SetActive(false);
        controlPanel.SetActive(false);
        creditsPanel.SetActive(false);

        fullscreenToggle.isOn = GameStatus.status.fullscreen;

        // Cached for Resolution, which indexes into this array with the dropdown index; the
        // dropdown options are built in the same order.
        resolutions = Screen.resolutions;
        resolutionDropdown.ClearOptions();
        resolutionDropdown.RefreshShownValue();
        List<string> options = new List<string>();
        options.Clear();

        // -1 marks no match, in which case the dropdown keeps its current value. Matching ignores
        // refresh rate, so when several rates exist at the current size, the last one listed is
        // selected.
        int currentResolutionIndex = -1;
        int i = 0;
        foreach (var item in resolutions)
        {
            string option = item.width + " x " + item.height + " " + item.refreshRate + " Hz";
            options.Add(option);
            if (item.width == Screen.width && item.height == Screen.height)
            {
                currentResolutionIndex = i;
            }
            i++;
        }
        resolutionDropdown.AddOptions(options);
        if (currentResolutionIndex != -1)
        {
            resolutionDropdown.value = currentResolutionIndex;
        }
        resolutionDropdown.RefreshShownValue();

        // Inverse of FrameRate's mapping: 30, 60, 90 and 300 map to items 0 to 3. Any other stored
        // limit leaves the dropdown value unchanged.
        switch (GameStatus.status.fpsLimit)
        {
            case 300:
                frameRateDropdown.value = 3;
                break;
            case 30:
                frameRateDropdown.value = 0;
                break;
            case 60:
                frameRateDropdown.value = 1;
                break;
            case 90:
                frameRateDropdown.value = 2;
                break;
        }
        frameRateDropdown.RefreshShownValue();

        // Any nonzero vSync count shows as on; VSync only ever writes 0 or 1.
        vSyncToggle.isOn = GameStatus.status.vSyncCount == 0 ? false : true;
        Canvas.ForceUpdateCanvases();
    }
    public void SoundOptions()
    {
        gamePanel.SetActive(false);
        graphicsPanel.SetActive(false);
        soundPanel.SetActive(true);
        controlPanel.SetActive(false);
        creditsPanel.SetActive(false);
        effectSlider.value = GameStatus.status.effectsVolume;
        musicSlider.value = GameStatus.status.musicVolume;
    }
    public void ControlOptions()
    {
        gamePanel.SetActive(false);
        graphicsPanel.SetActive(false);
        soundPanel.SetActive(false);
        controlPanel.SetActive(true);
        creditsPanel.SetActive(false);

        // Resets the scrollbar to its value-1 end each time the controls page opens.
        scrollbar.value = 1;
        Canvas.ForceUpdateCanvases();
    }
    public void Credits()
    {
        gamePanel.SetActive(false);
        graphicsPanel.SetActive(false);
        soundPanel.SetActive(false);
        controlPanel.SetActive(false);
        creditsPanel.SetActive(true);
    }

    private void SaveSettings()
    {
        GameStatus.SaveStatus();
    }

    public void Fullscreen(bool on)
    {
        GameStatus.status.fullscreen = on;
        // On maps to a maximized window rather than exclusive fullscreen; off gives a normal
        // window.
        Screen.fullScreenMode = GameStatus.status.fullscreen ? FullScreenMode.MaximizedWindow : FullScreenMode.Windowed;
    }
    public void Resolution(int resolutionIndex)
    {
        // Needs GraphicsOptions to have run, since resolutions is filled only there; the index
        // must also lie within that array.
        Resolution resolution = resolutions[resolutionIndex];
        GameStatus.status.resolutionX = resolution.width;
        GameStatus.status.resolutionY = resolution.height;
        GameStatus.status.resolutionRefreshRate = resolution.refreshRate;
        // Keeps the current fullscreen state and applies the chosen size and refresh rate
        // together.
        Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen, resolutions[resolutionIndex].refreshRate);
    }
    public void FrameRate(int value)
    {
        int limit;
        // Dropdown items 0 to 3 give 30, 60, 90 and 300 fps; any other index also gives 300.
        switch (value)
        {
            case 0:
                limit = 30;
                break;
            case 1:
                limit = 60;
                break;
            case 2:
                limit = 90;
                break;
            case 3:
                limit = 300;
                break;
            default:
                limit = 300;
                break;
        }

        GameStatus.status.fpsLimit = limit;
        Application.targetFrameRate = limit;
    }
    public void VSync(bool on)
    {
        // Stores 1 for on, which makes vertical sync wait one blank per frame, and 0 for off.
        GameStatus.status.vSyncCount = on ? 1 : 0;
        QualitySettings.vSyncCount = GameStatus.status.vSyncCount;
    }

    public void SetEffectVolume(float value)
    {
        GameStatus.status.effectsVolume = value;
        AC.sound.SetEffectVolume(value);
    }

    public void SetMusicVolume(float value)
    {
        GameStatus.status.musicVolume = value;
        AC.sound.SetMusicVolume(value);
    }

    public void Language(int index)
    {
        GameStatus.status.language = index;
        GC.main.localization.SetLanguage(index);
    }

    public void Notifications(bool on)
    {
        GameStatus.status.enableNotifications = on;
    } 
    public void DamageInfo(bool on)
    {
        GameStatus.status.enableDamageInfo = on;
    } 
    public void ResourceInfo(bool on)
    {
        GameStatus.status.enableResourcesInfo = on;
    } 
    public void Blood(bool on)
    {
        GameStatus.status.enableBlood = on;
    }   
    public void SlowMotion(bool on)
    {
        GameStatus.status.enableSlowMotion = on;
    } 
    public void BuildPause(bool on)
    {
        GameStatus.status.enableBuildPause = on;
    }

    IEnumerator HideMenu()
    {
        // Time is restored before the wait. WaitForSecondsRealtime counts unscaled time, so the
        // 0.1 s passes whatever the time scale is.
        Time.timeScale = 1;
        Time.fixedDeltaTime = 0.02f;
        yield return new WaitForSecondsRealtime(0.1f);
        // The pause flag and input come back only after the delay. Then every sub-panel and the
        // menu itself are hidden, so the next open starts from a clean state.
        isPause = false;
        SC.System.TurnInput();
        gamePanel.SetActive(false);
        graphicsPanel.SetActive(false);
        soundPanel.SetActive(false);
        controlPanel.SetActive(false);
        creditsPanel.SetActive(false);
        gameObject.SetActive(false);
    }
}
