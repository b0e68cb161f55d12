/*
 * Wraps a campaign condition as a trigger and forwards calls to it the same way an objective does.
 * Completion and failure differ: they pass the trigger data's persistant flag, so a persistent
 * trigger keeps its condition active and can fire its commands again. The condition data must be
 * TriggerData, since the constructor casts it.
 */
using System;
using UnityEngine;
using TMPro;
using JALNERO.Console;
using UnityEngine.EventSystems;

using JALNERO.Core.DFScript.Common;
using static JALNERO.Data.DFScript.DFScriptController;


namespace JALNERO.Core.DFScript.Campaigns.Triggers
{
    //Proxies to a CampaignCondition but with some useful differences.
    public class CampaignTrigger : ICampaignTrigger
    {
        private ICampaignCondition condition;
        private TriggerData campaignObjectiveData;
        private Campaign campaign;
        private bool persistant = true;

        public CampaignTrigger(ICampaignCondition newCondition, Campaign newCampaign, ConditionData newCampaignObjectiveData)
        {
            this.condition = newCondition;
            this.campaign = newCampaign;
            // This is a direct cast, so data that is not TriggerData throws InvalidCastException
            // here.
            this.campaignObjectiveData = (TriggerData)newCampaignObjectiveData;
        }

        public string getRefName()
        {
            return campaignObjectiveData.refName;
        }

        public void activate(Boolean withoutEvents = false)
        {
            condition.activate(withoutEvents);
        }

        public void continuousEvaluate()
        {
            condition.continuousEvaluate();
        }

        public void deactivate(Boolean withoutEvents = false)
        {
            condition.deactivate(withoutEvents);
        }

        public void evaluate()
        {
            condition.evaluate();
        }

        public ICampaignCondition getCondition()
        {
            return condition;
        }

        public ConditionCompletionState getConditionCompletionState()
        {
            return condition.getConditionCompletionState();
        }

        public Boolean isActive()
        {
            return condition.isActive();
        }

        public Boolean wasActive()
        {
            return condition.wasActive();
        }

        public Boolean isActiveAtStart()
        {
            return condition.isActiveAtStart();
        }

        public void onActivate(Boolean withoutEvents = false)
        {
            condition.onActivate(withoutEvents);
        }

        public void onComplete(Boolean persist = false)
        {

            // The caller's persist argument is ignored. When the data's flag is true the condition
            // is not deactivated, and only the completion commands run.
            condition.onComplete(this.campaignObjectiveData.persistant);
        }

        public void onDeactivate(Boolean withoutEvents = false)
        {
            condition.onDeactivate(withoutEvents);
        }

        public void onFail(Boolean persist = false)
        {
            // Failure follows the same rule, so a persistent trigger keeps listening after its
            // fail commands run.
            condition.onFail(this.campaignObjectiveData.persistant);
        }

        public void setConditionCompletionState(ConditionCompletionState state)
        {
            // For a persistent trigger the base setter never stores the new state. It still fires
            // the state-change event and the completion or failure commands, so the trigger can
            // fire again on the next matching event.
            condition.setConditionCompletionState(state);
        }

        public String[] getEventNames()
        {
            return new string[] { "onActivate", "onDeactivate", "onComplete", "onFail" };
        }


        public Boolean isTutorialCondition()
        {
            return condition.isTutorialCondition();
        }

        public JALNERO.Data.GameState.StateData.CampaignStateData.CampaignConditionStateData getConditionState()
        {
            return condition.getConditionState();
        }

        public void setConditionState(JALNERO.Data.GameState.StateData.CampaignStateData.CampaignConditionStateData conditionState)
        {
            condition.setConditionState(conditionState);
        }
    }
}
