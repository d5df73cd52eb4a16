/*
 * Runs a laboratory building's UI, where XP buys technologies. Entering the slot shows a small
 * dialog that follows the slot on screen every frame. Opening the technology window replaces the
 * dialog, may start the build pause, and wires each technology button to TryUnlock with its index.
 * TryUnlock only checks whether the player can afford the technology, then shows a prompt whose
 * confirm callback is Unlock. Unlock spends the XP, unlocks the technology and rebuilds the
 * window. Details and Price apply the same discount rule to technologies 3 and 4.
 */
using UnityEngine;
using TMPro;
using Assets;

public class LaboratoryMenu : BuildingMenu
{

    public RectTransform dialog;
    public TextMeshProUGUI dialogTitle;
    public RectTransform mainWindow;

    public RectTransform detailWindow;

    public TextMeshProUGUI xp;
    public TextMeshProUGUI energy;
    public TextMeshProUGUI parts;

    public UnityEngine.UI.Button[] technologyButtons;
    /// <summary>
    /// Indexed in parallel with technologyButtons and technologyStatus. The costs of technologies 3
    /// and 4 are reduced by the costs of earlier technologies that are already unlocked (see
    /// Price).
    /// </summary>
    public int[] technologyCosts;

    void Start()
    {
    // Subscribed once and removed only at destroy, so the resource labels keep updating while the
    // menu object is inactive.
    SystemStatus.onUpdateResources += OnResourceUpdate;
    }

    void OnDestroy()
    {
        SystemStatus.onUpdateResources -= OnResourceUpdate;
    }

    public override void OnPlayerEntered(BuildingSlot slot)
    {
    // The null-conditional skips the slot hand-off when there is no architecture object.
    SC.System.elysium.architecture?.SetActiveSlot(slot);
        activeSlot = slot;
        mainWindow.gameObject.SetActive(false);
        dialog.gameObject.SetActive(true);
        DialogTitleDefault();
        gameObject.SetActive(true);
        // Projects a point 5 units along the slot's own up axis, so the dialog stays above the
        // building however the slot is rotated.
        dialog.position = SC.System.mainCamera.WorldToScreenPoint(activeSlot.gameObject.transform.position + activeSlot.gameObject.transform.rotation * new Vector3(0f, 5f, 0f));
    }

    public override void OnPlayerExited()
    {
        dialog.gameObject.SetActive(false);
        mainWindow.gameObject.SetActive(false);
        gameObject.SetActive(false);

        // Resumes only when the game menu is not paused, so leaving this building does not lift a
        // pause set by the game menu.
        if (!GameMenu.isPause) SC.System.ResumeBuildPause();
    }

    public void Update()
    {
        // Repositioned every frame because the camera or slot may move. This relies on activeSlot
        // having been set by OnPlayerEntered.
        if (dialog.gameObject.activeSelf)
        {
            dialog.position = SC.System.mainCamera.WorldToScreenPoint(activeSlot.gameObject.transform.position + activeSlot.gameObject.transform.rotation * new Vector3(0f, 5f, 0f));
        }

    }

    public void DialogTitle(string key)
    {
        dialogTitle.text = GC.main.localization.GetText(key);
    }

    public void DialogTitleDefault()
    {
        dialogTitle.text = GC.main.localization.GetText("BUILDING_NAME_3");
    }

    public void TechnologyWindow()
    {
        dialog.gameObject.SetActive(false);
        mainWindow.gameObject.SetActive(true);

        if (GameStatus.status.enableBuildPause)
            SC.System.BuildPause();

        // A mismatch is only logged. The loop below indexes technologyStatus by button index, so
        // fewer status entries than buttons throws an out-of-range exception.
        if (technologyButtons.Length != SystemStatus.status.technologyStatus.Length)
            Debug.LogWarning("Technology buttons != Technology Data");

        for (int i = 0; i < technologyButtons.Length; i++)
        {
            // Capture 'i' safely in a local constant
            int index = i;
            // Clearing first stops repeated openings from stacking handlers, which would make one
            // click call TryUnlock several times.
            technologyButtons[i].onClick.RemoveAllListeners();
            technologyButtons[i].onClick.AddListener(() => TryUnlock(index));
            // A technology that is already unlocked gets a disabled button, so it cannot be bought
            // twice.
            technologyButtons[i].interactable = !SystemStatus.status.technologyStatus[i];
        }

        energy.text = SystemStatus.status.energy.ToString("0") + "/" + SystemStatus.status.energyMax.ToString();
        xp.text = SystemStatus.status.xp.ToString();
        parts.text = SystemStatus.status.parts.ToString() + "/" + SystemStatus.status.partsMax.ToString();

        Details(0);
    }

