/*
 * What a camera focus command can target: item group or preset wormhole.
 */
namespace JALNERO.Core.DFScript.Missions.Commands
{
	public enum CameraFocusTarget
	{
		ItemGroup,
		PresetSystemWormhole
	}
}
