/*
 * Adds the Space scene's buildings to the SpaceScene builder. Buildings gives the slot menu
 * thirteen build buttons and replaces spawner.buildingsPrefabs with thirteen entries, each holding
 * a body from BuildingBody, a menu from BuildingMenuOf and a cost from BuildingCosts. All three
 * are indexed in BuildingTypes order. BuildingBody adds the named children and fields each
 * building type is given here. BuildingMenuOf creates an inactive menu under the UI, stores its
 * dialog in buildingDialogs and wires the menu's fields and button listeners. The other helpers
 * let tests act through these objects: building on a slot, clicking dialog buttons, making aliens,
 * robots and plants, and sending repeated trigger-stay messages.
 */
using System;
using System.Reflection;
using Assets;
using TMPro;
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The buildings of the Space scene: the thirteen entries of spawner.buildingsPrefabs, in the
/// order the code indexes them, each with its menu under the UI, and the prompt that asks before a
/// removal. Each menu's dialog has the title on child 0 and the remove button on child 1.
/// </summary>
public partial class SpaceScene
{
    /// <summary>
    /// The array position is the building index, from 0 for the Hub to 12 for the Observatory.
    /// BuildingCosts and buildingDialogs use the same index.
    /// </summary>
    public static readonly Type[] BuildingTypes = { typeof(Hub), typeof(RobotPort), typeof(MachinePort), typeof(Laboratory),
        typeof(Dome), typeof(WindMill), typeof(Warehouse), typeof(Scrapheap), typeof(Turret), typeof(Cannon),
        typeof(MissileShield), typeof(Radar), typeof(Observatory) };
    public static readonly float[] BuildingCosts = { 100, 300, 300, 400, 500, 250, 400, 300, 200, 250, 300, 600, 600 };
    /// <summary>
    /// One cost for each of the laboratory menu's ten technology buttons. The menu is given a copy.
    /// </summary>
    public static readonly int[] TechnologyCosts = { 100, 150, 100, 250, 400, 300, 300, 300, 500, 800 };
    /// <summary>
    /// BuildingMenuOf fills this and ClickBuildingDialog reads it, so a dialog can only be clicked
    /// after Buildings has run.
    /// </summary>
    public readonly RectTransform[] buildingDialogs = new RectTransform[13];

    public SpaceScene Buildings()
    {
        // The slot prefab gets a collider set as a trigger.
        Add<BoxCollider2D>(spawner.slotPrefab, c => c.isTrigger = true);
        BuildingSlotMenu slotMenu = ui.buildingSlotMenu;
        // Array.Resize keeps any existing buttons. Missing entries are created by the loop, and
        // every button, old or new, gets an Icon and a Lock child.
        Array.Resize(ref slotMenu.buildButtons, 13);
        for (int i = 0; i < 13; i++)
        {
            if (slotMenu.buildButtons[i] == null) slotMenu.buildButtons[i] = Child<Button>(slotMenu.transform, "Build" + i);
            Child<Image>(slotMenu.buildButtons[i].transform, "Icon");
            Obj("Lock", slotMenu.buildButtons[i].transform);
        }
        // Any existing prefabs are replaced. Each entry gets new blank sprites for its image and
        // thumbnails.
        spawner.buildingsPrefabs = new BuildingPrefab[13];
        for (int i = 0; i < 13; i++)
            spawner.buildingsPrefabs[i] = new BuildingPrefab
            {
                prefab = BuildingBody(i), menu = BuildingMenuOf(i), cost = BuildingCosts[i],
                image = new Sprite(), thumbnailColor = new Sprite(), thumbnailWhite = new Sprite()
            };
        return this;
    }

