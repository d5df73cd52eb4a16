/*
 * Walks through building on the planet's slots. Hammer mode reveals the slot UI, and a trigger
 * message carrying the astronaut's collider opens the slot menu. A type button selects a building,
 * and the build button pays from SystemStatus energy and places it. The building's dialog later
 * removes it. Triggers are delivered with SendMessage rather than physics contacts. Results are
 * checked both on scene objects and on the saved fields of SystemStatus.status: energy,
 * buildingSlotData and buildingUnlockStatus. SpaceScene.BuildingCosts and BuildingTypes give the
 * expected price and class for each type index.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>S4: choose a slot in hammer mode, pick a building, pay, build, open its menu, remove it.</summary>
public class BuildingTests
{
    /// <summary>
    /// Builds space plus buildings and lets 2.5 simulated seconds pass before a test acts.
    /// </summary>
    static SpaceScene Start()
    {
        var scene = new SpaceScene().Space().Buildings();
        scene.Seconds(2.5f);
        return scene;
    }

    /// <summary>
    /// Holds Alpha4 for two frames and then releases it. The tests rely on this putting the
    /// astronaut in hammer mode, which makes the slot UI visible.
    /// </summary>
    static void Hammer(SpaceScene scene)
    {
        Input.SetKey(KeyCode.Alpha4, true);
        scene.Frames(2);
        Input.SetKey(KeyCode.Alpha4, false);
    }

    /// <summary>
    /// The controlled object's collider, used as the argument of every trigger message sent to a
    /// slot.
    /// </summary>
    static Collider2D Astronaut(SpaceScene scene) => scene.sc.controledObject.GetComponent<Collider2D>();

    [Theory]
    [InlineData(0)] [InlineData(1)] [InlineData(2)] [InlineData(3)] [InlineData(4)] [InlineData(5)] [InlineData(6)]
    [InlineData(7)] [InlineData(8)] [InlineData(9)] [InlineData(10)] [InlineData(11)] [InlineData(12)]
    public void BuildPayOpenAndRemove(int index)
    {
        SpaceScene scene = Start();
        // Unlocks the chosen type and adds 1000 energy. A one-entry language asset maps
        // BUILDING_NAME_index to "Name", so the menu title can be checked against a fixed string.
        SystemStatus.status.buildingUnlockStatus[index] = true;
        SystemStatus.AddEnergy(1000);
        GC.main.localization.languages[0] = new TextAsset("<language><text key=\"BUILDING_NAME_" + index + "\">Name</text></language>");
        GC.main.localization.SetLanguage(0);
        // Slot 3 is used throughout; its saved entry is buildingSlotData[3].
        BuildingSlot slot = scene.sc.elysium.architecture.GetSlot(3);
        BuildingSlotMenu slotMenu = scene.ui.buildingSlotMenu;
        // The slot marker stays hidden until hammer mode is on.
        Assert.False(slot.slotUI.gameObject.activeSelf);

        Hammer(scene);
        Assert.True(slot.slotUI.gameObject.activeSelf);
        slot.gameObject.SendMessage("OnTriggerEnter2D", Astronaut(scene));
        Assert.True(slotMenu.gameObject.activeSelf);
        Assert.True(slotMenu.buildButtons[index].interactable);
        // Clicking a type button only selects it, showing its cost and localized title. The
        // separate buildActiveButton performs the build.
        slotMenu.buildButtons[index].onClick.Invoke();
        Assert.Equal(SpaceScene.BuildingCosts[index].ToString(), slotMenu.cost.text);
        Assert.Equal("Name", slotMenu.title.text);
        slotMenu.buildActiveButton.onClick.Invoke();

        Building building = slot.building;
        Assert.IsType(SpaceScene.BuildingTypes[index], building);
        // Energy drops by exactly the type's cost, e.g. 1000 minus the cost, and the saved slot
        // data records the type index.
        Assert.Equal(1000 - SpaceScene.BuildingCosts[index], SystemStatus.status.energy);
        Assert.Equal(index, SystemStatus.status.buildingSlotData[3].buildingIndex);
        Assert.False(slotMenu.gameObject.activeSelf);
        Assert.False(slot.slotUI.gameObject.activeSelf);
        Assert.True(building.menu.gameObject.activeSelf && scene.buildingDialogs[index].gameObject.activeSelf);
        // Leaving the slot hides the building's dialog, and entering it again shows it.
        slot.gameObject.SendMessage("OnTriggerExit2D", Astronaut(scene));
        Assert.False(scene.buildingDialogs[index].gameObject.activeInHierarchy);
        slot.gameObject.SendMessage("OnTriggerEnter2D", Astronaut(scene));
        Assert.True(scene.buildingDialogs[index].gameObject.activeInHierarchy);
        scene.Seconds(1);

        // Dialog button 1 removes the building. The first click shows a prompt whose child 3 holds
        // the building's localized name; the confirmed click removes it.
        scene.ClickBuildingDialog(index, 1);
        Assert.Equal("Name", scene.ui.prompt.transform.GetChild(3).GetComponent<TextMeshProUGUI>().text);
        scene.ClickBuildingDialog(index, 1, confirm: true);
        // The slot reference and its saved index (-1) clear at once. The old object is destroyed
        // only after about two seconds, and Assert.False(building) relies on Unity's
        // destroyed-object check.
        Assert.Null(slot.building);
        Assert.False(scene.buildingDialogs[index].gameObject.activeInHierarchy);
        Assert.Equal(-1, SystemStatus.status.buildingSlotData[3].buildingIndex);
        scene.Seconds(2.1f);
        Assert.False(building);
        // With hammer mode still on, the empty slot shows its marker again and its menu can
        // reopen.
        Assert.True(slot.slotUI.gameObject.activeSelf);
        slot.gameObject.SendMessage("OnTriggerEnter2D", Astronaut(scene));
        Assert.True(slotMenu.gameObject.activeSelf);
        scene.AssertNoExceptions();
    }

    [Fact]
    public void SlotOpensOnlyWhenUnlockedAndInHammerMode()
    {
        SpaceScene scene = Start();
        Architecture architecture = scene.sc.elysium.architecture;
        BuildingSlot free = architecture.GetSlot(5), locked = architecture.GetSlot(6);
        // Outside hammer mode, entering slot 5 leaves the menu closed, yet architecture.activeSlot
        // still records the slot.
        free.gameObject.SendMessage("OnTriggerEnter2D", Astronaut(scene));
        Assert.False(scene.ui.buildingSlotMenu.gameObject.activeSelf);
        Assert.Same(free, architecture.activeSlot);

        // UpdateSlot(false) locks slot 6 and shows the lockedSlot sprite on the image at child 1.
        locked.UpdateSlot(false);
        Assert.Same(scene.ui.lockedSlot, locked.slotUI.transform.GetChild(1).GetComponent<Image>().sprite);
        Hammer(scene);
        // Even in hammer mode, a locked slot neither opens the menu nor replaces the active slot.
        locked.gameObject.SendMessage("OnTriggerEnter2D", Astronaut(scene));
        Assert.False(scene.ui.buildingSlotMenu.gameObject.activeSelf);
        Assert.Same(free, architecture.activeSlot);

        // SetSlot picks the sprite from its last argument: unlockedSlot for true, lockedSlot for
        // false.
        Assert.Same(scene.ui.unlockedSlot, scene.ui.SetSlot(Vector2.zero, 0, 41, true).transform.GetChild(1).GetComponent<Image>().sprite);
        Assert.Same(scene.ui.lockedSlot, scene.ui.SetSlot(Vector2.zero, 0, 42, false).transform.GetChild(1).GetComponent<Image>().sprite);
        scene.AssertNoExceptions();
    }

    [Fact]
    public void PriceGrowsWithEachCopyAndTheLimitLocksTheBuilding()
    {
        SpaceScene scene = Start();
        SystemStatus.status.buildingUnlockStatus[8] = true;
        SystemStatus.AddEnergy(800);
        BuildingSlotMenu slotMenu = scene.ui.buildingSlotMenu;
        Hammer(scene);
        // Three copies of type 8 go to slots 10, 11 and 12. The menu price is checked before each
        // build.
        for (int copy = 0; copy < 3; copy++)
        {
            BuildingSlot slot = scene.sc.elysium.architecture.GetSlot(10 + copy);
            slot.gameObject.SendMessage("OnTriggerEnter2D", Astronaut(scene));
            slotMenu.buildButtons[8].onClick.Invoke();
            Assert.Equal((SpaceScene.BuildingCosts[8] + 100 * copy).ToString(), slotMenu.cost.text);
            // The notification count is sampled before the build, so only a note raised by this
            // build is counted.
            int notes = scene.ui.notifications_Transform.childCount;
            slotMenu.buildActiveButton.onClick.Invoke();
            scene.Frames(1);
            // 200 and 300 are paid; the third (400) finds 300 left: nothing is built and the player is told.
            Assert.Equal(copy < 2, slot.building != null);
            Assert.Equal(copy < 2 ? 0 : 1, scene.ui.notifications_Transform.childCount - notes);
        }
        Assert.Equal(300, SystemStatus.status.energy);

        // At most three cannons: the third locks the build button, a removal frees it.
        for (int copy = 0; copy < 3; copy++) scene.BuildAt(20 + copy, 9);
        scene.Frames(1);
        Assert.False(SystemStatus.status.buildingUnlockStatus[9]);
        // Removing a cannon through dialog button 1 and waiting a second unlocks type 9 again.
        scene.ClickBuildingDialog(9, 1, confirm: true);
        scene.Seconds(1);
        Assert.True(SystemStatus.status.buildingUnlockStatus[9]);
        scene.AssertNoExceptions();
    }

    [Fact]
    public void BuildingClearsThePlantsAtItsSlot()
    {
        SpaceScene scene = Start();
        // Picks the first plant slot whose angle lies within 2.5 degrees of a multiple of 9, the
        // spacing that maps it onto one of 40 building slots.
        PlantSlot near = scene.sc.elysium.plants.GetAllSlots().First(p => Mathf.Abs(Mathf.DeltaAngle(p.transform.eulerAngles.z, Mathf.Round(p.transform.eulerAngles.z / 9f) * 9f)) < 2.5f);
        // Converts that angle into a building slot index: 182° gives round(20.2) = 20, and 359°
        // gives round(39.9) = 40, which wraps to 0.
        int slot = (int)Mathf.Round(near.transform.eulerAngles.z / 9f) % 40;
        Plant plant = near.plant;
        // Building type 4 at that slot must, within 3.5 seconds, destroy both the plant and its
        // plant slot and drop the slot from GetAllSlots.
        scene.BuildAt(slot, 4);
        scene.Seconds(3.5f);
        Assert.False(plant);
        Assert.False(near);
        Assert.DoesNotContain(near, scene.sc.elysium.plants.GetAllSlots());
        scene.AssertNoExceptions();
    }
}
