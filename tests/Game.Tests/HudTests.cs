/*
 * Exercises the HUD in a started space scene. Each test drives or reads components on scene.ui
 * together with the shared SystemStatus and GameStatus statics. Keys and mouse buttons are set
 * through Input, and frames are then run so the per-frame UI code reacts. Started and Hold keep
 * that set-then-run-two-frames pattern in one place. Some tests open one panel first so they can
 * check that another panel closes it.
 */
using Assets;
using GeneralNameSpace;
using UnityEngine;
using Xunit;

/// <summary>S14: the HUD: quick info on Tab, the radar, notifications, object info and renaming,
/// prompts, status panels and cursor modes.</summary>
public class HudTests
{
    static SpaceScene Started()
    {
        SpaceScene scene = new SpaceScene().Space();
        scene.Frames(2);
        return scene;
    }

    /// <summary>
    /// Sets or releases the key and then runs two frames, so the UI sees the new key state before
    /// the asserts.
    /// </summary>
    static void Hold(SpaceScene scene, KeyCode key, bool down)
    {
        Input.SetKey(key, down);
        scene.Frames(2);
    }

    [Fact]
    public void TabShowsQuickInfoOfTheControlledObjectAndTheColony()
    {
        SpaceScene scene = Started();
        SystemStatus.status.energy = 250.4f;
        SystemStatus.status.parts = 500;
        SystemStatus.status.xp = 42;
        var astronaut = (Astronaut)scene.sc.controledObject;
        QuickInfo info = scene.ui.quickInfo;
        // Object info is opened first, so the test can show that Tab closes it.
        scene.ui.objectInfo.gameObject.SetActive(true);
        Hold(scene, KeyCode.Tab, true);

        Assert.True(info.gameObject.activeSelf);
        Assert.False(scene.ui.objectInfo.gameObject.activeSelf);
        Localization text = GC.main.localization;
        Assert.Equal(text.GetText("ASTRONAUT"), info.title.text);
        Assert.Equal(text.GetText("DAY") + " 1", info.description.text);
        // Energy of 250.4 is shown without decimals as "250". The percentage labels read 25% for
        // energy and 50% for parts.
        Assert.Equal(("250", "42", "500", "25%", "50%"), (info.energyResource.text, info.xpResource.text, info.partsResource.text, info.energyPercent.text, info.partsPercent.text));
        Assert.Equal((astronaut.GetPercentHealth(), astronaut.GetPercentFuel()), (info.healthValue.fillAmount, info.energyValue.fillAmount));
        // Day 51 is shown as "50+", so the day label does not grow past 50.
        SystemStatus.status.day = 51;
        scene.Frames(1);
        Assert.Equal(text.GetText("DAY") + " 50+", info.description.text);

        Hold(scene, KeyCode.Tab, false);
        Assert.False(info.gameObject.activeSelf);
        scene.AssertNoExceptions();
    }

