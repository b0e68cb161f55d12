/*
 * Round-trips a mission condition's state through MissionConditionStateData, exporting it to data
 * and importing it back.
 */
using static JALNERO.Data.GameState.StateData.TacticalStateData;
using static JALNERO.Data.GameState.StateData.TacticalStateData.MissionStateData;

namespace JALNERO.Core.DFScript.Common
{
	public interface IConditionState
	{
		MissionConditionStateData exportStateData();

		void importStateData(MissionConditionStateData data);
	}
}
