/*
 * Shows health, energy and name for one SpaceObject, refreshing after each frame's updates once
 * EnableInfo has set the target. ControlableMachine targets show energy and a fixed generated
 * name; other targets can be renamed, and SetNameEditing(true) stops the refresh from overwriting
 * typed text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ObjectInfo : MonoBehaviour {
    private SpaceObject spaceObject;

    public TMP_InputField inputField;
    public TextMeshProUGUI nameText;

    public Image healthImage;
    public Image energyImage;

    public Image edit;
    private bool isNameEditing;

    /// <summary>
    /// Fills the panel before activating it, so its first visible frame already shows this target.
    /// </summary>
    public void EnableInfo(SpaceObject spaceObject) {
        this.spaceObject = spaceObject;
        UpdateInfo();
        gameObject.SetActive(true);
    }

    void LateUpdate() {
        // Null until EnableInfo; Unity's object test also treats a destroyed target as absent, so
        // refreshing stops instead of throwing.
        if (spaceObject) {
            UpdateInfo();
        }
    }

    void UpdateInfo() {
        healthImage.fillAmount = spaceObject.GetPercentHealth();

        if (spaceObject is ControlableMachine) {
            energyImage.transform.parent.gameObject.SetActive(true);
            energyImage.fillAmount = (spaceObject as Machine).GetPercentEnergy();
            edit.enabled = false;
            inputField.interactable = false;
            nameText.alignment = TextAlignmentOptions.Center;
            nameText.text = SC.AutoName(spaceObject.type);

        } else {
            energyImage.transform.parent.gameObject.SetActive(false);
            edit.enabled = true;
            inputField.interactable = true;
            nameText.alignment = TextAlignmentOptions.Center;

            // Skipping this while editing keeps the per-frame refresh from replacing the user's
            // in-progress text.
            if (!isNameEditing) {
                nameText.text = spaceObject.gameObject.name;
            }
        }
    }

    public void OnEndEdit() {
        spaceObject.gameObject.name = inputField.text;
        nameText.text = spaceObject.gameObject.name;

        if (spaceObject is Robot) {
            // Renaming a Robot also copies the name into its robotsData entry at dataIndex.
            SystemStatus.status.robotsData[(spaceObject as Robot).dataIndex].name = spaceObject.gameObject.name;
        }
    }

    public void Close() {
        gameObject.SetActive(false);
    }

    public void SetNameEditing(bool on) {
        isNameEditing = on;   
    }
}
