/*
 * Builds enemy waves by spending a point budget on randomly drawn enemy types, then has the
 * spawner create a UFO carrying that list. Awake fills the weighted pool that both wave builders
 * draw from. AutoWave raises the budget by 2 per run and reschedules itself every 5 minutes. Wave
 * sets the budget from the current day.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GeneralNameSpace;
using Assets;

public class WaveController : MonoBehaviour
{
    /// <summary>
    /// A pool entry pairing an enemy type with its cost in wave points.
    /// </summary>
    public class WaveObject
    {
        public readonly SpaceType type;
        public readonly int points;

        public WaveObject(SpaceType type, int points)
        {
            this.type = type;
            this.points = points;
        }
    }

    /// <summary>
    /// Seconds between automatic waves, which is 5 minutes.
    /// </summary>
    const float WAVE_TIME = 5 * 60;

    public int waveCounter;
    public int currentWavePoints = 0;
    int pointsToSpend;
    public List<SpaceType> waveObjects;
    List<WaveObject> allWaveObjects;

    /// <summary>
    /// Duplicate entries act as weights. There are 36 entries in total, so a Drone is drawn 5 times
    /// in 36 and a Plate 1 time in 36, regardless of cost.
    /// </summary>
    private void Awake()
    {
        allWaveObjects = new List<WaveObject>();
        for (int i = 0; i < 5; i++)
        {
            allWaveObjects.Add(new WaveObject(SpaceType.Drone, 1));
        }
        for (int i = 0; i < 8; i++)
        {
            allWaveObjects.Add(new WaveObject(SpaceType.AlienCarabine, 5));
        }
        for (int i = 0; i < 7; i++)
        {
            allWaveObjects.Add(new WaveObject(SpaceType.AlienPistol, 11));
        }
        for (int i = 0; i < 6; i++)
        {
            allWaveObjects.Add(new WaveObject(SpaceType.AlienShotgun, 19));
        }
        for (int i = 0; i < 4; i++)
        {
            allWaveObjects.Add(new WaveObject(SpaceType.Weaver, 33));
        }
        for (int i = 0; i < 3; i++)
        {
            allWaveObjects.Add(new WaveObject(SpaceType.Well, 23));
        }
        for (int i = 0; i < 2; i++)
        {
            allWaveObjects.Add(new WaveObject(SpaceType.Destroyer, 71));
        }
        for (int i = 0; i < 1; i++)
        {
            allWaveObjects.Add(new WaveObject(SpaceType.Plate, 49));
        }
    }
    IEnumerator AutoWave()
    {
        currentWavePoints += 2;
        pointsToSpend = currentWavePoints;
        waveObjects = new List<SpaceType>();
        string notification = "Wave: " + waveCounter + " Points: " + currentWavePoints + System.Environment.NewLine;
        // A draw that costs more than the remaining points is discarded and the loop draws again.
        // A wave holds at most 10 objects. Drones cost 1, so any positive remainder can still be
        // spent.
        while (pointsToSpend > 0 && waveObjects.Count < 10)
        {
            WaveObject obj = GetSpaceType();
            if (obj.points <= pointsToSpend)
            {
                waveObjects.Add(obj.type);
                pointsToSpend -= obj.points;
                notification += obj.type + " " + obj.points + System.Environment.NewLine;
            }
        }
        SC.System.spawner.CreateUfo(waveObjects.ToArray(), FindNewUfoPosition());
        waveCounter++;
        Notifications.Add(notification, true);
        yield return new WaitForSeconds(WAVE_TIME);
        StartCoroutine(AutoWave());
    }
    public void Wave()
    {
        // The budget grows by 7 per day. For example, day 2 gives 21 points, capped at 15 objects.
        currentWavePoints = (SystemStatus.status.day + 1) * 7;
        pointsToSpend = currentWavePoints;
        waveObjects = new List<SpaceType>();
        string notification = "Wave: " + waveCounter + " Points: " + currentWavePoints + System.Environment.NewLine;
        while (pointsToSpend > 0 && waveObjects.Count < 15)
        {
            WaveObject obj = GetSpaceType();
            if (obj.points <= pointsToSpend)
            {
                waveObjects.Add(obj.type);
                pointsToSpend -= obj.points;
                notification += obj.type + " " + obj.points + System.Environment.NewLine;
            }
        }
        SC.System.spawner.CreateUfo(waveObjects.ToArray(), FindNewUfoPosition());
        waveCounter++;
    }
    WaveObject GetSpaceType()
    {
        return allWaveObjects[Random.Range(0, allWaveObjects.Count)];
    }
    Vector3 FindNewUfoPosition()
    {
        // Places the UFO 74 units from elysiumT at a random whole-degree angle from 0 to 359.
        return SC.System.elysiumT.position + Quaternion.Euler(0, 0, Random.Range(0, 360)) * (Vector3)new Vector2(74, 0);
    }
}
