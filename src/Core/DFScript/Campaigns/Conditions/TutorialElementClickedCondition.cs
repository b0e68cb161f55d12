/*
 * Completes when the player clicks one specific tutorial element with a required mouse button. The
 * element tag and the button are read lazily from the stored parameter strings and cached.
 * Activation subscribes to tutorial clicks and can highlight the element, and deactivation undoes
 * both. A matching click records the tag and evaluates, which completes the condition.
 */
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
    [HideEditorFields("onFail,activeAtStart")]
    public class TutorialElementClickedCondition : BaseCampaignCondition, ICampaignCondition
    {
        [ExposeInEditor]
        [MapsToParameter(1)]
        [EditorFieldName("The internal name of the highlighted tutorial item")]
        [EditorShowIf("targetType", TutorialElementType.TutorialElementTag)]
        public string tutorialItemTag = "";

        [ExposeInEditor]
        [MapsToParameter(2)]
        [EditorFieldName("The starmap hub to highlight")]
        [EditorShowIf("targetType", TutorialElementType.Hub)]
        public StarSystemAny starSystem;

        /// <summary>
        /// Set only by a click that matched both tag and button. evaluate completes when it equals
        /// our tag.
        /// </summary>
        private string clickedTag;
        private string tagWeAreAttachedTo;

        [ExposeInEditor]
        [MapsToParameter(0)]
        [EditorFieldName("Target item type")]
        public TutorialElementType targetType;

        private UnityEngine.EventSystems.PointerEventData.InputButton requiredButton = UnityEngine.EventSystems.PointerEventData.InputButton.Left;
        /// <summary>
        /// Needed because an enum field has no null state to mark the button as not yet read.
        /// </summary>
        private bool haveFetchedRequiredButton = false;

        [ExposeInEditor]
        [DustFleetEditorDoc("Which mouse button to require")]
        [MapsToParameter(3)]
        [ValidationIsRequiredField]
        [EditorFieldName("Mouse button")]
        public UnityEngine.EventSystems.PointerEventData.InputButton mouseButton;


        [ExposeInEditor]
        [DustFleetEditorDoc("Highlights the specified tutorial element while this trigger is active. Highlight will clear when the trigger is completed or deactivated.")]
        [MapsToParameter(4)]
        [ValidationIsRequiredField]
        [EditorFieldName("Highlight the element")]
        public bool highlightWhileActive;

        public TutorialElementClickedCondition(Campaign campaign, ConditionData campaignConditionData) : base(campaign, campaignConditionData) { }

        public override void evaluate()
        {
            if (clickedTag != null)
            {
                if (getOurTag() == clickedTag)
                {
                    setConditionCompletionState(ConditionCompletionState.Complete);
                    Debug.Log("Tutorial item click condition complete: " + clickedTag);
                }
            }
        }

        private void tutorialItemClickedEventHandler(object sender, GameEventTutorialArgs e)
        {
            Debug.Log("Click detected: " + e.tutorialItemTag + " vs " + getOurTag());

            // Both tag and button must match, so a right click on the right element is ignored
            // when the left button is required.
            if (e.tutorialItemTag == getOurTag() && e.pointerEventData.button == getOurButton())
            {
                clickedTag = getOurTag();
                evaluate();
            }
        }

        public string getOurTag()
        {
            if (tagWeAreAttachedTo == null)
            {
                // Enum.Parse throws if the stored target type is null or not a member name of
                // TutorialElementType.
                var val = (TutorialElementType)System.Enum.Parse(typeof(TutorialElementType), campaignConditionData.parameterData.getValue("targetType"));
                // Any type other than a plain tag is treated as a starmap hub. Its tag is
                // "starmap/hub/" plus the stored star system value, for example
                // "starmap/hub/alpha" for the value "alpha".
                if (val == TutorialElementType.TutorialElementTag)
                {
                    tagWeAreAttachedTo = campaignConditionData.parameterData.getValue("tutorialItemTag");
                }
                else
                {
                    //Hack since star system is now a proxy type but we still want this to work.
                    tagWeAreAttachedTo = "starmap/hub/" + campaignConditionData.parameterData.getValue("starSystem");
                }
            }

            // The cached tag is not recomputed if the parameters change after the first call.
            return tagWeAreAttachedTo;
        }

        public UnityEngine.EventSystems.PointerEventData.InputButton getOurButton()
        {
            if (!haveFetchedRequiredButton)
            {
                // Parsed once from the "mouseButton" parameter. As above, a missing or unknown
                // name makes Enum.Parse throw.
                requiredButton = (UnityEngine.EventSystems.PointerEventData.InputButton)System.Enum.Parse(typeof(UnityEngine.EventSystems.PointerEventData.InputButton), campaignConditionData.parameterData.getValue("mouseButton"));
                haveFetchedRequiredButton = true;
            }

            return requiredButton;
        }

        public override void activate(bool withoutEvents = false)
        {
            onActivate(withoutEvents);

            Service<SupervisorService>.GetInstance().events.TutorialClick += tutorialItemClickedEventHandler;
            // The highlight flag is read from the raw parameter each time, and anything that does
            // not parse as a boolean counts as false.
            if (!bool.TryParse(campaignConditionData.parameterData.getValue("highlightWhileActive"), out bool highlightVal)) highlightVal = false;

            if (highlightVal)
            {
                Service<SupervisorService>.GetInstance().events.FireTutorialElementHighlight(getOurTag(), true, "");
            }
        }

        public override void deactivate(bool withoutEvents = false)
        {
            onDeactivate(withoutEvents);

            Service<SupervisorService>.GetInstance().events.TutorialClick -= tutorialItemClickedEventHandler;
            // Uses the same flag as activate, so a highlight turned on there is turned off here.
            // This includes completion, which deactivates non-persistent conditions.
            if (!bool.TryParse(campaignConditionData.parameterData.getValue("highlightWhileActive"), out bool highlightVal)) highlightVal = false;
            if (highlightVal)
            {
                Service<SupervisorService>.GetInstance().events.FireTutorialElementHighlight(getOurTag(), false, "");
            }
        }

        public override bool isTutorialCondition()
        {
            return true;
        }
    }
}
