/*
 * Static store for the loaded save data, with helpers that change energy, parts and XP and raise
 * onUpdateResources after each change. status is unset until LoadStatus runs, which SC does in
 * Awake, so every other member needs that call first. SaveStatus records the boxes lying under the
 * space root and writes status through PersistentData, but only once the hub is built.
 */
using System;
using UnityEngine;
using Assets;

public class SystemStatus
{
    public static SystemData status;
    public delegate void UpdateResources();
    public static event UpdateResources onUpdateResources;
    public delegate void OnSave();
    public static event OnSave onSaved;

    /// <summary>
    /// Energy is clamped to the range 0 to energyMax. Reaching exactly the maximum marks building 6
    /// unlocked, and the notification shows only the first time that flag flips.
    /// </summary>
    public static void AddEnergy(float energy)
    {
        status.energy += energy;
        status.energy = Mathf.Clamp(status.energy, 0, status.energyMax);
        if (status.energy == status.energyMax)
        {
            if (status.buildingUnlockStatus[6] == false)
            {
                Notifications.Add(GC.main.localization.GetText("WAREHOUSE_UNLOCK"), true);
            }
            status.buildingUnlockStatus[6] = true;
        }
        onUpdateResources?.Invoke();
        if (GameStatus.status.enableNotifications)
        {
            AC.sound.Play(SC.System.mainCameraT.position, "AddResource");
            Notifications.Add(GC.main.localization.GetText("NEW_ENERGY") + energy.ToString());
        }
    }

    /// <summary>
    /// Returns false and changes nothing when the balance is too small; otherwise it deducts the
    /// amount and notifies listeners.
    /// </summary>
    public static bool RemoveEnergy(float energy)
    {
        if (energy > status.energy)
        {
            return false;
        }
        status.energy -= energy;
        onUpdateResources?.Invoke();
        return true;
    }

    /// <summary>
    /// Only caps energy from above and does not raise onUpdateResources.
    /// </summary>
    public static void UpdateMaxEnergy(float energy)
    {
        status.energyMax += energy;
        if (status.energy > status.energyMax)
        {
            status.energy = status.energyMax;
        }
    }

    public static bool CheckEnergyMax()
    {
        if (status.energy >= status.energyMax)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// An energyMax of zero gives infinity or NaN.
    /// </summary>
    public static float GetEnergyPercent()
    {
        return status.energy / status.energyMax;
    }

    /// <summary>
    /// Same clamping and warehouse unlock rule as AddEnergy, applied to the integer parts count.
    /// </summary>
    public static void AddParts(int parts)
    {
        status.parts += parts;
        status.parts = Mathf.Clamp(status.parts, 0, status.partsMax);
        if (status.parts == status.partsMax)
        {
            if (status.buildingUnlockStatus[6] == false)
            {
                Notifications.Add(GC.main.localization.GetText("WAREHOUSE_UNLOCK"), true);
            }
            status.buildingUnlockStatus[6] = true;
        }
        onUpdateResources?.Invoke();
        if (GameStatus.status.enableNotifications)
        {
            Notifications.Add(GC.main.localization.GetText("NEW_PARTS") + parts.ToString());
            AC.sound.Play(SC.System.mainCameraT.position, "AddResource");
        }
    }

    public static bool RemoveParts(int parts)
    {
        if (parts > status.parts)
        {
            return false;
        }
        status.parts -= parts;
        onUpdateResources?.Invoke();
        return true;
    }

    public static void UpdatePartsMax(int parts)
    {
        status.partsMax += parts;
        // Unlike UpdateMaxEnergy, this also clamps parts from below at zero.
        status.parts = Mathf.Clamp(status.parts, 0, status.partsMax);
    }

    public static bool CheckPartsMax()
    {
        if (status.parts >= status.partsMax)
        {
            return true;
        }
        return false;
    }

    public static float GetPartsPercent()
    {
        // The casts avoid integer division: 50 of 200 parts gives 0.25 rather than 0.
        return (float)status.parts / (float)status.partsMax;
    }

    public static bool RemoveXP(int xp)
    {
        if (xp > status.xp)
        {
            return false;
        }
        status.xp -= xp;
        onUpdateResources?.Invoke();
        return true;
    }

    public static void AddXP(int xp)
    {
        // XP has no upper limit and shows no notification.
        status.xp += xp;
        onUpdateResources?.Invoke();
    }

    public static void SaveStatus()
    {
        if (status.isHubBuilded)
        {
            // The box list is rebuilt from scratch on each save from the boxes currently under the
            // space root.
            status.boxData = new System.Collections.Generic.List<SystemData.BoxSaveData>();
            status.boxData.Clear();
            System.Collections.Generic.List<Box> boxes = new System.Collections.Generic.List<Box>(SC.System.spaceT.GetComponentsInChildren<Box>());
            for (int i = 0; i < boxes.Count; i++)
            {
                SystemData.BoxSaveData boxdata = new SystemData.BoxSaveData(
                    boxes[i].type,
                    boxes[i].transform.position.x,
                    boxes[i].transform.position.y);
                status.boxData.Add(boxdata);
            }
            // onSaved is raised before writing, so handlers can still update status and have that
            // saved.
            onSaved?.Invoke();
            PersistentData.SaveSystem(status);
        }
    }

    public static void LoadStatus()
    {
        status = PersistentData.LoadSystem();
    }
}
