/*
 * Range limits for passive target acquisition: unlimited, weapons range, or custom.
 */
namespace JALNERO.Core.DFScript.Missions
{
	public enum PassiveTargetAcquisitionRange
	{
		Unlimited,
		WeaponsRange,
		Custom
	}
}
