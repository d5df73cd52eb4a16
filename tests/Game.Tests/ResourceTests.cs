/*
 * Tests what happens when boxes are delivered to the Hub. Each test first calls Started, which
 * builds a Hub on slot 0 and stores it in hub. Deliver then spawns a box on the Hub and sends it
 * one trigger-stay message in place of physics. Notes counts the notification children, so each
 * test records a baseline before delivering and checks the difference. Resource amounts are read
 * and written directly on SystemStatus.status and GameStatus.status.
 */
using System.Linq;
using Assets;
using GeneralNameSpace;
using UnityEngine;
using Xunit;

/// <summary>S3: boxes delivered to the Hub add energy and parts within their caps, with popups and
/// notifications; the cap unlocks the Warehouse once.</summary>
public class ResourceTests
{
    /// <summary>
    /// Started sets both fields, and Deliver and Notes read them, so Started must come first in
    /// every test.
    /// </summary>
    SpaceScene scene;
    Hub hub;

    Hub Started()
    {
        // Two frames run before slot 0 is built and two more after it, and only then is the
        // building read back.
        scene = new SpaceScene().Space().SaveObjects();
        scene.Frames(2);
        scene.sc.elysium.architecture.GetSlot(0).Build(0);
        scene.Frames(2);
        // The cast expects building index 0 to be a Hub and throws otherwise.
        return hub = (Hub)scene.sc.elysium.architecture.GetSlot(0).building;
    }

    Box Deliver(SpaceType type)
    {
        Box box = (Box)scene.spawner.Create(type, hub.transform.position);
        // SendMessage is synchronous, so the Hub has already handled the box by the time the
        // caller's next line runs.
        hub.gameObject.SendMessage("OnTriggerStay2D", box.GetComponent<Collider2D>());
        return box;
    }

    /// <summary>
    /// Notifications that existed before are counted too, which is why tests compare against a
    /// baseline.
    /// </summary>
    int Notes => scene.ui.notifications_Transform.childCount;

    [Fact]
    public void BoxesDeliveredToTheHubAddResourcesWithPopupsAndNotifications()
    {
        Started();
        int notes = Notes;
        Box energy = Deliver(SpaceType.EnergyBox);
        Box parts = Deliver(SpaceType.PartsBox);
        Box junk = Deliver(SpaceType.JunkBox);

        // One energy box and one parts box give 100 each, and the totals show that the junk box
        // adds to neither.
        Assert.Equal((100f, 100), (SystemStatus.status.energy, SystemStatus.status.parts));
        Assert.Equal(notes + 2, Notes);
        // Skip(notes) expects the new notifications to follow the old ones in child order, and
        // each must end with the amount 100.
        Assert.All(scene.ui.notifications_Transform.GetComponentsInChildren<Notification>().Skip(notes), n => Assert.EndsWith("100", n.GetComponent<TMPro.TextMeshProUGUI>().text));
        ResourceText[] popups = scene.ui.damageTexts_Transform.GetComponentsInChildren<ResourceText>();
        // Popups appear in delivery order, energy first and then parts, each with its own symbol.
        Assert.Equal(new[] { "100", "100" }, popups.Select(p => p.GetComponent<TMPro.TextMeshProUGUI>().text));
        Assert.Equal(new[] { scene.ui.energySymbol, scene.ui.partsSymbol }, popups.Select(p => p.GetComponentInChildren<UnityEngine.UI.Image>().sprite));
        // isDead marks a consumed box at once, while the junk box stays alive.
        Assert.True(energy.isDead && parts.isDead && !junk.isDead);
        scene.Frames(10);
        // Unity's overloaded == treats a destroyed object as null, so after ten frames the
        // consumed boxes compare equal to null.
        Assert.True(energy == null && parts == null && junk != null);
        scene.Seconds(2.5f);
        Assert.Empty(scene.ui.damageTexts_Transform.GetComponentsInChildren<ResourceText>());
        scene.AssertNoExceptions();
    }

    [Fact]
    public void CapsHoldUnlockTheWarehouseOnceAndAFullStoreLeavesTheBox()
    {
        Started();
        // 950 plus one box of 100 would be 1050, but the cap holds energy at 1000.
        SystemStatus.status.energy = 950;
        // Index 6 is the Warehouse, the same order as SpaceScene.BuildingTypes.
        Assert.False(SystemStatus.status.buildingUnlockStatus[6]);
        int notes = Notes;
        Deliver(SpaceType.EnergyBox);
        Assert.Equal(1000f, SystemStatus.status.energy);
        Assert.True(SystemStatus.status.buildingUnlockStatus[6]);
        Assert.Equal(notes + 2, Notes);
        // With the store full, the next box is not consumed and energy stays at 1000.
        Assert.False(Deliver(SpaceType.EnergyBox).isDead);
        Assert.Equal(1000f, SystemStatus.status.energy);

        SystemStatus.AddParts(5000);
        // Parts also stop at 1000. This time only one notification is added, where the energy cap
        // added two, which fits an unlock that happens only once.
        Assert.Equal((1000, notes + 3), (SystemStatus.status.parts, Notes));
        SystemStatus.AddXP(5000);
        Assert.Equal(5000, SystemStatus.status.xp);

        // Asking for more than is held fails, even by half a unit. The || chain must find every
        // call false for the assert to pass, so all three run and all three amounts stay
        // unchanged.
        Assert.False(SystemStatus.RemoveEnergy(1000.5f) || SystemStatus.RemoveParts(1001) || SystemStatus.RemoveXP(5001));
        Assert.Equal((1000f, 1000, 5000), (SystemStatus.status.energy, SystemStatus.status.parts, SystemStatus.status.xp));
        // Removing exactly the amount held succeeds and leaves zero.
        Assert.True(SystemStatus.RemoveEnergy(1000) && SystemStatus.RemoveParts(1000) && SystemStatus.RemoveXP(5000));
        Assert.Equal((0f, 0, 0), (SystemStatus.status.energy, SystemStatus.status.parts, SystemStatus.status.xp));
    }

    [Fact]
    public void WithInfoSwitchedOffADeliveryIsSilent()
    {
        Started();
        GameStatus.status.enableNotifications = GameStatus.status.enableResourcesInfo = false;
        int notes = Notes;
        Deliver(SpaceType.EnergyBox);
        // The delivery still adds 100 energy, but it adds no notification and no popup.
        Assert.Equal((100f, notes), (SystemStatus.status.energy, Notes));
        Assert.Empty(scene.ui.damageTexts_Transform.GetComponentsInChildren<ResourceText>());
    }
}
