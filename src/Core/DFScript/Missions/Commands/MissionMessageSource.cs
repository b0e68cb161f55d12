/*
 * Who sends a mission message: an item group, a found ship, or nobody.
 */
namespace JALNERO.Core.DFScript.Missions.Commands
{
	public enum MissionMessageSource
	{
		ItemGroup,
		FindShip,
		None
	}
}
