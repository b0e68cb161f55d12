/*
 * Tracks a mission condition that completes once the location's active and hyperspace player ships
 * contain no non-station ship. Destroy and leave events re-evaluate only for ships of the faction
 * parameter, while captures always re-evaluate. evaluate sets only Complete and does nothing while
 * any non-station ship remains, so this class never sets the state back to Incomplete.
 */
using UnityEngine;
using static JALNERO.Data.GameState.StateData.TacticalStateData;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Supervisor;
using JALNERO.Core.GameState;
using JALNERO.Core;
using JALNERO.Core.Attributes;
using JALNERO.Data;
using System.Collections.Generic;
using JALNERO.Core.Events.Args;
using JALNERO.Data.DFScript;

namespace JALNERO.Core.DFScript.Missions.Conditions
{  
    public class HaveNoActiveShipsCondition : BaseMissionCondition, IMissionCondition
    {
        [ExposeInEditor, MapsToParameter(0)]
        public Faction faction;

        public HaveNoActiveShipsCondition(Mission mission, DFScriptController.ConditionData missionConditionData) : base(mission, missionConditionData)
        {
            if (missionConditionData != null)
            {
                // int.Parse throws when the faction parameter is not an integer; without condition
                // data the faction field keeps whatever the editor set.
                faction = mission.state.campaignPackage.factionData.getById(int.Parse(missionConditionData.parameterData.getValue("faction")));
            }
        }

        public override void evaluate()
        {
            // Player ships in hyperspace still block completion; stations alone never block it, so
            // a fleet reduced to stations completes.
            List<ShipStock> allShips = new List<ShipStock>(ShipStock.getStock(mission.location.activePlayerShips));
            allShips.AddRange(ShipStock.getStock(mission.location.hyperspacePlayerShips));
            int nonStationShips = 0;
            for (int i = 0; i < allShips.Count; i++)
            {
                if (!allShips[i].getGameData<ShipData>().isStation)
                {
                    nonStationShips++;
                }
            }
            if (nonStationShips == 0)
            {
                setConditionCompletionState(ConditionCompletionState.Complete);
            }
        }

        public override void factionEventHandler(object sender, GameEventArgs args)
        {
            bool shouldEvaluate = false;
            // The comparison is by factionId, so both the event ship's faction and this faction
            // field must be non-null.
            if (args.ops.databaseShip.shipStock.getFaction().factionId == faction.factionId)
            {
                shouldEvaluate = true;
            }
            if (shouldEvaluate)
            {
                evaluate();
            }
        }

        public void factionCaptureEventHandler(object sender, GameEventArgs args)
        {
            // No faction filter is applied here, so any capture leads to a fresh count.
            evaluate();
        }

        public override void activate(bool withoutEvents = false)
        {
            onActivate(withoutEvents);
            Service<SupervisorService>.GetInstance().events.ShipDestroyed += factionEventHandler;
            Service<SupervisorService>.GetInstance().events.ShipLeave += factionEventHandler;
            Service<SupervisorService>.GetInstance().events.ShipCaptured += factionCaptureEventHandler;
        }

        public override void deactivate()
        {
            onDeactivate();
            Service<SupervisorService>.GetInstance().events.ShipDestroyed -= factionEventHandler;
            Service<SupervisorService>.GetInstance().events.ShipLeave -= factionEventHandler;
            Service<SupervisorService>.GetInstance().events.ShipCaptured -= factionCaptureEventHandler;
        }

        public override IList<ShipStock> getTargetShips()
        {
            // Reports only active player ships as targets, although evaluate also counts those in
            // hyperspace.
            return ShipStock.getStock(mission.location.activePlayerShips);
        }
    }
}
