/*
 * Instantiates prefabs assigned in the inspector on request: space objects, enemies, buildings,
 * plants, machines, robots and visual effects. Most creators parent the new object under
 * SC.System.spaceT, set its world position and return its main component so the caller can
 * configure it further. Effects are skipped when they would appear more than 1.5 times
 * SC.System.AspectDistance() away from the main camera. Blood effects also depend on
 * GameStatus.status.enableBlood. Several objects are turned relative to SC.System.elysium with an
 * atan2 angle, and random scale, spin or mirroring keeps copies of one prefab from looking
 * identical.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GeneralNameSpace;

public class Spawner : MonoBehaviour
{
    [Header("Prefabs")]
    public GameObject astronaut;
    public GameObject trolley;
    public GameObject distributor;
    public GameObject capsule;
    public GameObject energyBox;
    public GameObject junkBoxA;
    public GameObject junkBoxB;
    public GameObject junkBoxC;
    public GameObject healthBox;
    public GameObject partsBox;
    public GameObject[] rocks;
    public GameObject mina;
    public GameObject tinyMonster;
    public GameObject[] energyRocks;

    [Header("Eniemies")]
    public GameObject ufo;
    public GameObject alienPistol;
    public GameObject alienCarabine;
    public GameObject alienShotgun;
    public GameObject droneRed;
    public GameObject droneOrange;
    public GameObject droneYellow;
    public GameObject weaver;
    public GameObject portal;
    public GameObject destroyer;
    public GameObject plate;
    public GameObject garbage;
    public GameObject monolith;
    public GameObject battleTrain;
    public GameObject well;

    [Header("Effects")]
    public GameObject dustEffect;
    public GameObject normalBoom;
    public GameObject hugeBoom;
    public GameObject energyBoom;
    public GameObject healthBoom;
    public GameObject junkBoom;
    public GameObject partsBoom;
    public GameObject magneticBoom;
    public GameObject rockBoom;
    public GameObject sparksBoom;
    public GameObject partsExplosion;
    public GameObject greenBloodBoom;
    public GameObject greenBloodMask;
    public GameObject redBloodBoom;
    public GameObject redBloodMask;
    public GameObject explosionMask;
    public GameObject dynamicStar;
    public GameObject starSign;
    public GameObject dynamicRock;

    [Header("Buildings")]
    public GameObject slotPrefab;
    public BuildingPrefab[] buildingsPrefabs;

    [Header("Plants")]
    public GameObject[] plants;

    [Header("Machines")]
    public MachinePrefab[] machinesPrefabs;

    [Header("Robots")]
    public RobotPrefab[] robotsPrefabs;




    public Distributor CreateDistributor(Vector3 position)
    {
        var prefab = Instantiate(distributor);
        prefab.transform.SetParent(SC.System.spaceT);
        prefab.transform.position = position;
        return prefab.GetComponent<Distributor>();
    }
    /// <summary>
    /// The trolley is instantiated already rotated by GetTargetRotation, and SetParent keeps that
    /// world pose.
    /// </summary>
    public Trolley CreateTrolley(Vector3 position)
    {
        var prefab = Instantiate(trolley, position, GetTargetRotation(position));
        prefab.transform.SetParent(SC.System.spaceT);
        prefab.transform.position = position;
        return prefab.GetComponent<Trolley>();
    }
    /// <summary>
    /// The UFO is handed the list of SpaceType values it will create; WaveController passes each
    /// wave's composition here.
    /// </summary>
    public Ufo CreateUfo(SpaceType[] objects, Vector3 position)
    {
        var prefab = Instantiate(ufo);
        prefab.transform.SetParent(SC.System.spaceT);
        prefab.transform.position = position;
        prefab.GetComponent<Ufo>().SetObjectsToCreate(objects);
        return prefab.GetComponent<Ufo>();
    }
    /// <summary>
    /// Uses local transforms under the given parent, with a random whole-degree Z spin from 0 to
    /// 359 and a uniform scale between 0.8 and 1.1. It adds a new DynamicRock component rather than
    /// fetching one from the prefab.
    /// </summary>
    public DynamicRock CreateDynamicRock(Transform parent)
    {
        var prefab = Instantiate(dynamicRock);
        prefab.transform.parent = parent;
        prefab.transform.localRotation = Quaternion.Euler(0,0,Random.Range(0,360));
        float scale = Random.Range(0.8f, 1.1f);
        prefab.transform.localScale= new Vector3(scale, scale, 1);

        return prefab.AddComponent<DynamicRock>();
    }
    /// <summary>
    /// Same setup as CreateDynamicRock, but with a scale range of 0.8 to 1.2, and it adds a
    /// DynamicStar component.
    /// </summary>
    public DynamicStar CreateDynamicStar(Transform parent)
    {
        var prefab = Instantiate(dynamicStar);
        prefab.transform.parent = parent;
        prefab.transform.localRotation = Quaternion.Euler(0, 0, Random.Range(0, 360));
        float scale = Random.Range(0.8f, 1.2f);
        prefab.transform.localScale = new Vector3(scale, scale, 1);

        return prefab.AddComponent<DynamicStar>();
    }
    /// <summary>
    /// Draws a white line through the given points, fades it in and out, then destroys it. The sign
    /// is not parented, and its fade coroutine runs on this Spawner.
    /// </summary>
    public void CreateStarSign(Vector3[] positions)
    {
        var sign = Instantiate(starSign);
        LineRenderer line = sign.GetComponent<LineRenderer>();
        line.positionCount = positions.Length;
        line.SetPositions(positions);
        StartCoroutine(starSignEffect());
        // The alpha is clamped to at most 0.05, so the fade is brief. With a duration of 3.5 s,
        // counter/duration reaches 0.05 after 0.175 s, and the line then holds at 0.05 alpha. In
        // the second loop, 1 - counter/duration stays above 0.05 until the last 0.175 s, then
        // drops to 0.
        IEnumerator starSignEffect()
        {
            float counter = 0;
            float duration = Random.Range(3f, 4f);
            while (counter < duration)
            {
                counter += Time.deltaTime;
                line.startColor = new Color(1, 1, 1, Mathf.Clamp(counter / duration, 0, 0.05f));
                line.endColor = new Color(1, 1, 1, Mathf.Clamp(counter / duration, 0, 0.05f));
                yield return null;
            }
            counter = 0;
            while (counter < duration)
            {
                counter += Time.deltaTime;
                line.startColor = new Color(1, 1, 1, Mathf.Clamp(1- counter / duration, 0, 0.05f));
                line.endColor = new Color(1, 1, 1, Mathf.Clamp(1 - counter / duration, 0, 0.05f));
                yield return null;
            }
            // The sign lives about twice the random duration, 6 to 8 seconds, before it is
            // removed.
            Destroy(sign);
        }
    }
    public Astronaut CreateAstronaut(Vector3 position)
    {
        var prefab = Instantiate(astronaut);
        prefab.transform.SetParent(SC.System.spaceT);
        prefab.transform.position = position;
        return prefab.GetComponent<Astronaut>();
    }
    /// <summary>
    /// The building becomes a child of the slot and takes the prefab's name, which drops the
    /// "(Clone)" suffix that Instantiate appends.
    /// </summary>
    public Building CreateBuilding(int indexBuilding, Transform slot)
    {
        var prefab = Instantiate(buildingsPrefabs[indexBuilding].prefab, slot);
        prefab.name = SC.System.spawner.buildingsPrefabs[indexBuilding].prefab.name;
        return prefab.GetComponent<Building>();
    }
    /// <summary>
    /// Maps factor bands to indices in plants, so that array needs at least 13 entries. Example:
    /// factor 0.3 falls in the 0.225–0.425 band, giving index 4 or 5 with about even odds. Bands
    /// whose two prefabs are picked by Random.value behave like a coin flip.
    /// </summary>
    public Plant CreatePlant(float factor, Transform slot)
    {

        // Fallback index for a factor that matches no band, such as a negative value or one above
        // 1.
        int type = 4;
        // The checks run in order, so a value on a shared boundary such as 0.015 goes to the first
        // band whose IsWithin accepts it.
        if(factor.IsWithin(0f, 0.015f))
        {
            type = 12;
        }
        else if(factor.IsWithin(0.015f, 0.225f))
        {
            type = Random.value > 0.5f ? 0 : 1;
        }
        else if (factor.IsWithin(0.225f, 0.425f))
        {
            type = Random.value > 0.5f ? 4 : 5;
        }
        else if (factor.IsWithin(0.425f, 0.625f))
        {
            type = Random.value > 0.5f ? 6 : 7;
        }
        else if (factor.IsWithin(0.625f, 0.85f))
        {
            type = Random.value > 0.5f ? 8 : 9;
        }
        else if (factor.IsWithin(0.85f, 0.95f))
        {
            type = 10;
        }
        else if (factor.IsWithin(0.95f, 0.975f))
        {
            type = 11;
        }
        else if (factor.IsWithin(0.975f, 1f))
        {
            type = Random.value > 0.5f ? 2 : 3;
        }

        var prefab = Instantiate(plants[type], slot);
        float scale = Random.Range(0.8f, 1.2f);
        prefab.transform.localScale = new Vector3(scale, scale, 1);
        // A Y rotation of 0 or 180 mirrors the plant horizontally at random.
        prefab.transform.localRotation = Quaternion.Euler(0, Random.value > 0.5f ? 0 : 180, 0);

        return prefab.GetComponent<Plant>();
    }
    /// <summary>
    /// The mine is placed at a 2D world position with no rotation.
    /// </summary>
    public Mina CreateMina(Vector2 position)
    {
        var go = Instantiate(mina);
        go.transform.SetParent(SC.System.spaceT);
        go.transform.position = position;
        go.transform.rotation = Quaternion.identity;
        return go.GetComponent<Mina>();
    }
    /// <summary>
    /// The local function picks and instantiates a prefab for the requested type. The shared tail
    /// then parents it under spaceT, positions it and renames it to the enum name. Every drone
    /// colour is therefore named "Drone", and every junk box "JunkBox".
    /// </summary>
    public SpaceObject Create(SpaceType type, Vector3 position)
    {
        GameObject CreateSpaceObject()
        {
            switch (type)
            {
                case SpaceType.AlienPistol:
                    return Instantiate(alienPistol);
                case SpaceType.AlienCarabine:
                    return Instantiate(alienCarabine);
                case SpaceType.AlienShotgun:
                    return Instantiate(alienShotgun);
                case SpaceType.Drone:
                    // The integer Random.Range excludes its upper bound, so rnd is 0, 1 or 2 and
                    // the three colours are equally likely.
                    int rnd = Random.Range(0, 3);
                    switch (rnd)
                    {
                        case 0:
                            return Instantiate(droneRed);
                        case 1:
                            return Instantiate(droneYellow);
                        case 2:
                            return Instantiate(droneOrange);
                        default:
                            return Instantiate(droneYellow);
                    }
                case SpaceType.Weaver:
                    return Instantiate(weaver);
                case SpaceType.TinyMonster:
                    return Instantiate(tinyMonster);
                case SpaceType.Monolith:
                    return Instantiate(monolith);
                case SpaceType.Garbage:
                    return Instantiate(garbage);
                case SpaceType.BattleTrain:
                    return Instantiate(battleTrain);
                case SpaceType.Destroyer:
                    return Instantiate(destroyer);
                case SpaceType.Plate:
                    return Instantiate(plate);
                case SpaceType.Well:
                    return Instantiate(well);
                case SpaceType.HealthBox:
                    return Instantiate(healthBox);
                case SpaceType.JunkBox:
                    switch (Random.Range(0, 3))
                    {
                        case 0:
                            return Instantiate(junkBoxA);
                        case 1:
                            return Instantiate(junkBoxB);
                        case 2:
                            return Instantiate(junkBoxC);
                        default:
                            return Instantiate(junkBoxA);
                    }
                    
                case SpaceType.EnergyBox:
                    return Instantiate(energyBox);
                case SpaceType.PartsBox:
                    return Instantiate(partsBox);
                case SpaceType.Rock:

                    // Picks one of the rock prefabs uniformly and scales it between 0.3 and 1 in X
                    // and Y.
                    var rock = Instantiate(rocks[Random.Range(0, rocks.Length)]);

                    float scale = Random.Range(0.3f, 1f);
                    rock.transform.localScale = new Vector3(scale, scale, 1);
                    return rock;
                case SpaceType.EnergyRock:
                    return Instantiate(energyRocks[Random.Range(0, energyRocks.Length)]);
                case SpaceType.Portal:
                    return Instantiate(portal);
                case SpaceType.Capsule:
                    return Instantiate(capsule);
                // Types with no case here, for example Astronaut or Mina, if those exist in
                // SpaceType, log a warning and return null.
                default:
                    Debug.LogWarning("Undefined creation type");
                    return null;
            }
        }
        var spaceObject = CreateSpaceObject();
        spaceObject.transform.SetParent(SC.System.spaceT);
        spaceObject.transform.position = position;
        spaceObject.name = type.ToString();
        return spaceObject.GetComponent<SpaceObject>();

    }

    /// <summary>
    /// indexMachine selects an entry of machinesPrefabs, and the machine is placed in world space
    /// under spaceT.
    /// </summary>
    public ControlableMachine CreateMachine(int indexMachine, Vector3 position)
    {
        var prefab = Instantiate(machinesPrefabs[indexMachine].prefab);
        prefab.transform.SetParent(SC.System.spaceT);
        prefab.transform.position = position;
        return prefab.GetComponent<ControlableMachine>();
    }
    /// <summary>
    /// The prefab is chosen by robot type and then by colour index in that entry's prefabs array.
    /// It is rotated by GetTargetRotation like the trolley.
    /// </summary>
    public Robot CreateRobot(int indexRobot, int indexColor, Vector3 position)
    {
        var prefab = Instantiate(robotsPrefabs[indexRobot].prefabs[indexColor], position, GetTargetRotation(position));
        prefab.transform.SetParent(SC.System.spaceT);
        prefab.transform.position = position;
        return prefab.GetComponent<Robot>();
    }
    /// <summary>
    /// Returns a Z rotation based on the direction from the position to elysiumT. Example: with
    /// elysium directly to the right, diff is (1,0), atan2 gives 0°, and the result is 90°, so
    /// local up points left, away from elysium, and local down faces it.
    /// </summary>
    Quaternion GetTargetRotation(Vector3 position)
    {
        Vector2 diff = SC.System.elysiumT.transform.position - position;
        float atan2 = Mathf.Atan2(diff.y, diff.x);
        float rotation = atan2 * Mathf.Rad2Deg;
        return Quaternion.Euler(0, 0, rotation + 90);
    }
    /// <summary>
    /// Plays a one-shot effect for the explosion type. Normal, Energy, Health, Junk and Parts play
    /// the "Explosion" sound, Huge plays "HugeExplosion", and Rock, Sparks, Magnetic and unknown
    /// types are silent. Unknown types fall back to the normal effect.
    /// </summary>
    public void CreateExplosion(ExplosionType mode, Vector2 position)
    {
        // Explosions far from the camera are dropped entirely, with no sound and no object.
        if (Vector2.Distance(position, SC.System.mainCameraT.position) > SC.System.AspectDistance() * 1.5f)
        {
            return;
        }

        GameObject boomPrefab = null;

        switch (mode)
        {
            case ExplosionType.Normal:
                AC.sound.Play(position, "Explosion", 1);
                boomPrefab = normalBoom;
                break;
            case ExplosionType.Huge:
                AC.sound.Play(position, "HugeExplosion", 1);
                boomPrefab = hugeBoom;
                break;
            case ExplosionType.Energy:
                AC.sound.Play(position, "Explosion", 1);
                boomPrefab = energyBoom;
                break;
            case ExplosionType.Health:
                AC.sound.Play(position, "Explosion", 1);
                boomPrefab = healthBoom;
                break;
            case ExplosionType.Junk:
                AC.sound.Play(position, "Explosion", 1);
                boomPrefab = junkBoom;
                break;
            case ExplosionType.Rock:
                boomPrefab = rockBoom;
                break;
            case ExplosionType.Sparks:
                boomPrefab = sparksBoom;
                break;
            case ExplosionType.Magnetic:
                boomPrefab = magneticBoom;
                break;
            case ExplosionType.Parts:
                AC.sound.Play(position, "Explosion", 1);
                boomPrefab = partsBoom;
                break;
            default:
                boomPrefab = normalBoom;
                break;
        }

        var boom = Instantiate(boomPrefab);

        boom.transform.position = position;
        boom.name = "Boom " + position;
        // GetComponentsInChildren includes the root object, so every particle system in the effect
        // is started together.
        var effects = new List<ParticleSystem>(boom.transform.GetComponentsInChildren<ParticleSystem>());
        effects.ForEach(item => item.Play());
        // Destruction is handed to SC.System.DestroyObject with a value of 10.
        SC.System.DestroyObject(boom, 10);
    }
    /// <summary>
    /// Does nothing when blood is disabled or the position is off-screen by the 1.5 times
    /// AspectDistance rule. bloodAmount is passed to BloodBoom.Init.
    /// </summary>
    public void CreateGreenBlood(Vector3 position, int bloodAmount)
    {

        if (GameStatus.status.enableBlood)
        {
            if (Vector2.Distance(position, SC.System.mainCameraT.position) > SC.System.AspectDistance() * 1.5f)
            {
                return;
            }

            var greenBlood = Instantiate(greenBloodBoom);
            greenBlood.transform.SetParent(SC.System.spaceT);
            greenBlood.transform.position = position;

            greenBlood.GetComponent<BloodBoom>().Init(bloodAmount);

            // diff points from elysium to the blood, and subtracting 90° turns the effect's local
            // up along diff, so the spray points away from elysium.
            Vector3 diff = greenBlood.transform.position - SC.System.elysium.transform.position;
            float atan2 = Mathf.Atan2(diff.y, diff.x);
            float rotation = atan2 * Mathf.Rad2Deg;
            greenBlood.transform.rotation = Quaternion.Euler(0, 0, rotation - 90);
        }
    }
    public void CreateRedBlood(Vector3 position, int bloodAmount)
    {
        if (GameStatus.status.enableBlood)
        {
            if (Vector2.Distance(position, SC.System.mainCameraT.position) > SC.System.AspectDistance() * 1.5f)
            {
                return;
            }

            var redBlood = Instantiate(redBloodBoom);
            redBlood.transform.SetParent(SC.System.spaceT);
            redBlood.transform.position = position;

            redBlood.GetComponent<BloodBoom>().Init(bloodAmount);

            Vector3 diff = redBlood.transform.position - SC.System.elysium.transform.position;
            float atan2 = Mathf.Atan2(diff.y, diff.x);
            float rotation = atan2 * Mathf.Rad2Deg;
            redBlood.transform.rotation = Quaternion.Euler(0, 0, rotation - 90);
        }
    }
    /// <summary>
    /// Emits partsAmount particles of size partsSize in one burst, aimed away from elysium like the
    /// blood effects. The object is destroyed after 5 seconds.
    /// </summary>
    public void CreatePartsExplosion(Vector3 position, int partsAmount, float partsSize = 0.1f)
    {
        if (Vector2.Distance(position, SC.System.mainCameraT.position) > SC.System.AspectDistance() * 1.5f)
        {
            return;
        }

        var partsBoom = Instantiate(partsExplosion);
        partsBoom.transform.SetParent(SC.System.spaceT);
        partsBoom.transform.position = position;

        Vector3 diff = partsBoom.transform.position - SC.System.elysium.transform.position;
        float atan2 = Mathf.Atan2(diff.y, diff.x);
        float rotation = atan2 * Mathf.Rad2Deg;
        partsBoom.transform.rotation = Quaternion.Euler(0, 0, rotation - 90);

        ParticleSystem particle = partsBoom.GetComponent<ParticleSystem>();
        var main = particle.main;
        main.startSize = partsSize;
        // Replaces burst slot 0 with one that fires partsAmount particles at time 0 of the system.
        particle.emission.SetBurst(0, new ParticleSystem.Burst(0, partsAmount));
        particle.Play();

        Destroy(partsBoom, 5);
    }
    /// <summary>
    /// Leaves a green blood decal under parent with a small random jitter of up to 0.02 per axis
    /// and a random spin. It is skipped when blood is off or once BloodMask.COUNTER_ON_PLANET
    /// exceeds 500.
    /// </summary>
    public void CreateGreenBloodMask(Vector2 position, Transform parent, float spriteScale = 0)
    {
        if (BloodMask.COUNTER_ON_PLANET > 500 || !GameStatus.status.enableBlood) return;

        var mask = Instantiate(greenBloodMask, parent);
        mask.transform.position = position + new Vector2(Random.Range(-0.02f, 0.02f), Random.Range(-0.02f, 0.02f));
        mask.transform.rotation = Quaternion.Euler(0, 0, Random.Range(0, 360));
        // A spriteScale of 0 means random between 0.4 and 1; any other value is clamped to 0.3 to
        // 1. For example, 1.5 becomes 1 and 0.1 becomes 0.3.
        float scale = spriteScale == 0 ? Random.Range(0.4f, 1f) : Mathf.Clamp(spriteScale, 0.3f, 1f);
        mask.transform.localScale = new Vector3(scale, scale, 1);
    }
    /// <summary>
    /// Same as CreateGreenBloodMask, but with the red decal prefab.
    /// </summary>
    public void CreateRedBloodMask(Vector2 position, Transform parent, float spriteScale = 0)
    {
        if (BloodMask.COUNTER_ON_PLANET > 500 || !GameStatus.status.enableBlood) return;

        var mask = Instantiate(redBloodMask, parent);
        mask.transform.position = position + new Vector2(Random.Range(-0.02f, 0.02f), Random.Range(-0.02f, 0.02f));
        mask.transform.rotation = Quaternion.Euler(0, 0, Random.Range(0, 360));
        float scale = spriteScale == 0 ? Random.Range(0.4f, 1f) : Mathf.Clamp(spriteScale, 0.3f, 1f);
        mask.transform.localScale = new Vector3(scale, scale, 1);
    }
    /// <summary>
    /// Unlike the blood decals, this mask ignores the blood setting and the 500 cap. It only
    /// applies the camera-distance check.
    /// </summary>
    public void CreateExplosionMask(Vector2 position, Quaternion rotation, Transform parent)
    {
        if (Vector2.Distance(position, SC.System.mainCameraT.position) > SC.System.AspectDistance() * 1.5f)
        {
            return;
        }

        var mask = Instantiate(explosionMask, parent);
        mask.transform.position = position;
        mask.transform.rotation = rotation;
        // X and Y are scaled independently between 0.9 and 1, so each mask is slightly stretched
        // in a different way.
        mask.transform.localScale = new Vector3(Random.Range(0.9f, 1f), Random.Range(0.9f, 1f), 1);
    }
}
