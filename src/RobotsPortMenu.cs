using GeneralNameSpace;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Assets;

/// <summary>
/// Меню порта сборки роботов
/// </summary>
public class RobotsPortMenu : BuildingMenu
{
    /// <summary>
    /// Диалог опций порта
    /// </summary>
    [Header("Dialog")]
    public RectTransform dialog;
    public TextMeshProUGUI dialogTitle;

    /// <summary>
    /// Окно управление роботами
    /// </summary>
    [Header("Window")]
    public RectTransform mainWindow;
    public Button[] robotsButtons;

    public RectTransform stats;
    public Button buildButton;
    public Image thumbnail;
    public TextMeshProUGUI title;
    public TextMeshProUGUI colorText;
    public TextMeshProUGUI cost;
    public TextMeshProUGUI xp;
    public TextMeshProUGUI energy;
    public TextMeshProUGUI parts;

    int activeIndexRobot;


    private void Start()
    {
        // Subscribed once in Start and removed only at destroy, so the texts keep refreshing on
        // every resource change, even while the menu is hidden.
        SystemStatus.onUpdateResources += OnResourceUpdate;
    }

    private void OnDestroy()
    {
        SystemStatus.onUpdateResources -= OnResourceUpdate;
    }

    /// <summary>
    /// При входе игрока в область действия порта
    /// </summary>
    /// <param name="slot">Слот на котором сттоит порт</param>
    public override void OnPlayerEntered(BuildingSlot slot)
    {
        // Актуализируем состояние контролируемого космонавта 
        SC.System.elysium.architecture?.SetActiveSlot(slot);
        activeSlot = slot;
        // The management window is closed first, so re-entering always starts from the small
        // dialog, never from a window left open.
        mainWindow.gameObject.SetActive(false);
        dialog.gameObject.SetActive(true);
        DialogTitleDefault();
        // Активируем меню порта
        gameObject.SetActive(true);

        // Позиционируем всплывающий диалога в мире
        dialog.position = SC.System.mainCamera.WorldToScreenPoint(activeSlot.gameObject.transform.position + activeSlot.gameObject.transform.rotation * new Vector3(0, 5, 0));
    }

    /// <summary>
    /// При выходе игрока из области действия порта
    /// </summary>
    public override void OnPlayerExited()
    {
        // При выходе из порта деактивируем лоступные ему диалоги
        dialog.gameObject.SetActive(false);
        mainWindow.gameObject.SetActive(false);
        // Деактивируем меню порта
        gameObject.SetActive(false);

        // Возобновляем игру, если общая пауза не была активирована
        if (!GameMenu.isPause) { SC.System.ResumeBuildPause(); }
    }

    /// <summary>
    /// Обновление позиции диалога в мире
    /// </summary>
    private void Update()
    {
        if (dialog.gameObject.activeSelf)
        {
            // Позиционируем всплывающий диалога в мире
            dialog.position = SC.System.mainCamera.WorldToScreenPoint(activeSlot.gameObject.transform.position + activeSlot.gameObject.transform.rotation * new Vector3(0, 5, 0));
        }
    }

    /// <summary>
    /// Обновить информацию о собранном ресурсе для диалога
    /// </summary>
    /// <param name="key">Ключ текста локализации</param>
    public void DialogTitle(string key) { dialogTitle.text = GC.main.localization.GetText(key); }

    /// <summary>
    /// Стандартная информация для диалога, показывается всплывающий диалог строительства
    /// </summary>
    public void DialogTitleDefault() { dialogTitle.text = GC.main.localization.GetText("BUILDING_NAME_1"); }

    // Открыть окно со списком роботов
    public void RobotsWindow()
    {

        // Если включена пауза при работе со зданиями - ставим игру на паузу
        if (GameStatus.status.enableBuildPause)
        {
            SC.System.BuildPause();
        }

        // Активируем окно и отключаем диалог
        mainWindow.gameObject.SetActive(true);
        dialog.gameObject.SetActive(false);
        // Назначем действия кнопок
        if (robotsButtons.Length != SC.System.spawner.robotsPrefabs.Length) { Debug.LogWarning("Robots Buttons != Robots Prefabs "); }
        for (int i = 0; i < robotsButtons.Length; i++)
        {
            // Copies the loop variable so each click handler keeps its own index and not the final
            // value of i.
            int index = i;
            robotsButtons[i].onClick.RemoveAllListeners();
            robotsButtons[i].onClick.AddListener(() => ShowDetails(index, 0));
            // Indexes robotsPrefabs by button position, so having more buttons than prefabs throws
            // here after the warning above. Child 0 of each button is its thumbnail, and child 1
            // is hidden on every open.
            robotsButtons[i].transform.GetChild(0).GetComponent<Image>().sprite = SC.System.spawner.robotsPrefabs[i].thumbnailColor;
            robotsButtons[i].transform.GetChild(1).gameObject.SetActive(false);
        }

        // Opens on the first robot in the first colour, which also rebinds the build button.
        ShowDetails(0, 0);

        energy.text = SystemStatus.status.energy.ToString("0") + "/" + SystemStatus.status.energyMax;
        xp.text = SystemStatus.status.xp.ToString();
        parts.text = SystemStatus.status.parts.ToString() + "/" + SystemStatus.status.partsMax;
    }


