/*
 * Camera actions a condition can use: focus, rotate, zoom, and strafing.
 */
namespace JALNERO.Core.DFScript.Missions.Conditions
{
	public enum CameraActionType
	{
		ItemGroupFocus,
		Rotate,
		Zoom,
		Strafe,
		VerticalStrafe
	}
}
