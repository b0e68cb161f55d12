/*
 * Kinds of mission condition, from destroying targets to keeping one ship.
 */
namespace JALNERO.Core.DFScript.Missions
{
	public enum ConditionType
	{
		DestroyTargets,
		CaptureTargets,
		DestroyAllFaction,
		DefendTargets,
		ApproachTargets,
		DestroyAllTurrets,
		HaveAtLeastOneShip
	}
}
