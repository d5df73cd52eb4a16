/*
 * Menu for the hub slot. Entering shows a dialog with the default title and hides the achievements
 * and stats panels. Update keeps the dialog 5.5 units above the slot on screen. Stats fills the
 * stats list from the saved status, and Close hides every panel.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HubMenu : BuildingMenu
{
	public GameObject achivs;

	[Header("Stats")]
	public GameObject stats;
	public Transform statsContent;
	public Scrollbar statsScrollbar;

	[Header("Dialog")]
	public RectTransform dialog;
	public TextMeshProUGUI dialogTitle;

	public override void OnPlayerEntered(BuildingSlot slot)
	{
		SC.System.elysium.architecture?.SetActiveSlot(slot);
		activeSlot = slot;

		dialog.gameObject.SetActive(true);
		DialogTitleDefault();

		gameObject.SetActive(true);

		achivs.SetActive(false);
		stats.SetActive(false);
		DialogTitleDefault();
	}

	public override void OnPlayerExited()
	{
		Close();
	}

	public void Update()
	{
		if(dialog.gameObject.activeSelf)
		{
			// The offset is rotated with the slot, so the point stays above the building whatever
			// its tilt.
			dialog.position = SC.System.mainCamera.WorldToScreenPoint(activeSlot.gameObject.transform.position + activeSlot.gameObject.transform.rotation * new Vector3(0, 5.5f, 0));
		}
	}

	public void DialogTitle(string key)
	{
		dialogTitle.text = GC.main.localization.GetText(key);
	}

	public void DialogTitleDefault()
	{
		dialogTitle.text = GC.main.localization.GetText("BUILDING_NAME_0");
	}

	public void Achvs()
	{
		
	}

	public void Stats()
	{
		// Only logs a mismatch; the loop below still indexes children by stats entry, so
		// statsContent needs at least as many children as there are stats.
		if(SystemStatus.status.stats.Length != statsContent.childCount)
		{
			Debug.LogWarning("Stats info != stats save");
		}

		stats.gameObject.SetActive(true);
		statsScrollbar.value = 1;
		// Forces the canvas layout to rebuild now, so the scrollbar value set above is applied to
		// the freshly shown panel.
		Canvas.ForceUpdateCanvases();

		for (int i = 0; i < SystemStatus.status.stats.Length; i++)
		{
			// Each row's child 0 takes the localized label STATS_i and child 1 takes the stored
			// value.
			statsContent.GetChild(i).GetChild(0).GetComponent<TextMeshProUGUI>().text = GC.main.localization.GetText("STATS_" + i);
			statsContent.GetChild(i).GetChild(1).GetComponent<TextMeshProUGUI>().text = SystemStatus.status.stats[i].ToString();
		}
	}

	public void Close()
	{
		achivs.SetActive(false);
		stats.SetActive(false);
		dialog.gameObject.SetActive(false);
	}
}
