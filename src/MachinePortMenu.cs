/*
 * Runs the machine port building's UI. It has a floating dialog with tank, create and remove
 * actions, and a window listing machine types. Hover handlers only set flags; Update reads them
 * every frame to pick the dialog title, and also recomputes whether tanking is currently possible.
 * MachineWindow wires each machine button to ShowDetails, which wires the build or go button to
 * TryCreate. TryCreate spends parts, returns the UI to the dialog, spawns the machine on a circle
 * around elysiumT, and marks its machinesData entry as active and built.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Assets;


public class MachinePortMenu : BuildingMenu
{

    [Header("Dialog")]

    public RectTransform dialog;
    public TextMeshProUGUI dialogTitle;
    public UnityEngine.UI.Button tankButton;

    [Header("Window")]
    public RectTransform machineWindow;
    public TextMeshProUGUI xp;
    public TextMeshProUGUI energy;
    public TextMeshProUGUI parts;

    public UnityEngine.UI.Button[] machineButtons;
    public UnityEngine.UI.Button buildButton;
    public UnityEngine.UI.Button goButton;
    public Image thumbnail;
    public TextMeshProUGUI title;

    public TextMeshProUGUI cost;
    public TextMeshProUGUI description;

    /// <summary>
    /// Tank preconditions, recomputed every Update while the dialog is shown and read by DialogTank
    /// in the same frame.
    /// </summary>
    private bool machineStatus;
    private bool machineEnergyLevel;
    private bool energyLevel;
    private bool portNotTanking;

    /// <summary>
    /// Hover flags. The DialogTitle* setters keep at most one of them true.
    /// </summary>
    private bool overTankButton;
    private bool overCreateButton;
    private bool overRemoveButton;

    private void Start()
    {
        SystemStatus.onUpdateResources += OnResourceUpdate;
    }

    private void OnDestroy()
    {
        SystemStatus.onUpdateResources -= OnResourceUpdate;
    }

    public override void OnPlayerEntered(BuildingSlot slot)
    {
        SC.System.elysium.architecture?.SetActiveSlot(slot);
        activeSlot = slot;
        dialog.gameObject.SetActive(true);
        machineWindow.gameObject.SetActive(false);
        gameObject.SetActive(true);
        DialogTitleDefault();
    }

    public override void OnPlayerExited()
    {
        dialog.gameObject.SetActive(false);
        machineWindow.gameObject.SetActive(false);
        gameObject.SetActive(false);
        if (!GameMenu.isPause) SC.System.ResumeBuildPause();
    }



    private void Update()
    {
        if (dialog.gameObject.activeSelf)
        {
            dialog.position = SC.System.mainCamera.WorldToScreenPoint(activeSlot.gameObject.transform.position + activeSlot.gameObject.transform.rotation * new Vector3(0f, 4.5f, 0f));

            machineStatus = (activeSlot.building as MachinePort)?.machine != null;
            // When there is no machine, the lifted comparison of null with 1f yields false, so the
            // tank button stays disabled.
            machineEnergyLevel = (activeSlot.building as MachinePort)?.machine?.GetPercentEnergy() < 1f;
            // Requires more energy than a single frame of tanking at TANKING_SPEED would draw.
            energyLevel = SystemStatus.status.energy > MachinePort.TANKING_SPEED * Time.deltaTime;
            // Assumes the slot's building is a MachinePort; otherwise the cast gives null and this
            // line throws.
            portNotTanking = !(activeSlot.building as MachinePort).isTanking;

            tankButton.interactable = machineStatus && machineEnergyLevel && energyLevel && portNotTanking;

            // Priority is tank, then create, then remove, then the building name. The title is
            // rewritten every frame, so any text set elsewhere lasts only until the next Update.
            if (overTankButton) DialogTank();
            else if (overCreateButton) dialogTitle.text = GC.main.localization.GetText("CREATE_MACHINE");
            else if (overRemoveButton) dialogTitle.text = GC.main.localization.GetText("REMOVE_BUILDING");
            else dialogTitle.text = GC.main.localization.GetText("BUILDING_NAME_2");

        }
    }

    public void Tank()
    {
        (activeSlot.building as MachinePort).Tank();
    }

    /// <summary>
    /// Reports only the first unmet condition. Energy is checked before machine presence, then
    /// machine charge, and finally whether tanking is already running.
    /// </summary>
    void DialogTank()
    {
        if (!energyLevel)
            dialogTitle.text = GC.main.localization.GetText("NO_ENERGY");
        else if (!machineStatus)
            dialogTitle.text = GC.main.localization.GetText("NO_NEAR_MACHINE");
        else if (!machineEnergyLevel)
            dialogTitle.text = GC.main.localization.GetText("MACHINE_TANKED");
        else if (portNotTanking)
            dialogTitle.text = GC.main.localization.GetText("TANK_MACHINE");
        else
            dialogTitle.text = GC.main.localization.GetText("TANKING_MACHINE");
    }

    public void DialogTitle(string key)
    {
        dialogTitle.text = GC.main.localization.GetText(key);
    }

    /// <summary>
    /// The hover setters only change flags; Update turns them into text on the next frame.
    /// </summary>
    public void DialogTitleTank()
    {
        overTankButton = true;
        overCreateButton = false;
        overRemoveButton = false;
    }

    public void DialogTitleCreate()
    {
        overTankButton = false;
        overCreateButton = true;
        overRemoveButton = false;
    }

    public void DialogTitleRemove()
    {
        overTankButton = false;
        overCreateButton = false;
        overRemoveButton = true;
    }

    public void DialogTitleDefault()
    {
        overTankButton = false;
        overCreateButton = false;
        overRemoveButton = false;
    }

    public void MachineWindow()
    {
        dialog.gameObject.SetActive(false);
        machineWindow.gameObject.SetActive(true);

        // A mismatch is only logged. The loop indexes machinesUnlockStatus and machinesPrefabs by
        // button index, so shorter arrays throw.
        if (machineButtons.Length != SystemStatus.status.machinesData.Length || machineButtons.Length != SC.System.spawner.machinesPrefabs.Length)
            Debug.LogWarning("Machines Buttons != Machines Prefabs != Machine Data");

        if (GameStatus.status.enableBuildPause)
            SC.System.BuildPause();

        for (int i = 0; i < machineButtons.Length; i++)
        {
            // Capture 'i' safely in a local constant
            int index = i;
            machineButtons[i].onClick.RemoveAllListeners();
            machineButtons[i].onClick.AddListener(() => ShowDetails(index));
            // Locked machines get a disabled button, the white thumbnail, and child 1 shown;
            // unlocked ones get the colour thumbnail with child 1 hidden.
            machineButtons[i].interactable = SystemStatus.status.machinesUnlockStatus[i];
            machineButtons[i].transform.GetChild(0).GetComponent<Image>().sprite = SystemStatus.status.machinesUnlockStatus[i] ? SC.System.spawner.machinesPrefabs[i].thumbnailColor : SC.System.spawner.machinesPrefabs[i].thumbnailWhite;
            machineButtons[i].transform.GetChild(1).gameObject.SetActive(!SystemStatus.status.machinesUnlockStatus[i]);
        }

        // Preselects the first unlocked machine. If none is unlocked, the detail panel keeps
        // whatever it showed before.
        for (int i = 0; i < SystemStatus.status.machinesUnlockStatus.Length; i++)
            if (SystemStatus.status.machinesUnlockStatus[i])
            {
                ShowDetails(i);
                break;
            }

        energy.text = SystemStatus.status.energy.ToString("0") + "/" + SystemStatus.status.energyMax.ToString();
        xp.text = SystemStatus.status.xp.ToString();
        parts.text = SystemStatus.status.parts.ToString() + "/" + SystemStatus.status.partsMax.ToString();
    }

    void OnResourceUpdate()
    {
        energy.text = SystemStatus.status.energy.ToString("0") + "/" + SystemStatus.status.energyMax.ToString();
        xp.text = SystemStatus.status.xp.ToString();
        parts.text = SystemStatus.status.parts.ToString() + "/" + SystemStatus.status.partsMax.ToString();
    }

    /// <summary>
    /// The description key is the uppercased type name plus "_DESCRIPTION"; for example, type Probe
    /// becomes "PROBE_DESCRIPTION". A machine that was built before swaps the build button for the
    /// go button and shows a flat 100.
    /// </summary>
    void ShowDetails(int index)
    {
        title.text = SC.AutoName(SC.System.spawner.machinesPrefabs[index].type);
        description.text = GC.main.localization.GetText(SC.System.spawner.machinesPrefabs[index].type.ToString().ToUpper() + "_DESCRIPTION");
        cost.text = SC.System.spawner.machinesPrefabs[index].cost.ToString();
        thumbnail.sprite = SC.System.spawner.machinesPrefabs[index].image;

        if (SystemStatus.status.machinesData[index].isBuildedFirstTime)
        {
            buildButton.gameObject.SetActive(false);
            goButton.gameObject.SetActive(true);


            goButton.onClick.RemoveAllListeners();
            goButton.onClick.AddListener(() => TryCreate(index));
            // 100 matches the rebuild price charged in TryCreate.
            cost.text = 100.ToString();

        }
        else
        {
            buildButton.gameObject.SetActive(true);
            goButton.gameObject.SetActive(false);
            buildButton.onClick.RemoveAllListeners();
            buildButton.onClick.AddListener(() => TryCreate(index));
            cost.text = SC.System.spawner.machinesPrefabs[index].cost.ToString();
        }
    }

    void ResetDetails()
    {
        title.text = "";
        cost.text = "";
        thumbnail.sprite = null;

        buildButton.gameObject.SetActive(false);
        goButton.gameObject.SetActive(false);
        cost.text = "";
    }

    /// <summary>
    /// Only a machine type whose entry is not active can be spawned, so each type has at most one
    /// active machine through this path.
    /// </summary>
    void TryCreate(int index)
    {
        if (!SystemStatus.status.machinesData[index].isActive)
            if (SystemStatus.RemoveParts(SystemStatus.status.machinesData[index].isBuildedFirstTime ? 100 : (int)SC.System.spawner.machinesPrefabs[index].cost))
            {

                // Rotates (ELYSIUM_RADIUS, 0) by the current elysium angle plus a random 2 to 4
                // degrees to either side, then offsets by elysiumT. Example: an angle of 90 with
                // an offset of +3 gives a point at 93 degrees.
                Vector2 pos = SC.System.elysiumT.position + Quaternion.Euler(0f, 0f, SC.System.controledObject.elysiumRotation.eulerAngles.z + (Random.value > 0.5f ? 1f : -1f) * Random.Range(2f, 4f)) * new Vector2(SC.ELYSIUM_RADIUS, 0f);

                // Returns the UI to the dialog for the same slot. OnPlayerExited runs inside
                // Close, which resumes the build pause unless the game menu is paused.
                Close();
                OnPlayerEntered(activeSlot);
                ControlableMachine machine = SC.System.spawner.CreateMachine(index, pos);

                machine.SetDataIndex(index);

                // Must run before isBuildedFirstTime is set below, so that only rebuilds take this
                // branch.
                if (SystemStatus.status.machinesData[index].isBuildedFirstTime)
                    machine.RecreateEnergyLevel();

                // Marking the entry active blocks a second spawn of this type in TryCreate.
                SystemStatus.status.machinesData[index].isActive = true;
                SystemStatus.status.machinesData[index].isBuildedFirstTime = true;

                AC.sound.Play(SC.System.controledObject.transform.position, "RobotBuild", 1f);

            }
            else
            {
                Notifications.Add(GC.main.localization.GetText("NO_RESOURCES"), true);
                AC.sound.Play(SC.System.controledObject.transform.position, "ErrorNotification", 1f);
            }
        else
        {
            AC.sound.Play(SC.System.controledObject.transform.position, "ErrorNotification", 1f);
            Notifications.Add(GC.main.localization.GetText("MACHINE_ACTIVE"), true);
        }
    }

    public void Close()
    {
        OnPlayerExited();
    }
}
