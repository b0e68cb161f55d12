/*
 * Runs the campaign's end-of-turn processing as a coroutine started by the supervisor's Turn
 * event. The coroutine increments the turn and resets moves. It refreshes location effects,
 * advances shipyard builds, pays income and applies upkeep, extracts resources, repairs ships at
 * stations, flags fleets to move, and waits for the strategic AI. It then ticks ship generators
 * and the command scheduler, raises the threat, and fires TurnProcessingComplete. Most steps are
 * followed by yield return null, so the work is spread over many frames, and each step's elapsed
 * real time is logged. The event subscriptions made in Start are removed in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Starmap;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Events.Args;
using JALNERO.Core.Campaign.Notifications;

using JALNERO.UI.CampaignManager;

namespace JALNERO.Core.Campaign
{
    public class StateController : MonoBehaviour
    {
        private GameState.State state;
        private FactionStates factionStates;

        /// <summary>
        /// The state and faction states are cached here, and the turn coroutine reads them.
        /// </summary>
        void Start()
        {
            Service<SupervisorService>.GetInstance().events.Turn += turnHandler;
            Service<SupervisorService>.GetInstance().events.TurnProcessingComplete += turnIncrementHandler;

            state = Service<SupervisorService>.GetInstance().match.state;
            factionStates = state.factionStates;
        }

        void OnDestroy()
        {
            Service<SupervisorService>.GetInstance().events.Turn -= turnHandler;
            Service<SupervisorService>.GetInstance().events.TurnProcessingComplete -= turnIncrementHandler;
        }

        private void turnHandler(object sender, GameEventArgs e)
        {
            // Each Turn event starts a new coroutine; nothing here stops a second one from
            // starting while one is already running.
            StartCoroutine(turnProcessor());
        }

        private void turnIncrementHandler(object sender, GameEventArgs e)
        {

        }

        /// <summary>
        /// Resets the move counter in the match's turn state to zero at the start of every turn.
        /// </summary>
        void resetTurnState()
        {
            Service<SupervisorService>.GetInstance().match.state.turnState.movesMade = 0;
        }

        /// <summary>
        /// A fleet with a path is marked to unlock its next path node and set to Hyperspace. A
        /// fleet without a path is set Active, unless it belongs to the local player or the world
        /// faction; those fleets keep their status.
        /// </summary>
        public void flagFleetsForTurnUpdate()
        {
            StarMap starMap = Service<SupervisorService>.GetInstance().match.state.starMap;

            for (int i = 0; i < starMap.starSystems.Count; i++)
            {
                for (int j = 0; j < starMap.starSystems[i].fleets.Count; j++)
                {
                    if (starMap.starSystems[i].fleets[j].getPath() != null)
                    {
                        starMap.starSystems[i].fleets[j].unlockNextPathNode = true;
                        starMap.starSystems[i].fleets[j].setStatus(StockItemStatus.Hyperspace);
                    }
                    else if (starMap.starSystems[i].fleets[j].getFaction() != state.factionStates.localPlayerFaction
                    && starMap.starSystems[i].fleets[j].faction != state.factionStates.worldFaction)
                    {
                        starMap.starSystems[i].fleets[j].setStatus(StockItemStatus.Active);
                    }
                }
            }
        }

        IEnumerator turnProcessor()
        {
            // Holds the start time of the current step; it is reset after each step's log line so
            // every logged value covers one step only.
            float elapsedTime = Time.realtimeSinceStartup;

            // The turn number goes up first, so everything later in this turn, including new
            // notifications, sees the new turn.
            Service<SupervisorService>.GetInstance().match.state.turn++;
            resetTurnState();
            Debug.Log("Reset turn state: " + (Time.realtimeSinceStartup - elapsedTime).ToString());
            elapsedTime = Time.realtimeSinceStartup;
            // Each bare yield return null resumes the coroutine on the next frame.
            yield return null;

            factionStates.updateLocationEffectsCache();
            Debug.Log("Update location effects cache: " + (Time.realtimeSinceStartup - elapsedTime).ToString());
            elapsedTime = Time.realtimeSinceStartup;
            yield return null;

            List<JALNERO.Core.GameState.Stock.Interfaces.IShipyard> shipyards = state.campaignPackage.factionData.getShipyards(state.starMap.starSystems, null, true);
            Debug.Log("Get shipyards: " + (Time.realtimeSinceStartup - elapsedTime).ToString());
            elapsedTime = Time.realtimeSinceStartup;
            yield return null;

            // Keyed by faction and then by system, keeping only the first built ship per system.
            // Each local-player ship gets its own notification, but at most one new-ship starmap
            // event fires per system.
            Dictionary<JALNERO.Data.Faction, Dictionary<StarSystem, ShipStock>> builtShips = new Dictionary<JALNERO.Data.Faction, Dictionary<StarSystem, ShipStock>>();
            for (int i = 0; i < shipyards.Count; i++)
            {
                ShipStock builtShip = shipyards[i].updateBuildOrder();
                
                if (builtShip != null && builtShip.getFaction() == state.factionStates.localPlayerFaction)
                {
                    new Notification(builtShip.getFaction(), builtShip.getLocation(), JALNERO.Core.Campaign.Notifications.NotificationController.NotificationType.ShipBuilt, state, null, builtShip);

                    if (!builtShips.ContainsKey(builtShip.getFaction())) 
                        builtShips.Add(builtShip.getFaction(), new Dictionary<StarSystem, ShipStock>());

                    if (!builtShips[builtShip.getFaction()].ContainsKey(builtShip.getLocation()))
                        builtShips[builtShip.getFaction()].Add(builtShip.getLocation(), builtShip);

                }

                // Every shipyard owned by an enemy of the local player adds 200 funds to its owner
                // each turn, so a faction with two such yards gains 400.
                if (factionStates.factionDataCollection.getEnemies(factionStates.localPlayerFaction).Contains(shipyards[i].getFaction()))
                    factionStates.addToFunds(shipyards[i].getFaction().factionId, 200);
            }
            foreach (KeyValuePair<JALNERO.Data.Faction, Dictionary<StarSystem, ShipStock>> kvp in builtShips) 
                foreach (KeyValuePair<JALNERO.Core.Starmap.StarSystem, JALNERO.Core.GameState.Stock.ShipStock> kvp2 in kvp.Value) 
                    Service<SupervisorService>.GetInstance().events.FireStarmapNewShip(kvp2.Value);

            Debug.Log("Update shipyards: " + (Time.realtimeSinceStartup - elapsedTime).ToString());
            elapsedTime = Time.realtimeSinceStartup;
            yield return null;

            List<JALNERO.Data.Faction> activeFactions = factionStates.factionDataCollection.getActiveFactions();
            for (int i = 0; i < activeFactions.Count; i++) {
                // Non-AI factions pay upkeep out of income, while AI factions do not: income 500
                // with upkeep 120 gives +380 for a player and +500 for an AI. Research is reduced
                // by protomatter upkeep in the same way, and protomatter gets its income only.
                // Each faction takes three frames for this.
                factionStates.addToFunds(activeFactions[i].factionId, factionStates.getIncomingResources(activeFactions[i]).total + (activeFactions[i].isAi ? 0 : (0 - factionStates.getUpkeepResourceCost(activeFactions[i]).total)));
                yield return null;
                factionStates.addToResearch(activeFactions[i].factionId, factionStates.getIncomingResearch(activeFactions[i]) + (activeFactions[i].isAi ? 0 : (0 - factionStates.getUpkeepProtomatterCost(activeFactions[i]))));
                yield return null;
                factionStates.addToProtomatter(activeFactions[i].factionId, factionStates.getIncomingProtomatter(activeFactions[i]));
                yield return null;
            }
            Debug.Log("Update incomings/outgoings: " + (Time.realtimeSinceStartup - elapsedTime).ToString());
            elapsedTime = Time.realtimeSinceStartup;
            yield return null;

            for (int i = 0; i < activeFactions.Count; i++)
            {
                // Resource extraction runs after income for all factions, one faction per frame.
                factionStates.ExtractResources(activeFactions[i]);
                yield return null;
            }
            Debug.Log("Update resource extract: " + (Time.realtimeSinceStartup - elapsedTime).ToString());
            elapsedTime = Time.realtimeSinceStartup;
            yield return null;

            // Yielding the IEnumerator runs repairShipsAtStations as a nested coroutine, and this
            // one waits until it has finished.
            yield return repairShipsAtStations();
            Debug.Log("Repairs: " + (Time.realtimeSinceStartup - elapsedTime).ToString());
            elapsedTime = Time.realtimeSinceStartup;
            yield return null;

            // Fleets are flagged after repairs and before the strategic AI solves.
            flagFleetsForTurnUpdate();
            Debug.Log("Flag fleets for turn update: " + (Time.realtimeSinceStartup - elapsedTime).ToString());
            elapsedTime = Time.realtimeSinceStartup;
            yield return null;

			// Waits until the strategic AI has solved for all of its factions before moving on.
			yield return Service<SupervisorService>.GetInstance().match.strategicAI.solveAll();
            Debug.Log("Strategic AI solve: " + (Time.realtimeSinceStartup - elapsedTime).ToString());
            elapsedTime = Time.realtimeSinceStartup;
            yield return null;

            // Ship generators, the command scheduler, the threat change and the completion event
            // all run in the same frame with no yields between them.
            for (int i = 0; i < state.starMap.starSystems.Count; i++)
                if (state.starMap.starSystems[i].shipGenerator != null)
                    state.starMap.starSystems[i].shipGenerator.update();
            Debug.Log("Update ship generators: " + (Time.realtimeSinceStartup - elapsedTime).ToString());
            elapsedTime = Time.realtimeSinceStartup;

            state.campaign.commandScheduler.update();
            Debug.Log("Update command queue: " + (Time.realtimeSinceStartup - elapsedTime).ToString());
            elapsedTime = Time.realtimeSinceStartup;

            // The threat goes up by 1 each turn only when the campaign data enables the threat
            // meter.
            if (state.campaignPackage.campaignData.threatMeter) {
                state.campaign.changeThreatLevel(1);
                Debug.Log("Change threat level: " + (Time.realtimeSinceStartup - elapsedTime).ToString());
                elapsedTime = Time.realtimeSinceStartup;
            }

            // TurnProcessingComplete marks the end of the turn's processing.
            Service<SupervisorService>.GetInstance().events.FireTurnProcessingComplete();
        }

        private void updateLocationShipyardFactions()
        {
            List<JALNERO.Core.GameState.Stock.Interfaces.IShipyard> shipyards = state.campaignPackage.factionData.getShipyards(state.starMap.starSystems);
            for (int i = 0; i < shipyards.Count; i++)
            {
                if (shipyards[i] is JALNERO.Core.GameState.Stock.Shipyards.LocationShipyard)
                {
                    ((JALNERO.Core.GameState.Stock.Shipyards.LocationShipyard)shipyards[i]).updateFaction();
                }
            }
        }

        /// <summary>
        /// Time budget in seconds that repairShipsAtStations may spend before it yields to the next
        /// frame.
        /// </summary>
        private float maxFrameWait = 0.014f;
        /// <summary>
        /// Every station repairs all ships of its own faction in its system at its strategic
        /// effect's repair rate. A ship in a system with two such stations is repaired twice. The
        /// loop yields only after a station finishes past the budget: with the timer at 1.000 and a
        /// station done at 1.020, the coroutine yields and the timer restarts.
        /// </summary>
        public IEnumerator repairShipsAtStations()
        {
            List<ShipStock> stations = state.campaignPackage.factionData.getStations(state.starMap.starSystems);
            float timer = Time.realtimeSinceStartup;

            for (int i = 0; i < stations.Count; i++)
            {
                JALNERO.Data.StrategicEffect strat = stations[i].getStrategicEffects();
                List<ShipStock> allies = stations[i].getLocation().getAllShips(stations[i].getFaction());
                for (int j = 0; j < allies.Count; j++)
                {
                    allies[j].doRepairs(strat.shipRepairRate);
                }

                if (Time.realtimeSinceStartup > timer + maxFrameWait)
                {
                    yield return null;
                    timer = Time.realtimeSinceStartup;
                }
            }
        }
    }
}
