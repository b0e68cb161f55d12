/*
 * Docking choices for a script command, from default handling to none.
 */
namespace JALNERO.Core.DFScript.Missions
{
	public enum CommandDockingModes
	{
		Default,
		DefaultWithoutCapture,
		SpecificGroup,
		SpecificType,
		None
	}
}
