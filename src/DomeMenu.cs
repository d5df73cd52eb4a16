/*
 * Menu for a dome slot: entering shows a dialog and hides the main window, and each frame the
 * dialog is kept at the screen position of a point 4 units along the slot's rotated up axis.
 */
using UnityEngine;

public class DomeMenu : BuildingMenu
{
	public RectTransform dialog;
	public RectTransform mainWindow;

	public override void OnPlayerEntered(BuildingSlot slot)
	{
		SC.System.elysium.architecture?.SetActiveSlot(slot);
		activeSlot = slot;
		
		mainWindow.gameObject.SetActive(false);
		dialog.gameObject.SetActive(true);
		gameObject.SetActive(true);
	}

	public override void OnPlayerExited()
	{
		dialog.gameObject.SetActive(false);
		mainWindow.gameObject.SetActive(false);
		gameObject.SetActive(false);
	}

	private void Update()
	{
		if(dialog.gameObject.activeSelf)
		{
			// Rotating the offset by the slot's rotation keeps the dialog above the building on a
			// tilted slot.
			dialog.position = SC.System.mainCamera.WorldToScreenPoint(activeSlot.gameObject.transform.position + activeSlot.gameObject.transform.rotation*(new Vector3(0, 4f, 0)));
		}
    }
}
