/*
 * A spot where the player can build. Its enter and exit handlers point at the empty-slot menu
 * until Build swaps them to the new building's menu, and Remove swaps them back. Trigger events
 * from the astronaut call whichever handler is current. Build and Remove also write the slot's
 * building index into saved status. Init must run first, since the handlers are null until then.
 */
using GeneralNameSpace;
using UnityEngine;

public class BuildingSlot : MonoBehaviour
{
    public Building building { get; private set; }
    public delegate void PlayerEnter(BuildingSlot slot);
    public delegate void PlayerExit();
    /// <summary>
    /// Assigned with = rather than +=, so each assignment replaces the previous handler.
    /// </summary>
    public event PlayerEnter PlayerEntered;
    public event PlayerExit PlayerExited;
    public BuildingSlotUI slotUI;
    public bool isUnlocked { get; private set; }
    public int index { get; private set; }

    public void Init(int index, bool isUnlocked)
    {
        this.index = index;
        PlayerEntered = SC.System.uiController.buildingSlotMenu.OnPlayerEntered;
        PlayerExited = SC.System.uiController.buildingSlotMenu.OnPlayerExited;
        UpdateSlot(isUnlocked);
    }

    public void Build(int indexBuilding)
    {
        AC.sound.Play(transform.position, "BuildingBuild", 1f);
        building = SC.System.spawner.CreateBuilding(indexBuilding, transform);
        building.Init(SC.System.spawner.buildingsPrefabs[indexBuilding].menu, this);
        // Closes the empty-slot menu through the old handler before the swap; the building's menu
        // is then opened at once, since the player is already inside.
        PlayerExited();
        PlayerEntered = building.menu.OnPlayerEntered;
        PlayerExited = building.menu.OnPlayerExited;
        PlayerEntered(this);
        SC.System.OnNewBuilding(index);
        slotUI.gameObject.SetActive(false);

        float buildingSlotZRotation = transform.eulerAngles.z;
        // Removes plant slots whose z rotation is within 3° of this slot's, walking from the last
        // index down. DeltaAngle handles wrap, so 359° and 1° differ by 2° and count.
        for(int i = SC.System.elysium.plants.GetAllSlots().Length - 1; i >= 0; i--)
        {
            if(Mathf.Abs(Mathf.DeltaAngle(buildingSlotZRotation, SC.System.elysium.plants.GetSlot(i).transform.eulerAngles.z)) < 3f)
                SC.System.elysium.plants.GetSlot(i).RemoveSlot();
        }

        // Stores the chosen index in saved status at this slot's position in the architecture;
        // Remove writes -1 there to mark it empty.
        SystemStatus.status.buildingSlotData[SC.System.elysium.architecture.GetSlotIndex(this)].buildingIndex = indexBuilding;
    }

    public void Remove()
    {
        building.Remove();
        building = null;
        PlayerExited();
        PlayerEntered = SC.System.uiController.buildingSlotMenu.OnPlayerEntered;
        PlayerExited = SC.System.uiController.buildingSlotMenu.OnPlayerExited;
        SystemStatus.status.buildingSlotData[SC.System.elysium.architecture.GetSlotIndex(this)].buildingIndex = -1;
        // After 2 seconds the slot UI returns and CheckPlayerEnter runs, because a player already
        // overlapping the trigger gets no new enter event.
        this.CustomInvoke(delegate ()
        {
            slotUI.gameObject.SetActive(true);
            CheckPlayerEnter();
        }, 2f);
    }

    public void UpdateSlot(bool isUnlocked)
    {
        this.isUnlocked = isUnlocked;
        slotUI.UpdateSlot(isUnlocked);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Any astronaut on an unlocked slot sets the active slot, but the menu opens only when the
        // controlled object is an astronaut in Hammer mode.
        if (isUnlocked && collision.gameObject.GetComponent<Astronaut>())
        {
            SC.System.elysium.architecture.SetActiveSlot(this);
            if (SC.System.controledObject is Astronaut && SC.System.controledObject.GetComponent<Astronaut>().mode == AstronautMode.Hammer)
            {
                PlayerEntered(this);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        // No unlocked check here, so exit is reported even for locked slots.
        if (collision.gameObject.GetComponent<Astronaut>() || collision.gameObject == SC.System.controledObject.gameObject)
        {
            PlayerExited();
        }
    }

    public void CheckPlayerEnter()
    {
        // Same rules as OnTriggerEnter2D, but tested by collider overlap, for use when no trigger
        // event will fire.
        if(isUnlocked && SC.System.controledObject is Astronaut 
            && (SC.System.controledObject as Astronaut).mode == AstronautMode.Hammer 
            && GetComponent<Collider2D>().IsTouching(SC.System.controledObject.GetComponent<Astronaut>().GetComponent<Collider2D>()))
        {
            PlayerEntered(this);
        }
    }

    /// <summary>
    /// Lets other code close the current menu without a trigger exit.
    /// </summary>
    public void ManualPlayerExited()
    {
        PlayerExited();
    }
}
