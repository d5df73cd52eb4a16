using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Experimental.Rendering.Universal;
using UnityEngine.UI;

/// <summary>
/// The vehicles of the Space scene: the nine machine prefabs of the machine port (in the order of
/// its buttons and of SystemData.machinesData), the Lime03 craft and the mech HUD. The machine port
/// and its menu come from Buildings().
/// </summary>
public partial class SpaceScene
{
    /// <summary>The machine port's menu, from Buildings().</summary>
    public MachinePortMenu portMenu => (MachinePortMenu)spawner.buildingsPrefabs[2].menu;
    public GameObject lime03;

    public SpaceScene Vehicles()
    {
        ui.mechStatus = MechStatusPanel(ui.transform);
        Effects();
        spawner.dustEffect = Prefab("Dust");
        Add<ParticleSystem>(spawner.dustEffect);
        GameObject laser = Body<LaserMissile>("VehicleLaser"), rocket = VehicleMissile<Rocket>("Rocket");
        var rockets = new RocketGunSettings { speed = 20, damage = 50, lifeTime = 30 };
        spawner.machinesPrefabs = new[]
        {
            MachineEntry(GeneralNameSpace.SpaceType.Mech, 300, VehiclePrefab<Mech>("Mech", (m, t) =>
            {
                GameObject shot = VehicleMissile<AutoRocket>("AutoRocket");
                foreach (int arm in new[] { 4, 5 })
                    VehicleWeapon<AutoRocketGun>(t.GetChild(0).GetChild(0).GetChild(arm), g => { g.prefab = shot; g.settings = new AutoRocketGunSettings { speed = 20, startSpeed = 5, lifeTime = 30 }; });
            })),
            MachineEntry(GeneralNameSpace.SpaceType.Transporter, 200, VehiclePrefab<Transporter>("Transporter", (m, t) =>
            {
                m.lightPipe = Obj("LightPipe", t).transform;
                Child<Light2D>(m.lightPipe, "Reflector");
                m.diods = Obj("Diods", t).transform;
                m.boxesRnds = new SpriteRenderer[4];
                for (int i = 0; i < 4; i++) m.boxesRnds[i] = Child<SpriteRenderer>(t, "Box" + i);
                m.wheels = new[] { Obj("Wheel", t).transform };
                m.engineSound = Child<AudioSource>(t, "Engine");
            })),
            MachineEntry(GeneralNameSpace.SpaceType.Guard, 200, VehiclePrefab<Guard>("Guard", (m, t) =>
                VehicleWeapon<RocketGun>(t, g => { g.prefab = rocket; g.settings = rockets; }))),
            MachineEntry(GeneralNameSpace.SpaceType.Arachnid, 400, VehiclePrefab<Arachnid>("Arachnid", (m, t) => VehicleWeapon<LaserGun>(t, g => VehicleLaserGun(g, laser)))),
            MachineEntry(GeneralNameSpace.SpaceType.Lounger, 300, VehiclePrefab<Lounger>("Lounger", (m, t) =>
            {
                m.headPipe = Obj("HeadPipe", t).transform;
                Child<Light2D>(m.headPipe, "Reflector");
                m.boxRnd = Child<SpriteRenderer>(t, "Box");
                m.wheels = new[] { Obj("Wheel", t).transform };
                m.engineSound = Child<AudioSource>(t, "Engine");
            })),
            MachineEntry(GeneralNameSpace.SpaceType.ElectroTank, 500, VehiclePrefab<ElectroTank>("ElectroTank", (m, t) =>
            {
                GameObject magnet = Body<Magnet>("Magnet");
                m.weaponTransform = VehicleWeapon<MagneticGun>(t, g => { g.prefab = magnet; g.settings = new MagneticGunSettings { startSpeed = 10, damage = 50, lifeTime = 30 }; });
                m.wheels = new[] { Obj("Wheel", t).transform };
                m.engineSound = Child<AudioSource>(t, "Engine");
            })),
            MachineEntry(GeneralNameSpace.SpaceType.Minelayer, 400, VehiclePrefab<MineLayer>("MineLayer", (m, t) =>
            {
                m.reflector = Obj("Reflector", t).transform;
                m.reflectorLight2D = Child<Light2D>(m.reflector, "Light");
                m.minaPos = Obj("MinaPos", t).transform;
                m.engineSound = Child<AudioSource>(t, "Engine");
            })),
            MachineEntry(GeneralNameSpace.SpaceType.Racer, 400, VehiclePrefab<Racer>("Racer", (m, t) =>
            {
                m.weaponTransform = VehicleWeapon<RocketGun>(t, g => { g.prefab = rocket; g.settings = rockets; });
                m.wheels = new[] { Obj("Wheel", t).transform };
                m.engineParticles = new[] { Child<ParticleSystem>(t, "Exhaust") };
                m.engineSound = Child<AudioSource>(t, "Engine");
            })),
            MachineEntry(GeneralNameSpace.SpaceType.Dragonfly, 500, VehiclePrefab<Dragonfly>("Dragonfly", (m, t) =>
            {
                m.weaponTransform = VehicleWeapon<LaserGun>(t, g => VehicleLaserGun(g, laser));
                m.wings = new[] { Obj("WingL", t).transform, Obj("WingR", t).transform };
                m.engineSound = Child<AudioSource>(t, "Engine");
            })),
        };
        lime03 = VehiclePrefab<Lime03>("Lime03", (m, t) =>
        {
            m.engineParticles = new[] { Child<ParticleSystem>(t, "Engine") };
            m.thrusterParticle = Child<ParticleSystem>(t, "Thruster");
        });
        return this;
    }

