/*
 * Tests buying laboratory technologies with XP. Laboratory waits, builds on slot 10 and then the
 * laboratory on slot 12, grants XP, and opens the laboratory's dialog, checking that its window
 * shows. PromptPrice reads the confirmation prompt's price label, and Confirm presses the prompt's
 * first button. Each purchase is therefore a technology button click followed by Confirm. The
 * tests then check XP, technologyStatus, and the slots, buildings or astronaut mode a technology
 * unlocks.
 */
using GeneralNameSpace;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>S6: in the laboratory's menu, buy a technology with XP and apply it.</summary>
public class LaboratoryTests
{
    static LaboratoryMenu Laboratory(SpaceScene scene, int xp)
    {
        scene.Seconds(2.5f);
        scene.BuildAt(10, 0);
        LaboratoryMenu menu = (LaboratoryMenu)scene.BuildAt(12, 3).menu;
        // XP is granted only after both buildings stand, so the amount passed is what the menu
        // shows.
        SystemStatus.AddXP(xp);
        scene.ClickBuildingDialog(3, 2);
        Assert.True(menu.mainWindow.gameObject.activeSelf);
        return menu;
    }

    /// <summary>
    /// Child 3 of the prompt holds the price text, for example "100 XP".
    /// </summary>
    static string PromptPrice(SpaceScene scene) => scene.ui.prompt.transform.GetChild(3).GetComponent<TextMeshProUGUI>().text;

    static void Confirm(SpaceScene scene) => scene.ui.prompt.transform.GetChild(0).GetComponent<Button>().onClick.Invoke();

    [Fact]
    public void BuyTheCarabineWithXp()
    {
        var scene = new SpaceScene().Space().Buildings();
        LaboratoryMenu menu = Laboratory(scene, 250);
        // Technology 0 costs 100 XP, so with 250 its button is usable. Buying it leaves 250 - 100
        // = 150.
        Assert.True(menu.technologyButtons[0].interactable);
        Assert.Equal("250", menu.xp.text);

        menu.technologyButtons[0].onClick.Invoke();
        Assert.Equal("100 XP", PromptPrice(scene));
        Confirm(scene);
        Assert.Equal(150, SystemStatus.status.xp);
        Assert.Equal("150", menu.xp.text);
        Assert.True(SystemStatus.status.technologyStatus[0]);
        // A bought technology's button is no longer usable.
        Assert.False(menu.technologyButtons[0].interactable);

        menu.CloseTechnologyWindow();
        // After the carabine is bought, key 2 switches the astronaut to Carabine mode.
        Input.SetKey(KeyCode.Alpha2, true);
        scene.Frames(2);
        Assert.Equal(AstronautMode.Carabine, ((Astronaut)scene.sc.controledObject).mode);
        scene.AssertNoExceptions();
    }

    [Fact]
    public void PriceChecksAndTheTechnologiesWork()
    {
        var scene = new SpaceScene().Space().Buildings();
        LaboratoryMenu menu = Laboratory(scene, 90);
        Architecture architecture = scene.sc.elysium.architecture;

        // Too little XP: no prompt, nothing charged or unlocked.
        menu.technologyButtons[2].onClick.Invoke();
        Assert.False(scene.ui.prompt.gameObject.activeSelf);
        Assert.Equal(90, SystemStatus.status.xp);

        // The Hub unlocked slots 5..14; technology 2 widens that to 0..19.
        SystemStatus.AddXP(10);
        Assert.False(architecture.GetSlot(19).isUnlocked);
        menu.technologyButtons[2].onClick.Invoke();
        Confirm(scene);
        Assert.Equal(0, SystemStatus.status.xp);
        Assert.True(architecture.GetSlot(0).isUnlocked && architecture.GetSlot(19).isUnlocked && SystemStatus.status.buildingSlotData[19].isUnlocked);
        Assert.False(architecture.GetSlot(20).isUnlocked);

        // Technology 3 costs what technology 2 did not already pay: 250 - 100.
        SystemStatus.AddXP(200);
        menu.technologyButtons[3].onClick.Invoke();
        Assert.Equal("150 XP", PromptPrice(scene));
        Confirm(scene);
        Assert.Equal(50, SystemStatus.status.xp);
        Assert.True(SystemStatus.status.technologyStatus[3] && architecture.GetSlot(35).isUnlocked);

        // Confirming after the XP is gone buys nothing.
        SystemStatus.AddXP(250);
        menu.technologyButtons[5].onClick.Invoke();
        SystemStatus.RemoveXP(100);
        Confirm(scene);
        Assert.Equal(200, SystemStatus.status.xp);
        Assert.False(SystemStatus.status.technologyStatus[5] || SystemStatus.status.buildingUnlockStatus[9]);

        // Back at 300 XP, technology 5 is bought and unlocks buildings 8, 9 and 10.
        SystemStatus.AddXP(100);
        menu.technologyButtons[5].onClick.Invoke();
        Confirm(scene);
        Assert.True(SystemStatus.status.buildingUnlockStatus[8] && SystemStatus.status.buildingUnlockStatus[9] && SystemStatus.status.buildingUnlockStatus[10]);
        scene.AssertNoExceptions();
    }
}
