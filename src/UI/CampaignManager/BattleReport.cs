/*
 * Records which ships each faction had, lost, kept and scrapped in one battle, and who won. The
 * constructor seeds every per-faction table with the local player's faction and files each ship at
 * the location as a starting ship. During combat, addDestroyedShip, addSurvivingShip and
 * addSwitchedStartingShip update those tables. finalise then sweeps up the survivors, fills
 * winners and losers from the mission state and, unless the mission allows excess ships, scraps
 * surplus survivors. importStartingShips and exportStartingShips convert the starting ships to
 * reference names and back.
 */
using System.Collections.Generic;
using System.Linq;
using JALNERO.Core;
using JALNERO.Core.Common.ItemDrops;
using JALNERO.Core.DFScript;
using JALNERO.Core.DFScript.Missions;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Starmap;
using JALNERO.Core.Supervisor;
using JALNERO.Data;
using UnityEngine;

namespace JALNERO.UI.CampaignManager
{
    /**
     * Data store for information about what happened during an arc of tactical combat.
     */
    public class BattleReport
    {
        /** Full list of ships lost, per faction, in the battle */
        public Dictionary<Faction, List<ShipStock>> lostShips;

        /** Full list of surviving ships, per faction, in the battle */
        public Dictionary<Faction, List<ShipStock>> survivingShips;

        /** Full list of starting ships, per faction, in the battle */
        public Dictionary<Faction, List<ShipStock>> startingShips;

        /** Full list of scrapped ships, per faction, in the battle */
        public Dictionary<Faction, List<ShipStock>> scrappedShips;

        /** List of enemy ships lost by the player */
        public List<ShipStock> lostEnemyShips;

        /** A list of enemy ships that survived */
        public List<ShipStock> survivingEnemyShips;

        /** A reference to the winner */
        public List<Faction> winners;

        /**
         * Unlike the winners list the loser list will be populated even when the
         * player won and vice versa.
         */
        public List<Faction> losers;

        /** Objective instance for the mission this battle played out */
        public Mission mission;

        /** Starsystem where the battle took place */
        public StarSystem location;

        /** Collects all item drops that will be assigned if player won */
        public DropLogger dropLogger;

        /** Set when the pattle is auto-resolved instead of really played */
        public bool autoBattle;

        /// <summary>
        /// Set when a station is destroyed or scrapped; read through StationWasDestroyed.
        /// </summary>
        private bool stationWasDestroyed = false;
        /// <summary>
        /// Match taken from the supervisor service at construction. Its faction states decide who
        /// counts as the local player and who counts as an enemy.
        /// </summary>
        private Match match;

        public BattleReport(StarSystem location, Mission mission) {
            this.match = Service<SupervisorService>.GetInstance().match;
            this.location = location;
            this.mission = mission;
            this.lostShips = new Dictionary<Faction, List<ShipStock>>();
            this.survivingShips = new Dictionary<Faction, List<ShipStock>>();
            this.scrappedShips = new Dictionary<Faction, List<ShipStock>>();
            this.lostEnemyShips = new List<ShipStock>();
            this.survivingEnemyShips = new List<ShipStock>();
            this.winners = new List<Faction>();
            this.losers = new List<Faction>();
            this.dropLogger = new DropLogger();

            // Seeding the local player's faction means code that reads the player's lists finds an
            // entry even when the player lost, scrapped or kept nothing.
            this.lostShips.Add(this.match.state.factionStates.localPlayerFaction, new List<ShipStock>());
            this.survivingShips.Add(this.match.state.factionStates.localPlayerFaction, new List<ShipStock>());
            this.scrappedShips.Add(this.match.state.factionStates.localPlayerFaction, new List<ShipStock>());

            // Every ship at the location is filed under its current faction. Factions other than
            // the player's get their lists on demand in addStartingShip.
            List<ShipStock> startingShipsAll = location.getAllShips(null, true);
            this.startingShips = new Dictionary<Faction, List<ShipStock>>();
            this.startingShips.Add(this.match.state.factionStates.localPlayerFaction, new List<ShipStock>());

            for (int id = 0; id < startingShipsAll.Count; id++) {
                this.addStartingShip(startingShipsAll[id]);
            }
        }

        public void addStartingShip(ShipStock ship) {
            if (!this.startingShips.ContainsKey(ship.getFaction())) {
                this.startingShips.Add(ship.getFaction(), new List<ShipStock>());
            }

            this.startingShips[ship.getFaction()].Add(ship);
        }

        /// <summary>
        /// The key check comes first because indexing a faction that is missing would throw.
        /// </summary>
        public bool isDestroyed(ShipStock ship) {
            return this.lostShips.ContainsKey(ship.getFaction()) && this.lostShips[ship.getFaction()].Contains(ship);
        }