    GameObject BuildingBody(int i)
    {
        // Body<T> needs its type at compile time, so reflection binds it to BuildingTypes[i]. Each
        // body is named after its type.
        var body = (GameObject)GetType().GetMethod(nameof(Body)).MakeGenericMethod(BuildingTypes[i]).Invoke(this, new object[] { BuildingTypes[i].Name, "Space" });
        Transform t = body.transform;
        Building building = body.GetComponent<Building>();
        // The type pattern picks the setup for each building type. Types with no case get only the
        // red and green diodes added below.
        switch (building)
        {
            case Hub hub:
                hub.signalCircles = new[] { Child<SpriteRenderer>(t, "Signal0"), Child<SpriteRenderer>(t, "Signal1"), Child<SpriteRenderer>(t, "Signal2") };
                break;
            case Dome dome:
                dome.boxTransform = Obj("Box", t).transform;
                break;
            case WindMill mill:
                Transform look = Obj("Appearance", t).transform;
                Obj("Mast", look);
                Obj("Head", look);
                Child<TrailRenderer>(Obj("Screw", look).transform, "Air");
                mill.boxTransform = Obj("Box", t).transform;
                break;
            case Warehouse _:
                Transform diodes = Obj("Diodes", Obj("Appearance", t).transform).transform;
                // The Warehouse gets five diode renderers under Appearance/Diodes instead of the
                // Diods component.
                for (int d = 0; d < 5; d++) Child<SpriteRenderer>(diodes, "Diode" + d);
                break;
            case Scrapheap heap:
                heap.boxTransform = Obj("Box", t).transform;
                break;
            case Turret turret:
                // The laser line is given two positions, one for each end.
                Child<LineRenderer>(t, "Laser", l => l.positionCount = 2);
                turret.gunTransform = Obj("Gun", t).transform;
                Child<LaserGun>(turret.gunTransform, "Muzzle", g => g.settings = new LaserGunSettings { mode = GeneralNameSpace.LaserGunMode.Pistol });
                // The flash is placed under the muzzle, child 0 of the gun, so it must be added
                // after the muzzle.
                Child<ParticleSystem>(turret.gunTransform.GetChild(0), "Flash");
                break;
            case Cannon cannon:
                body.GetComponent<Animator>().Play("Idle");
                cannon.gunTransform = Obj("Gun", t).transform;
                Child<AutoRocketGun>(cannon.gunTransform, "Launcher", g =>
                {
                    // The launcher's rocket prefab is built in place: sprite, body, collider,
                    // smoke and light, with AutoRocket added last.
                    g.settings = new AutoRocketGunSettings { speed = 10, startSpeed = 5, rotationSpeed = 5, damage = 50, lifeTime = 20 };
                    g.prefab = Prefab("AutoRocket");
                    Add<SpriteRenderer>(g.prefab);
                    Add<Rigidbody2D>(g.prefab);
                    Add<BoxCollider2D>(g.prefab);
                    Child<ParticleSystem>(g.prefab.transform, "Smoke");
                    Child<Light2D>(g.prefab.transform, "Light");
                    Add<AutoRocket>(g.prefab);
                });
                Child<ParticleSystem>(cannon.gunTransform.GetChild(0), "Flash");
                break;
        }
        // Every building except the Warehouse gets Diods, with its private red and green renderers
        // set through reflection.
        if (!(building is Warehouse))
        {
            Diods diods = Add<Diods>(body);
            SetPrivate(diods, "red", Child<SpriteRenderer>(t, "Red"));
            SetPrivate(diods, "green", Child<SpriteRenderer>(t, "Green"));
        }
        return body;
    }

