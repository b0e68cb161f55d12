/*
 * Mouse command modes, from idle and ready through orders to busy.
 */
namespace JALNERO.UI
{
	public enum MouseModes
	{
		None,
		Ready,
		Move,
		MoveVertical,
		Attack,
		Rotate,
		Wormhole,
		Dock,
		Capture,
		Mine,
		AttackTurrets,
		Repair,
		Focus,
		Guard,
		Busy
	}
}
