/*
 * Accumulates ore dropped for one faction and completes once the running total reaches the
 * required amount. The constructor reads the required amount and faction from the parameters,
 * falling back to 0 and to the local player's faction; activate subscribes to OreDrop and
 * deactivate removes that handler. Each matching drop adds to the total, raises a progress-change
 * event and re-evaluates.
 */
using System.Collections.Generic;
using UnityEngine;
using JALNERO.Data;
using JALNERO.Core.Supervisor;

namespace JALNERO.Core.DFScript.Missions.Conditions
{
    /// <summary>
    /// Condition which checks if gathered Ore amount is equal or more than the required amount
    /// </summary>
    public class MineAmountCondition : BaseMissionCondition, IMissionCondition
    {
        [Attributes.ExposeInEditor]
        [Attributes.MapsToParameter(0)]
        public float amountRequired;

        [Attributes.ExposeInEditor]
        [Attributes.MapsToParameter(1)]
        [Attributes.ValidationIsRequiredField]
        public Faction forFaction;


        /// <summary>
        /// Parsed as an int, so a value int.TryParse rejects, such as a decimal, becomes 0 and the
        /// first matching drop completes the condition.
        /// </summary>
        private int test_amountRequired;
        /// <summary>
        /// Nothing resets this in activate or deactivate, so ore gathered before a deactivation
        /// still counts after reactivation.
        /// </summary>
        private int test_amountGathered;
        private Faction test_factionRequired;

        public MineAmountCondition(Mission mission, global::JALNERO.Data.DFScript.DFScriptController.ConditionData missionConditionData)
            : base(mission, missionConditionData)
        {
            if (missionConditionData != null)
            {
                if (!int.TryParse(missionConditionData.parameterData.getValue("amountRequired"), out test_amountRequired))
                {
                    test_amountRequired = 0;
                }

                int desiredFactionId = 0;
                if (!int.TryParse(missionConditionData.parameterData.getValue("forFaction"), out desiredFactionId))
                {
                    // A missing or non-numeric faction parameter falls back to the local player's
                    // faction id.
                    desiredFactionId = mission.state.factionStates.localPlayerFaction.factionId;
                }
                test_factionRequired = mission.state.campaignPackage.factionData.getById(desiredFactionId);
            }
        }

        public override void evaluate()
        {
            // Only ever moves to Complete; it is never reverted here, and evaluate runs only after
            // a matching drop.
            if (test_amountGathered >= test_amountRequired)
            {
                setConditionCompletionState(ConditionCompletionState.Complete);
            }
        }


        public override void activate(bool withoutEvents = false)
        {
            onActivate(withoutEvents);

            Service<SupervisorService>.GetInstance().events.OreDrop += oreDropHandler;
        }

        public override void deactivate()
        {
            onDeactivate();
            Service<SupervisorService>.GetInstance().events.OreDrop -= oreDropHandler;
        }

        private void oreDropHandler(object sender, Events.Args.GameEventArgsOreDrop e)
        {
            // Drops for other factions are ignored and raise no progress event.
            if (e.faction == test_factionRequired)
            {
                test_amountGathered += e.amount;
                // Progress is announced before evaluate, so listeners see the new total, such as
                // "(40 / 100)", even on the drop that completes the condition.
                Service<SupervisorService>.GetInstance().events.FireMissionConditionProgressChange(this);
                evaluate();
            }
        }

        /// <summary>
        /// get progress text of the condition
        /// </summary>
        /// <returns>amount gathered by the desired faction against the amount required</returns>
        public override string getProgressText()
        {
            return "(" + test_amountGathered + " / " + test_amountRequired + ")";
        }

        public override IList<GameState.Stock.ShipStock> getTargetShips()
        {
            return new List<GameState.Stock.ShipStock>();
        }
    }
}
