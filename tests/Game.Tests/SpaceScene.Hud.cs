/*
 * Builds the remaining HUD under the UI root, wiring each button, toggle, dropdown and slider to
 * the handler an inspector would give it. Space() calls Hud after ObjectInfo has been made,
 * because Hud adds a listener to that panel's input field. Panels begin inactive as they would in
 * a loaded scene. Click, Key and the small Btn, HoverBtn and Tgl builders let tests drive the same
 * controls.
 */
using Assets;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>The rest of the HUD: the game-over tips, the pause menu, the prompt, the machine and
/// robot dialogs, the object info's name field and the floating resource and damage texts, wired
/// as the inspector would.</summary>
public partial class SpaceScene
{
    /// <summary>
    /// The same object as ui.gameMenu, kept here so tests can reach it directly.
    /// </summary>
    public GameMenu menu;

    void Hud(Transform root)
    {
        ui.tips = Child<Tips>(root, "Tips", t =>
        {
            t.tip = Child<TextMeshProUGUI>(t.transform, "Tip");
            t.tipImage = Child<Image>(t.transform, "TipImage");
            // One sprite for each tip, named Tip0, Tip1 and so on, so the length always follows
            // Tips.tipsCount.
            t.tipsImages = new Sprite[Tips.tipsCount];
            for (int i = 0; i < t.tipsImages.Length; i++) t.tipsImages[i] = new Sprite { name = "Tip" + i };
            Btn(t.transform, "Next", ui.NextGame);
            t.gameObject.SetActive(false);
        });
        ui.prompt = Child<Prompt>(root, "Prompt", p =>
        {
            // The prompt's buttons and texts are created only as named children; no field is
            // assigned here.
            Child<Button>(p.transform, "Yes");
            Child<Button>(p.transform, "No");
            Child<TextMeshProUGUI>(p.transform, "Title");
            Child<TextMeshProUGUI>(p.transform, "Description");
            p.gameObject.SetActive(false);
        });
        ui.machineDialog = Child<ControlableMachineDialog>(root, "MachineDialog", d =>
        {
            d.title = Child<TextMeshProUGUI>(d.transform, "Title");
            d.info = HoverBtn(d.transform, "Info");
            d.enter = HoverBtn(d.transform, "Enter");
            d.remove = HoverBtn(d.transform, "Remove");
            d.gameObject.SetActive(false);
        });
        ui.robotDialog = Child<RobotDialog>(root, "RobotDialog", d =>
        {
            d.title = Child<TextMeshProUGUI>(d.transform, "Title");
            d.info = HoverBtn(d.transform, "Info");
            d.remove = HoverBtn(d.transform, "Remove");
            d.gameObject.SetActive(false);
        });
        // The typed text is ignored; OnEndEdit reads whatever it needs from the panel.
        ui.objectInfo.inputField.onEndEdit.AddListener(text => ui.objectInfo.OnEndEdit());
        // The floating texts are prefabs, so they stay under the inactive holder until they are
        // copied.
        ui.resourceText = Prefab("ResourceText");
        Add<RectTransform>(ui.resourceText);
        Add<TextMeshProUGUI>(ui.resourceText);
        Child<Image>(ui.resourceText.transform, "Symbol");
        Add<ResourceText>(ui.resourceText);
        ui.damageText = Prefab("DamageText");
        Add<RectTransform>(ui.damageText);
        Add<TextMeshProUGUI>(ui.damageText);
        Add<TextDamage>(ui.damageText);
        ui.energySymbol = new Sprite { name = "energy" };
        ui.XPSymbol = new Sprite { name = "xp" };
        ui.partsSymbol = new Sprite { name = "parts" };
        menu = ui.gameMenu = Child<GameMenu>(root, "GameMenu", m =>
        {
            Transform t = m.transform;
            // The About panel holds the pause menu's top-level buttons, and Options holds one
            // panel for each tab.
            m.aboutPanel = Obj("About", t);
            m.aboutText = Child<TextMeshProUGUI>(m.aboutPanel.transform, "AboutText");
            Btn(m.aboutPanel.transform, "Resume", m.Resume);
            Btn(m.aboutPanel.transform, "Options", m.Options);
            Btn(m.aboutPanel.transform, "MainMenu", m.MainMenu);
            Btn(m.aboutPanel.transform, "Exit", m.Exit);
            m.optionsPanel = Obj("Options", t);
            Transform o = m.optionsPanel.transform;
            Btn(o, "Game", m.GameOptions);
            Btn(o, "Graphics", m.GraphicsOptions);
            Btn(o, "Sound", m.SoundOptions);
            Btn(o, "Control", m.ControlOptions);
            Btn(o, "Credits", m.Credits);
            m.gamePanel = Obj("GamePanel", o);
            Transform g = m.gamePanel.transform;
            m.languageDropdown = Child<TMP_Dropdown>(g, "Language", d => d.onValueChanged.AddListener(m.Language));
            m.notificationsToggle = Tgl(g, "Notifications", m.Notifications);
            m.damageInfoToggle = Tgl(g, "DamageInfo", m.DamageInfo);
            m.resourcesToggle = Tgl(g, "ResourceInfo", m.ResourceInfo);
            m.bloodToggle = Tgl(g, "Blood", m.Blood);
            m.slowMotionToggle = Tgl(g, "SlowMotion", m.SlowMotion);
            m.buildPauseToggle = Tgl(g, "BuildPause", m.BuildPause);
            m.graphicsPanel = Obj("GraphicsPanel", o);
            Transform v = m.graphicsPanel.transform;
            m.resolutionDropdown = Child<TMP_Dropdown>(v, "Resolution", d => d.onValueChanged.AddListener(m.Resolution));
            m.fullscreenToggle = Tgl(v, "Fullscreen", m.Fullscreen);
            m.frameRateDropdown = Child<TMP_Dropdown>(v, "FrameRate", d => d.onValueChanged.AddListener(m.FrameRate));
            m.vSyncToggle = Tgl(v, "VSync", m.VSync);
            m.soundPanel = Obj("SoundPanel", o);
            // Both volume sliders run from -80 to 0 and pass their value straight to the menu's
            // handler.
            m.musicSlider = Child<Slider>(m.soundPanel.transform, "Music", s => { s.minValue = -80f; s.maxValue = 0f; s.onValueChanged.AddListener(m.SetMusicVolume); });
            m.effectSlider = Child<Slider>(m.soundPanel.transform, "Effects", s => { s.minValue = -80f; s.maxValue = 0f; s.onValueChanged.AddListener(m.SetEffectVolume); });
            m.controlPanel = Obj("ControlPanel", o);
            m.scrollbar = Child<Scrollbar>(m.controlPanel.transform, "Scrollbar");
            m.creditsPanel = Obj("CreditsPanel", o);
            m.gameObject.SetActive(false);
        });
    }

