using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using GeneralNameSpace;

/// <summary>
/// Диалог управления машин
/// </summary>
public class ControlableMachineDialog : MonoBehaviour
{
    ControlableMachine machine;

    public TextMeshProUGUI title;
    public Button info;
    public Button enter;
    public Button remove;

    /// <summary>
    /// Включение диалога
    /// </summary>
    /// <param name="machine">Машина, для которой показывается диалог</param>
    public void EnableDialog(ControlableMachine machine)
    {
        // Проверяем является ли актуальный игрок родителем Астронаута
        if (SC.System.controledObject is Astronaut)
        {
            // Позиционируем диалог
            gameObject.SetActive(true);
            // Uses the machine's localRotation both for the offset and for the dialog's own
            // rotation, so the dialog keeps upright relative to the machine.
            transform.position = machine.transform.position + machine.transform.localRotation * new Vector3(0, machine.objectUIOffset, 0);
            transform.localRotation = machine.transform.localRotation;
            transform.localScale = Vector3.one;
            // Отключаем UI объекта, то есть информацию об объекте в целом
            SC.System.uiController.objectsUI[machine].DisableObjectUI();

            // Если активным характеристиком был другой объект, актуализируем кнопки
            if (this.machine != machine)
            {
                this.machine = machine;
                title.text = GC.main.localization.GetText(machine.type.ToString().ToUpper());

                info.onClick.RemoveAllListeners();
                info.onClick.AddListener(() => Info());
                // Актуализируем ивенты триггера
                EventTrigger infoTrigger = info.gameObject.GetComponent<EventTrigger>();
                EventTrigger.Entry infoEntry = new EventTrigger.Entry();
                // Если курсор на кнопке
                infoEntry.eventID = EventTriggerType.PointerEnter;
                infoEntry.callback.AddListener((item) =>
                {
                    InfoDialog();
                });
                // Clearing first stops hover entries from building up across machines.
                infoTrigger.triggers.Clear();
                infoTrigger.triggers.Add(infoEntry);
                EventTrigger.Entry exitEntry = new EventTrigger.Entry();
                // Если курсор покидает кнопку
                exitEntry.eventID = EventTriggerType.PointerExit;
                exitEntry.callback.AddListener((item) =>
                {
                    DefaultName();
                });
                infoTrigger.triggers.Add(exitEntry);

                enter.onClick.RemoveAllListeners();
                enter.onClick.AddListener(() => Enter());
                // Актуализируем ивенты триггера
                EventTrigger enterTrigger = enter.gameObject.GetComponent<EventTrigger>();
                EventTrigger.Entry enterEntry = new EventTrigger.Entry();
                // Если курсор на кнопке
                enterEntry.eventID = EventTriggerType.PointerEnter;
                enterEntry.callback.AddListener((item) =>
                {
                    EnterDialog();
                });
                enterTrigger.triggers.Clear();
                enterTrigger.triggers.Add(enterEntry);
                // The same PointerExit entry is shared by all three buttons, so leaving any of
                // them brings back the machine's name.
                enterTrigger.triggers.Add(exitEntry);

                remove.onClick.RemoveAllListeners();
                remove.onClick.AddListener(() => Remove());
                // Актуализируем ивенты триггера
                EventTrigger removeTrigger = remove.gameObject.GetComponent<EventTrigger>();
                EventTrigger.Entry removeEntry = new EventTrigger.Entry();
                // Если курсор на кнопке
                removeEntry.eventID = EventTriggerType.PointerEnter;
                removeEntry.callback.AddListener((item) =>
                {
                    RemoveDialog();
                });
                removeTrigger.triggers.Clear();
                removeTrigger.triggers.Add(removeEntry);
                removeTrigger.triggers.Add(exitEntry);
            }
        }
    }

    /// <summary>
    /// Выключения диалога
    /// </summary>
    public void DisableDialog(ControlableMachine machine)
    {
        // Only the machine that owns the dialog can close it. A request from a different machine
        // is ignored.
        if (this.machine == machine)
        {
            gameObject.SetActive(false);
        }
    }


    public void DisableDialog()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Проверка активного диалога - если диалог не активен, то актуализация диалога не нужна
    /// </summary>
    /// <param name="machine">Проверяемая машина</param>
    /// <returns>Активен ли диалог для этой машины</returns>
    public bool CheckMachine(ControlableMachine machine)
    {
        return gameObject.activeSelf && machine == this.machine;
    }


    /// <summary>
    /// Событие кнопки "информация"
    /// </summary>
    void Info()
    {
        SC.System.uiController.EnableObjectInfo(machine);
    }

    /// <summary>
    /// Событие кнопки "вход"
    /// </summary>
    void Enter()
    {
        ((Astronaut)SC.System.controledObject).Disable();
        machine.Enable();
        SC.System.uiController.DisableRobotDialog();
    }

    /// <summary>
    /// Событие кнопки "удалить"
    /// </summary>
    void Remove()
    {
        DisableDialog();
        machine.Remove();
    }

    /// <summary>
    /// Содержимое диалога по умолчанию
    /// </summary>
    public void DefaultName()
    {
        title.text = GC.main.localization.GetText(machine.type.ToString().ToUpper());
    }

    /// <summary>
    /// При нахождении курсора на кнопке входа
    /// </summary>
    public void EnterDialog()
    {
        title.text = GC.main.localization.GetText("ENTER");
    }
    /// <summary>
    /// При нахождении курсора на кнопке информации
    /// </summary>
    public void InfoDialog()
    {
        title.text = GC.main.localization.GetText("INFO");
    }
    /// <summary>
    /// При нахождении курсора на кнопке удаления
    /// </summary>
    public void RemoveDialog()
    {
        title.text = GC.main.localization.GetText("REMOVE");
    }
}
