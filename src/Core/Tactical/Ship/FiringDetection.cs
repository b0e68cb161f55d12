/*
 * Results for firing detection: none, a friendly, or the target.
 */
namespace JALNERO.Core.Tactical.Ship
{
	public enum FiringDetection
	{
		None,
		Friendly,
		Target
	}
}
