namespace JALNERO.Core
{
	/// <summary>
	/// Bar types shown for a ship: hull and energy.
	/// </summary>
	public enum Bars
	{
		Hull,
		Energy
	}
}

/// <summary>
/// Movement models a flying object can use.
/// </summary>
public enum FlightModes
{
	CapitalShip,
	Fighter,
	Missile
}

public enum FireModes
{
	AllBarrels,
	Sequential
}

public enum FormationShapes
{
	Line,
	Wall,
	Cross,
	Claw,
	Delta,
	Parade,
	Crocodile
}

public enum ModalScreens
{
	None,
	StationHardware,
	StationFitting
}

/// <summary>
/// used for ship name generator
/// </summary>
public enum NameGenders
{
	/// <summary>
	/// Any leaves the gender open for name generation.
	/// </summary>
	Male,
	Female,
	Any
}

/**
 * Indicates how we prefer to get to our target, size / shape wise.
 */
public enum PreferredAttackHeadings
{
	Frontal,
	Broadside,
	BroadsideOrbit
}

/**
 * Indicates what part of the ship's hemisphere we prefer to use to attack.
 */
public enum PreferredAttackHemispheres
{
	Any,
	Dorsal,
	Ventral
}

public enum TargetShare
{
	Free,
	Exclusive
}

namespace JALNERO.Core
{
	/// <summary>
	/// None comes last here, unlike in PortSizes, so its numeric value differs between the two
	/// enums.
	/// </summary>
	public enum PortModuleTypes
	{
		Combat,
		Support,
		Industrial,
		Shipyard,
		Technology,
		None
	}

	// These are essentially copied from item types for the UI
	public enum PortSizes
	{
		/// <summary>
		/// The order runs from small to large sizes, so comparisons that rely on this order break
		/// if entries are reordered.
		/// </summary>
		None,
		Fighter,
		Light,
		Medium,
		Heavy,
		SuperHeavy,
		Station
	}

	public enum SelectionTypes
	{
		None,
		Select,
		Move,
		Attack,
		Hover,
		HoverPart,
		Focus
	}

	public enum StarmapType
	{
		Sector,
		Hub,
		Preset
	}
	
	public enum SubsystemTypes
	{
		None,
		Turret,
		Module,
		HangarItem
	}

	// This order is actually the opposite to what logically should be
	// e.g. if something is a Station, it can eat everything else
	public enum WeightClass
	{
		Station,
		Carrier,
		Cruiser,
		Frigate,
		Corvette,
		Fighter,
		Missile,
		Projectile,
		Turret,
		Huge
	}
}
