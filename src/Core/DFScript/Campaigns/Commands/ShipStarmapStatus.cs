/*
 * Whether a ship on the star map is in normal space or hyperspace.
 */
namespace JALNERO.Core.DFScript.Campaigns.Commands
{
	public enum ShipStarmapStatus {
		NormalSpace,
		Hyperspace
	}
}