    public static Button Btn(Transform parent, string name, UnityAction click) => Child<Button>(parent, name, b => b.onClick.AddListener(click));

    /// <summary>
    /// The EventTrigger is added without entries, so any hover handlers must be added later.
    /// </summary>
    static Button HoverBtn(Transform parent, string name) => Child<Button>(parent, name, b => Add<UnityEngine.EventSystems.EventTrigger>(b.gameObject));

    static Toggle Tgl(Transform parent, string name, UnityAction<bool> change) => Child<Toggle>(parent, name, t => t.onValueChanged.AddListener(change));

    /// <summary>Clicks the named button under the given object, as the pointer would.</summary>
    public static void Click(Component under, string name)
    {
        // The true argument makes inactive buttons count too, so a hidden panel's button can still
        // be clicked; only the first button with that name fires.
        foreach (Button b in under.GetComponentsInChildren<Button>(true))
            if (b.name == name) { b.onClick.Invoke(); return; }
        // An unknown name throws instead of passing silently.
        throw new System.ArgumentException("no button " + name);
    }

    /// <summary>Presses a key for one frame and lets it go.</summary>
    public void Key(KeyCode key, int frames = 1)
    {
        // Held for the given number of frames, then released with one extra frame so the release
        // is also seen.
        Input.SetKey(key, true);
        Frames(frames);
        Input.SetKey(key, false);
        Frames(1);
    }
}
