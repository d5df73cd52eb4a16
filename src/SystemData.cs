/*
 * Holds the progress save in a form JsonUtility can serialize: global counters, stats,
 * achievements, technology, machines, building slots, robots and boxes. PersistentData writes it
 * as save.ias. Nested structs hold the per-machine, per-slot, per-robot and per-box records. The
 * constructor builds a new game's defaults with fixed sizes (10 stats, achievements and
 * technologies, 9 machines, 13 building types, 40 slots, 10 robots) and an empty box list.
 * PersistentData.LoadSystem returns these defaults when no save exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//Save file for data
[Serializable]
public class SystemData
{
    #region Fields

    //Version
    public float saveVersion;

    //Variables (global)
    public int day, xp;
    public float energy, energyMax;
    public int parts, partsMax;

    //Statistic achivs
    public bool[] achivs;
    public float[] stats;

    //Technology
    public bool[] technologyStatus;

    //Machines
    public MachineSaveData[] machinesData;
    public bool[] machinesUnlockStatus;

    //Buildings
    public BuildingSlotData[] buildingSlotData;
    public bool[] buildingUnlockStatus;

    //Robots
    public RobotSaveData[] robotsData;

    //Containers
    public List<BoxSaveData> boxData;

    //Weapon
    public bool isCarabineUnlocked;
    public bool isShotgunUnlocked;

    //Buildings
    public bool isHubBuilded;
    public bool isRadarBuilded;
    public bool isScrapheapBuilded;
    public bool isObservatoryBuilded;

    //Saveable Machine struct
    [Serializable]
    public struct MachineSaveData
    {
        public bool isActive;
        public bool isBuildedFirstTime;
        public float healthPercent;
        public float energyPercent;
    }

    //Saveable building data
    [Serializable]
    public struct BuildingSlotData
    {
        public bool isUnlocked;

        //-1 = empty slot
        public int buildingIndex;
    }

    //Saveable Robot struct
    [Serializable]
    public struct RobotSaveData
    {
        //-1 = empty
        public int robotIndex;
        public int colorIndex;
        public string name;
        public float posX, posY;
    }

    //Saveable Box struct
    [Serializable]
    public struct BoxSaveData
    {
        public GeneralNameSpace.SpaceType boxType;
        public float positionX, positionY;

        /// <summary>
        /// Builds a box record from its type and position; boxData is a List, so the saved box
        /// count can vary, unlike the fixed-size arrays.
        /// </summary>
        public BoxSaveData(GeneralNameSpace.SpaceType type, float posX, float posY)
        {
            boxType = type;
            this.positionX = posX;
            this.positionY = posY;
        }
    }
    #endregion

    #region System methods

    //Saveable constructor
    public SystemData()
    {

        //Default global values
        day = 0; xp = 0;
        energy = 0; energyMax = 1000;
        parts = 0; partsMax = 1000;

        stats = new float[10];
        achivs = new bool[10];

        //Default technology status
        technologyStatus = new bool[10];
        for (int i = 0; i < 10; i++)
        {
            technologyStatus[i] = false;
        }

        //Default machine lists
        machinesData = new MachineSaveData[9];
        machinesUnlockStatus = new bool[9];
        //Fill unlock list
        for (int i = 0; i < 3; i++)
        {
            // Only machines 0 to 2 start unlocked; entries 3 to 8 keep bool's default of false.
            machinesUnlockStatus[i] = true;
        }
        //Fill save lists
        for (int i = 0; i < machinesData.Length; i++)
        {
            // These assignments repeat the zero values a new struct array already has, so every
            // machine starts unbuilt, inactive and at 0 health and energy.
            machinesData[i].isBuildedFirstTime = false;
            machinesData[i].isActive = false;
            machinesData[i].healthPercent = machinesData[i].energyPercent = 0;
        }

        //Building save lists
        buildingUnlockStatus = new bool[13];
        // Only building 0 starts unlocked out of 13.
        buildingUnlockStatus[0] = true;
        for (int i = 1; i < 13; i++)
        {
            buildingUnlockStatus[i] = false;
        }

        buildingSlotData = new BuildingSlotData[40];
        for (int i = 0; i < 40; i++)
        {
            // Every one of the 40 slots starts unlocked but empty, with buildingIndex -1.
            buildingSlotData[i].isUnlocked = true;
            buildingSlotData[i].buildingIndex = -1;
        }

        //Robots save data
        robotsData = new RobotSaveData[10];
        for (int i = 0; i < robotsData.Length; i++)
        {
            // A robotIndex of -1 marks each of the 10 robot slots as empty; colorIndex also uses
            // -1, and the name is an empty string rather than null.
            robotsData[i].robotIndex = -1;
            robotsData[i].colorIndex = -1;
            robotsData[i].name = "";
            robotsData[i].posX = robotsData[i].posY = 0;
        }

        //Container data
        boxData = new List<BoxSaveData>();
    }
    #endregion
}
