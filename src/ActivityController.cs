/*
 * Chooses which world events spawn each time CreateActivity is called. A fixed set of prototype
 * activities is filtered by the current day and by each prototype's own count check. Every
 * eligible non-random activity runs, and one random type is drawn from the eligible random ones,
 * leaving out the type drawn on the previous call. Fresh instances are then built for the chosen
 * types and each spawns its objects through the spawner, positioned by a field or by the planet's
 * rotation.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActivityController : MonoBehaviour
{
    //data
    private List<GeneralNameSpace.ActivityType> randomActivityList;
    /// <summary>
    /// Rebuilt on each call: eligible non-random types, all of which run.
    /// </summary>
    private List<GeneralNameSpace.ActivityType> staticActivityList;
    /// <summary>
    /// Holds the random type drawn on the last call; FillActivityList reads it and then clears it,
    /// so a type is blocked for one following call only.
    /// </summary>
    private List<GeneralNameSpace.ActivityType> prevActivityList;

    private List<Activity> activityList;
    private Activity[] activities;

    private void Awake()
    {
        randomActivityList = new List<GeneralNameSpace.ActivityType>();
        staticActivityList = new List<GeneralNameSpace.ActivityType>();
        prevActivityList = new List<GeneralNameSpace.ActivityType>();

        activityList = new List<Activity>();

        // These prototypes are used only to test eligibility; the activities that actually spawn
        // are new instances made per call.
        activities = new Activity[]
        {
            new CapsuleActivity(),
            new PortalAcitity(),
            new GarbageActivity(),
            new TinyMonstersActivity(),
            new MonolithActivity(),
            new TrainActivity(),
            new EnergyRockActivity()
        };
    }

    public void CreateActivity()
    {
        activityList.Clear();
        FillActivityList();

        // Static activities are queued first and the random pick last, so the random one spawns
        // after the static ones.
        if (staticActivityList.Count > 0)
        {
            for (int i = 0; i < staticActivityList.Count; i++)
            {
                CreateActivity(staticActivityList[i], false);
            }
        }
        if (randomActivityList.Count > 0)
        {
            // Example: on day 10 with Portal and Monolith eligible and Portal drawn last time,
            // only Monolith can be drawn. If the only eligible random type was drawn last time,
            // nothing random runs this call.
            GeneralNameSpace.ActivityType randomType = randomActivityList[Random.Range(0, randomActivityList.Count)];
            CreateActivity(randomType, true);
        }

        // Each activity runs its own CheckActivity again before spawning, so earlier spawns in
        // this loop count toward later caps.
        for (int i = 0; i < activityList.Count; i++)
        {
            activityList[i].CreateActivity();
        }
    }
    private void CreateActivity(GeneralNameSpace.ActivityType type, bool isRandom)
    {
        switch (type)
        {
            case GeneralNameSpace.ActivityType.Portal:
                activityList.Add(new PortalAcitity());
                break;
            case GeneralNameSpace.ActivityType.Capsule:
                activityList.Add(new CapsuleActivity());
                break;
            case GeneralNameSpace.ActivityType.Garbage:
                activityList.Add(new GarbageActivity());
                break;
            case GeneralNameSpace.ActivityType.TinyMonsters:
                activityList.Add(new TinyMonstersActivity());
                break;
            case GeneralNameSpace.ActivityType.Monolith:
                activityList.Add(new MonolithActivity());
                break;
            case GeneralNameSpace.ActivityType.BattleTrain:
                activityList.Add(new TrainActivity());
                break;
            case GeneralNameSpace.ActivityType.EnergyRock:
                activityList.Add(new EnergyRockActivity());
                break;
        }

        // Only random picks are remembered, so static activities are never excluded on the next
        // call.
        if (isRandom)
        {
            prevActivityList.Add(type);
        }
    }

    private void FillActivityList()
    {
        randomActivityList.Clear();
        staticActivityList.Clear();

        for (int i = 0; i < activities.Length; i++)
        {
            // An activity becomes eligible once the day counter reaches its dayNumber (for example
            // Monolith from day 8) and its current count is below its cap.
            if (SystemStatus.status.day >= activities[i].dayNumber && activities[i].CheckActivity())
            {
                if (activities[i].isRandom)
                {
                    if (!prevActivityList.Contains(activities[i].type))
                    {
                        randomActivityList.Add(activities[i].type);
                    }
                }
                else
                {
                    staticActivityList.Add(activities[i].type);
                }
            }
        }

        prevActivityList.Clear();
    }
}

/// <summary>
/// Base for spawnable events; each subclass fixes its type, unlock day and random flag in its
/// constructor, and supplies a cap check and a spawn routine.
/// </summary>
public abstract class Activity
{
    public GeneralNameSpace.ActivityType type { get; protected set; }
    public int dayNumber { get; protected set; }
    public bool isRandom { get; protected set; }
    public Vector2 position { get; protected set; }

    public abstract bool CheckActivity();
    public abstract void CreateActivity();
}
public class PortalAcitity : Activity
{
    public PortalAcitity()
    {
        type = GeneralNameSpace.ActivityType.Portal;
        dayNumber = 10;
        isRandom = true;
    }

    public override void CreateActivity()
    {
        if (CheckActivity())
        {
            Field field = SC.System.elysium.fields.GetRandomEmptyField();
            if (field != null)
            {
                // Spawns 2.75 units along the field's up direction, then links the portal and the
                // field to each other.
                Portal portal = SC.System.spawner.Create(GeneralNameSpace.SpaceType.Portal, field.transform.position + field.transform.up * 2.75f) as Portal;
                portal.Init(field);
                field.SetObject(portal);
            }
        }
    }

    public override bool CheckActivity()
    {
        // At most two portals may exist; each stands under its field on the planet.
        return SC.System.elysiumT.GetComponentsInChildren<Portal>().Length < 2;
    }
}
public class CapsuleActivity : Activity
{
    public CapsuleActivity()
    {
        type = GeneralNameSpace.ActivityType.Capsule;
        dayNumber = 3;
        isRandom = false;
    }

    public override void CreateActivity()
    {
        if (CheckActivity())
        {
            // The integer Range excludes 3, so one or two capsules spawn; any capsule that finds
            // no empty field is skipped.
            int capsuleNumber = Random.Range(1, 3);
            for (int i = 0; i < capsuleNumber; i++)
            {
                Field field = SC.System.elysium.fields.GetRandomEmptyField();
                if (field != null)
                {
                    // Capsules appear 20 units above the field.
                    SC.System.spawner.Create(GeneralNameSpace.SpaceType.Capsule, field.transform.position + field.transform.up * 20f);
                }
            }
        }
    }

    public override bool CheckActivity()
    {
        // The cap is tested once before the loop, so it counts capsules existing before this spawn
        // only.
        return SC.System.spaceT.GetComponentsInChildren<Capsule>().Length < 3;
    }
}
public class EnergyRockActivity : Activity
{
    public EnergyRockActivity()
    {
        type = GeneralNameSpace.ActivityType.EnergyRock;
        dayNumber = 0;
        isRandom = true;
    }

    public override void CreateActivity()
    {
        if (CheckActivity())
        {
            // One or two rocks per call.
            int rockNumber = Random.Range(1, 3);
            float elysiumAngle = SC.System.controledObject.elysiumRotation.eulerAngles.z;
            for (int i = 0; i < rockNumber; i++)
            {
                // The angle is the planet's rotation plus an integer from -15 to 14 degrees. For
                // example, 350 plus 12 gives 362 % 360 = 2. The radius is ELYSIUM_RADIUS plus a
                // float from 23 to 29.
                Vector2 position = SC.System.elysiumT.position + Quaternion.Euler(0f, 0f, (elysiumAngle + UnityEngine.Random.Range(-15, 15)) % 360) * new Vector2(SC.ELYSIUM_RADIUS + Random.Range(23f, 29f), 0f);
                SC.System.spawner.Create(GeneralNameSpace.SpaceType.EnergyRock, position);
            }
        }
    }

    public override bool CheckActivity()
    {
        // Counts Box components under spaceT; rocks stop spawning once 15 are present.
        return SC.System.spaceT.GetComponentsInChildren<Box>().Length < 15;
    }
}
public class GarbageActivity : Activity
{
    public GarbageActivity()
    {
        type = GeneralNameSpace.ActivityType.Garbage;
        dayNumber = 5;
        isRandom = true;
    }

    public override void CreateActivity()
    {
        if (CheckActivity())
        {
            // Spawns 49 units from the planet centre, on the side opposite the current rotation.
            // For example, a rotation of 30 places it at 210 degrees.
            Vector2 position = SC.System.elysiumT.position + Quaternion.Euler(0f, 0f, (SC.System.controledObject.elysiumRotation.eulerAngles.z + 180) % 360) * new Vector2(49f, 0f);
            SC.System.spawner.Create(GeneralNameSpace.SpaceType.Garbage, position);
        }
    }

    public override bool CheckActivity()
    {
        // Only one garbage object may exist at a time.
        return SC.System.spaceT.GetComponentsInChildren<Garbage>().Length < 1;
    }
}
public class TinyMonstersActivity : Activity
{
    public TinyMonstersActivity()
    {
        type = GeneralNameSpace.ActivityType.TinyMonsters;
        dayNumber = 0;
        isRandom = true;
    }

    public override void CreateActivity()
    {
        if (CheckActivity())
        {
            // Five to fourteen monsters, since the upper bound is excluded.
            int monsterNumber = Random.Range(5, 15);
            for (int i = 0; i < monsterNumber; i++)
            {
                // Each monster sits 3 degrees further along the ring than the previous one, so 14
                // monsters span 39 degrees starting from the side opposite the rotation.
                Vector2 position = SC.System.elysiumT.position + Quaternion.Euler(0f, 0f, (SC.System.controledObject.elysiumRotation.eulerAngles.z + 180 + (i * 3)) % 360) * new Vector2(49f, 0f);
                SC.System.spawner.Create(GeneralNameSpace.SpaceType.TinyMonster, position);
            }
        }
    }

    public override bool CheckActivity()
    {
        // Checked once per call, so a batch may push the total past 15.
        return SC.System.spaceT.GetComponentsInChildren<TinyMonster>().Length < 15;
    }
}
public class MonolithActivity : Activity
{
    public MonolithActivity()
    {
        type = GeneralNameSpace.ActivityType.Monolith;
        dayNumber = 8;
        isRandom = true;
    }

    public override void CreateActivity()
    {
        if (CheckActivity())
        {
            // Opposite side with an integer offset from -10 to 9 degrees, at 47 units, slightly
            // inside the 49 used by the other spawns.
            Vector2 position = SC.System.elysiumT.position + Quaternion.Euler(0f, 0f, (SC.System.controledObject.elysiumRotation.eulerAngles.z + 180 + Random.Range(-10, 10)) % 360) * new Vector2(47f, 0f);
            SC.System.spawner.Create(GeneralNameSpace.SpaceType.Monolith, position);
        }
    }

    public override bool CheckActivity()
    {
        // Spawns only when no monolith exists.
        return SC.System.spaceT.GetComponentsInChildren<Monolith>().Length == 0;
    }
}
public class TrainActivity : Activity
{
    public TrainActivity()
    {
        type = GeneralNameSpace.ActivityType.BattleTrain;
        dayNumber = 11;
        isRandom = true;
    }

    public override void CreateActivity()
    {
        if (CheckActivity())
        {
            float rot = SC.System.controledObject.elysiumRotation.eulerAngles.z;
            // Same opposite-side placement as garbage, with no random offset.
            Vector2 position = SC.System.elysiumT.position + Quaternion.Euler(0f, 0f, (rot + 180f) % 360) * new Vector2(49f, 0f);
            SC.System.spawner.Create(GeneralNameSpace.SpaceType.BattleTrain, position);
        }
    }

    public override bool CheckActivity()
    {
        // At most one train at a time.
        return SC.System.spaceT.GetComponentsInChildren<BattleTrain>().Length == 0;
    }
}
