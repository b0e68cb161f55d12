using System.Collections.Generic;
using UnityEngine;

namespace JALNERO.Core.DFScript.Missions.Conditions
{
    /// <summary>
    /// Condition which evaluates manually, i.e. can't be complete by events in the game, only by script command
    /// Useful for showing an objective in the mission window that you'll set as complete or failed as cutscenes/scripts unfold
    /// </summary>
    [Attributes.DustFleetEditorDoc("An objective that can only be completed by script command. Useful for showing a general objective you may want to set as complete or fail as part of the mission story.")]
    public class ManualCondition : BaseMissionCondition, IMissionCondition
    {
        public ManualCondition(Mission mission, global::JALNERO.Data.DFScript.DFScriptController.ConditionData missionConditionData)
            : base(mission, missionConditionData)
        {
        }

        /// <summary>
        /// Only script commands change this condition's state, so evaluation has nothing to do.
        /// </summary>
        public override void evaluate()
        {
            //intentionally does nothing here, as we never automatically evaluate this condition
        }

        /// <summary>
        /// This handler is never subscribed in activate.
        /// </summary>
        private void missionConditionStateChangeEventHandler(object sender, Events.Args.MissionConditionArgs e)
        {
            // no-op
        }

        public override void activate(bool withoutEvents = false)
        {
            onActivate(withoutEvents);
        }

        public override void deactivate()
        {
            onDeactivate();
        }

        public override IList<GameState.Stock.ShipStock> getTargetShips()
        {
            // This condition has no ships, so it returns an empty list.
            return new List<GameState.Stock.ShipStock>();
        }
    }
}
