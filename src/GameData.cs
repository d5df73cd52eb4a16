/*
 * Holds the player's settings (video, audio, language and gameplay toggles) in a serializable
 * object that PersistentData writes to and reads from JSON. The constructor supplies the defaults
 * that are used when no settings file exists.
 */
using UnityEngine;

//Class for saving game
[System.Serializable]
public class GameData
{
    #region Serializable

    //Version
    public float gameVersion;

    //Video options
    public bool fullscreen = true;
    public int resolutionX, resolutionY;
    public int resolutionRefreshRate;
    public int fpsLimit, vSyncCount;

    //Audio options
    public float effectsVolume, musicVolume;

    //Language
    public int language;

    //Gameplay
    public bool enableNotifications;
    public bool enableDamageInfo;
    public bool enableResourcesInfo;
    public bool enableBlood;
    public bool enableSlowMotion;
    public bool enableBuildPause;
    #endregion

    #region System methods
    //Standard constructor
    public GameData()
    {
        //Video options
        fullscreen = true;
        // Defaults the resolution and refresh rate to the mode the display currently reports.
        resolutionX = Screen.currentResolution.width;
        resolutionY = Screen.currentResolution.height;
        resolutionRefreshRate = Screen.currentResolution.refreshRate;
        fpsLimit = 60; vSyncCount = 0;

        //Audio options
        effectsVolume = -20;
        musicVolume = -30;

        //Language
        language = 0;

        //Gamneplay
        enableNotifications = true;
        enableDamageInfo = true;
        enableResourcesInfo = true;
        enableBlood = true;
        enableSlowMotion = true;
        // Build pause is the only gameplay toggle that starts off.
        enableBuildPause = false;
    }
    #endregion
}