    /// <summary>
    /// GetField returns null for a missing name, so SetValue then throws.
    /// </summary>
    static void SetPrivate(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

    BuildingMenu BuildingMenuOf(int i)
    {
        GameObject go = Obj(BuildingTypes[i].Name + "Menu", ui.transform);
        // The dialog is stored by index. Title becomes its child 0 and Remove its child 1, which
        // ClickBuildingDialog relies on. Buttons added later, such as Stats, Tank, Technologies or
        // Map, take child 2.
        RectTransform dialog = buildingDialogs[i] = Add<RectTransform>(Obj("Dialog", go.transform));
        TextMeshProUGUI title = Child<TextMeshProUGUI>(dialog, "Title");
        Button remove = Child<Button>(dialog, "Remove");
        RectTransform window = Add<RectTransform>(Obj("Window", go.transform));
        BuildingMenu menu;
        // Indices 0 to 4, 7 and 12 get their own menu types. Indices 5, 6, 8, 9, 10 and 11 fall to
        // UniversalBuildingMenu.
        switch (i)
        {
            case 0:
                menu = Add<HubMenu>(go, m =>
                {
                    m.dialog = dialog;
                    m.dialogTitle = title;
                    m.achivs = Obj("Achievements", go.transform);
                    m.stats = window.gameObject;
                    m.statsContent = Obj("Content", window).transform;
                    // Ten stat rows, each with a Label and a Value.
                    for (int row = 0; row < 10; row++)
                    {
                        Transform r = Obj("Row" + row, m.statsContent).transform;
                        Child<TextMeshProUGUI>(r, "Label");
                        Child<TextMeshProUGUI>(r, "Value");
                    }
                    m.statsScrollbar = Child<Scrollbar>(window, "Scrollbar");
                    Child<Button>(dialog, "Stats").onClick.AddListener(m.Stats);
                });
                break;
            case 1:
                menu = Add<RobotsPortMenu>(go, m =>
                {
                    m.dialog = dialog;
                    m.dialogTitle = title;
                    m.mainWindow = window;
                    // A single robot button, with a Thumbnail and a New child.
                    m.robotsButtons = new[] { Child<Button>(window, "Robot0") };
                    Child<Image>(m.robotsButtons[0].transform, "Thumbnail");
                    Obj("New", m.robotsButtons[0].transform);
                    m.stats = Child<RectTransform>(window, "Stats");
                    for (int s = 0; s < 10; s++)
                    {
                        Transform row = Obj("Stat" + s, m.stats).transform;
                        Child<Image>(row, "Bar");
                        Child<TextMeshProUGUI>(row, "Label");
                    }
                    m.buildButton = Child<Button>(window, "Build");
                    m.thumbnail = Child<Image>(window, "Thumbnail");
                    m.title = Child<TextMeshProUGUI>(window, "Title");
                    m.colorText = Child<TextMeshProUGUI>(window, "Color");
                    m.cost = Child<TextMeshProUGUI>(window, "Cost");
                    m.xp = Child<TextMeshProUGUI>(window, "XP");
                    m.energy = Child<TextMeshProUGUI>(window, "Energy");
                    m.parts = Child<TextMeshProUGUI>(window, "Parts");
                });
                break;
            case 2:
                menu = Add<MachinePortMenu>(go, m =>
                {
                    m.dialog = dialog;
                    m.dialogTitle = title;
                    m.machineWindow = window;
                    m.tankButton = Child<Button>(dialog, "Tank");
                    m.xp = Child<TextMeshProUGUI>(window, "XP");
                    m.energy = Child<TextMeshProUGUI>(window, "Energy");
                    m.parts = Child<TextMeshProUGUI>(window, "Parts");
                    m.machineButtons = new Button[9];
                    // Nine machine buttons, each with a Thumbnail and a Lock.
                    for (int b = 0; b < 9; b++)
                    {
                        m.machineButtons[b] = Child<Button>(window, "Machine" + b);
                        Child<Image>(m.machineButtons[b].transform, "Thumbnail");
                        Obj("Lock", m.machineButtons[b].transform);
                    }
                    m.buildButton = Child<Button>(window, "Build");
                    m.goButton = Child<Button>(window, "Go");
                    m.thumbnail = Child<Image>(window, "Image");
                    m.title = Child<TextMeshProUGUI>(window, "Title");
                    m.cost = Child<TextMeshProUGUI>(window, "Cost");
                    m.description = Child<TextMeshProUGUI>(window, "Description");
                });
                break;
            case 3:
                menu = Add<LaboratoryMenu>(go, m =>
                {
                    m.dialog = dialog;
                    m.dialogTitle = title;
                    m.mainWindow = window;
                    m.detailWindow = Add<RectTransform>(Obj("Details", window));
                    Child<TextMeshProUGUI>(m.detailWindow, "Name");
                    Child<TextMeshProUGUI>(m.detailWindow, "Price");
                    m.xp = Child<TextMeshProUGUI>(window, "XP");
                    m.energy = Child<TextMeshProUGUI>(window, "Energy");
                    m.parts = Child<TextMeshProUGUI>(window, "Parts");
                    m.technologyButtons = new Button[10];
                    for (int b = 0; b < 10; b++) m.technologyButtons[b] = Child<Button>(window, "Technology" + b);
                    // The menu gets a clone, so changing its costs leaves the static
                    // TechnologyCosts as they are.
                    m.technologyCosts = (int[])TechnologyCosts.Clone();
                    Child<Button>(dialog, "Technologies").onClick.AddListener(m.TechnologyWindow);
                    Child<Button>(window, "Close").onClick.AddListener(m.CloseTechnologyWindow);
                });
                break;
            case 4:
                menu = Add<DomeMenu>(go, m => { m.dialog = dialog; m.mainWindow = window; });
                break;
            case 7:
                menu = Add<ScrapheapMenu>(go, m => { m.dialog = dialog; m.dialogTitle = title; });
                break;
            case 12:
                menu = Add<ObservatoryMenu>(go, m =>
                {
                    m.dialog = dialog;
                    m.mainWindow = window;
                    m.map = Add<RectTransform>(Obj("Map", go.transform));
                    m.mapScaler = Child<Image>(m.map, "Scaler");
                    Child<Button>(dialog, "Map").onClick.AddListener(m.Map);
                });
                break;
            default:
                menu = Add<UniversalBuildingMenu>(go, m => { m.dialog = dialog; m.dialogTitle = title; });
                break;
        }
        // The inspector's click on the remove button; the universal menu wires its own.
        if (!(menu is UniversalBuildingMenu)) remove.onClick.AddListener(menu.Remove);
        // Every menu starts inactive.
        go.SetActive(false);
        return menu;
    }

    /// <summary>Builds a building on a slot the way the build menu's build button ends.</summary>
    public Building BuildAt(int slot, int building)
    {
        BuildingSlot s = sc.elysium.architecture.GetSlot(slot);
        s.Build(building);
        // The result is read back from the slot after Build.
        return s.building;
    }

    /// <summary>Clicks a building menu's dialog button (1 is remove) and confirms the prompt when asked.</summary>
    public void ClickBuildingDialog(int building, int child, bool confirm = false)
    {
        // child indexes the dialog's children: 0 is Title, 1 is Remove, and 2 is any extra button.
        // The prompt's confirm button is its child 0.
        buildingDialogs[building].GetChild(child).GetComponent<Button>().onClick.Invoke();
        if (confirm) ui.prompt.transform.GetChild(0).GetComponent<Button>().onClick.Invoke();
    }

    /// <summary>A blank alien: an object on the Alien layer that the guns aim at.</summary>
    public SpaceObject AlienTarget(Vector3 position)
    {
        // A new prefab is made on each call and instantiated under the space transform.
        GameObject prefab = Body<SpaceObject>("Alien");
        prefab.layer = LayerMask.NameToLayer("Alien");
        GameObject alien = Object.Instantiate(prefab, sc.spaceT);
        alien.transform.position = position;
        return alien.GetComponent<SpaceObject>();
    }

    /// <summary>A robot with what its Awake and Start read: the appearance (child 0) with the
    /// antenna light and the gun, the AI (child 1).</summary>
    public Robot PortRobot(Vector3 position)
    {
        GameObject prefab = Prefab("Robot");
        Add<Rigidbody2D>(prefab);
        Add<CircleCollider2D>(prefab);
        Transform look = Obj("Appearance", prefab.transform).transform;
        Add<SpriteRenderer>(look.gameObject, r => r.sortingLayerName = "Space");
        Child<Light2D>(look, "Antenna");
        Child<LaserGun>(look, "Gun", g => g.settings = new LaserGunSettings());
        // The AI is a separate child with its own circle collider. It is child 1 because
        // Appearance was added first.
        Add<RobotAI>(Child<CircleCollider2D>(prefab.transform, "AI").gameObject);
        // Robot is added after its children exist, with 300 health and 10 vision.
        Add<Robot>(prefab, r => r.settings = new RobotSettings { HEALTH = 300, VISION = 10 });
        GameObject robot = Object.Instantiate(prefab, sc.spaceT);
        robot.transform.position = position;
        return robot.GetComponent<Robot>();
    }

    public GameObject HealthPlantPrefab()
    {
        // HealthPlant bodies are named with "Planet", where buildings use "Space".
        GameObject plant = Body<HealthPlant>("HealthPlant", "Planet");
        Add<ParticleSystem>(plant);
        return plant;
    }

    /// <summary>A toxic plant: its damage trigger is child 1.</summary>
    public GameObject ToxicPlantPrefab()
    {
        GameObject plant = Body<ToxicPlant>("ToxicPlant", "Planet");
        Obj("Leaves", plant.transform);
        // Damage is child 1 because Leaves was added before it.
        Child<CircleCollider2D>(plant.transform, "Damage", c => c.isTrigger = true);
        Child<ParticleSystem>(plant.transform, "Spores");
        return plant;
    }

    /// <summary>Delivers a trigger stay each physics step, as the physics engine would.</summary>
    public void TriggerStays(Component target, Component other, int steps)
    {
        // Each step sends one message and then runs one frame, so zero steps does nothing.
        for (int i = 0; i < steps; i++)
        {
            target.gameObject.SendMessage("OnTriggerStay2D", other.GetComponent<Collider2D>());
            Frames(1);
        }
    }
}
