using UnityEngine;
using TMPro;

/// <summary>
/// Сборщик обломков
/// </summary>
public class ScrapheapMenu : BuildingMenu
{
    public RectTransform dialog;
    public TextMeshProUGUI dialogTitle;

    /// <summary>
    /// При входе игрока в область действия сборщика
    /// </summary>
    /// <param name="slot">Слот на котором сттоит сборщик</param>
    public override void OnPlayerEntered(BuildingSlot slot)
    {
        // Актуализируем состояние контролируемого космонавта 
        SC.System.elysium.architecture?.SetActiveSlot(slot);
        // Sets the slot before positioning, because Update and DialogJunkInfo both read
        // activeSlot.
        activeSlot = slot;
        dialog.gameObject.SetActive(true);
        DialogTitleDefault();
        // Активируем меню сборщика
        gameObject.SetActive(true);

        // Позиционируем всплывающий диалога в мире
        dialog.position = SC.System.mainCamera.WorldToScreenPoint(activeSlot.gameObject.transform.position + activeSlot.gameObject.transform.rotation * new Vector3(0, 5, 0));
    }

    /// <summary>
    /// При выходе игрока из области действия сборщика
    /// </summary>
    public override void OnPlayerExited()
    {
        dialog.gameObject.SetActive(false);
        // Деактивируем меню сборщика
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Обновление позиции диалога в мире
    /// </summary>
    public void Update()
    {
        if (dialog.gameObject.activeSelf)
        {
            // Позиционируем всплывающий диалога в мире
            dialog.position = SC.System.mainCamera.WorldToScreenPoint(activeSlot.gameObject.transform.position + activeSlot.gameObject.transform.rotation * new Vector3(0, 8, 0));
        }
    }

    /// <summary>
    /// Обновить информацию о собранном ресурсе для диалога
    /// </summary>
    /// <param name="key">Ключ текста локализации</param>
    public void DialogTitle(string key) { dialogTitle.text = GC.main.localization.GetText(key); }


    /// <summary>
    /// Cast with "as", so this is only valid when the slot's building is a Scrapheap. The
    /// denominator is the number of junk boxes one conversion takes.
    /// </summary>
    public void DialogJunkInfo() { dialogTitle.text = (activeSlot.building as Scrapheap).junkBoxes.ToString() + "/" + Scrapheap.JUNK_BOX_COUNT.ToString(); }

    /// <summary>
    /// Стандартная информация для диалога, показывается всплывающий диалог строительства
    /// </summary>
    public void DialogTitleDefault() { dialogTitle.text = GC.main.localization.GetText("BUILDING_NAME_7"); }
}
