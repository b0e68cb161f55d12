/*
 * What a label command can attach to: item group or preset wormhole.
 */
namespace JALNERO.Core.DFScript.Missions.Commands
{
	public enum LabelTargetType
	{
		ItemGroup,
		PresetSystemWormhole
	}
}
