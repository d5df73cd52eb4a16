using UnityEngine;
using UnityEngine.UI;
using TMPro;
using GeneralNameSpace;
using UnityEngine.EventSystems;

/// <summary>
/// Универсальный диалог для простых зданий
/// </summary>
public class UniversalBuildingMenu : BuildingMenu
{
    /// <summary>
    /// Диалог здания
    /// </summary>
    [Header("Dialog")]
    public RectTransform dialog;
    public TextMeshProUGUI dialogTitle;
    public string defaultDialogKey;

    /// <summary>
    /// При входе игрока в область действия здания
    /// </summary>
    /// <param name="slot">Слот на котором сттоит здание</param>
    public override void OnPlayerEntered(BuildingSlot slot)
    {
        // Актуализируем состояние контролируемого космонавта 
        SC.System.elysium.architecture?.SetActiveSlot(slot);
        activeSlot = slot;
        // Активируем меню
        dialog.gameObject.SetActive(true);
        gameObject.SetActive(true);
        // Позиционируем всплывающий диалог в мире
        dialog.position = SC.System.mainCamera.WorldToScreenPoint(activeSlot.gameObject.transform.position + activeSlot.gameObject.transform.rotation * new Vector3(0, activeSlot.building.objectUIOffset, 0));

        // Лист здания в ui задается на основании его названия, то есть класса
        defaultDialogKey = "BUILDING_NAME_" + AutoName();
        // По умолчанию диалог показывает имя здания
        DialogTitleDefault();

        // Child 1 of the dialog is the remove button. Its listeners are replaced on each entry so
        // Remove acts on the current slot only.
        dialog.transform.GetChild(1).GetComponent<Button>().onClick.RemoveAllListeners();
        dialog.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(() => {
            Remove();
        });
    }

    /// <summary>
    /// При выходе игрока из области действия здания
    /// </summary>
    public override void OnPlayerExited()
    {
        dialog.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }


    /// <summary>
    /// Обновление позиции диалога в мире
    /// </summary>
    void Update()
    {
        if (dialog.gameObject.activeSelf)
        {
            // Позиционируем всплывающий диалога в мире
            dialog.position = SC.System.mainCamera.WorldToScreenPoint(activeSlot.gameObject.transform.position + activeSlot.gameObject.transform.rotation * new Vector3(0, activeSlot.building.objectUIOffset, 0));
        }
    }


    /// <summary>
    /// Автоматическое определение ключа текста для диалога
    /// Сначала определяем какое здание находится в активном слоте в системе, после чего находим его индекс 
    /// и таким образом подставляем значение для поиска имени в файле локализации
    /// </summary>
    private int AutoName()
    {
        // Перебираем все здания в поисках здания активного слота
        for (int i = 0; i < SC.System.spawner.buildingsPrefabs.Length; i++)
        {
            // Сравниваем тип здание (в данном случае - класс)
            if (SC.System.spawner.buildingsPrefabs[i].prefab.GetComponent<Building>().GetType() == activeSlot.building.GetType()) { return i; }
        }
        // If no type matches, the key falls back to the building at index 0, giving
        // "BUILDING_NAME_0".
        return 0;
    }


    /// <summary>
    /// Обновить информацию о собранном ресурсе для диалога
    /// </summary>
    /// <param name="key">Ключ текста локализации</param>
    public void DialogTitle(string key)
    {
        dialogTitle.text = GC.main.localization.GetText(key);
    }

    /// <summary>
    /// Стандартная информация для диалога, показывается всплывающий диалог строительства
    /// </summary>
    public void DialogTitleDefault()
    {
        dialogTitle.text = GC.main.localization.GetText(defaultDialogKey);
    }
}
