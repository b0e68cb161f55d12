/*
 * Mission condition wrapping an inner condition and supplying its display text.
 */
namespace JALNERO.Core.DFScript.Missions
{
	public interface IMissionObjective : IMissionCondition
	{
		IMissionCondition getCondition();

		string getText();
	}
}
