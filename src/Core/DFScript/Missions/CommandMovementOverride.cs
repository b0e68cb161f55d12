/*
 * Movement limits a script command can set: default, immobilised, or rotation-only.
 */
namespace JALNERO.Core.DFScript.Missions
{
	public enum CommandMovementOverride
	{
		Default,
		Immobilised,
		RotateOnly
	}
}
