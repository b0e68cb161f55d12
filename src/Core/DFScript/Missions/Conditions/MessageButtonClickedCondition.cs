using System.Collections.Generic;
using UnityEngine;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Events.Args;
using JALNERO.Core.DFScript;

namespace JALNERO.Core.DFScript.Missions.Conditions
{
    /// <summary>
    /// These editor fields are hidden for this condition type.
    /// </summary>
    [Attributes.HideEditorFields("persistant,activeAtStart,onFail")]
    public class MessageButtonClickedCondition : BaseMissionCondition, IMissionCondition
    {
        private string clickedTag;
        private string tagWeAreAttachedTo;


        public MessageButtonClickedCondition(Mission mission, global::JALNERO.Data.DFScript.DFScriptController.ConditionData missionConditionData) : base(mission, missionConditionData)
        {
        }


        /// <summary>
        /// checks whether a message button has been clicked
        /// if yes it sets the condition to complete
        /// </summary>
        public override void evaluate()
        {
            // Both the tutorial button tag and the mission message button tag complete the
            // condition, whichever tag getOurTag returns. Once complete, the state is never reset
            // here.
            if (this.clickedTag != null)
            {
                if (this.clickedTag == "tutorialMessage/button" || this.clickedTag == "missionMessage/button")
                {
                    setConditionCompletionState(ConditionCompletionState.Complete);
                    Debug.Log("Message button click condition complete");
                }
            }
        }

        /// <summary>
        /// event handler for when tutorial item is clicked 
        ///  print debug and evulate the condition
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tutorialItemClickedEventHandler(object sender, Events.Args.GameEventTutorialArgs e)
        {
            // The condition receives every tutorial click. Each click overwrites clickedTag before
            // evaluation, so only the latest click counts.
            Debug.Log("Click detected: " + e.tutorialItemTag);
            this.clickedTag = e.tutorialItemTag;
            evaluate();
        }

        /// <summary>
        /// handle event for tutorial and highlight the tutorial element
        /// </summary>
        /// <param name="withoutEvents">boolean flag whetehr we need to give events for activation or not</param>
        public override void activate(bool withoutEvents = false)
        {
            onActivate(withoutEvents);

            Service<SupervisorService>.GetInstance().events.TutorialClick += tutorialItemClickedEventHandler;
            // The highlight goes to the element from getOurTag. deactivate clears the same tag, so
            // the two calls stay paired.
            Service<SupervisorService>.GetInstance().events.FireTutorialElementHighlight(getOurTag(), true, "");
        }

        /// <summary>
        /// on deactivate set off the tutorial item clickedd  event handler and stop highlighting the element
        /// </summary>
        public override void deactivate()
        {
            onDeactivate();
            Service<SupervisorService>.GetInstance().events.TutorialClick -= tutorialItemClickedEventHandler;
            Service<SupervisorService>.GetInstance().events.FireTutorialElementHighlight(getOurTag(), false, "");
        }

        /// <summary>
        /// get the list of target ships for the condition 
        /// create a empty ship list and return it (as its not a ship based condition)
        /// </summary>
        /// <returns></returns>
        public override IList<GameState.Stock.ShipStock> getTargetShips()
        {
            return new List<GameState.Stock.ShipStock>();
        }

        /// <summary>
        /// get the tag of the element this condiion is attached to 
        /// if it is null by default attach it the the button which would appear on the MessageDialog popup
        /// after that return the tag even if already exist
        /// </summary>
        /// <returns>return the tag which this condition is attached to</returns>
        public string getOurTag()
        {
            // tagWeAreAttachedTo is never set anywhere else in this class, so this always returns
            // the mission message button tag.
            if (this.tagWeAreAttachedTo == null)
            {
                this.tagWeAreAttachedTo = "missionMessage/button";
            }
            return this.tagWeAreAttachedTo;
        }
    }
}
