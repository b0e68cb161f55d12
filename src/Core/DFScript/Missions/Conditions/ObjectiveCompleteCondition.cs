/*
 * Completes once the objective named by the "missionObjective" parameter reaches the Complete
 * state. activate subscribes to mission condition state changes and then evaluates once, so an
 * objective already complete before activation is still detected; deactivate removes the handler.
 */
using System.Collections.Generic;
using UnityEngine;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Events.Args;
using JALNERO.Core.DFScript;

namespace JALNERO.Core.DFScript.Missions.Conditions
{
    /// <summary>
    /// Condition which is completed when the chosen objective is changed to the Complete state
    /// </summary>
    public class ObjectiveCompleteCondition : BaseMissionCondition, IMissionCondition
    {
        [Attributes.ExposeInEditor]
        [Attributes.DustFleetEditorDoc("The objective to activate")]
        [Attributes.MapsToParameter(0)]
        [Attributes.ValidationIsRequiredField]
        [Attributes.EditorFieldName("Objective")]
        public global::JALNERO.Data.DFScript.DFScriptController.ObjectiveData missionObjective;

        public ObjectiveCompleteCondition(Mission mission, global::JALNERO.Data.DFScript.DFScriptController.ConditionData missionConditionData) : base(mission, missionConditionData)
        {
        }

        public override void evaluate()
        {
            // The parameter value is the objective's ref name and keys the mission's objective
            // lookup; only Complete is ever set here, never Incomplete or Failed.
            if (mission.objectives[missionConditionData.parameterData.getValue("missionObjective")].getConditionCompletionState() == ConditionCompletionState.Complete)
            {
                setConditionCompletionState(ConditionCompletionState.Complete);
            }
        }

        private void missionConditionStateChangeEventHandler(object sender, Events.Args.MissionConditionArgs e)
        {
            // State changes of other conditions are ignored by comparing ref names.
            if (e.missionCondition.getRefName() == missionConditionData.parameterData.getValue("missionObjective"))
            {
                evaluate();
            }
        }

        public override void activate(bool withoutEvents = false)
        {
            onActivate(withoutEvents);
            Service<SupervisorService>.GetInstance().events.MissionConditionStateChange += missionConditionStateChangeEventHandler;
            // Without this call an objective already complete at activation would only be noticed
            // on its next state change.
            evaluate();
        }

        public override void deactivate()
        {
            onDeactivate();
            Service<SupervisorService>.GetInstance().events.MissionConditionStateChange -= missionConditionStateChangeEventHandler;
        }

        public override IList<GameState.Stock.ShipStock> getTargetShips()
        {
            return new List<GameState.Stock.ShipStock>();
        }
    }
}
