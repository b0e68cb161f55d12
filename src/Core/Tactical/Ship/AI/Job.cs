/*
 * Jobs a ship AI can hold, from attacking and moving to docking, mining and repairs.
 */
namespace JALNERO.Core.Tactical.Ship.AI
{
	public enum Job
	{
		None,
		Attack,
		AttackPart,
		Intercept,
		MoveToPosition,
		Dock,
		Launch,
		Jump,
		Capture,
		Formation,
		FormationShapeSet,
		UnDockSurface,
		Mine,
		ResourceDropoff,
		RepairHull,
		RepairPart,
		Guard
	}
}
