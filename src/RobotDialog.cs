/*
 * Shows one shared action dialog over a chosen robot, with info and remove buttons. Hovering a
 * button swaps the title for its label, and leaving restores the robot's name. EnableDialog places
 * the dialog, hides the robot's own object UI, and rebinds button handlers only when the robot
 * differs from the current one. Remove frees the robot's data, UI and AI before destroying it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

public class RobotDialog : MonoBehaviour
{
    private Robot robot;
    public TextMeshProUGUI title;
    public Button info;
    public Button remove;

    public void EnableDialog(Robot robot)
    {
        gameObject.SetActive(true);
        // The offset is rotated with the robot, so the dialog sits objectUIOffset along the
        // robot's own up direction.
        transform.position = robot.transform.position + robot.transform.localRotation * new Vector3(0, robot.objectUIOffset, 0);
        transform.localRotation = robot.transform.localRotation;
        transform.localScale = Vector3.one;

        SC.System.uiController.objectsUI[robot].DisableObjectUI();

        // Reopening for the same robot only repositions the dialog; handlers, title and sound are
        // set once per robot change.
        if (this.robot != robot)
        {
            this.robot = robot;
            robot.RandomSound();

            title.text = robot.gameObject.name;

            // onClick and the EventTrigger lists are cleared first, so hover entries do not build
            // up across robots.
            info.onClick.RemoveAllListeners();
            info.onClick.AddListener(() => Info());

            // Both buttons must already carry an EventTrigger, or GetComponent returns null here.
            EventTrigger infoTrigger = info.gameObject.GetComponent<EventTrigger>();
            EventTrigger.Entry infoEntry = new EventTrigger.Entry();
            infoEntry.eventID = EventTriggerType.PointerEnter;
            infoEntry.callback.AddListener((item) => this.InfoDialog());
            infoTrigger.triggers.Clear();
            infoTrigger.triggers.Add(infoEntry);
            // One exit entry is shared by both triggers, so leaving either button restores the
            // name.
            EventTrigger.Entry exitEntry = new EventTrigger.Entry();
            exitEntry.eventID = EventTriggerType.PointerExit;
            exitEntry.callback.AddListener((item) => this.DefaultName());
            infoTrigger.triggers.Add(exitEntry);

            remove.onClick.RemoveAllListeners();
            remove.onClick.AddListener(() => Remove());

            EventTrigger removeTrigger = remove.gameObject.GetComponent<EventTrigger>();
            EventTrigger.Entry removeEntry = new EventTrigger.Entry();
            removeEntry.eventID = EventTriggerType.PointerEnter;
            removeEntry.callback.AddListener((item) => this.RemoveDialog());
            removeTrigger.triggers.Clear();
            removeTrigger.triggers.Add(removeEntry);
            removeTrigger.triggers.Add(exitEntry);
        }
    }

    public void DisableDialog(Robot robot)
    {
        // Closes only if this robot owns the dialog, and resets the title in case a hover label
        // was showing.
        if (this.robot == robot)
        {
            gameObject.SetActive(false);
            title.text = robot.gameObject.name;
        }
    }    
    public void DisableDialog()
    {
        gameObject.SetActive(false);
        if(this.robot != null)
        {
            title.text = robot.gameObject.name;
        }
    }

    public bool CheckRobot(Robot robot)
    {
        // True only while the dialog is open for this exact robot.
        return gameObject.activeSelf && this.robot == robot;
    }
    private void Info()
    {
        SC.System.uiController.EnableObjectInfo(robot);
    }

    private void Remove()
    {
        // Closes first, while robot still points at the live object for the title reset.
        DisableDialog();
        // Frees the robot's save slot and UI, and hands its task back, as its death does.
        SystemStatus.status.robotsData[robot.dataIndex].robotIndex = -1;
        SC.System.uiController.RemoveObjectUI(robot);
        robot.robotAI?.RemoveAI();
        Destroy(robot.gameObject);
    }

    public void DefaultName()
    {
        title.text = robot.gameObject.name;
    }

    public void InfoDialog()
    {
        title.text = GC.main.localization.GetText("INFO");
    }

    public void RemoveDialog()
    {
        this.title.text = GC.main.localization.GetText("REMOVE");
    }
}
