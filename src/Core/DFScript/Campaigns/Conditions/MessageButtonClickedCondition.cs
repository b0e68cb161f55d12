/*
 * Completes when the player clicks the button of a tutorial or campaign message. Activating
 * subscribes to tutorial click events and highlights the campaign message button. Deactivating
 * unsubscribes and clears the highlight, and completion also deactivates a non-persistent
 * condition.
 */
using System;
using JALNERO.Core.Attributes;
using JALNERO.Data;
using JALNERO.Console;
using JALNERO.Core.Supervisor;
using static JALNERO.Data.DFScript.DFScriptController;
using JALNERO.Core.Events.Args;
using JALNERO.Core.DFScript.Common.ProxyTypes;
using UnityEngine;

namespace JALNERO.Core.DFScript.Campaigns.Conditions
{
    [HideEditorFields("persistant,activeAtStart,onFail")]
    public class MessageButtonClickedCondition : BaseCampaignCondition, ICampaignCondition
    {

        private string clickedTag;
        private string tagWeAreAttachedTo;

        public MessageButtonClickedCondition(Campaign campaign, ConditionData campaignConditionData) : base(campaign, campaignConditionData) { }

        public override void evaluate()
        {
            if (clickedTag != null)
            {

                // Either message button tag counts, even though only the campaign message button
                // is highlighted. Any other click is stored but changes nothing.
                if (clickedTag == "tutorialMessage/button" || clickedTag == "campaignMessage/button")
                {
                    setConditionCompletionState(ConditionCompletionState.Complete);
                    Debug.Log("Message button click condition complete");
                }
            }
        }

        private void tutorialItemClickedEventHandler(object sender, GameEventTutorialArgs e)
        {
            Debug.Log("Click detected: " + e.tutorialItemTag);
            // Every click is recorded without filtering, so the tag check happens in evaluate.
            clickedTag = e.tutorialItemTag;
            evaluate();
        }

        public override void activate(bool withoutEvents = false)
        {
            onActivate(withoutEvents);

            Service<SupervisorService>.GetInstance().events.TutorialClick += tutorialItemClickedEventHandler;
            Service<SupervisorService>.GetInstance().events.FireTutorialElementHighlight(getOurTag(), true, "");
        }

        public override void deactivate(bool withoutEvents = false)
        {
            onDeactivate(withoutEvents);

            Service<SupervisorService>.GetInstance().events.TutorialClick -= tutorialItemClickedEventHandler;
            Service<SupervisorService>.GetInstance().events.FireTutorialElementHighlight(getOurTag(), false, "");
        }

        /// <summary>
        /// Reported as a tutorial condition, as is the element-click condition.
        /// </summary>
        public override Boolean isTutorialCondition()
        {
            return true;
        }

        public string getOurTag()
        {
            // The tag is fixed on first use and never taken from the condition's parameters.
            if (tagWeAreAttachedTo == null)
            {
                tagWeAreAttachedTo = "campaignMessage/button";
            }

            return tagWeAreAttachedTo;
        }
    }
}
