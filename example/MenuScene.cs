/*
 * Builds the Menu scene's objects in code and returns four of its buttons through out parameters.
 * Root deactivates each new root before adding components, and Child objects sit under those
 * roots, so no Awake or OnEnable runs while Build fills in fields and listeners. The roots are
 * activated only at the end, so components wake with their references already in place. The GC
 * object is built only when GC.main is null.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// The Menu scene's objects with the values the inspector sets, built as Unity loads a scene: each
/// root is made inactive, its components are added and filled in, then it is activated (Awake,
/// OnEnable). Prefabs are blank placeholders kept under an inactive holder.
/// </summary>
static class MenuScene
{
    public static void Build(out Button continueButton, out Button newGameButton, out Button confirmButton, out Button exitButton)
    {
        // The persistent object survives scene loads (DontDestroyOnLoad): it is built only once.
        GameObject persistent = GC.main == null ? Persistent() : null;
        GameObject camera = Root("Main Camera", typeof(Camera));
        camera.transform.position = new Vector3(0f, 0f, -10f);

        GameObject menuObject = Root("Menu", typeof(Canvas), typeof(Menu));
        Menu menu = menuObject.GetComponent<Menu>();
        // Each button is stored on Menu and also returned through its out parameter, so Program
        // clicks the same objects Menu holds; the Exit button is returned but not stored on Menu.
        menu.continueButton = continueButton = MenuButton(menuObject, "Continue", menu.Game);
        menu.newGameButton = newGameButton = MenuButton(menuObject, "NewGame", menu.NewGame);
        menu.confirmNewGameButton = confirmButton = MenuButton(menuObject, "ConfirmNewGame", menu.ConfirmNewGame);
        exitButton = MenuButton(menuObject, "Exit", menu.Exit);
        menu.fadeInImage = Child(menuObject, "Fade", typeof(Image)).GetComponent<Image>();
        menu.fadeInImage.enabled = false;
        menu.menuBackground = Child(menuObject, "MenuBackground", typeof(Image));

        GameObject background = Root("BackgroundMenu", typeof(BackgroundMenu));
        BackgroundMenu bg = background.GetComponent<BackgroundMenu>();
        bg.dynamicStars = Child(background, "DynamicStars").transform;
        bg.dynamicRocks = Child(background, "DynamicRocks").transform;
        bg.spaceCrafts = Child(background, "SpaceCrafts").transform;
        // The holder is deactivated before any template is created under it, so the Star,
        // SpaceCraft and Freighter objects stay inactive in hierarchy even after the background
        // root is activated.
        GameObject prefabs = Child(background, "Prefabs");
        prefabs.SetActive(false);
        bg.dynamicStarsController = new BG_DynamicStars { dynamicStar = Child(prefabs, "Star", typeof(SpriteRenderer)) };
        bg.spaceCraftsController = new BG_SpaceCrafts
        {
            dynamicSpaceCraft = Child(prefabs, "SpaceCraft", typeof(SpriteRenderer), typeof(TrailRenderer)),
            spaceCraftsSprites = new[] { new Sprite { name = "SpaceCraft" } },
        };
        bg.freightresController = new BG_Freighters { dynamicFreighter = Child(prefabs, "Freighter", typeof(SpriteRenderer)) };

        // Roots wake in this order, GC's object first; persistent is null when it was not built
        // this time and is skipped.
        foreach (GameObject root in new[] { persistent, camera, menuObject, background })
            if (root != null) root.SetActive(true);
    }

    /// <summary>GC with Localization, the ambient AudioSource and AC.</summary>
    static GameObject Persistent()
    {
        GameObject go = Root("GC", typeof(GC), typeof(Localization), typeof(AudioSource), typeof(AC));
        string[] names = Enum.GetNames(typeof(Localization.LanguageMode));
        TextAsset[] languages = new TextAsset[names.Length];
        for (int i = 0; i < names.Length; i++)
            languages[i] = new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Languages", names[i] + ".xml"))) { name = names[i] };
        go.GetComponent<Localization>().languages = languages;

        AC ac = go.GetComponent<AC>();
        ac.masterMixer = new AudioMixer { name = "Master" };
        ac.effectsMixer = new AudioMixerGroup { name = "Effects" };
        ac.musicMixer = new AudioMixerGroup { name = "Music" };
        ac.effectsSounds = new AudioClip[0];
        ac.ambientSounds = new[] { new AudioClip("Ambient", 60f) };
        go.GetComponent<AudioSource>().outputAudioMixerGroup = ac.musicMixer;
        GameObject prefabs = Child(go, "Prefabs");
        prefabs.SetActive(false);
        ac.soundEffectsPrefab = Child(prefabs, "SoundEffect", typeof(AudioSource));
        ac.soundEffectsPrefab.GetComponent<AudioSource>().outputAudioMixerGroup = ac.effectsMixer;
        return go;
    }

    static Button MenuButton(GameObject menu, string name, UnityEngine.Events.UnityAction onClick)
    {
        Button button = Child(menu, name, typeof(Image), typeof(Button)).GetComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }

    static GameObject Root(string name, params Type[] components)
    {
        var go = new GameObject(name);
        // A new GameObject starts active, so deactivating it before AddComponent is what keeps
        // Awake from running at once.
        go.SetActive(false);
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        var go = new GameObject(name);
        // Parenting comes before AddComponent: under an inactive parent the object is inactive in
        // hierarchy, so its components wait for the root's activation instead of waking here.
        go.transform.SetParent(parent.transform, false);
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }
}
