/*
 * Mission condition contract, parallel to ICampaignCondition but adding target ships and progress
 * text: state get and set, activation, evaluation, completion and failure callbacks, and a
 * reference name. Unlike the campaign form, deactivate and onDeactivate take no withoutEvents
 * flag.
 */
using System.Collections.Generic;
using JALNERO.Core.DFScript.Common;
using JALNERO.Core.GameState.Stock;
using static JALNERO.Data.GameState.StateData.TacticalStateData.MissionStateData;

namespace JALNERO.Core.DFScript.Missions
{
	public interface IMissionCondition
	{
		ConditionCompletionState getConditionCompletionState();
		void setConditionCompletionState(ConditionCompletionState state);
		MissionConditionStateData getConditionState();
		void setConditionState(MissionConditionStateData conditionState);
		IList<ShipStock> getTargetShips();
		void activate(bool withoutEvents = false);
		void deactivate();
		void evaluate();
		bool isActiveAtStart();
		bool isActive();
		bool wasActive();
		void onActivate(bool withoutEvents = false);
		void onDeactivate();
		void onComplete(bool persist = false);
		void onFail(bool persist = false);
		void continuousEvaluate();
		string getProgressText();
		string getRefName();
	}
}
