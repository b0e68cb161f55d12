/*
 * Wraps a campaign condition as an objective and forwards nearly every call to it. It adds only
 * the objective's reference name and localized display text. The wrapper forces completion and
 * failure to be non-persistent, so completing or failing through it deactivates the condition.
 */
using System;
using UnityEngine;
using TMPro;
using JALNERO.Console;
using UnityEngine.EventSystems;

using JALNERO.Core.DFScript.Common;
using static JALNERO.Data.DFScript.DFScriptController;
using JALNERO.Database.Localization;

namespace JALNERO.Core.DFScript.Campaigns.Objective
{
    public class CampaignObjective : ICampaignObjective
    {
        /// <summary>
        /// The condition owns all state. The objective keeps nothing of its own apart from its data
        /// and campaign references.
        /// </summary>
        private ICampaignCondition condition;
        private ObjectiveData campaignObjectiveData;
        private Campaign campaign;

        public CampaignObjective(ICampaignCondition newCondition, Campaign newCampaign, ObjectiveData newCampaignObjectiveData)
        {
            this.condition = newCondition;
            this.campaign = newCampaign;
            this.campaignObjectiveData = newCampaignObjectiveData;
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

        public string getText()
        {
            // The lookup key is the campaign's translation key for this objective with
            // "/displayName" appended. The objective data's own displayName is passed along with
            // it.
            return Localize.GetText(campaign.campaignData.getObjectiveTranslationKey(this.campaignObjectiveData.refName) + "/displayName", this.campaignObjectiveData.displayName);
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
            // The persist argument is ignored and false is passed, so the condition deactivates
            // before running its completion commands.
            condition.onComplete(false);
        }

        public void onDeactivate(Boolean withoutEvents = false)
        {
            condition.onDeactivate(withoutEvents);
        }

        public void onFail(Boolean persist = false)
        {
            // Works like onComplete: failure deactivates the condition before its fail commands
            // run.
            condition.onFail(false);
        }

        public void setConditionCompletionState(ConditionCompletionState state)
        {
            condition.setConditionCompletionState(state);
        }

        public string[] getEventNames()
        {
            // Names the four event command lists that a condition runs at activation,
            // deactivation, completion and failure.
            return new string[] { "onActivate", "onDeactivate", "onComplete", "onFail" };
        }


        public Boolean isTutorialCondition()
        {
            return condition.isTutorialCondition();
        }

        public JALNERO.Data.GameState.StateData.CampaignStateData.CampaignConditionStateData getConditionState()
        {
            // The base condition returns null here. Only conditions that override it, such as the
            // mission-completion condition, have data to save.
            return condition.getConditionState();
        }

        public void setConditionState(JALNERO.Data.GameState.StateData.CampaignStateData.CampaignConditionStateData conditionState)
        {
            condition.setConditionState(conditionState);
        }
    }
}
