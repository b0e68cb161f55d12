/*
 * Whether evacuation targets are counted by item groups or by ship count.
 */
namespace JALNERO.Core.DFScript.Missions.Conditions
{
	public enum EvacTargetsMode
	{
		ItemGroups,
		ShipCount
	}
}
