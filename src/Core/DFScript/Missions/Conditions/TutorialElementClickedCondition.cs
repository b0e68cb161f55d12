/*
 * Completes when the player clicks the tutorial element named by the "tutorialItemTag" parameter
 * with the mouse button named by "mouseButton". activate subscribes to TutorialClick and, if
 * "highlightWhileActive" parses as true, asks for the element to be highlighted; deactivate
 * unsubscribes and, under the same test, turns the highlight off. The tag and button are read from
 * the parameters on first use and cached.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using JALNERO.Data;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Events.Args;

namespace JALNERO.Core.DFScript.Missions.Conditions
{
    /// <summary>
    /// Condition which checks if the specified tutorial item has been clicked by the specified mouse button
    /// </summary>
    [Attributes.DustFleetEditorDoc("Condition which is completed by clicking on a specified element. Only for use in campaigns/tutorials.")]
    public class TutorialElementClickedCondition : BaseMissionCondition, IMissionCondition
    {
        [Attributes.ExposeInEditor]
        [Attributes.MapsToParameter(0)]
        [Attributes.EditorFieldName("The internal name of the highlighted tutorial item")]
        public string tutorialItemTag = "";

        [Attributes.ExposeInEditor]
        [Attributes.DustFleetEditorDoc("Which mouse button to require")]
        [Attributes.MapsToParameter(1)]
        [Attributes.ValidationIsRequiredField]
        [Attributes.EditorFieldName("Mouse button")]
        public PointerEventData.InputButton mouseButton;

        [Attributes.ExposeInEditor]
        [Attributes.DustFleetEditorDoc("Highlights the specified tutorial element while this trigger is active. Highlight will clear when the trigger is completed or deactivated.")]
        [Attributes.MapsToParameter(2)]
        [Attributes.ValidationIsRequiredField]
        [Attributes.EditorFieldName("Highlight the element")]
        public bool highlightWhileActive;


        /// <summary>
        /// Set only by the click handler after both tag and button match, which is what lets
        /// evaluate complete.
        /// </summary>
        private string clickedTag;
        private string tagWeAreAttachedTo;
        private PointerEventData.InputButton requiredButton;
        /// <summary>
        /// A separate flag is needed because an enum field has no null value to mark it as not yet
        /// read.
        /// </summary>
        private bool haveFetchedRequiredButton;


        public TutorialElementClickedCondition(Mission mission, global::JALNERO.Data.DFScript.DFScriptController.ConditionData missionConditionData) : base(mission, missionConditionData)
        {
        }

        public override void evaluate()
        {
            // Only Complete is set; clicks that do not match leave the state unchanged.
            if (clickedTag != null && tutorialItemTag == clickedTag)
            {
                setConditionCompletionState(ConditionCompletionState.Complete);
            }
        }

        private void tutorialItemClickedEventHandler(object sender, Events.Args.GameEventTutorialArgs e)
        {
            // Both must match: a Right click on the tagged element is ignored when Left is
            // required.
            if (e.tutorialItemTag == getOurTag() && e.pointerEventData.button == getOurButton())
            {
                this.clickedTag = tutorialItemTag;
                evaluate();
            }
        }

        public string getOurTag()
        {
            if (tagWeAreAttachedTo == null)
            {
                // If the parameter yields null, nothing is cached and it is read again on the next
                // call.
                tagWeAreAttachedTo = missionConditionData.parameterData.getValue("tutorialItemTag");
            }

            return tagWeAreAttachedTo;
        }

        public PointerEventData.InputButton getOurButton()
        {
            if (!haveFetchedRequiredButton)
            {
                // Enum.Parse throws on a missing or unknown button name; because the flag is set
                // only after a successful parse, the next click retries the parse.
                requiredButton = (PointerEventData.InputButton)Enum.Parse(typeof(PointerEventData.InputButton), missionConditionData.parameterData.getValue("mouseButton"));
                haveFetchedRequiredButton = true;
            }

            return requiredButton;
        }

        public override void activate(bool withoutEvents = false)
        {
            onActivate(withoutEvents);

            Service<SupervisorService>.GetInstance().events.TutorialClick += tutorialItemClickedEventHandler;

            bool highlight;
            // Parsed again in deactivate so the highlight is cleared only when it was turned on
            // here; an unparsable value means no highlight.
            if (!bool.TryParse(missionConditionData.parameterData.getValue("highlightWhileActive"), out highlight))
            {
                highlight = false;
            }

            if (highlight)
            {
                Service<SupervisorService>.GetInstance().events.FireTutorialElementHighlight(getOurTag(), true, "");
            }
        }

        public override void deactivate()
        {
            onDeactivate();

            Service<SupervisorService>.GetInstance().events.TutorialClick -= tutorialItemClickedEventHandler;

            bool highlight;
            if (!bool.TryParse(missionConditionData.parameterData.getValue("highlightWhileActive"), out highlight))
            {
                highlight = false;
            }

            if (highlight)
            {
                Service<SupervisorService>.GetInstance().events.FireTutorialElementHighlight(getOurTag(), false, "");
            }
        }

        public override IList<GameState.Stock.ShipStock> getTargetShips()
        {
            return new List<GameState.Stock.ShipStock>();
        }
    }
}
