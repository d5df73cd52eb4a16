/*
 * Checks how SC sorts space object types into a robot side, an alien side and neither. Each listed
 * robot or alien type must pass its own predicate and fail the other one, and each type in the
 * third list must fail both.
 */
using GeneralNameSpace;
using UnityEngine;
using Xunit;

public class SpaceTypeTests
{
    [Fact]
    public void EveryTypeLandsOnItsSide()
    {
        var go = new GameObject("SC");
        // The object is deactivated before SC is added, so the component's Awake and OnEnable do
        // not run and the two predicates are called on a bare component.
        go.SetActive(false);
        SC sc = go.AddComponent<SC>();

        SpaceType[] robots = { SpaceType.Astronaut, SpaceType.Robot, SpaceType.Mech, SpaceType.Transporter, SpaceType.Arachnid,
            SpaceType.Guard, SpaceType.Lounger, SpaceType.ElectroTank, SpaceType.Minelayer, SpaceType.Racer, SpaceType.Dragonfly, SpaceType.Lime03 };
        SpaceType[] aliens = { SpaceType.AlienPistol, SpaceType.AlienCarabine, SpaceType.AlienShotgun, SpaceType.Weaver, SpaceType.Ufo,
            SpaceType.Drone, SpaceType.Portal, SpaceType.Destroyer, SpaceType.Garbage, SpaceType.Plate, SpaceType.Well,
            SpaceType.BattleTrain, SpaceType.BattleTrainGun };
        SpaceType[] neither = { SpaceType.JunkBox, SpaceType.HealthBox, SpaceType.EnergyBox, SpaceType.PartsBox, SpaceType.Trolley,
            SpaceType.Building, SpaceType.Rock, SpaceType.Plant, SpaceType.Capsule, SpaceType.TinyMonster, SpaceType.Monolith,
            SpaceType.EnergyRock };

        // The type is in each message, so a single misplaced entry names itself when its assertion
        // fails.
        foreach (SpaceType t in robots) Assert.True(sc.IsRobotType(t) && !sc.IsAlienType(t), t + " is on the robot side");
        foreach (SpaceType t in aliens) Assert.True(sc.IsAlienType(t) && !sc.IsRobotType(t), t + " is on the alien side");
        foreach (SpaceType t in neither) Assert.False(sc.IsRobotType(t) || sc.IsAlienType(t), t + " is on neither side");
    }
}