        /// <summary>
        /// Temporary ships are ignored. A ship is stored at most once in its faction list and once
        /// in lostEnemyShips, so repeated reports of the same loss change nothing. The station
        /// check finds the ShipData by prefab name.
        /// </summary>
        public void addDestroyedShip(ShipStock ship) {
            if (!ship.temporary) {
                if (!this.lostShips.ContainsKey(ship.getFaction())) {
                    this.lostShips.Add(ship.getFaction(), new List<ShipStock>());
                }

                if (!this.lostShips[ship.getFaction()].Contains(ship)) {
                    this.lostShips[ship.getFaction()].Add(ship);
                }

                if (this.match.state.factionStates.localPlayerFaction.hasEnemy(ship.getFaction().factionId) && !this.lostEnemyShips.Contains(ship)) {
                    this.lostEnemyShips.Add(ship);
                }

                if (GameDataGlobal.find<ShipData>(ship.getPrefabName()).isStation) {
                    this.stationWasDestroyed = true;
                }
            }
        }

        /// <summary>
        /// Temporary ships are ignored. Scrapping a station also sets the station flag.
        /// </summary>
        public void addScrappedShip(ShipStock ship) {
            if (!ship.temporary) {
                if (!this.scrappedShips.ContainsKey(ship.getFaction())) {
                    this.scrappedShips.Add(ship.getFaction(), new List<ShipStock>());
                }

                this.scrappedShips[ship.getFaction()].Add(ship);

                if (GameDataGlobal.find<ShipData>(ship.getPrefabName()).isStation) {
                    this.stationWasDestroyed = true;
                }
            }
        }

        /// <summary>
        /// Follows the same rules as addDestroyedShip: temporary ships are skipped, duplicates are
        /// ignored, and enemies of the local player also go to survivingEnemyShips.
        /// </summary>
        public void addSurvivingShip(ShipStock ship) {
            if (!ship.temporary) {
                if (!this.survivingShips.ContainsKey(ship.getFaction())) {
                    this.survivingShips.Add(ship.getFaction(), new List<ShipStock>());
                }

                if (!this.survivingShips[ship.getFaction()].Contains(ship)) {
                    this.survivingShips[ship.getFaction()].Add(ship);
                }

                if (this.match.state.factionStates.localPlayerFaction.hasEnemy(ship.getFaction().factionId) && !this.survivingEnemyShips.Contains(ship)) {
                    this.survivingEnemyShips.Add(ship);
                }
            }
        }

        public bool StationWasDestroyed() {
            return this.stationWasDestroyed;
        }

        /// <summary>
        /// Survivors must be gathered first, because the winner and loser checks and
        /// WorkOutScrappage read survivingShips. Ships already flagged as destroyed are skipped.
        /// </summary>
        public void finalise() {
            var hyperspaceShips = ShipStock.getStock(this.location.hyperspaceShips);
            var activeShips = ShipStock.getStock(this.location.activeShips);

            for (int id = 0; id < hyperspaceShips.Count; id++) {
                if (!hyperspaceShips[id].isDestroyed()) {
                    this.addSurvivingShip(hyperspaceShips[id]);
                }
            }

            for (int id = 0; id < activeShips.Count; id++) {
                if (!activeShips[id].isDestroyed()) {
                    this.addSurvivingShip(activeShips[id]);
                }
            }

            Debug.Log(this.mission.missionData.displayName);

            // An enemy faction is listed as a winner or loser only when it has an entry in
            // lostShips or survivingShips; the local player's faction goes on the other side.
            // Ships scrapped later do not change these lists.
            if (this.mission.missionState == ConditionCompletionState.Complete) {
                Debug.Log("YOU WON");
                List<Faction> tempE = this.match.state.factionStates.factionDataCollection.getEnemies(this.match.state.factionStates.localPlayerFaction);

                for (int id = 0; id < tempE.Count; id++) {
                    if (this.lostShips.ContainsKey(tempE[id]) || this.survivingShips.ContainsKey(tempE[id])) {
                        this.losers.Add(tempE[id]);
                        Debug.Log("ADDING LOSER: " + tempE[id].name);
                    }
                }

                this.winners.Add(this.match.state.factionStates.localPlayerFaction);
            }
            else {
                List<Faction> tempE = this.match.state.factionStates.factionDataCollection.getEnemies(this.match.state.factionStates.localPlayerFaction);

                for (int id = 0; id < tempE.Count; id++) {
                    if (this.lostShips.ContainsKey(tempE[id]) || this.survivingShips.ContainsKey(tempE[id])) {
                        this.winners.Add(tempE[id]);
                    }
                }

                this.losers.Add(this.match.state.factionStates.localPlayerFaction);
            }

            if (!this.mission.missionData.allowExcessShips) {
                this.WorkOutScrappage();
            }
        }