    /// <summary>
    /// Обновить информацию о имеющихся ресурсах
    /// </summary>
    void OnResourceUpdate()
    {
        energy.text = SystemStatus.status.energy.ToString("0") + "/" + SystemStatus.status.energyMax;
        xp.text = SystemStatus.status.xp.ToString();
        parts.text = SystemStatus.status.parts.ToString() + "/" + SystemStatus.status.partsMax;
    }

    /// <summary>
    /// Отобразить детали робота на соответствующей вкладку
    /// </summary>
    /// <param name="indexRobot">Индекс робота в списке зарегистрированных в спавнере объектов</param>
    /// <param name="indexColor">Индек цвета робота в списке зарегистрированных в спавнере объектов</param>
    private void ShowDetails(int indexRobot, int indexColor)
    {
        // Stored so SwitchColor can change the colour without being told which robot is shown.
        activeIndexRobot = indexRobot;
        title.text = GC.main.localization.GetText("ROBOT_" + indexRobot);
        colorText.text = GC.main.localization.GetText("ROBOT_COLOR_" + indexColor);
        cost.text = SC.System.spawner.robotsPrefabs[indexRobot].cost.ToString();
        thumbnail.sprite = SC.System.spawner.robotsPrefabs[indexRobot].images[indexColor];

        // Clears the old listener so one click never builds several robots.
        buildButton.onClick.RemoveAllListeners();
        buildButton.onClick.AddListener(() => TryCreate(indexRobot, indexColor));

        // Each child of stats is one stat row: child 1 is its label and child 0 is its fill bar,
        // in this fixed order.
        stats.GetChild(0).GetChild(1).GetComponent<TextMeshProUGUI>().text = GC.main.localization.GetText("ROBOT_HEALTH");
        stats.GetChild(1).GetChild(1).GetComponent<TextMeshProUGUI>().text = GC.main.localization.GetText("ROBOT_MOVE_SPEED");
        stats.GetChild(2).GetChild(1).GetComponent<TextMeshProUGUI>().text = GC.main.localization.GetText("ROBOT_ACCURACY");
        stats.GetChild(3).GetChild(1).GetComponent<TextMeshProUGUI>().text = GC.main.localization.GetText("ROBOT_FREQUENCY");
        stats.GetChild(4).GetChild(1).GetComponent<TextMeshProUGUI>().text = GC.main.localization.GetText("ROBOT_RANGE");
        stats.GetChild(5).GetChild(1).GetComponent<TextMeshProUGUI>().text = GC.main.localization.GetText("ROBOT_SHOT_DAMAGE");
        stats.GetChild(6).GetChild(1).GetComponent<TextMeshProUGUI>().text = GC.main.localization.GetText("ROBOT_COURAGE");
        stats.GetChild(7).GetChild(1).GetComponent<TextMeshProUGUI>().text = GC.main.localization.GetText("ROBOT_CURIOSITY");
        stats.GetChild(8).GetChild(1).GetComponent<TextMeshProUGUI>().text = GC.main.localization.GetText("ROBOT_VISION");
        stats.GetChild(9).GetChild(1).GetComponent<TextMeshProUGUI>().text = GC.main.localization.GetText("ROBOT_REAPIR_SPEED");

        // Each bar maps a stat linearly onto 0..1 as (value - min) / span. For example HEALTH 325
        // gives (325-200)/250 = 0.5. Values outside a range are clamped to 0 or 1 by
        // Image.fillAmount.
        stats.GetChild(0).GetChild(0).GetComponent<Image>().fillAmount = (SC.System.spawner.robotsPrefabs[indexRobot].prefabs[0].GetComponent<Robot>().settings.HEALTH-200)/250f;
        stats.GetChild(1).GetChild(0).GetComponent<Image>().fillAmount = (SC.System.spawner.robotsPrefabs[indexRobot].prefabs[0].GetComponent<Robot>().settings.MOVE_SPEED-1500)/300f;
        // ACCURACY 1.05 gives (1.05-0.1)/1.9 = 0.5.
        stats.GetChild(2).GetChild(0).GetComponent<Image>().fillAmount = (SC.System.spawner.robotsPrefabs[indexRobot].prefabs[0].GetComponent<Robot>().settings.ACCURACY - 0.1f) / 1.9f;
        stats.GetChild(3).GetChild(0).GetComponent<Image>().fillAmount = (SC.System.spawner.robotsPrefabs[indexRobot].prefabs[0].GetComponent<Robot>().settings.FREQUENCY - 0.1f) / 1.9f;
        stats.GetChild(4).GetChild(0).GetComponent<Image>().fillAmount = (SC.System.spawner.robotsPrefabs[indexRobot].prefabs[0].GetComponent<Robot>().settings.RANGE - 5f) / 15f;
        stats.GetChild(5).GetChild(0).GetComponent<Image>().fillAmount = (SC.System.spawner.robotsPrefabs[indexRobot].prefabs[0].GetComponent<Robot>().settings.SHOT_DAMAGE - 20f) / 20;
        stats.GetChild(6).GetChild(0).GetComponent<Image>().fillAmount = (SC.System.spawner.robotsPrefabs[indexRobot].prefabs[0].GetComponent<Robot>().settings.COURAGE - 0.2f) / 0.8f;
        stats.GetChild(7).GetChild(0).GetComponent<Image>().fillAmount = (SC.System.spawner.robotsPrefabs[indexRobot].prefabs[0].GetComponent<Robot>().settings.CURIOSITY - 0f) / 1f;
        // VISION 20 gives (20-10)/20 = 0.5.
        stats.GetChild(8).GetChild(0).GetComponent<Image>().fillAmount = (SC.System.spawner.robotsPrefabs[indexRobot].prefabs[0].GetComponent<Robot>().settings.VISION - 10f) / 20f;
        // Stats are read from the first prefab variant only, so every colour shows the same bars.
        stats.GetChild(9).GetChild(0).GetComponent<Image>().fillAmount = (SC.System.spawner.robotsPrefabs[indexRobot].prefabs[0].GetComponent<Robot>().settings.REPAIR_SPEED - 25f)/35f;
    }


