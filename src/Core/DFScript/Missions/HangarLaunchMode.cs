/*
 * Hangar launch policies: launch when full or ready, hold, or recall.
 */
namespace JALNERO.Core.DFScript.Missions
{
	public enum HangarLaunchMode
	{
		WhenFull,
		WhenReady,
		Hold,
		Recall
	}
}
