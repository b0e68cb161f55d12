/*
 * Position layouts a script command can use, such as line or circle.
 */
namespace JALNERO.Core.DFScript.Missions
{
	public enum CommandPositionTypes
	{
		Line,
		Random,
		Circle,
		VerticalCircle,
		RandomRadius
	}
}
