/*
 * Movement states for ship AI, including queued and active docking and jumping, formations,
 * launching and several attack movement patterns.
 */
namespace JALNERO.Core.Tactical.Ship.AI
{
	public enum MoveActions
	{
		None,
		ToPosition,
		DockHangar,
		DockHangarQueue,
		JumpOut,
		JumpOutQueue,
		Intercept,
		DockSurfaceQueue,
		DockSurface,
		DockedSurface,
		UnDockSurface,
		Formation,
		FormationShapeSet,
		Launch,
		Jump,
		AttackOrbit,
		AttackRun,
		AttackRunDecay,
		AttackHoming,
		AttackRanged,
		Guard
	}
}