    [Fact]
    public void AltShowsTheRadarOnceBuiltWithAnIndicatorPerAlien()
    {
        SpaceScene scene = Started();
        Transform player = scene.sc.controledObject.transform;
        // The UFO is spawned 30 units to the player's right. Alt alone does not show the radar
        // until isRadarBuilded is set.
        scene.spawner.CreateUfo(new SpaceType[0], player.position + player.right * 30);
        Hold(scene, KeyCode.LeftAlt, true);
        Assert.False(scene.ui.radarUI.gameObject.activeSelf);

        SystemStatus.status.isRadarBuilded = true;
        scene.Frames(2);
        Transform radar = scene.ui.radarUI.transform;
        Assert.True(radar.gameObject.activeSelf);
        // The label under the first child counts the aliens, here the single UFO.
        Assert.Equal("1", radar.GetChild(0).GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
        Transform arrow = radar.GetChild(5).GetChild(0);
        // Child 5 holds one arrow for each alien. The alien straight to the right puts its arrow
        // at local (365, 0).
        Assert.Equal(1, radar.GetChild(5).childCount);
        Assert.Equal((365f, 0f), (Mathf.Round(arrow.localPosition.x), Mathf.Round(arrow.localPosition.y)));

        Hold(scene, KeyCode.LeftAlt, false);
        Assert.False(radar.gameObject.activeSelf);
        scene.AssertNoExceptions();
    }

    [Fact]
    public void NotificationsStackNewestOnTopAndFadeAway()
    {
        SpaceScene scene = Started();
        Transform stack = scene.ui.notifications_Transform;
        // After 12 s the stack is empty, so the two entries added next are the only ones.
        scene.Seconds(12f);
        Assert.Equal(0, stack.childCount);
        Notifications.Add("first");
        Notifications.Add("second");
        // The newest entry sits at y 0 and the older one is pushed down by 100.
        Assert.Equal(("first", -100f), (stack.GetChild(0).GetComponent<TMPro.TextMeshProUGUI>().text, stack.GetChild(0).localPosition.y));
        Assert.Equal(("second", 0f), (stack.GetChild(1).GetComponent<TMPro.TextMeshProUGUI>().text, stack.GetChild(1).localPosition.y));
        scene.Frames(1);
        // One frame later the older entry's alpha is already between 0.001 and 0.1.
        Assert.InRange(stack.GetChild(0).GetComponent<TMPro.TextMeshProUGUI>().color.a, 0.001f, 0.1f);
        scene.Seconds(11.2f);
        // Only the tutorial's next help, added at 15 s, is left.
        Assert.Equal(1, stack.childCount);
        Assert.Equal(0f, stack.GetChild(0).localPosition.y);
        // With notifications turned off, Add leaves the stack at one entry.
        GameStatus.status.enableNotifications = false;
        Notifications.Add("off");
        Assert.Equal(1, stack.childCount);
    }

    [Fact]
    public void ObjectInfoShowsAndRenamesARobotAndShowsAMachine()
    {
        SpaceScene scene = Started().SaveObjects();
        Vector3 at = scene.sc.controledObject.transform.position;
        Robot robot = scene.spawner.CreateRobot(0, 0, at);
        robot.name = "Bob";
        // Data index 4 links the robot to robotsData[4], which the rename below updates.
        robot.SetDataIndex(4);
        ObjectInfo info = scene.ui.objectInfo;
        scene.ui.TurnQuickInfo(true);
        scene.ui.EnableObjectInfo(robot);
        Assert.True(info.gameObject.activeSelf && !scene.ui.quickInfo.gameObject.activeSelf);
        // The robot shows full health and an editable name field. Its energy bar's parent stays
        // hidden.
        Assert.Equal(("Bob", 1f, true), (info.nameText.text, info.healthImage.fillAmount, info.inputField.interactable));
        Assert.False(info.energyImage.transform.parent.gameObject.activeSelf);

        info.inputField.text = "Rex";
        // The rename is committed through the field's onEndEdit handler. It reaches the robot, the
        // label and robotsData[4].
        info.inputField.onEndEdit.Invoke("Rex");
        Assert.Equal(("Rex", "Rex", "Rex"), (robot.name, info.nameText.text, SystemStatus.status.robotsData[4].name));

        ControlableMachine tank = scene.spawner.CreateMachine(5, at);
        // Removing 300 energy leaves the tank's energy fill at 0.5. As a machine, it shows its
        // automatic ElectroTank name, and the name field is locked.
        tank.AddEnergy(-300);
        scene.ui.EnableObjectInfo(tank);
        Assert.Equal((SC.AutoName(SpaceType.ElectroTank), 0.5f, false), (info.nameText.text, info.energyImage.fillAmount, info.inputField.interactable));
        Assert.True(info.energyImage.transform.parent.gameObject.activeSelf);
        scene.AssertNoExceptions();
    }

    [Fact]
    public void PromptRunsTheAnswerClickedAndCloses()
    {
        SpaceScene scene = Started();
        string answer = null;
        Prompt prompt = scene.ui.prompt;
        // The first callback answers No and the second answers Yes. Either click also closes the
        // prompt.
        prompt.ShowPrompt("Title", "Text", () => answer = "no", () => answer = "yes");
        Assert.True(prompt.gameObject.activeSelf);
        Assert.Equal("Text", prompt.transform.GetChild(3).GetComponent<TMPro.TextMeshProUGUI>().text);
        SpaceScene.Click(prompt, "No");
        Assert.Equal("no", answer);
        Assert.False(prompt.gameObject.activeSelf);
        // With no No-callback, the extra argument 7 is handed to the Yes-callback, which gives
        // "yes 7".
        prompt.ShowPrompt("Title", "Text", null, v => answer = "yes " + v, 7);
        SpaceScene.Click(prompt, "Yes");
        Assert.Equal("yes 7", answer);
        Assert.False(prompt.gameObject.activeSelf);
    }

    [Fact]
    public void AimingSetsTheCursorAndAHitShowsTheStatusPanelThenItFades()
    {
        SpaceScene scene = Started();
        // Holding the right mouse button switches to cursors[1]. Releasing it brings back
        // cursors[0].
        Texture2D[] cursors = scene.ui.cursor.coursors;
        Assert.True(scene.ui.astronautStatus.enabled && !scene.ui.uniStatus.enabled);
        Input.SetMouseButton(1, true);
        scene.Frames(2);
        Assert.Same(cursors[1], Cursor.texture);
        Input.SetMouseButton(1, false);
        scene.Frames(2);
        Assert.Same(cursors[0], Cursor.texture);

        scene.Seconds(3.5f);
        var astronaut = (Astronaut)scene.sc.controledObject;
        // 30 damage leaves a health fill of 0.7, and the panel shows at full alpha.
        astronaut.GetDamage(new SpaceDamage(null, null, Vector2.zero, 30, 0, Vector2.zero), astronaut.GetComponentInChildren<SpaceBody>());
        AstronautStatusUI status = scene.ui.astronautStatus;
        Assert.Equal((0.7f, 1f), (status.healthValue.fillAmount, status.healthValue.color.a));
        // The panel is still opaque 0.9 s after the hit. After a further 3.2 s it has faded to
        // about zero.
        scene.Seconds(0.9f);
        Assert.Equal(1f, status.healthValue.color.a);
        scene.Seconds(3.2f);
        Assert.InRange(status.healthValue.color.a, -0.05f, 0.01f);
        scene.AssertNoExceptions();
    }
}
