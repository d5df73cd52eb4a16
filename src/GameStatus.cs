/*
 * Static holder for the saved GameData. LoadStatus reads it through PersistentData and applies
 * resolution, frame-rate, vsync and anti-aliasing settings. SaveStatus writes it back. LoadStatus
 * must run before anything reads `status`.
 */
using UnityEngine;
using System.Xml.Serialization;

public class GameStatus
{
    public static GameData status;

    public static void LoadStatus()
    {
        status = PersistentData.LoadGame();

        Screen.fullScreenMode = status.fullscreen ? FullScreenMode.MaximizedWindow : FullScreenMode.Windowed;
        Screen.SetResolution(status.resolutionX, status.resolutionY, Screen.fullScreen, status.resolutionRefreshRate);
        Application.targetFrameRate = status.fpsLimit;
        QualitySettings.vSyncCount = status.vSyncCount;
        QualitySettings.antiAliasing = 8;
    }
    public static void SaveStatus()
    {
        PersistentData.SaveGame(status);
    }
}
