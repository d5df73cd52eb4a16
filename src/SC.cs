/*
 * Central controller for the planet scene. The first instance becomes the static SC.System, and in
 * Awake it finds its helpers and the eleven player input components on its first child. In Start
 * it spawns the astronaut, begins the endless day and night coroutine, and rebuilds saved
 * buildings, robots, machines and boxes from SystemStatus. The Run* methods hand player control to
 * one object at a time: they disable every input, enable the matching one and rebuild the camera
 * controller for that control mode. Each day start tops up rocks and activities, each night start
 * may launch an enemy wave, and every full cycle saves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;
using Assets;

public class SC : MonoBehaviour
{
    /// <summary>
    /// Static access point read by other classes; only the first SC to wake sets it, and later
    /// instances leave it pointing at the first.
    /// </summary>
    public static SC System;

    private AstronautInputPC astronautInputPC;
    private MechInput mechInput;
    private TransporterInput transporterInput;
    private ArachnidInput arachnidInput;
    private GuardInput guardInput;
    private LoungerInput loungerInput;
    private ElectroTankInput electroTankInput;
    private MineLayerInput mineLayerInput;
    private RacerInput racerInput;
    private DragonflyInput dragonflyInput;
    private Lime03Input lime03Input;

    /// <summary>
    /// The input component chosen by the most recent Run* call; TurnInput turns it back on after
    /// DisableAllInput.
    /// </summary>
    private InputPC activeInput;

    [HideInInspector] public bool isDay { get; private set; }
    /// <summary>
    /// Planet angle in degrees where the controlled object died; GameOver records it and NextGame
    /// picks a respawn point from it.
    /// </summary>
    public float deathAngle;
    public LayerController layerController;
    public RobotAIController robotsAI;
    public AlienAIController aliensAI;

    /// <summary>
    /// Planet radius in world units; LoadGame places restored machines at this distance from the
    /// planet centre.
    /// </summary>
    public const float ELYSIUM_RADIUS = 44;
    public const float DISTANCE = 60f;
    public const float GRAVITY = 550;
    /// <summary>
    /// SetNight skips the enemy wave when this many or more alien-side objects already exist.
    /// </summary>
    public const int OBJECTS_LIMIT = 25;
    /// <summary>
    /// Seconds for each of the four phases of TimeCounter (day, dusk fade, night, dawn fade), so
    /// one full cycle lasts 260 seconds.
    /// </summary>
    public const float DAY_TIME = 65;

    /// <summary>
    /// Set while a SlowDown coroutine runs, so overlapping calls do not start a second one.
    /// </summary>
    public bool isSlowMotion;
    /// <summary>
    /// Set by BuildPause and cleared by ResumeBuildPause; SlowDown checks it so that ending slow
    /// motion does not restart time during a build pause.
    /// </summary>
    public bool isBuildPause;

    [Header("Transforms")]
    public Transform spaceT;
    public Transform elysiumT;
    public Transform mainCameraT;
    public UIController uiController;
    public Background background;
    public ParticleSystem mainSmoke;
    public ParticleSystem backgroundSpaceSmoke;
    public Light2D globalLight;
    public Light2D pointLight;
    public LayerMask groundLayer;
    public LayerMask laserLayer;
    public LayerMask laserBodyMask;

    public AstronautInMachine astronautInMachine { get; private set; }
    public MainCamera mainCameraControl { get; private set; }
    public Camera mainCamera { get; private set; }
    public ElysiumPlanet elysium { get; private set; }
    public Spawner spawner { get; private set; }
    /// <summary>
    /// The object the player currently drives; every Run* call replaces it.
    /// </summary>
    public SpaceObject controledObject { get; private set; }
    public WaveController waveController { get; private set; }
    public ActivityController activityController { get; private set; }
    public GeneralNameSpace.PlayerControl PlayerControl { get; private set; }
    public Transform PlayerTransform
    {
        // Unity's object test is false both for null and for a destroyed object, so once the
        // controlled object is gone this falls back to the space root transform.
        get
        {
            if (controledObject)
            {
                return controledObject.transform;
            }
            else
            {
                return this.spaceT;
            }
        }
    }

    public Quaternion PlayerRotation
    {
        // Uses the same fallback to the space root as PlayerTransform.
        get
        {
            if (controledObject)
            {
                return controledObject.transform.rotation;
            }
            else
            {
                return this.spaceT.rotation;
            }
        }
    }

    /// <summary>
    /// Snapshot of the astronaut's health and mode, filled by SetAstronautInMachine and reset by
    /// RemoveAstronautInMachine.
    /// </summary>
    public struct AstronautInMachine
    {
        public bool isIn;
        public float health;
        public GeneralNameSpace.AstronautMode mode;
    }

    /// <summary>
    /// Read once in Start to choose between the first-run setup and the normal startup message, so
    /// it must be set before Start runs.
    /// </summary>
    public bool setNewGame { get; set; }
    public bool isLoadingTime { get; set; }

    private void Awake()
    {
        if (System == null)
        {
            System = this;
        }
        AwakeSC();
    }

    private void AwakeSC()
    {
        // Save data is loaded first because Start and LoadGame read SystemStatus.status.
        SystemStatus.LoadStatus();

        elysium = elysiumT.GetComponent<ElysiumPlanet>();

        // Every input component lives on the first child and starts disabled, so no controllable
        // object reacts to input until a Run* method enables exactly one of them.
        astronautInputPC = transform.GetChild(0).GetComponent<AstronautInputPC>(); astronautInputPC.enabled = false;
        mechInput = transform.GetChild(0).GetComponent<MechInput>(); mechInput.enabled = false;
        transporterInput = transform.GetChild(0).GetComponent<TransporterInput>(); transporterInput.enabled = false;
        arachnidInput = transform.GetChild(0).GetComponent<ArachnidInput>(); arachnidInput.enabled = false;
        guardInput = transform.GetChild(0).GetComponent<GuardInput>(); guardInput.enabled = false;
        loungerInput = transform.GetChild(0).GetComponent<LoungerInput>(); loungerInput.enabled = false;
        electroTankInput = transform.GetChild(0).GetComponent<ElectroTankInput>(); electroTankInput.enabled = false;
        mineLayerInput = transform.GetChild(0).GetComponent<MineLayerInput>(); mineLayerInput.enabled = false;
        racerInput = transform.GetChild(0).GetComponent<RacerInput>(); racerInput.enabled = false;
        dragonflyInput = transform.GetChild(0).GetComponent<DragonflyInput>(); dragonflyInput.enabled = false;
        lime03Input = transform.GetChild(0).GetComponent<Lime03Input>(); lime03Input.enabled = false;


        mainCamera = mainCameraT.GetComponent<Camera>();
        aliensAI = new AlienAIController();
        robotsAI = new RobotAIController();
        spawner = spaceT.GetComponent<Spawner>();
        layerController = new LayerController();
        waveController = this.GetComponent<WaveController>();
        activityController = this.GetComponent<ActivityController>();
        // Replaces any inspector value with a mask of the Elysium and SpaceElement layers; each
        // shifted bit is a layer index from NameToLayer.
        groundLayer = (1 << LayerMask.NameToLayer("Elysium")) | (1 << LayerMask.NameToLayer("SpaceElement"));
    }

    private void Start()
    {
        // The astronaut is created and made the controlled object before the day cycle starts,
        // because SetDay and OnNewGame read controledObject's planet rotation. It appears one
        // world unit above building slot 0.
        RunAstronaut(spawner.CreateAstronaut(elysium.architecture.GetSlot(0).transform.position + new Vector3(0, 1, 0)));

        // Starts at index 1, so the first child of the space root keeps its own active state while
        // every other child is switched on.
        for (int i = 1; i < spaceT.childCount; i++)
        {
            spaceT.GetChild(i).gameObject.SetActive(true);
        }
        // StartCoroutine runs the coroutine up to its first yield at once, so SetDay has already
        // run when this call returns.
        StartCoroutine(TimeCounter());
        if (setNewGame)
        {
            OnNewGame();
        }
        else
        {
            OnNormalGame();
        }
        // Saved buildings, robots, machines and boxes are restored after the new-game or
        // normal-game setup.
        LoadGame();
    }

    private void FixedUpdate()
    {
        // mainCameraControl is created by the Run* call in Start, so it exists before the first
        // physics step.
        mainCameraControl.CameraUpdate();
    }

    private void LateUpdate()
    {
        background.BackgroundUpdate();
    }

    /// <summary>
    /// Each pass runs one full cycle and then starts a fresh copy of itself, so the cycle repeats
    /// for as long as this component runs coroutines. WaitForSeconds and Time.deltaTime both use
    /// scaled time, so a build pause at time scale 0 halts the cycle.
    /// </summary>
    IEnumerator TimeCounter()
    {
        SetDay();
        yield return new WaitForSeconds(DAY_TIME);
        float counter = 0;
        float duration = DAY_TIME;
        while (counter < duration)
        {
            counter += Time.deltaTime;
            // Dusk fades the point light linearly from 0.65 to 0.1; halfway through, at 32.5
            // seconds, it is 0.65 - 0.55 × 0.5 = 0.375.
            pointLight.intensity = (0.65f - 0.55f * counter / duration);
            yield return null;
        }
        SetNight();
        yield return new WaitForSeconds(DAY_TIME);
        counter = 0;
        while (counter < duration)
        {
            counter += Time.deltaTime;
            // Dawn mirrors dusk and raises the intensity from 0.1 back to 0.65.
            pointLight.intensity = (0.1f + 0.55f * counter / duration);
            yield return null;
        }
        // Progress is saved once per full cycle, after dawn.
        SystemStatus.SaveStatus();
        StartCoroutine(TimeCounter());
    }

    IEnumerator Sprites()
    {
        float maxDistance = AspectDistance() * 2;
        List<SpriteRenderer> spaceSprites = new List<SpriteRenderer>(spaceT.GetComponentsInChildren<SpriteRenderer>());
        for (int i = 0; i < spaceSprites.Count; i++)
        {
            if (Vector2.Distance(spaceSprites[i].transform.position, mainCameraT.position) > maxDistance)
            {
                spaceSprites[i].enabled = false;
            }
            else
            {
                spaceSprites[i].enabled = true;
            }
        }
        yield return new WaitForSecondsRealtime(1);
        StartCoroutine(Sprites());
    }

    public SpaceObject[] GetRobots()
    {
        List<SpaceObject> robots = new List<SpaceObject>();
        return robots.ToArray();
    }

    /// <summary>
    /// Collects every active component of the seven hostile types under the space root, the root
    /// included. With all set to false, dead entries and any farther from the controlled object
    /// than AspectDistance are dropped, which needs a controlled object to exist.
    /// </summary>
    public SpaceObject[] GetAliens(bool all = true)
    {
        List<SpaceObject> aliens = new List<SpaceObject>();
        aliens.AddRange(spaceT.GetComponentsInChildren<Alien>());
        aliens.AddRange(spaceT.GetComponentsInChildren<Weaver>());
        aliens.AddRange(spaceT.GetComponentsInChildren<Drone>());
        aliens.AddRange(spaceT.GetComponentsInChildren<Ufo>());
        aliens.AddRange(spaceT.GetComponentsInChildren<Portal>());
        aliens.AddRange(spaceT.GetComponentsInChildren<Destroyer>());
        aliens.AddRange(spaceT.GetComponentsInChildren<Garbage>());
        if (all == true)
        {
            return aliens.ToArray();
        }
        else
        {
            // Walks backward so that RemoveAt does not shift entries that are still to be checked.
            for (int i = aliens.Count - 1; i >= 0; i--)
            {
                if (aliens[i].isDead || Vector2.Distance(aliens[i].transform.position, controledObject.transform.position) > AspectDistance())
                {
                    aliens.RemoveAt(i);
                }
            }
            return aliens.ToArray();
        }
    }

    /// <summary>
    /// Relies on the declaration order of SpaceType: everything up to Robot_Death, plus the
    /// Astronaut to Dragonfly and Mech to SuperMech ranges, counts as a robot. Inserting a new
    /// member inside or beside these ranges changes how it is classified.
    /// </summary>
    public bool IsRobotType(GeneralNameSpace.SpaceType type)
    {
        if (type <= GeneralNameSpace.SpaceType.Robot_Death
            || (type >= GeneralNameSpace.SpaceType.Astronaut && type <= GeneralNameSpace.SpaceType.Dragonfly)
            || (type >= GeneralNameSpace.SpaceType.Mech && type <= GeneralNameSpace.SpaceType.SuperMech))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Follows the same ordering rule as IsRobotType: the Alien to Destroyer and BaseAlien to
    /// SuperAlien ranges, plus Garbage.
    /// </summary>
    public bool IsAlienType(GeneralNameSpace.SpaceType type)
    {
        if ((type >= GeneralNameSpace.SpaceType.Alien && type <= GeneralNameSpace.SpaceType.Destroyer)
            || type == GeneralNameSpace.SpaceType.Garbage
            || (type >= GeneralNameSpace.SpaceType.BaseAlien && type <= GeneralNameSpace.SpaceType.SuperAlien))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Unlike the two range checks above, this one names each neutral type, so a new neutral type
    /// must be added here explicitly.
    /// </summary>
    public bool IsNeutralType(GeneralNameSpace.SpaceType type)
    {
        if (type == GeneralNameSpace.SpaceType.JunkBox
            || type == GeneralNameSpace.SpaceType.HealthBox
            || type == GeneralNameSpace.SpaceType.EnergyBox
            || type == GeneralNameSpace.SpaceType.PartsBox
            || type == GeneralNameSpace.SpaceType.Trolley
            || type == GeneralNameSpace.SpaceType.Rock
            || type == GeneralNameSpace.SpaceType.Plant
            || type == GeneralNameSpace.SpaceType.TinyMonster
            || type == GeneralNameSpace.SpaceType.EnergyRock)
        {
            return true;
        }
        return false;
    }

    public int GetSpaceObjectsCount()
    {
        // Counts the active SpaceObject components under the space root and subtracts the Plant
        // components, so plants are left out of the total where they are also SpaceObjects.
        return spaceT.GetComponentsInChildren<SpaceObject>().Length - spaceT.GetComponentsInChildren<Plant>().Length;
    }

    /// <summary>
    /// Unlike the vehicle Run* methods, this one switches the status panel to the astronaut view
    /// and neither closes a building menu nor updates the layer controller.
    /// </summary>
    public void RunAstronaut(Astronaut astronaut)
    {
        controledObject = astronaut;
        // All inputs are turned off before the new one is enabled, so the previously driven object
        // stops reacting.
        DisableAllInput();
        astronautInputPC.enabled = true;
        activeInput = astronautInputPC;
        astronautInputPC.EnableInput(astronaut);
        PlayerControl = GeneralNameSpace.PlayerControl.Astronaut;
        // The camera controller is rebuilt after PlayerControl is set because its constructor
        // takes the new control mode.
        mainCameraControl = new MainCamera(PlayerControl);
        uiController.SetStatusUI(uiController.astronautStatus);
    }

    /// <summary>
    /// Vehicle handover takes the same steps as RunAstronaut. Then the menu of the building in the
    /// active slot is told the player left, and the layer controller is pointed at the vehicle.
    /// RunTransporter through RunLime03 follow this pattern with their own input component and
    /// PlayerControl value.
    /// </summary>
    public void RunMech(Mech mech)
    {
        controledObject = mech;
        DisableAllInput();
        mechInput.enabled = true;
        activeInput = mechInput;
        mechInput.EnableInput(mech);
        PlayerControl = GeneralNameSpace.PlayerControl.Mech;
        mainCameraControl = new MainCamera(PlayerControl);
        // The active slot or its building may be missing; the null-conditional calls then skip the
        // notification.
        elysium.architecture.activeSlot?.building?.menu.OnPlayerExited();
        layerController.UpdateControlledElement(mech);
    }

    public void RunTransporter(Transporter transporter)
    {
        controledObject = transporter;
        DisableAllInput();
        transporterInput.enabled = true;
        activeInput = transporterInput;
        transporterInput.EnableInput(transporter);
        PlayerControl = GeneralNameSpace.PlayerControl.Transporter;
        mainCameraControl = new MainCamera(PlayerControl);
        elysium.architecture.activeSlot?.building?.menu.OnPlayerExited();
        layerController.UpdateControlledElement(transporter);
    }

    public void RunArachnid(Arachnid arachnid)
    {
        controledObject = arachnid;
        DisableAllInput();
        arachnidInput.enabled = true;
        activeInput = arachnidInput;
        arachnidInput.EnableInput(arachnid);
        PlayerControl = GeneralNameSpace.PlayerControl.Arachnid;
        mainCameraControl = new MainCamera(PlayerControl);
        elysium.architecture.activeSlot?.building?.menu.OnPlayerExited();
        layerController.UpdateControlledElement(arachnid);
    }

    public void RunGuard(Guard guard)
    {
        controledObject = guard;
        DisableAllInput();
        guardInput.enabled = true;
        activeInput = guardInput;
        guardInput.EnableInput(guard);
        PlayerControl = GeneralNameSpace.PlayerControl.Guard;
        mainCameraControl = new MainCamera(PlayerControl);
        elysium.architecture.activeSlot?.building?.menu.OnPlayerExited();
        layerController.UpdateControlledElement(guard);
    }

    public void RunLounger(Lounger lounger)
    {
        controledObject = lounger;
        DisableAllInput();
        loungerInput.enabled = true;
        activeInput = loungerInput;
        loungerInput.EnableInput(lounger);
        PlayerControl = GeneralNameSpace.PlayerControl.Lounger;
        mainCameraControl = new MainCamera(PlayerControl);
        elysium.architecture.activeSlot?.building?.menu.OnPlayerExited();
        layerController.UpdateControlledElement(lounger);
    }

    public void RunElectroTank(ElectroTank tank)
    {
        controledObject = tank;
        DisableAllInput();
        electroTankInput.enabled = true;
        activeInput = electroTankInput;
        electroTankInput.EnableInput(tank);
        PlayerControl = GeneralNameSpace.PlayerControl.ElectroTank;
        mainCameraControl = new MainCamera(PlayerControl);
        elysium.architecture.activeSlot?.building?.menu.OnPlayerExited();
        layerController.UpdateControlledElement(tank);
    }

    public void RunMineLayer(MineLayer mineLayer)
    {
        controledObject = mineLayer;
        DisableAllInput();
        mineLayerInput.enabled = true;
        activeInput = mineLayerInput;
        mineLayerInput.EnableInput(mineLayer);
        PlayerControl = GeneralNameSpace.PlayerControl.MineLayer;
        mainCameraControl = new MainCamera(PlayerControl);
        elysium.architecture.activeSlot?.building?.menu.OnPlayerExited();
        layerController.UpdateControlledElement(mineLayer);
    }

    public void RunRacer(Racer racer)
    {
        controledObject = racer;
        DisableAllInput();
        racerInput.enabled = true;
        activeInput = racerInput;
        racerInput.EnableInput(racer);
        PlayerControl = GeneralNameSpace.PlayerControl.Racer;
        mainCameraControl = new MainCamera(PlayerControl);
        elysium.architecture.activeSlot?.building?.menu.OnPlayerExited();
        layerController.UpdateControlledElement(racer);
    }

    public void RunDragonfly(Dragonfly dragonfly)
    {
        controledObject = dragonfly;
        DisableAllInput();
        dragonflyInput.enabled = true;
        activeInput = dragonflyInput;
        dragonflyInput.EnableInput(dragonfly);
        PlayerControl = GeneralNameSpace.PlayerControl.Dragonfly;
        mainCameraControl = new MainCamera(PlayerControl);
        elysium.architecture.activeSlot?.building?.menu.OnPlayerExited();
        layerController.UpdateControlledElement(dragonfly);
    }

    public void RunLime03(Lime03 craft)
    {
        controledObject = craft;
        DisableAllInput();
        lime03Input.enabled = true;
        activeInput = lime03Input;
        lime03Input.EnableInput(craft);
        PlayerControl = GeneralNameSpace.PlayerControl.Lime03;
        mainCameraControl = new MainCamera(PlayerControl);
        elysium.architecture.activeSlot?.building?.menu.OnPlayerExited();
        layerController.UpdateControlledElement(craft);
    }

    public void SetDay()
    {
        // The day count advances only while it is at most 50, so it stops at 51; stats[0] moves in
        // step with it.
        if (SystemStatus.status.day <= 50)
        {
            SystemStatus.status.day++;
            SystemStatus.status.stats[0]++;
        }
        isDay = true;
        activityController.CreateActivity();
        // Rocks are replenished only when fewer than 10 exist. That means 3 or 4 clusters, since
        // the int Random.Range excludes its upper bound, each of 2 or 3 rocks.
        if (spaceT.GetComponentsInChildren<Rock>().Length < 10)
        {
            int clusterCount = Random.Range(3, 5);
            for (int j = 0; j < clusterCount; j++)
            {
                // Picks a field 45 to 314 degrees away from the player's angle (shifted by -90),
                // so rocks do not appear right on top of the player. The inner % 360 can go
                // negative, so 360 is added before taking it again; for a z of 30 the base is 300,
                // and an offset of 100 gives angle 40.
                Field spawnField = elysium.fields.GetField(((360 + (controledObject.elysiumRotation.eulerAngles.z - 90) % 360) % 360 + Random.Range(45, 315)) % 360);
                int spawnCount = Random.Range(2, 4);
                for (int i = 0; i < spawnCount; i++)
                {
                    // Each rock lands 5 units along the field's up direction, scattered within a
                    // radius of 2.
                    spawner.Create(GeneralNameSpace.SpaceType.Rock,
                        (Vector2)spawnField.transform.position + (Vector2)spawnField.transform.up * 5 + Random.insideUnitCircle * 2);
                }
            }
        }
    }

    public void SetNight()
    {
        isDay = false;
        // Counts every alien-side object against OBJECTS_LIMIT, dead or distant ones included.
        if (GetAliens(true).Length < OBJECTS_LIMIT)
        {
            waveController.Wave();
        }
    }

    /// <summary>
    /// Only turns components off; activeInput is kept so that TurnInput can restore it.
    /// </summary>
    public void DisableAllInput()
    {
        astronautInputPC.enabled = false;
        mechInput.enabled = false;
        transporterInput.enabled = false;
        guardInput.enabled = false;
        arachnidInput.enabled = false;
        loungerInput.enabled = false;
        mineLayerInput.enabled = false;
        electroTankInput.enabled = false;
        racerInput.enabled = false;
        dragonflyInput.enabled = false;
        lime03Input.enabled = false;
    }

    /// <summary>
    /// Needs an earlier Run* call, since activeInput is null until then.
    /// </summary>
    public void TurnInput()
    {
        activeInput.enabled = true;
    }

    /// <summary>
    /// Copies health and mode at the moment of the call; later changes to the astronaut are not
    /// reflected in the snapshot.
    /// </summary>
    public void SetAstronautInMachine(Astronaut astronaut, bool wasIn)
    {
        astronautInMachine = new AstronautInMachine
        {
            isIn = wasIn,
            health = astronaut.health,
            mode = astronaut.mode
        };
    }

    public void RemoveAstronautInMachine()
    {
        astronautInMachine = new AstronautInMachine
        {
            isIn = false,
            health = 0,
            mode = GeneralNameSpace.AstronautMode.Pistol
        };
    }

    public GameObject CreatePrefab(GameObject prefab)
    {
        // Parenting to the space root puts the new object in the set scanned by GetAliens,
        // GetSpaceObjectsCount and SaveStatus.
        return Instantiate(prefab, spaceT);
    }

    public void DestroyObject(GameObject obj, float time = 1)
    {
        Destroy(obj, time);
    }

    public Vector2 MousePos()
    {
        // Input.mousePosition has a z of 0, and the Vector2 conversion keeps only x and y of the
        // result.
        return mainCamera.ScreenToWorldPoint(Input.mousePosition);
    }

    /// <summary>
    /// World distance from the bottom-left viewport corner to the view centre, about half the
    /// screen diagonal; for an orthographic size of 10 at 16:9 that is sqrt(17.8² + 10²) ≈ 20.4.
    /// </summary>
    public float AspectDistance()
    {
        return Vector3.Distance(mainCamera.ViewportToWorldPoint(new Vector3(0, 0, 0)),
            mainCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 0)));
    }

    /// <summary>
    /// The request is dropped while slow motion is already running or when it is turned off in the
    /// settings.
    /// </summary>
    public void SlowDown(float time, float timeScale = 0.03f, float offset = 0)
    {
        if (!isSlowMotion && GameStatus.status.enableSlowMotion)
        {
            StartCoroutine(Slow());
        }

        IEnumerator Slow()
        {
            isSlowMotion = true;
            // The start delay counts scaled time, while the slow phase below counts real seconds
            // so the reduced time scale does not stretch it.
            yield return new WaitForSeconds(offset);
            Time.timeScale = 0.1f;
            // fixedDeltaTime scales with timeScale (0.1 × 0.02 = 0.002), so physics still steps
            // about 50 times per real second.
            Time.fixedDeltaTime = Time.timeScale * 0.02f;
            yield return new WaitForSecondsRealtime(time);
            // A pause or build pause opened meanwhile keeps time stopped; closing it restores it.
            if (!GameMenu.isPause && !isBuildPause)
            {
                Time.timeScale = 1;
                Time.fixedDeltaTime = 0.02f;
            }
            isSlowMotion = false;
        }
    }

    public void OnNewBuilding(int indexSlot)
    {
    }

    //======= Системы первого запуска игры и стандартная инициализация ======
    void OnNewGame()
    {
        int energyBoxCount;

        // Seeds 5 randomly chosen fields away from the player. Each gets 3 or 4 energy boxes and
        // as many parts boxes, within one unit of a point 5 units above the field.
        for (int i = 0; i < 5; i++)
        {
            Field spawnField = elysium.fields.GetField(((360 + (controledObject.elysiumRotation.eulerAngles.z - 90) % 360) % 360 + Random.Range(45, 315)) % 360);
            energyBoxCount = Random.Range(3, 5);
            for (int j = 0; j < energyBoxCount; j++)
            {
                spawner.Create(GeneralNameSpace.SpaceType.EnergyBox,
                    (Vector2)spawnField.transform.position + (Vector2)spawnField.transform.up * 5 + Random.insideUnitCircle * 1);

                spawner.Create(GeneralNameSpace.SpaceType.PartsBox,
                    (Vector2)spawnField.transform.position + (Vector2)spawnField.transform.up * 5 + Random.insideUnitCircle * 1);
            }
        }
        // Shows the tutorial texts HELP_0 to HELP_3, 15 seconds of scaled time apart.
        StartCoroutine(TutorialHelp());
    }

    void OnNormalGame()
    {
        // Shows one random tip from HELP_2 to HELP_4, since the upper bound 5 is excluded.
        Notifications.Add(GC.main.localization.GetText("HELP_" + Random.Range(2, 5).ToString()), true);
    }

    IEnumerator TutorialHelp()
    {
        for (int i = 0; i < 4; i++)
        {
            Notifications.Add(GC.main.localization.GetText("HELP_" + i.ToString()), true);
            yield return new WaitForSeconds(15f);
        }
    }

    void LoadGame()
    {
        isLoadingTime = true;
        // Создание построек
        for (int i = 0; i < SystemStatus.status.buildingSlotData.Length; i++)
        {
            // Every slot receives its unlock state; a buildingIndex of -1 marks an empty slot.
            elysium.architecture.GetSlot(i).UpdateSlot(SystemStatus.status.buildingSlotData[i].isUnlocked);
            if (SystemStatus.status.buildingSlotData[i].buildingIndex != -1)
            {
                elysium.architecture.GetSlot(i).Build(SystemStatus.status.buildingSlotData[i].buildingIndex);
            }
        }
        // Созадание роботов
        for (int i = 0; i < SystemStatus.status.robotsData.Length; i++)
        {
            // A robotIndex of -1 marks an empty save entry.
            if (SystemStatus.status.robotsData[i].robotIndex != -1)
            {
                Vector2 position = new Vector2(SystemStatus.status.robotsData[i].posX, SystemStatus.status.robotsData[i].posY);
                Robot robot = spawner.CreateRobot(SystemStatus.status.robotsData[i].robotIndex,
                    SystemStatus.status.robotsData[i].colorIndex,
                    position);
                robot.name = SystemStatus.status.robotsData[i].name;
                robot.SetDataIndex(i);
            }
        }
        // Созадание машин
        for (int i = 0; i < SystemStatus.status.machinesData.Length; i++)
        {
            if (SystemStatus.status.machinesData[i].isActive)
            {
                // Each active machine i stands on the planet surface (i + 1) × 6 degrees
                // counterclockwise from the Hub; with the Hub at 90 degrees, machine 2 goes to
                // 108. This needs a Hub to exist whenever any machine is active.
                Vector2 position = elysiumT.position + Quaternion.Euler(0, 0,
                    elysium.architecture.GetBuildingOfType<Hub>().elysiumRotation.eulerAngles.z + (i + 1) * 6)
                    * new Vector3(ELYSIUM_RADIUS, 0, 0);

                ControlableMachine machine = spawner.CreateMachine(i, position);
                machine.SetDataIndex(i);
                machine.RecreateEnergyLevel();
            }
        }
        for (int i = 0; i < SystemStatus.status.boxData.Count; i++)
        {
            // Boxes come from the list that SaveStatus last rebuilt.
            SC.System.spawner.Create(SystemStatus.status.boxData[i].boxType,
                new Vector2(SystemStatus.status.boxData[i].positionX, SystemStatus.status.boxData[i].positionY));
        }
    }

    public void GameOver()
    {
        // Stored for NextGame, which respawns the astronaut relative to this angle.
        deathAngle = controledObject.elysiumRotation.eulerAngles.z;
        // The penalty grows with days survived: 5% up to day 5, 10% up to day 10, 15% after that.
        // For 200 parts on day 7 UIController.GameOver removes 20. Parts and XP truncate toward zero.
        int percent = 0;
        if (SystemStatus.status.day <= 5)
        {
            percent = 5;
        }
        else if (SystemStatus.status.day <= 10)
        {
            percent = 10;
        }
        else if (SystemStatus.status.day > 10)
        {
            percent = 15;
        }
        uiController.GameOver(percent);
        // stats[1] counts calls to GameOver.
        SystemStatus.status.stats[1]++;
    }

    public void NextGame()
    {
        // The respawn angle is 30 to 44 degrees to either side of the death angle, at radius 45,
        // one unit beyond ELYSIUM_RADIUS; a death at 100 degrees with an offset of +40 gives 140.
        Vector3 pos = Quaternion.Euler(0, 0, deathAngle + (Random.value > 0.5f ? 1 : -1) * Random.Range(30, 45)) * (Vector3)(new Vector2(45, 0));
        pos += elysiumT.position;
        RunAstronaut(spawner.CreateAstronaut(pos));
    }

    //============= Пауза ========
    public void BuildPause()
    {
        // Zeroing both values freezes physics, TimeCounter and every scaled wait until
        // ResumeBuildPause.
        Time.timeScale = 0f;
        Time.fixedDeltaTime = 0;
        isBuildPause = true;
    }

    public void ResumeBuildPause()
    {
        // Restores the defaults of 1 and 0.02 rather than whatever time scale was in effect before
        // the pause.
        Time.timeScale = 1f;
        Time.fixedDeltaTime = 0.02f;
        isBuildPause = false;
    }

    /// <summary>
    /// Returns localized display names; any type without its own case, such as Mech or SuperMech,
    /// gets the astronaut text.
    /// </summary>
    public static string AutoName(GeneralNameSpace.SpaceType type)
    {
        switch (type)
        {
            case GeneralNameSpace.SpaceType.Astronaut:
                return GC.main.localization.GetText("ASTRONAUT");
            case GeneralNameSpace.SpaceType.Transporter:
                return GC.main.localization.GetText("TRANSPORTER");
            case GeneralNameSpace.SpaceType.Guard:
                return GC.main.localization.GetText("GUARD");
            case GeneralNameSpace.SpaceType.ElectroTank:
                return GC.main.localization.GetText("ELECTROTANK");
            case GeneralNameSpace.SpaceType.Minelayer:
                return GC.main.localization.GetText("MINELAYER");
            case GeneralNameSpace.SpaceType.Arachnid:
                return GC.main.localization.GetText("ARACHNID");
            case GeneralNameSpace.SpaceType.Lounger:
                return GC.main.localization.GetText("LOUNGER");
            case GeneralNameSpace.SpaceType.Racer:
                return GC.main.localization.GetText("RACER");
            case GeneralNameSpace.SpaceType.Dragonfly:
                return GC.main.localization.GetText("DRAGONFLY");
            default:
                return GC.main.localization.GetText("ASTRONAUT");
        }
    }
}
