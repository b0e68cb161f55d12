/*
 * Whether approach targets are defined by faction or by item group.
 */
namespace JALNERO.Core.DFScript.Missions.Conditions
{
	public enum ApproachTargetsType
	{
		Faction,
		ItemGroup
	}
}
