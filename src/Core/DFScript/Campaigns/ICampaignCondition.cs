/*
 * Campaign condition contract: get and set its completion state and saved state data, activate,
 * deactivate and evaluate it, react to activation, completion and failure, and report activity,
 * tutorial status and a reference name. Activation calls take a withoutEvents flag, completion and
 * failure a persist flag.
 */
using static JALNERO.Data.GameState.StateData;

namespace JALNERO.Core.DFScript.Campaigns
{
	public interface ICampaignCondition
	{
		ConditionCompletionState getConditionCompletionState();
		void setConditionCompletionState(ConditionCompletionState state);
		CampaignStateData.CampaignConditionStateData getConditionState();
		void setConditionState(CampaignStateData.CampaignConditionStateData conditionState);
		void activate(bool withoutEvents = false);
		void deactivate(bool withoutEvents = false);
		void evaluate();
		bool isActiveAtStart();
		bool isActive();
		bool wasActive();
		void onActivate(bool withoutEvents = false);
		void onDeactivate(bool withoutEvents = false);
		void onComplete(bool persist = false);
		void onFail(bool persist = false);
		void continuousEvaluate();
		bool isTutorialCondition();

		string getRefName();
	}
}
