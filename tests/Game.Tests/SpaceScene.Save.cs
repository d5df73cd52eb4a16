using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;
using UnityEngine.UI;

/// <summary>
/// What a save holds besides boxes: a minimal Hub as building 0 (with its menu in the HUD), a robot
/// kind 0 with one colour and a vehicle as machine 0, as the inspector would register them.
/// </summary>
public partial class SpaceScene
{
    public SpaceScene SaveObjects()
    {
        GameObject hub = Prefab("Hub");
        Add<SpriteRenderer>(hub, r => r.sortingLayerName = "Planet");
        Add<Animator>(hub);
        Add<BoxCollider2D>(hub, c => c.isTrigger = true);
        Diods diods = Add<Diods>(hub);
        SetField(diods, "red", Child<SpriteRenderer>(hub.transform, "Red"));
        SetField(diods, "green", Child<SpriteRenderer>(hub.transform, "Green"));
        Add<Hub>(hub, h => h.signalCircles = new[] { Child<SpriteRenderer>(hub.transform, "Signal0"), Child<SpriteRenderer>(hub.transform, "Signal1"), Child<SpriteRenderer>(hub.transform, "Signal2") });
        HubMenu menu = Child<HubMenu>(ui.transform, "HubMenu", m =>
        {
            m.dialog = Child<RectTransform>(m.transform, "Dialog");
            m.dialogTitle = Child<TextMeshProUGUI>(m.dialog, "Title");
            m.achivs = Obj("Achivs", m.transform);
            m.stats = Obj("Stats", m.transform);
            m.statsContent = Obj("Content", m.stats.transform).transform;
            m.statsScrollbar = Child<Scrollbar>(m.stats.transform, "Scrollbar");
            m.gameObject.SetActive(false);
        });
        spawner.buildingsPrefabs[0] = new BuildingPrefab { prefab = hub, menu = menu, cost = 0 };

        GameObject robot = Prefab("Robot");
        Add<Rigidbody2D>(robot);
        Add<CircleCollider2D>(robot);
        Transform look = Obj("Appearance", robot.transform).transform;
        Add<SpriteRenderer>(look.gameObject, r => r.sortingLayerName = "Space");
        Child<Light2D>(look, "Antenna");
        Child<LaserGun>(look, "Gun", g => { g.settings = new LaserGunSettings { speed = 40f, lifeTime = 2f }; g.prefab = Body<LaserMissile>("RobotMissile"); });
        Child<ParticleSystem>(look.Find("Gun"), "Flash");
        // The AI stays switched off: its states read animation clips, which the stand-in never plays.
        Child<RobotAI>(robot.transform, "AI", ai => { ai.enabled = false; Add<CircleCollider2D>(ai.gameObject, c => c.isTrigger = true); });
        Add<Robot>(robot, r => r.settings = new RobotSettings { HEALTH = 300, MOVE_SPEED = 1600, ACCURACY = 1, FREQUENCY = 1, RANGE = 10, SHOT_DAMAGE = 30, COURAGE = 0.5f, VISION = 20, REPAIR_SPEED = 40 });
        spawner.robotsPrefabs = new[] { new RobotPrefab { prefabs = new[] { robot }, cost = 100 } };

        GameObject tank = Body<ElectroTank>("ElectroTank");
        Add<Light2D>(tank);
        Child<MagneticGun>(tank.transform, "Gun", g => g.settings = new MagneticGunSettings());
        Child<ParticleSystem>(tank.transform.GetChild(0), "Flash");
        tank.GetComponent<ElectroTank>().wheels = new Transform[0];
        spawner.machinesPrefabs = new MachinePrefab[9];
        spawner.machinesPrefabs[0] = new MachinePrefab { type = GeneralNameSpace.SpaceType.ElectroTank, prefab = tank, cost = 100 };
        return this;
    }

    /// <summary>Sets a private [SerializeField] field, as the inspector does.</summary>
    public static void SetField(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
}