    static MachinePrefab MachineEntry(GeneralNameSpace.SpaceType type, float cost, GameObject prefab) =>
        new MachinePrefab { type = type, cost = cost, prefab = prefab, image = new Sprite(), thumbnailColor = new Sprite(), thumbnailWhite = new Sprite() };

    /// <summary>A vehicle: the script with a sprite, a body, a collider, an animator and a light on
    /// its root; child 0 the rig (Appearance/Body/Part0..5, Part0 the facing pivot, Part4 and Part5
    /// the mech's arms), child 1 the interaction trigger; then what the builder adds. Its animator
    /// starts in the Waiting state.</summary>
    GameObject VehiclePrefab<T>(string name, Action<T, Transform> build) where T : MonoBehaviour
    {
        GameObject go = Body<T>(name);
        Add<Light2D>(go);
        Transform body = Obj("Body", Obj("Appearance", go.transform).transform).transform;
        for (int i = 0; i < 6; i++) Child<SpriteRenderer>(body, "Part" + i, r => r.sortingLayerName = "Space");
        Add<CircleCollider2D>(Obj("Interactions", go.transform), c => c.isTrigger = true);
        go.GetComponent<Animator>().Play("Waiting");
        build(go.GetComponent<T>(), go.transform);
        return go;
    }

    /// <summary>A weapon with its muzzle flash and laser sight under it.</summary>
    static Transform VehicleWeapon<W>(Transform parent, Action<W> set) where W : Weapon
    {
        W weapon = Child(parent, "Weapon", set);
        Child<ParticleSystem>(weapon.transform, "Flash");
        Child<LineRenderer>(weapon.transform, "Sight", l => l.positionCount = 2);
        return weapon.transform;
    }

    static void VehicleLaserGun(LaserGun gun, GameObject missile)
    {
        gun.prefab = missile;
        gun.settings = new LaserGunSettings { speed = 40f, damage = 20f, lifeTime = 2f, mode = GeneralNameSpace.LaserGunMode.Pistol };
    }

    /// <summary>A rocket: child 0 its smoke, a box collider and a light.</summary>
    GameObject VehicleMissile<B>(string name) where B : MonoBehaviour
    {
        GameObject go = Body<B>(name);
        Add<BoxCollider2D>(go);
        Add<Light2D>(go);
        Child<ParticleSystem>(go.transform, "Smoke");
        return go;
    }

    static MechStatusUI MechStatusPanel(Transform parent) => Child<MechStatusUI>(parent, "MechStatus", m =>
    {
        Transform Bars(string name)
        {
            Transform bars = Obj(name, m.transform).transform;
            for (int i = 0; i < 10; i++) Child<Image>(bars, name + i);
            return bars;
        }
        m.healthT = Bars("Health");
        m.shieldT = Bars("Shield");
        m.energyT = Bars("Energy");
        m.objectHealthT = Bars("ObjectHealth");
        m.rocketsAmount = Child<TextMeshProUGUI>(m.transform, "Rockets");
        m.actual = Child<RectTransform>(m.transform, "Target");
        m.infoWindow = Obj("Info", m.transform).transform;
        m.objectName = Child<TextMeshProUGUI>(m.infoWindow, "Name");
        m.objectInfo = Child<TextMeshProUGUI>(m.infoWindow, "Description");
        m.statusIcon = Child<Image>(m.transform, "StatusIcon");
        m.shieldIcon = Child<Image>(m.transform, "ShieldIcon");
        m.fuelIcon = Child<Image>(m.transform, "FuelIcon");
        m.shotIcon = Child<Image>(m.transform, "ShotIcon");
        m.panelRadar = Obj("Radar", m.transform).transform;
        m.contentRadar = Child<Image>(m.panelRadar, "Blips").transform;
        m.images = new Image[0];
        m.gameObject.SetActive(false);
    });


    public Astronaut ControlledAstronaut => sc.controledObject as Astronaut;

    /// <summary>Holds the key down for one frame, then lets it go and runs the given frames.</summary>
    public void KeyTap(KeyCode key, int frames = 3)
    {
        Input.SetKey(key, true);
        Frames(1);
        Input.SetKey(key, false);
        Frames(frames);
    }

    /// <summary>The astronaut's interaction trigger meets the object, as the physics engine reports
    /// it each step while they overlap.</summary>
    public void MeetAstronaut(Component obj) => ControlledAstronaut.transform.GetChild(1).gameObject.SendMessage("OnTriggerStay2D", obj.GetComponent<Collider2D>());

    /// <summary>Builds the machine port on slot 0, where the astronaut starts, as the slot menu
    /// does, and gives the colony the parts.</summary>
    public BuildingSlot BuildMachinePort(int parts = 1000)
    {
        SystemStatus.status.parts = parts;
        BuildingSlot slot = sc.elysium.architecture.GetSlot(0);
        slot.Build(2);
        return slot;
    }

    /// <summary>The port menu's window, the machine's button, then build (or go when it was built
    /// before): the machine bought, or null.</summary>
    public ControlableMachine BuyMachine(int index)
    {
        int before = sc.spaceT.GetComponentsInChildren<ControlableMachine>().Length;
        portMenu.MachineWindow();
        portMenu.machineButtons[index].onClick.Invoke();
        (portMenu.buildButton.gameObject.activeSelf ? portMenu.buildButton : portMenu.goButton).onClick.Invoke();
        Frames(1);
        ControlableMachine[] all = sc.spaceT.GetComponentsInChildren<ControlableMachine>();
        return all.Length > before ? all[all.Length - 1] : null;
    }

    public static void SetGrounded(Component obj, bool touching = true) =>
        obj.GetComponent<Collider2D>().touchingLayers = touching ? 1 << LayerMask.NameToLayer("Elysium") : 0;
}
