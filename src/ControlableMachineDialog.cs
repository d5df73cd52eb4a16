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
                EventTrigger trigger0 = info.gameObject.GetComponent<EventTrigger>();
                EventTrigger.Entry entry0 = new EventTrigger.Entry();
                // Если курсор на кнопке
                entry0.eventID = EventTriggerType.PointerEnter;
                entry0.callback.AddListener((item) =>
                {
                    InfoDialog();
                });
                // Clearing first stops hover entries from building up across machines.
                trigger0.triggers.Clear();
                trigger0.triggers.Add(entry0);
                EventTrigger.Entry entry1 = new EventTrigger.Entry();
                // Если курсор покидает кнопку
                entry1.eventID = EventTriggerType.PointerExit;
                entry1.callback.AddListener((item) =>
                {
                    DefaultName();
                });
                trigger0.triggers.Add(entry1);

                enter.onClick.RemoveAllListeners();
                enter.onClick.AddListener(() => Enter());
                // Актуализируем ивенты триггера
                EventTrigger trigger1 = enter.gameObject.GetComponent<EventTrigger>();
                EventTrigger.Entry entry2 = new EventTrigger.Entry();
                // Если курсор на кнопке
                entry2.eventID = EventTriggerType.PointerEnter;
                entry2.callback.AddListener((item) =>
                {
                    EnterDialog();
                });
                trigger1.triggers.Clear();
                trigger1.triggers.Add(entry2);
                // The same PointerExit entry is shared by all three buttons, so leaving any of
                // them brings back the machine's name.
                trigger1.triggers.Add(entry1);

                remove.onClick.RemoveAllListeners();
                remove.onClick.AddListener(() => Remove());
                // Актуализируем ивенты триггера
                EventTrigger trigger2 = remove.gameObject.GetComponent<EventTrigger>();
                EventTrigger.Entry entry3 = new EventTrigger.Entry();
                // Если курсор на кнопке
                entry3.eventID = EventTriggerType.PointerEnter;
                entry3.callback.AddListener((item) =>
                {
                    RemoveDialog();
                });
                trigger2.triggers.Clear();
                trigger2.triggers.Add(entry3);
                trigger2.triggers.Add(entry1);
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
