/*
 * Abstract base for building menus: subclasses open and close on the player entering and leaving a
 * slot and store it in activeSlot, which Remove reads to name the building in a confirmation
 * prompt whose confirm callback is PromptRemove.
 */
using UnityEngine;

public abstract class BuildingMenu : MonoBehaviour
{
	protected BuildingSlot activeSlot;

	public abstract void OnPlayerEntered(BuildingSlot slot);
	public abstract void OnPlayerExited();

	public void Remove()
	{
		SC.System.uiController.prompt.ShowPrompt(GC.main.localization.GetText("REMOVE_BUILDING_PROMPT"), GC.main.localization.GetText("BUILDING_NAME_" + SystemStatus.status.buildingSlotData[activeSlot.index].buildingIndex), null, PromptRemove);
	}

	public void PromptRemove()
	{
		SC.System.elysium.architecture.activeSlot.Remove();
    }
}
