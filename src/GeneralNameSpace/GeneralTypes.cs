/*
 * Declares int-backed enumerations in one namespace, each listing a fixed set of named choices
 * whose values count up from zero in the order written.
 */
namespace GeneralNameSpace
{
	public enum AITaskType
	{
		/// <summary>
		/// Default is the first member, so it has value 0, and an AITaskType field that is never
		/// assigned holds it.
		/// </summary>
		Default,
		Destroy,
		Collect,
		Load,
		Tank,
		Repair,
		Protect,
		Produce
	}

	public enum ActivityType
	{
		Portal,
		Capsule,
		Garbage,
		TinyMonsters,
		Monolith,
		BattleTrain,
		EnergyRock
	}

	public enum AlienType
	{
		/// <summary>
		/// Pistol, Carabine and Shotgun hold 0, 1 and 2 here, just as in AstronautMode and
		/// LaserGunMode, so casting a value between these enums keeps the same name.
		/// </summary>
		Pistol,
		Carabine,
		Shotgun
	}

	public enum AnimState
	{
		Waiting,
		Activating,
		Idle,
		Moving,
		Fury,
		Aiming,
		Jumping,
		Floating,
		Shooting,
		Pushing,
		Starting,
		Landing
	}

	public enum AstronautMode
	{
		Pistol,
		Carabine,
		Shotgun,
		Hammer
	}

	public enum ExplosionType
	{
		Normal,
		Huge,
		Energy,
		Health,
		Junk,
		Parts,
		Rock,
		Sparks,
		Magnetic
	}

	public enum LaserGunMode
	{
		Pistol,
		Carabine,
		Shotgun
	}

	public enum LaserGunSpecial
	{
		Normal,
		TripleReflect,
		TripleDamage,
		TripleMissile
	}

	public enum PlayerControl
	{
		Astronaut,
		Mech,
		Transporter,
		Guard,
		Arachnid,
		Lounger,
		ElectroTank,
		MineLayer,
		Racer,
		Dragonfly,
		Lime03
	}

	public enum ResourceInfoMode
	{
		Energy,
		XP,
		Parts
	}

	[System.Serializable]
	public enum SpaceType
	{
		/// <summary>
		/// No member has an explicit value, so inserting one shifts every later number and changes
		/// what any SpaceType already stored as an integer reads back as.
		/// </summary>
		Astronaut,
		Robot,
		Robot_Death,
		Mech,
		Transporter,
		Arachnid,
		Guard,
		Lounger,
		ElectroTank,
		Minelayer,
		Racer,
		Dragonfly,
		Lime03,
		SuperMech,
		Alien,
		AlienPistol,
		AlienCarabine,
		AlienShotgun,
		Weaver,
		Ufo,
		Drone,
		Portal,
		Destroyer,
		BaseAlien,
		Plate,
		BattleTrain,
		BattleTrainGun,
		Well,
		SuperAlien,
		Garbage,
		JunkBox,
		HealthBox,
		EnergyBox,
		PartsBox,
		Trolley,
		Building,
		Rock,
		Plant,
		Capsule,
		TinyMonster,
		Monolith,
		EnergyRock,
		Elysium,
		Barrel,
		MicroMisteryObject,
		MediumMisteryObject
	}
}
