/*
 * Mission condition exposing an inner condition, with no text of its own.
 */
namespace JALNERO.Core.DFScript.Missions
{
	public interface IMissionTrigger : IMissionCondition
	{
		IMissionCondition getCondition();
	}
}