    /// <summary>
    /// Переключение вкладок цвета робота в окне производства
    /// </summary>
    /// <param name="indexColor">Цветовой индекс робота</param>
    public void SwitchColor(int indexColor)
    {
        colorText.text = GC.main.localization.GetText("ROBOT_COLOR_" + indexColor);
        thumbnail.sprite = SC.System.spawner.robotsPrefabs[activeIndexRobot].images[indexColor];

        buildButton.onClick.RemoveAllListeners();
        // Reads activeIndexRobot when the click happens, not when the listener is bound, so it
        // follows the robot shown at that moment.
        buildButton.onClick.AddListener(() => TryCreate(activeIndexRobot, indexColor));
    }

    /// <summary>
    /// Попытка создания нового робота, в случае провала звучит звук ошибки
    /// </summary>
    /// <param name="indexRobot">Индекс робота</param>
    /// <param name="indexColor">Индекс цвета робота</param>
    private void TryCreate(int indexRobot, int indexColor)
    {
        // Проверяем ,что имеющиеся роботы уже не достигли лимита
        if (Robot.IsEmptyRobotData())
        {
            // Пытаемся создать ннового робота в случае наличния элемента в массиве robotsData или выыводим на экран ошибку и звук
            if (SystemStatus.RemoveParts((int)SC.System.spawner.robotsPrefabs[indexRobot].cost))
            {
                // Определяем стартовую точку
                Vector2 spawnPoint = SC.System.elysiumT.position + Quaternion.Euler(0, 0, SC.System.controledObject.elysiumRotation.eulerAngles.z + (Random.value > 0.5f ? 1 : -1) * Random.Range(2f, 4f)) * new Vector2(SC.ELYSIUM_RADIUS, 0);

                // Закрываем окно и отправляем информацию о разворачивании робота
                CloseWindow();
                // Closing hides the whole menu. Re-entering brings back the small dialog for the
                // same slot while the player is still inside its area.
                OnPlayerEntered(activeSlot);

                // Получаем свободный индекс в наборе данных роботов
                int newDataIndex = Robot.GetEmptyRobotDataIndex();

                // Генерируем разворачивание робота и получаем данные
                Robot robot = SC.System.spawner.CreateRobot(indexRobot, indexColor, spawnPoint);
                robot.name = GC.main.localization.GetText("ROBOT_" + indexRobot);
                // The data index must be set before the save record below is filled, so the robot
                // and its robotsData entry share the same slot.
                robot.SetDataIndex(newDataIndex);
                // При создании обновляем информацию для сохранений
                SystemStatus.status.robotsData[newDataIndex].robotIndex = indexRobot;
                SystemStatus.status.robotsData[newDataIndex].colorIndex = indexColor;
                SystemStatus.status.robotsData[newDataIndex].posX = spawnPoint.x;
                SystemStatus.status.robotsData[newDataIndex].posY = spawnPoint.y;
                SystemStatus.status.robotsData[newDataIndex].name = robot.name;
                // Создаем звук сборки робота
                AC.sound.Play(SC.System.controledObject.transform.position, "RobotBuild");
                
            }
            else
            {
                Notifications.Add(GC.main.localization.GetText("NO_RESOURCES"), true);
                // A failed purchase leaves both the parts and the robot data unchanged.
                AC.sound.Play(SC.System.controledObject.transform.position, "ErrorNotification");
            }
        }
        else
        {
            Notifications.Add(GC.main.localization.GetText("ROBOT_LIMIT"), true);
            AC.sound.Play(SC.System.controledObject.transform.position, "ErrorNotification");
        }
        
        
    }

    /// <summary>
    /// Закрыть окно управления роботов
    /// </summary>
    public void CloseWindow()
    {
        // Closing the window is the same as the player leaving, and it also lifts the build pause
        // unless the general pause is on.
        OnPlayerExited();
    }



}
