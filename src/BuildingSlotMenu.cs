/*
 * Build menu for an empty building slot. Entering a slot opens the menu, rebuilds one button per
 * building type from the unlock flags, and shows details for the first unlocked type. Clicking a
 * button shows that type's name, description, thumbnail and cost. The build button then charges
 * energy and builds on the slot. Resource labels stay current through the static
 * SystemStatus.onUpdateResources event, subscribed for the menu's lifetime.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Assets;

public class BuildingSlotMenu : MonoBehaviour
{
	private BuildingSlot activeSlot;
	/// <summary>
	/// Building type whose details are shown and which the build button builds; -1 until
	/// ShowDetails first runs.
	/// </summary>
	private int activeIndex = -1;

	public Button[] buildButtons;
	public Button buildActiveButton;

	public TextMeshProUGUI xp;
	public TextMeshProUGUI energy;
	public TextMeshProUGUI parts;

	public Image thumbnail;
	public TextMeshProUGUI title;
	public TextMeshProUGUI description;
	public TextMeshProUGUI cost;

	private void Start()
	{
		SystemStatus.onUpdateResources += OnResourceUpdate;
	}

	private void OnDestroy()
	{
		// The event is static, so a destroyed menu would otherwise stay in its list.
		SystemStatus.onUpdateResources -= OnResourceUpdate;
	}

	/// <summary>
	/// Registers the slot with the architecture, when there is one, before showing the menu, so
	/// other code reading the architecture's active slot sees the same slot.
	/// </summary>
	public void OnPlayerEntered(BuildingSlot slot)
	{
		SC.System.elysium.architecture?.SetActiveSlot(slot);
		activeSlot = slot;
		TurnMenuOn();

		// Picks the first unlocked type; if none is unlocked, the detail panel keeps whatever it
		// showed before.
		for (int i = 0; i < SystemStatus.status.buildingUnlockStatus.Length; i++)
		{
			if (SystemStatus.status.buildingUnlockStatus[i])
			{
				ShowDetails(i);
				break;
			}
		}
	}

	public void OnPlayerExited()
	{
		TurnMenuOff();
	}

	private void TurnMenuOn()
	{
		gameObject.SetActive(true);

		// Button i stands for building type i, so buildButtons must be no longer than the unlock
		// array and the prefab list.
		for (int i = 0; i < buildButtons.Length; i++)
		{
			// Copies the loop variable so each lambda keeps its own index; capturing i would make
			// every button use the final value of i.
			int index = i;
			// Clears listeners from earlier openings so clicks don't stack up calls.
			buildButtons[i].onClick.RemoveAllListeners();
			buildButtons[i].onClick.AddListener(() => ShowDetails(index));

			buildButtons[i].interactable = SystemStatus.status.buildingUnlockStatus[i];
			// Child 0 holds the icon, coloured when unlocked and white when locked; child 1 is
			// shown only while the type is locked.
			buildButtons[i].transform.GetChild(0).GetComponent<Image>().sprite = SystemStatus.status.buildingUnlockStatus[i] ? SC.System.spawner.buildingsPrefabs[i].thumbnailColor : SC.System.spawner.buildingsPrefabs[i].thumbnailWhite;
			buildButtons[i].transform.GetChild(1).gameObject.SetActive(!SystemStatus.status.buildingUnlockStatus[i]);
		}

		// The "0" format rounds energy to a whole number, so 42.6 shows as 43.
		energy.text = SystemStatus.status.energy.ToString("0") + "/" + SystemStatus.status.energyMax.ToString();
		xp.text = SystemStatus.status.xp.ToString();
		parts.text = SystemStatus.status.parts.ToString() + "/" + SystemStatus.status.partsMax.ToString();
	}

	private void OnResourceUpdate()
	{
		energy.text = SystemStatus.status.energy.ToString("0") + "/" + SystemStatus.status.energyMax.ToString();
		xp.text = SystemStatus.status.xp.ToString();
		parts.text = SystemStatus.status.parts.ToString() + "/" + SystemStatus.status.partsMax.ToString();
	}

	private void TurnMenuOff()
	{
		gameObject.SetActive(false);
	}

	private void ShowDetails(int index)
	{
		activeIndex = index;

		// Some types cost more with each unit counted in their class's static AMOUNT; for example,
		// a type 1 prefab costing 500 with RobotPort.AMOUNT at 2 shows 500 + 300 × 2 = 1100. Other
		// types show the prefab cost as it is.
		switch (index)
		{
			case 1:
				cost.text = (SC.System.spawner.buildingsPrefabs[activeIndex].cost + 300 * RobotPort.AMOUNT).ToString();
				break;
			case 2:
				cost.text = (SC.System.spawner.buildingsPrefabs[activeIndex].cost + 300 * MachinePort.AMOUNT).ToString();
				break;
			case 4:
				cost.text = (SC.System.spawner.buildingsPrefabs[activeIndex].cost + 200 * Dome.AMOUNT).ToString();
				break;
			case 5:
				cost.text = (SC.System.spawner.buildingsPrefabs[activeIndex].cost + 250 * WindMill.AMOUNT).ToString();
				break;
			case 8:
				cost.text = (SC.System.spawner.buildingsPrefabs[activeIndex].cost + 100 * Turret.AMOUNT).ToString();
				break;
			case 9:
				cost.text = (SC.System.spawner.buildingsPrefabs[activeIndex].cost + 1000 * Cannon.AMOUNT).ToString();
				break;
			case 10:
				cost.text = (SC.System.spawner.buildingsPrefabs[activeIndex].cost + 1000 * MissileShield.AMOUNT).ToString();
				break;
			default:
				cost.text = SC.System.spawner.buildingsPrefabs[activeIndex].cost.ToString();
				break;
		}

		title.text = GC.main.localization.GetText("BUILDING_NAME_" + activeIndex);
		description.text = GC.main.localization.GetText("BUILDING_DESCRIPTION_" + activeIndex);
		thumbnail.sprite = SC.System.spawner.buildingsPrefabs[activeIndex].image;
		buildActiveButton.onClick.RemoveAllListeners();
		// The lambda reads the activeIndex field when clicked, not a copy taken here.
		buildActiveButton.onClick.AddListener(() => TryBuild(activeIndex));
	}

	private void TryBuild(int index)
	{
		// Repeats the price rules of ShowDetails, so the charged amount matches the shown cost;
		// the two switches must change together.
		float value = 0;
		switch (index)
		{
			case 1:
				value = SC.System.spawner.buildingsPrefabs[activeIndex].cost + 300 * RobotPort.AMOUNT;
				break;
			case 2:
				value = SC.System.spawner.buildingsPrefabs[activeIndex].cost + 300 * MachinePort.AMOUNT;
				break;
			case 4:
				value = SC.System.spawner.buildingsPrefabs[activeIndex].cost + 200 * Dome.AMOUNT;
				break;
			case 5:
				value = SC.System.spawner.buildingsPrefabs[activeIndex].cost + 250 * WindMill.AMOUNT;
				break;
			case 8:
				value = SC.System.spawner.buildingsPrefabs[activeIndex].cost + 100 * Turret.AMOUNT;
				break;
			case 9:
				value = SC.System.spawner.buildingsPrefabs[activeIndex].cost + 1000 * Cannon.AMOUNT;
				break;
			case 10:
				value = SC.System.spawner.buildingsPrefabs[activeIndex].cost + 1000 * MissileShield.AMOUNT;
				break;
			default:
				value = SC.System.spawner.buildingsPrefabs[activeIndex].cost;
				break;
		}

		// The menu builds on the slot and closes only when RemoveEnergy returns true; otherwise it
		// plays an error sound at the controlled object and posts a notification.
		if (SystemStatus.RemoveEnergy(value))
		{
			activeSlot.Build(activeIndex);
			TurnMenuOff();
		}
		else
		{
			AC.sound.Play(SC.System.controledObject.transform.position, "ErrorNotification", 1);
			Notifications.Add(GC.main.localization.GetText("NO_RESOURCES"), true);
		}
	}
}
