/*
 * Orders a condition can refer to: move, intercept, attack, or drill.
 */
namespace JALNERO.Core.DFScript.Missions.Conditions
{
	public enum ConditionOrderType
	{
		MoveToPosition,
		Intercept,
		Attack,
		Drill
	}
}
