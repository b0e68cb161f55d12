using System;

using JALNERO.Data;
using static JALNERO.Data.DFScript.DFScriptController;

using JALNERO.Core.Supervisor;
using JALNERO.Core.Events.Args;
using JALNERO.Core.DFScript.Common;
using JALNERO.Console;
using UnityEngine;
using CampaignConditionStateData = JALNERO.Data.GameState.StateData.CampaignStateData.CampaignConditionStateData;

using TMPro;
using UnityEngine.EventSystems;
using System.Linq;

namespace JALNERO.Core.DFScript.Campaigns.Conditions
{
    //Handles condition responses and persistence.
    public abstract class BaseCampaignCondition
    {
        public JALNERO.Core.DFScript.Campaigns.Campaign campaign;                   //Campaign object hosting this mission
        public ConditionData campaignConditionData;       //The data object for this condition

        protected Boolean active;
        /// <summary>
        /// Once set, this stays true after deactivation, so wasActive reports any past activation.
        /// </summary>
        protected Boolean hasBeenActive = false;

        protected ConditionCompletionState objectiveState;

        //Abstract functions
        public abstract void evaluate();                           //Check to see if the condition is met.
        public abstract void activate(Boolean withoutEvents = false);                      //Set the condition to be active,  start listening for events that will indicate a change in state.
        public abstract void deactivate(Boolean withoutEvents = false);                   //Set the condition to be inactive and stop listening for events.  Do not complete or fail yet.

        public BaseCampaignCondition(Campaign campaign, ConditionData missionConditionData)
        {
            this.campaign = campaign;
            campaignConditionData = missionConditionData;
        }

        public ConditionCompletionState getConditionCompletionState()
        {
            return objectiveState;
        }

        public string getRefName()
        {
            return campaignConditionData.refName;
        }

        //ICampaignCondition functions
        public bool isActiveAtStart()
        {
            return campaignConditionData.activeAtStart;
        }

        public bool isActive()
        {
            return active;
        }

        public bool wasActive()
        {
            return hasBeenActive;
        }

        public virtual void missionStateEventHandler(object sender, PostMissionArgs args)
        {
            return;
        }

        /// <summary>
        /// Repeating the current state does nothing: no event is fired and no commands run.
        /// </summary>
        public void setConditionCompletionState(ConditionCompletionState newState)
        {
            if (objectiveState != newState)
            {

                // Only triggers can be persistant; objectives and bare conditions always store the
                // new state.
                bool isTrigger = campaignConditionData is TriggerData;
                bool persisted = false;

                if (isTrigger)
                {
                    persisted = ((TriggerData)campaignConditionData).persistant;
                }

                // If persistant, do not set the state, since we should not change
                // regardless
                if (!persisted)
                {
                    objectiveState = newState;
                }

                Service<SupervisorService>.GetInstance().events.FireCampaignConditionStateChange((ICampaignCondition)this);

                // Completion and fail handlers deactivate the condition unless it is persisted,
                // which unhooks its event listeners.
                if (newState == ConditionCompletionState.Complete)
                {
                    onComplete(persisted);
                }

                if (newState == ConditionCompletionState.Failed)
                {
                    onFail(persisted);
                }
            }
        }

        /// <summary>
        /// withoutEvents suppresses the state change event and onActivate commands, but active and
        /// hasBeenActive are still set.
        /// </summary>
        public void onActivate(Boolean withoutEvents = false)
        {
            active = true;

            // Set this here, so it happens even if the condition was already completed
            hasBeenActive = true;

            if (!withoutEvents)
            {
                Service<SupervisorService>.GetInstance().events.FireCampaignConditionStateChange((ICampaignCondition)this);


                for (int i = 0; i < campaignConditionData.onActivate.Count; i++)
                {
                    {
                        Debug.Log("Running command: " + campaignConditionData.onActivate[i].targetRefName);
                        campaign.nodeDispatcher(campaignConditionData.onActivate[i]);
                    }
                }
            }

            // Set to incomplete if it already has a completion state. This will only happen on reactivations
            if (getConditionCompletionState() != ConditionCompletionState.Incomplete)
            {
                Debug.Log("EXPERIMENTAL: reactivated condition is being set to incomplete from " + getConditionCompletionState().ToString());
                setConditionCompletionState(ConditionCompletionState.Incomplete);
            }
        }

        /// <summary>
        /// Unlike onActivate, the change event and onDeactivate commands always run here, even when
        /// withoutEvents is true.
        /// </summary>
        public void onDeactivate(Boolean withoutEvents = false)
        {
            active = false;
            
            // Not calling the state change debug message here, since it's a semi-transitory state change

            Service<SupervisorService>.GetInstance().events.FireCampaignConditionStateChange((ICampaignCondition)this);

            for (int i = 0; i < campaignConditionData.onDeactivate.Count; i++)
            {
                {
                    campaign.nodeDispatcher(campaignConditionData.onDeactivate[i]);
                }
            }
        }

        /// <summary>
        /// Deactivation runs before the completion commands, so those commands see the condition as
        /// inactive.
        /// </summary>
        public void onComplete(Boolean persist = false)
        {
            if (!persist)
            {
                deactivate();
            }
            Debug.Log("Running completion commands");
            for (int i = 0; i < campaignConditionData.onComplete.Count; i++)
            {
                {
                    campaign.nodeDispatcher(campaignConditionData.onComplete[i]);
                }
            }
        }

        public void onFail(Boolean persist = false)
        {
            if (!persist)
            {
                deactivate();
            }
            for (int i = 0; i < campaignConditionData.onFail.Count; i++)
            {
                {
                    campaign.nodeDispatcher(campaignConditionData.onFail[i]);
                }
            }
        }

        public virtual void continuousEvaluate()
        {

        }

        public virtual Boolean isTutorialCondition()
        {
            return false;
        }

        public virtual CampaignConditionStateData getConditionState()
        {
            // Just to avoid needing to implement this everywhere - only needed for conditions that
            // could have persisted changes
            return null;
        }

        public virtual void setConditionState(CampaignConditionStateData conditionState)
        {
            // Just to avoid needing to implement this everywhere - only needed for conditions that
            // could have persisted changes
        }
    }
}
