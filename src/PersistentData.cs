/*
 * Reads and writes two JSON files in Application.persistentDataPath through JsonUtility: the
 * progress save (SystemData, save.ias) and the settings (GameData, settings.set). Each file has
 * matching save, load, delete, exists and path methods. Saves overwrite the whole file and return
 * false when serializing or writing throws. Loads return fresh defaults when the file is missing
 * and null when parsing fails.
 */
using System.IO;
using UnityEngine;

//Class for saving and loading game data
public static class PersistentData
{
    #region SystemSave
    //Method for saving data (inner)
    public static bool SaveSystem(SystemData saveGame)
    {
        // The writer is created before the try, so only serialization and writing errors become
        // false; append is false, which empties the file before the new JSON is written.
        using (StreamWriter writer = new StreamWriter(GetSystemDataPath(), false))
        {
            try
            {
                writer.Write(JsonUtility.ToJson(saveGame));
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        return true;
    }

    //Method for loading data
    public static SystemData LoadSystem()
    {
        if (!DoesSystemDataExists())
        {
            // A missing progress file sets setNewGame on SC.System before a default SystemData is
            // returned.
            SC.System.setNewGame = true;
            return new SystemData();
        }

        using (StreamReader reader = new StreamReader(GetSystemDataPath()))
        {
            try
            {
                return JsonUtility.FromJson<SystemData>(reader.ReadToEnd());
            }
            catch (System.Exception)
            {
                // Unparsable JSON gives null rather than defaults, so callers must handle null
                // separately from the missing-file case.
                return null;
            }
        }
    }

    //Method for deleting data
    public static bool DeleteSystemData()
    {
        try
        {
            // File.Delete does not throw for an absent file, so deleting a missing save still
            // returns true.
            File.Delete(GetSystemDataPath());
        }
        catch (System.Exception)
        {
            return false;
        }

        return true;
    }

    //Method for check existing save data
    public static bool DoesSystemDataExists()
    {
        return File.Exists(GetSystemDataPath());
    }

    //Method for getting system data path
    public static string GetSystemDataPath()
    {
        return Path.Combine(Application.persistentDataPath, "save.ias");
    }
    #endregion

    #region GameSave
    //Save method
    public static bool SaveGame(GameData saveGame)
    {
        using (StreamWriter writer = new StreamWriter(GetGameDataPath(), false))
        {
            try
            {
                writer.Write(JsonUtility.ToJson(saveGame));
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        return true;
    }

    //Load method
    public static GameData LoadGame()
    {
        if (!DoesGameDataExists())
        {
            // Missing settings just yield defaults; unlike LoadSystem, no new-game flag is set
            // here.
            return new GameData();
        }

        using (StreamReader reader = new StreamReader(GetGameDataPath()))
        {
            try
            {
                return JsonUtility.FromJson<GameData>(reader.ReadToEnd());
            }
            catch (System.Exception)
            {
                return null;
            }
        }
    }

    //Delete method
    public static bool DeleteGameData()
    {
        try
        {
            File.Delete(GetGameDataPath());
        }
        catch (System.Exception)
        {
            return false;
        }

        return true;
    }

    //Method for check existing save data
    public static bool DoesGameDataExists()
    {
        return File.Exists(GetGameDataPath());
    }

    //Method for getting save data path
    public static string GetGameDataPath()
    {
        return Path.Combine(Application.persistentDataPath, "settings.set");
    }
    #endregion
}
