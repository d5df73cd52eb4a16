/*
 * Builds the Space scene as plain objects for tests, driving time through EngineLoop steps. The
 * constructor resets the loop and the static player state, points the data path at a temporary
 * folder and records every logged exception. Prefab hangs blank objects under an inactive holder,
 * Root wakes a finished root only after it has been wired, and Space() builds the roots in the
 * order their Start methods need. Body, AstronautPrefab and the status panels are the shared
 * pieces the other builders use, and Obj, Add and Child are the single way every object here is
 * made.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Assets;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Experimental.Rendering.Universal;
using UnityEngine.UI;

/// <summary>
/// Builds the objects of the Space scene that a test touches, with the values the inspector would
/// set, the way the engine loads a scene: each root is built inactive, wired, then activated.
/// Prefabs are blank objects under an inactive holder, so they get no messages until copied.
/// </summary>
public partial class SpaceScene
{
    public readonly string dataPath;
    /// <summary>
    /// Filled by OnLog; each entry is a message and its stack trace.
    /// </summary>
    public readonly List<string> exceptions = new List<string>();
    public SC sc;
    public UIController ui;
    public Spawner spawner;
    /// <summary>
    /// An inactive holder, so prefabs hung on it get no engine messages until they are copied out.
    /// </summary>
    readonly Transform prefabs;

    /// <summary>Pass the dataPath of an earlier scene to start again on its save and settings.</summary>
    public SpaceScene(string earlierDataPath = null)
    {
        EngineLoop.Reset();
        // Without an earlier path, each scene gets a new folder named by a GUID under the temp
        // directory, so runs never share saves.
        dataPath = earlierDataPath ?? Path.Combine(Path.GetTempPath(), "space-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dataPath);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
        // Only exceptions are kept; see OnLog.
        Application.logMessageReceived += OnLog;
        // A fresh player holds no handlers of scenes that are gone, and is not paused.
        foreach (string e in new[] { "onSaved", "onUpdateResources" })
            typeof(SystemStatus).GetField(e, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        // The pause flag is static, so a scene left paused would otherwise carry that into the
        // next one.
        GameMenu.isPause = false;
        prefabs = new GameObject("Prefabs").transform;
        prefabs.gameObject.SetActive(false);
    }

    void OnLog(string condition, string stackTrace, LogType type)
    {
        if (type == LogType.Exception) exceptions.Add(condition + "\n" + stackTrace);
    }

    /// <summary>Fails with the first exceptions the scripts threw, as the engine's console shows them.</summary>
    public void AssertNoExceptions() => Xunit.Assert.True(exceptions.Count == 0, string.Join("\n", exceptions.GetRange(0, Math.Min(3, exceptions.Count))));

    /// <summary>
    /// With worldPositionStays false, the child keeps its local position at the parent's origin.
    /// </summary>
    public static GameObject Obj(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    public static T Add<T>(GameObject go, Action<T> set = null) where T : Component
    {
        T c = go.AddComponent<T>();
        set?.Invoke(c);
        return c;
    }

    /// <summary>
    /// Without a name, the object is named after the component type, for example "LaserGun".
    /// </summary>
    public static T Child<T>(Transform parent, string name = null, Action<T> set = null) where T : Component =>
        Add(Obj(name ?? typeof(T).Name, parent), set);

    /// <summary>A blank prefab: an inactive holder keeps it out of the scene's messages.</summary>
    public GameObject Prefab(string name) => Obj(name, prefabs);

    /// <summary>Builds a root the way a scene load does: inactive while it is wired, then awake.</summary>
    public static GameObject Root(string name, Action<GameObject> build)
    {
        var go = new GameObject(name);
        // Deactivated before build so Awake and OnEnable wait until the whole hierarchy is wired;
        // SetActive(true) then wakes it in one step.
        go.SetActive(false);
        build(go);
        go.SetActive(true);
        return go;
    }

    public void Frames(int count, float step = 0.02f)
    {
        // Each step moves time on by the step size; the default of 0.02 is 50 steps per simulated
        // second.
        for (int i = 0; i < count; i++) EngineLoop.Step(step);
    }

    /// <summary>
    /// Rounds the step count up, so 0.25 seconds at 0.1 becomes 3 steps, or 0.3 seconds.
    /// </summary>
    public void Seconds(float seconds, float step = 0.1f) => Frames((int)Math.Ceiling(seconds / step), step);

    /// <summary>The persistent object of the Menu scene: GC with Localization, and AC.</summary>
    public static void Persistent() => Root("GC", go =>
    {
        // One TextAsset for each language name, read from a Languages folder beside the test
        // assembly, in the order Enum.GetNames returns.
        Add<Localization>(go, l => l.languages = Array.ConvertAll(Enum.GetNames(typeof(Localization.LanguageMode)),
            n => new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Languages", n + ".xml")))));
        Add<GC>(go);
        Add<AudioSource>(go);
        Add<AC>(go, ac =>
        {
            ac.masterMixer = new AudioMixer();
            ac.ambientSounds = new[] { new AudioClip("Ambient", 60f) };
            ac.effectsSounds = new AudioClip[0];
            GameObject holder = Obj("Prefabs", go.transform);
            // The sound effect prefab sits under an inactive holder so it never plays by itself.
            holder.SetActive(false);
            ac.soundEffectsPrefab = Obj("Sound effect", holder.transform);
            Add<AudioSource>(ac.soundEffectsPrefab);
        });
    });

    /// <summary>
    /// The base of the Space scene: the persistent object, the camera, the planet with its seven
    /// children, the HUD, space with the Spawner, the background and SC with its inputs on child 0.
    /// Roots wake in this order, so the planet's Start builds the slots before SC's Start uses them.
    /// </summary>
    public SpaceScene Space()
    {
        Persistent();
        // Roots wake in the order they are made: GC first, then the camera, the planet, the UI,
        // space, the background and SC last.
        Transform cameraT = Root("Main Camera", go => Add<Camera>(go, c => c.orthographicSize = 20f)).transform;
        Transform elysiumT = Root("Elysium", go =>
        {
            // The order matters: scripts and tests use child 0 for sprites and child 1 for the
            // body collider.
            foreach (string part in new[] { "sprites", "rb2", "gravity", "architecture", "plants", "fields", "light" })
                Obj(part, go.transform);
            Child<SpriteRenderer>(go.transform.GetChild(0), "planet", r => r.sortingLayerName = "Planet");
            Add<CircleCollider2D>(go.transform.GetChild(1).gameObject, c => c.radius = 44f);
            Add<ElysiumPlanet>(go);
        }).transform;
        ui = Root("UI", go =>
        {
            // Assigned inside the build as well, so Hud and the panel code below can reach ui
            // before the root finishes.
            ui = Add<UIController>(go);
            ui.objectsUI_Transform = Obj("ObjectsUI", go.transform).transform;
            ui.notifications_Transform = Obj("Notifications", go.transform).transform;
            ui.buildSlots = Obj("BuildSlots", go.transform).transform;
            ui.damageTexts_Transform = Obj("DamageTexts", go.transform).transform;
            ui.brokenGlass = Obj("BrokenGlass", go.transform).transform;
            Child<Image>(ui.brokenGlass, "Glass");
            ui.area = Obj("Area", go.transform).transform;
            ui.fadeOutImage = Child<Image>(go.transform, "FadeOut");
            ui.slowMotionPanel = Child<Image>(go.transform, "SlowMotion");
            ui.gameOver = Child<TextMeshProUGUI>(go.transform, "GameOver");
            ui.saveAnimator = Child<Animator>(go.transform, "Save");
            // Six blank cursor textures.
            ui.cursor = Child<DynamicCursor>(go.transform, "Cursor", c => c.coursors = Array.ConvertAll(new int[6], i => new Texture2D()));
            ui.unlockedSlot = new Sprite { name = "unlocked" };
            ui.lockedSlot = new Sprite { name = "locked" };
            ui.astronautStatus = StatusPanel<AstronautStatusUI>(go.transform, "AstronautStatus");
            ui.astronautStatus.modeBackground = new Image[4];
            ui.astronautStatus.modeElement = new Image[4];
            for (int i = 0; i < 4; i++)
            {
                ui.astronautStatus.modeBackground[i] = Child<Image>(ui.astronautStatus.transform, "ModeBackground" + i);
                ui.astronautStatus.modeElement[i] = Child<Image>(ui.astronautStatus.transform, "ModeElement" + i);
            }
            ui.uniStatus = StatusPanel<FadeStatusUI>(go.transform, "UniStatus");
            ui.quickInfo = Child<QuickInfo>(go.transform, "QuickInfo", q =>
            {
                q.title = Child<TextMeshProUGUI>(q.transform, "Title");
                q.description = Child<TextMeshProUGUI>(q.transform, "Description");
                q.energyResource = Child<TextMeshProUGUI>(q.transform, "Energy");
                q.xpResource = Child<TextMeshProUGUI>(q.transform, "XP");
                q.partsResource = Child<TextMeshProUGUI>(q.transform, "Parts");
                q.energyPercent = Child<TextMeshProUGUI>(q.transform, "EnergyPercent");
                q.partsPercent = Child<TextMeshProUGUI>(q.transform, "PartsPercent");
                q.healthValue = Child<Image>(q.transform, "HealthValue");
                q.energyValue = Child<Image>(q.transform, "EnergyValue");
                q.gameObject.SetActive(false);
            });
            ui.objectInfo = Child<ObjectInfo>(go.transform, "ObjectInfo", o =>
            {
                o.inputField = Child<TMP_InputField>(o.transform, "Input");
                o.nameText = Child<TextMeshProUGUI>(o.transform, "Name");
                o.healthImage = Child<Image>(o.transform, "Health");
                o.energyImage = Child<Image>(Obj("EnergyBar", o.transform).transform, "Energy");
                o.edit = Child<Image>(o.transform, "Edit");
                o.gameObject.SetActive(false);
            });
            ui.radarUI = Child<RadarIndicators>(go.transform, "Radar", r =>
            {
                for (int i = 0; i < 6; i++) Obj("Part" + i, r.transform);
                Child<TextMeshProUGUI>(r.transform.GetChild(0), "Count");
                r.indicatorPrefab = Prefab("Indicator");
                Child<Image>(r.indicatorPrefab.transform, "Arrow");
                r.gameObject.SetActive(false);
            });
            ui.buildingSlotMenu = Child<BuildingSlotMenu>(go.transform, "BuildingSlotMenu", m =>
            {
                // Twelve build buttons, one for each entry in the spawner's buildingsPrefabs.
                m.buildButtons = new Button[12];
                for (int i = 0; i < 12; i++) m.buildButtons[i] = Child<Button>(m.transform, "Build" + i);
                m.buildActiveButton = Child<Button>(m.transform, "BuildActive");
                m.xp = Child<TextMeshProUGUI>(m.transform, "XP");
                m.energy = Child<TextMeshProUGUI>(m.transform, "Energy");
                m.parts = Child<TextMeshProUGUI>(m.transform, "Parts");
                m.thumbnail = Child<Image>(m.transform, "Thumbnail");
                m.title = Child<TextMeshProUGUI>(m.transform, "Title");
                m.description = Child<TextMeshProUGUI>(m.transform, "Description");
                m.cost = Child<TextMeshProUGUI>(m.transform, "Cost");
                m.gameObject.SetActive(false);
            });
            ui.notificationPrefab = Prefab("Notification");
            Add<RectTransform>(ui.notificationPrefab);
            Add<TextMeshProUGUI>(ui.notificationPrefab);
            Child<TextMeshProUGUI>(Obj("Title", ui.notificationPrefab.transform).transform, "TitleText");
            GameObject health = Prefab("HealthObjectUI");
            Add<RectTransform>(health);
            ui.healthObjectPrefab = Add<HealthObjectUI>(health, h =>
            {
                h.healthImage = Child<Image>(health.transform, "Health");
                h.nameObject = Child<TextMeshProUGUI>(health.transform, "Name");
            });
            ui.slotPrefab = Prefab("SlotUI");
            Add<RectTransform>(ui.slotPrefab);
            Obj("Frame", ui.slotPrefab.transform);
            Child<Image>(ui.slotPrefab.transform, "Icon");
            Child<TextMeshProUGUI>(ui.slotPrefab.transform, "Label");
            // Must come after ObjectInfo is created, because Hud adds a listener to its input
            // field.
            Hud(go.transform);
        }).GetComponent<UIController>();
        Transform spaceT = Root("Space", go =>
        {
            spawner = Add<Spawner>(go);
            Obj("Background holder", go.transform);
            spawner.slotPrefab = Prefab("Slot");
            Add<BuildingSlot>(spawner.slotPrefab);
            // Twelve empty entries; the port menus read entries 1 and 2 once they are filled.
            spawner.buildingsPrefabs = new BuildingPrefab[12];
            spawner.dynamicStar = Prefab("DynamicStar");
            Add<SpriteRenderer>(spawner.dynamicStar);
            spawner.dynamicRock = Prefab("DynamicRock");
            Add<SpriteRenderer>(spawner.dynamicRock);
            spawner.astronaut = AstronautPrefab();
            spawner.energyBox = Body<EnergyBox>("EnergyBox");
            spawner.partsBox = Body<PartsBox>("PartsBox");
            spawner.healthBox = Body<HealthBox>("HealthBox");
            // All three junk box fields share one prefab.
            spawner.junkBoxA = spawner.junkBoxB = spawner.junkBoxC = Body<JunkBox>("JunkBox");
            GameObject rock = Body<Rock>("Rock");
            // The rock's "Damage" child carries a second collider.
            Add<CircleCollider2D>(Obj("Damage", rock.transform));
            spawner.rocks = new[] { rock };
            spawner.energyRocks = new[] { Body<EnergyRock>("EnergyRock") };
            spawner.tinyMonster = Body<TinyMonster>("TinyMonster");
            spawner.ufo = Body<Ufo>("Ufo");
            Obj("Appearance", spawner.ufo.transform);
            Add<UfoAI>(Obj("AI", spawner.ufo.transform), ai => Add<CircleCollider2D>(ai.gameObject, c => c.isTrigger = true));
            spawner.plants = new GameObject[13];
            // Thirteen plant prefabs, Plant0 to Plant12, on the Planet sorting layer instead of
            // Space.
            for (int i = 0; i < 13; i++) spawner.plants[i] = Body<Plant>("Plant" + i, "Planet");
        }).transform;
        Background background = Root("Background", go =>
        {
            Add<Background>(go, b =>
            {
                b.relativeBackground = Obj("Relative", go.transform).transform;
                b.buildModeFrame = Obj("BuildModeFrame", go.transform).transform;
                b.dynamicStars = Obj("DynamicStars", go.transform).transform;
                b.dynamicRocks = Obj("DynamicRocks", go.transform).transform;
                b.spaceCrafts = Obj("SpaceCrafts", go.transform).transform;
                b.dynamicObject = Obj("DynamicObjects", go.transform).transform;
                b.spaceCraftsController = new SpaceCrafts { bgSpaceCraft = Prefab("Craft"), spaceCraftsSprites = new[] { new Sprite() } };
                Add<SpriteRenderer>(b.spaceCraftsController.bgSpaceCraft);
                Add<TrailRenderer>(b.spaceCraftsController.bgSpaceCraft);
                b.freightresController = new Freighters { freighter = Prefab("Freighter") };
                Add<SpriteRenderer>(b.freightresController.freighter);
            });
        }).GetComponent<Background>();
        sc = Root("SC", go =>
        {
            // Inputs is created first, so it is SC's child 0; each input script sits on that one
            // object.
            GameObject inputs = Obj("Inputs", go.transform);
            Add<AstronautInputPC>(inputs);
            Add<MechInput>(inputs);
            Add<TransporterInput>(inputs);
            Add<ArachnidInput>(inputs);
            Add<GuardInput>(inputs);
            Add<LoungerInput>(inputs);
            Add<ElectroTankInput>(inputs);
            Add<MineLayerInput>(inputs);
            Add<RacerInput>(inputs);
            Add<DragonflyInput>(inputs);
            Add<Lime03Input>(inputs);
            Add<WaveController>(go);
            Add<ActivityController>(go);
            // SC is added after the wave and activity controllers and gets every root built above.
            Add<SC>(go, s =>
            {
                s.spaceT = spaceT;
                s.elysiumT = elysiumT;
                s.mainCameraT = cameraT;
                s.uiController = ui;
                s.background = background;
                s.globalLight = Child<Light2D>(go.transform, "GlobalLight");
                s.pointLight = Child<Light2D>(go.transform, "PointLight");
                s.mainSmoke = Child<ParticleSystem>(go.transform, "MainSmoke");
                s.backgroundSpaceSmoke = Child<ParticleSystem>(go.transform, "SpaceSmoke");
            });
        }).GetComponent<SC>();
        return this;
    }

    /// <summary>A blank prefab for a space object: the script with a sprite, a body, a collider and
    /// an animator on its root.</summary>
    public GameObject Body<T>(string name, string sortingLayer = "Space") where T : MonoBehaviour
    {
        GameObject go = Prefab(name);
        // The script is added last, after the parts it works with; Agent and Ground add the
        // children later.
        Add<SpriteRenderer>(go, r => r.sortingLayerName = sortingLayer);
        Add<Rigidbody2D>(go);
        Add<CircleCollider2D>(go);
        Add<Animator>(go);
        Add<T>(go);
        return go;
    }

    /// <summary>The astronaut: the visual rig (child 0, with a body part and the facing pivot, the
    /// arm holding the four tools), the interaction trigger (child 1), the backpack and the
    /// footstep sources. Each gun fires a laser missile prefab.</summary>
    public GameObject AstronautPrefab()
    {
        GameObject go = Prefab("Astronaut");
        Add<Rigidbody2D>(go);
        Add<CapsuleCollider2D>(go);
        Add<Animator>(go);
        Transform rig = Obj("Appearance", go.transform).transform;
        Transform pivot = Obj("Pivot", rig).transform;
        Add<SpriteRenderer>(pivot.gameObject, r => r.sortingLayerName = "Space");
        GameObject torso = Obj("Torso", pivot);
        Add<SpriteRenderer>(torso);
        Add<Rigidbody2D>(torso);
        Add<BoxCollider2D>(torso);
        // The torso is the astronaut's single hit part, with weight 1.
        Add<SpaceBody>(torso, b => b.weightDamage = 1f);
        Transform arm = Obj("Arm", pivot).transform;
        Obj("Interactions", go.transform);
        Add<CircleCollider2D>(go.transform.GetChild(1).gameObject, c => c.isTrigger = true);
        // All three guns share one missile prefab.
        GameObject missile = Body<LaserMissile>("LaserMissile");
        Astronaut astronaut = Add<Astronaut>(go, a =>
        {
            // Backpack becomes child 2, after the rig and the trigger.
            a.rocketBackpack = Obj("Backpack", go.transform).transform;
            Child<ParticleSystem>(a.rocketBackpack, "Flame");
            a.rocketBackpackSource = Child<AudioSource>(go.transform, "BackpackSound");
            a.walkingSource = Child<AudioSource>(go.transform, "Steps");
            a.pistol = Gun(arm, "Pistol", GeneralNameSpace.LaserGunMode.Pistol, missile);
            a.carabine = Gun(arm, "Carabine", GeneralNameSpace.LaserGunMode.Carabine, missile);
            a.shotgun = Gun(arm, "Shotgun", GeneralNameSpace.LaserGunMode.Shotgun, missile);
            a.hammer = Obj("Hammer", arm).transform;
        });
        return go;
    }

    static Transform Gun(Transform arm, string name, GeneralNameSpace.LaserGunMode mode, GameObject missile)
    {
        // Each tool is a named object under the arm; the LaserGun script lives on its Muzzle child
        // beside the flash and the laser line.
        Transform gun = Obj(name, arm).transform;
        Child<LaserGun>(gun, "Muzzle", g =>
        {
            g.prefab = missile;
            g.settings = new LaserGunSettings { speed = 40f, damage = 10f, lifeTime = 2f, forcePower = 100, mode = mode };
        });
        Child<ParticleSystem>(gun, "Flash");
        Child<LineRenderer>(gun, "Laser");
        return gun;
    }

    /// <summary>What a save holds besides boxes: the buildings, the robot kinds and the vehicles, as
    /// the inspector registers them.</summary>
    public SpaceScene SaveObjects() => Buildings().Robots().Vehicles();

    static T StatusPanel<T>(Transform parent, string name) where T : FadeStatusUI => Child<T>(parent, name, p =>
    {
        p.healthValue = Child<Image>(p.transform, "Health");
        p.energyValue = Child<Image>(p.transform, "Energy");
        // The frame is the only image in the panel's images list.
        p.images = new[] { Child<Image>(p.transform, "Frame") };
    });
}