    void OnResourceUpdate()
    {
        energy.text = SystemStatus.status.energy.ToString("0") + "/" + SystemStatus.status.energyMax.ToString();
        xp.text = SystemStatus.status.xp.ToString();
        parts.text = SystemStatus.status.parts.ToString() + "/" + SystemStatus.status.partsMax.ToString();
    }

    public void CloseTechnologyWindow()
    {
        OnPlayerExited();
    }

    /// <summary>
    /// Writes the price (or the active text) into child 1 of detailWindow and the name into child
    /// 0, so that child order is required. The prices repeat Price's rule: with costs[2]=100 and
    /// costs[3]=250, and technology 2 unlocked, technology 3 shows "150 XP".
    /// </summary>
    public void Details(int index)
    {
        switch (index)
        {
            case 3:
                if (SystemStatus.status.technologyStatus[3])
                    detailWindow.transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = GC.main.localization.GetText("TECHNOLOGY_ACTIVE");
                else
                    detailWindow.transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = (technologyCosts[3] - (SystemStatus.status.technologyStatus[2] ? technologyCosts[2] : 0)).ToString() + " XP";

                break;
            case 4:

                if (SystemStatus.status.technologyStatus[4])
                    detailWindow.transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = GC.main.localization.GetText("TECHNOLOGY_ACTIVE");
                else
                {
                    // Example: costs[4]=500 with technologies 2 (100) and 3 (250) both unlocked
                    // gives 500-100-250 = 150.
                    float price = technologyCosts[4];

                    price -= SystemStatus.status.technologyStatus[2] ? technologyCosts[2] : 0;
                    price -= SystemStatus.status.technologyStatus[3] ? technologyCosts[3] : 0;

                    detailWindow.transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = price.ToString() + " XP";
                }

                break;
            default:
                // Any index other than 3 or 4 reads both arrays directly, so it must be within
                // their bounds.
                detailWindow.transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = SystemStatus.status.technologyStatus[index] ? GC.main.localization.GetText("TECHNOLOGY_ACTIVE") : technologyCosts[index].ToString() + " XP";
                break;
        }

        detailWindow.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = GC.main.localization.GetText("TECHNOLOGY_" + index.ToString());
    }

    public void DetailsOff()
    {

    }

    public void TryUnlock(int index)
    {
        // The affordability check and the deduction are separate. XP is only taken in Unlock,
        // after the prompt is confirmed.
        float price = Price(index);

        if (SystemStatus.status.xp >= price)
        {
            SC.System.uiController.prompt.ShowPrompt(GC.main.localization.GetText("TECHNOLOGY_PROMPT"), price.ToString() + " XP", null, Unlock, index);
        }
        else
        {
            AC.sound.Play(SC.System.controledObject.transform.position, "ErrorNotification", 1f);
            Notifications.Add(GC.main.localization.GetText("NO_RESOURCES"), true);

        }
    }

    /// <summary>
    /// Technology 3 is discounted by technology 2's cost, and technology 4 by those of 2 and 3,
    /// each only if unlocked. Example: costs {.., 100, 250, 500} with only 3 unlocked gives 500-250
    /// = 250 for technology 4.
    /// </summary>
    float Price(int index)
    {
        float price = 0;

        switch (index)
        {
            case 3:
                price = technologyCosts[3] - (SystemStatus.status.technologyStatus[2] ? technologyCosts[2] : 0);
                break;
            case 4:
                price = technologyCosts[4] - (SystemStatus.status.technologyStatus[2] ? technologyCosts[2] : 0) - (SystemStatus.status.technologyStatus[3] ? technologyCosts[3] : 0);
                break;
            default:
                price = technologyCosts[index];
                break;
        }
        return price;
    }

    public void Unlock(int index)
    {
        // Re-checks at confirm time, because XP may have changed while the prompt was open. If
        // RemoveXP reports failure, nothing is unlocked.
        if (!SystemStatus.RemoveXP((int)Price(index))) return;
        AC.sound.Play(SC.System.mainCameraT.position, "TechnologyBuild", 1f);
        Technology.UnlockTechnology(index);
        // Reopening refreshes the button states, the resource labels and the detail panel, which
        // returns to technology 0.
        TechnologyWindow();
    }

}