        /**
         * Sometimes the player can "cheat the system" by using an advantageous starting position to avoid thye
         * mission failing
         *
         * This method scraps teh excess ships so at the end of the battle the player should have the prescribed
         * number ships.
         */
        private void WorkOutScrappage() {
            // Both counters are keyed by every ShipData in ShipData.list and are reused across
            // factions, zeroed at the top of each pass. A ship whose ShipData is missing from that
            // list would make the increment throw.
            var countShips = this.getShipDataDictionary();
            var countSurvivingShips = this.getShipDataDictionary();

            foreach (Faction faction in this.match.state.factionStates.factionDataCollection.factions) {
                countShips = this.getShipDataDictionary(countShips);
                countSurvivingShips = this.getShipDataDictionary(countSurvivingShips);

                // Only factions that had starting ships are checked. The getFaction test skips
                // ships filed under this faction whose faction has since changed, and
                // mission-temporary ships are neither counted nor scrapped.
                if (this.startingShips.ContainsKey(faction)) {
                    for (int id = 0; id < this.startingShips[faction].Count; id++) {
                        if (this.startingShips[faction][id].getFaction() == faction && !this.startingShips[faction][id].missionTemporary) {
                            countShips[this.startingShips[faction][id].getGameData<ShipData>()]++;
                        }
                    }

                    if (this.survivingShips.ContainsKey(faction)) {
                        for (int id = 0; id < this.survivingShips[faction].Count; id++) {
                            if (this.survivingShips[faction][id].getFaction() == faction && !this.survivingShips[faction][id].missionTemporary) {
                                countSurvivingShips[this.survivingShips[faction][id].getGameData<ShipData>()]++;
                            }
                        }
                    }

                    // For each ship type where survivors outnumber starters, the excess is
                    // scrapped, lowest XP first. Example: two frigates started and three survive,
                    // so toRemove is 1, and the frigate with the least XP is destroyed, logged as
                    // scrapped and dropped from survivingShips. A surviving count above zero means
                    // the faction has a survivingShips entry, so that lookup finds a list.
                    foreach (KeyValuePair<ShipData, int> pair in countShips) {
                        if (pair.Value < countSurvivingShips[pair.Key]) {
                            // ToList copies the candidates, so removing ships from survivingShips
                            // inside the loop does not disturb this list. The Count check stops
                            // early if the candidates run out.
                            var candidates = this.survivingShips[faction].Where(x => x.getGameData<ShipData>() == pair.Key && !x.missionTemporary).OrderBy(x => x.getXp()).ToList();
                            int toRemove = countSurvivingShips[pair.Key] - pair.Value;
                            Debug.Log("CULLING: " + toRemove.ToString());

                            for (int id = 0; id < toRemove; id++) {
                                if (candidates.Count > 0) {
                                    var ship = candidates[0];
                                    candidates.RemoveAt(0);
                                    ship.destroy();
                                    this.addScrappedShip(ship);
                                    this.survivingShips[faction].Remove(ship);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Passing a dictionary zeroes its ShipData entries in place and returns the same instance.
        /// Passing none builds a new dictionary with a zero for each ShipData.
        /// </summary>
        private Dictionary<ShipData, int> getShipDataDictionary(Dictionary<ShipData, int> existingToClear = null) {
            Dictionary<ShipData, int> final;

            if (existingToClear != null) {
                final = existingToClear;

                foreach (var item in ShipData.list) {
                    final[item.Value] = 0;
                }
            }
            else {
                final = new Dictionary<ShipData, int>();

                foreach (var item in ShipData.list) {
                    final.Add(item.Value, 0);
                }
            }

            return final;
        }

        /// <summary>
        /// Moves a ship that changed sides: it is removed from whichever faction list holds it and
        /// appended under its current faction. The new key is added only after the foreach, because
        /// adding to the dictionary while enumerating it would throw; editing the inner lists does
        /// not.
        /// </summary>
        internal void addSwitchedStartingShip(ShipStock capturedShip) {
            if (!capturedShip.temporary) {
                foreach (KeyValuePair<Faction, List<ShipStock>> pair in this.startingShips) {
                    if (pair.Value.Contains(capturedShip)) {
                        pair.Value.Remove(capturedShip);
                    }
                }

                if (!this.startingShips.ContainsKey(capturedShip.getFaction())) {
                    this.startingShips.Add(capturedShip.getFaction(), new List<ShipStock>());
                }

                this.startingShips[capturedShip.getFaction()].Add(capturedShip);
            }
        }

        /// <summary>
        /// An empty list keeps the starting ships built by the constructor. Otherwise the table is
        /// rebuilt from reference names and grouped by each ship's current faction. Names that no
        /// longer resolve are dropped.
        /// </summary>
        public void importStartingShips(List<string> ships) {
            if (ships.Count != 0) {
                this.startingShips.Clear();
                this.startingShips.Add(this.match.state.factionStates.localPlayerFaction, new List<ShipStock>());

                for (int id = 0; id < ships.Count; id++) {
                    var ship = ShipStock.findByRefName(ships[id]);

                    if (ship != null) {
                        this.addStartingShip(ship);
                    }
                }
            }
        }

        /// <summary>
        /// Flattens all factions into one list of reference names, the form importStartingShips
        /// reads back. The faction grouping is not stored.
        /// </summary>
        public List<string> exportStartingShips() {
            var names = new List<string>();

            foreach (KeyValuePair<Faction, List<ShipStock>> pair in this.startingShips) {
                for (int id = 0; id < pair.Value.Count; id++) {
                    names.Add(pair.Value[id].refName);
                }
            }

            return names;
        }
    }
}
