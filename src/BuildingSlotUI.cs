/*
 * Sets a slot marker's look. Child 1 must be an Image for the lock sprite and child 2 a
 * TextMeshPro label, so reordering the children breaks both methods.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BuildingSlotUI : MonoBehaviour
{
    public RectTransform rectTransform { get; private set; }

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
    }

    public void SetSlot(int id, bool isLocked, string descriptionKey)
    {
        // Takes isLocked, while UpdateSlot takes isUnlocked; id 3 gives the label "SLOT 3". The
        // scale is also reset to one.
        transform.GetChild(1).GetComponent<Image>().sprite = isLocked ? SC.System.uiController.lockedSlot : SC.System.uiController.unlockedSlot;
        transform.GetChild(2).GetComponent<TextMeshProUGUI>().text = "SLOT " + id;
        rectTransform.localScale = Vector3.one;
    }

    public void UpdateSlot(bool isUnlocked)
    {
        transform.GetChild(1).GetComponent<Image>().sprite = isUnlocked ? SC.System.uiController.unlockedSlot : SC.System.uiController.lockedSlot;
    }
}
