/*
 * Where a mission message takes its portrait: source, faction image, or chosen portrait.
 */
namespace JALNERO.Core.DFScript.Missions.Commands
{
	public enum MissionMessagePortraitSource
	{
		UseSource,
		FactionImage,
		SelectPortrait
	}
}
