/*
 * Builds a ring of building slots around the architecture transform: one slot prefab plus one UI
 * marker per index, placed by angle. It then answers lookups for slots and for the buildings
 * standing in them. Slots sit at SC.ELYSIUM_RADIUS and markers at radius 45.5 from the
 * architecture position. activeSlot changes only through SetActiveSlot. TurnON_UI and TurnOFF_UI
 * show and hide the markers and the build-mode frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class Architecture
{
    private BuildingSlot[] slots;
    public int slotNumber { get { return slots.Length; } } //Slots amount
    public BuildingSlot activeSlot { get; private set; } //Player active slot in Architecture
    
    public Architecture(Transform architecture, int slotNumber)
    {
        slots = new BuildingSlot[slotNumber];

        for (int i = 0; i < slotNumber; i++)
        {
            GameObject slot = SC.System.CreatePrefab(SC.System.spawner.slotPrefab);
            slot.name = "Slot " + i;
            slot.transform.SetParent(architecture);
            // Slot i sits at i*360/slotNumber + 90 degrees. With 40 slots, i = 10 gives 180°,
            // which places the slot at (-R, 0).
            slot.transform.localPosition = Quaternion.Euler(new Vector3(0, 0, (float)i * 360 / slotNumber + 90f)) * new Vector3(SC.ELYSIUM_RADIUS, 0, 0);
            slot.transform.rotation = Quaternion.Euler(0, 0, (float)i * 360 / slotNumber % 360);

            slots[i] = slot.GetComponent<BuildingSlot>();
            slots[i].slotUI = SC.System.uiController.SetSlot(
                architecture.transform.position + Quaternion.Euler(0, 0, (float)i * 360 / slotNumber + 90f) * new Vector3(45.5f, 0, 0),
                (float)i * 360 / slotNumber,
                i,
                true
                );

            // Reads SystemStatus.status.buildingSlotData[i], so that array needs at least
            // slotNumber entries.
            slot.GetComponent<BuildingSlot>().Init(i, SystemStatus.status.buildingSlotData[i].isUnlocked);
        }
        // A length mismatch only logs a warning; construction carries on.
        if (SC.System.spawner.buildingsPrefabs.Length != SC.System.uiController.buildingSlotMenu.buildButtons.Length ||
            SC.System.uiController.buildingSlotMenu.buildButtons.Length != SystemStatus.status.buildingUnlockStatus.Length)
            Debug.LogWarning("Slot Buttons != Building Prefabs != Building Data");  
    }

    public BuildingSlot GetSlot(int index)
    {
        return slots[index];
    }

    public int GetSlotIndex(BuildingSlot slot)
    {
        for (int i = 0; i < slots.Length; i++)
        {
            if(slots[i] == slot)
            {
                return i;
            }
        }
        // An unknown slot returns 0, which cannot be told apart from the first slot.
        return 0;
    }

    /// <summary>
    /// Collects matches in slot order, including subclasses of T, and returns an empty array when
    /// none are found.
    /// </summary>
    public Building[] GetBuildingsOfType<T>() where T : Building
    {
        List<Building> buildings = new List<Building>();
        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i].building != null)
            {
                if(slots[i].building is T)
                {
                    buildings.Add(slots[i].building);
                }
            }
        }
        return buildings.ToArray();
    }

    /// <summary>
    /// Returns the first match in slot order, or null.
    /// </summary>
    public Building GetBuildingOfType<T>() where T : Building
    {
        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i].building != null)
            {
                if (slots[i].building is T)
                {
                    return slots[i].building;
                }
            }
        }
        return null;
    }

    public void SetActiveSlot(BuildingSlot slot)
    {
        activeSlot = slot;
    }

    public void TurnON_UI()
    {
        for (int i = 0; i < slots.Length; i++)
        {
            // Only empty slots get their marker shown; occupied slots keep their markers as they
            // are.
            if (slots[i].building == null)
            {
                slots[i].slotUI.gameObject.SetActive(true);
            }
        }

        SC.System.background.buildModeFrame.gameObject.SetActive(true);
    }

    public void TurnOFF_UI()
    {
        for (int i = 0; i < slots.Length; i++)
        {
            slots[i].slotUI.gameObject.SetActive(false);
            // Every slot is told the player has exited, whichever slot was active.
            slots[i].ManualPlayerExited();
            SC.System.uiController.buildingSlotMenu.gameObject.SetActive(false);
        }

        SC.System.background.buildModeFrame.gameObject.SetActive(false);
    }
}
