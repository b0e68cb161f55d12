/*
 * Keeps the deploy panel's list of the player's hyperspace ships in step with the game state.
 * updateList runs at start and on the supervisor's ship-leave, ship-destroyed and deploy-queue-add
 * events. It adds a button for each hyperspace ship that is not listed or queued, and marks for
 * removal any listed ship that has left hyperspace or been queued. It then recounts ships per type
 * so the remaining buttons can check deploy limits. Removals happen in the next Update, and
 * deployAll requests every listed ship at once.
 */
using JALNERO.Core;
using JALNERO.Core.Events;
using JALNERO.Core.Events.Args;
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Core.Supervisor;
using JALNERO.Data;
using JALNERO.Data.Localization;
using JALNERO.Database.Localization;
using JALNERO.UI.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using JALNERO.UI.Tactical.ShipList.Ship;
using JALNERO.Core.Tactical;

namespace JALNERO.UI.Tactical.ShipList
{
    class ShipDeployList : MonoBehaviour
    {

        /// <summary>
        /// Maps each listed ShipStock to its button. A queued ship or one that has left hyperspace
        /// stays here until Update removes it.
        /// </summary>
        public Dictionary<ShipStock, ShipButtonDeployable> listedShipsInHyperspace = new Dictionary<ShipStock, ShipButtonDeployable>();

        public GameObject shipListItemTemplate;

        public GameObject deployListPanel;
        public GameObject activeListPanel;
        public Match match;

        void Start()
        {
            Service<SupervisorService>.GetInstance().events.ShipLeave += updateList;
            Service<SupervisorService>.GetInstance().events.ShipDestroyed += updateList;
            Service<SupervisorService>.GetInstance().events.DeployQueueAddPost += updateList;
            // match must be set before the first updateList, which reads it to count active ships.
            match = Service<SupervisorService>.GetInstance().match;
            // This first call lists the ships already in hyperspace before any event has fired.
            updateList(this, new GameEventArgs() );
            // The template stays in the scene as the source for clones and is hidden once the
            // first buttons exist.
            shipListItemTemplate.SetActive(false);
        }

        void OnDestroy()
        {
            Service<SupervisorService>.GetInstance().events.ShipLeave -= updateList;
            Service<SupervisorService>.GetInstance().events.ShipDestroyed -= updateList;
            Service<SupervisorService>.GetInstance().events.DeployQueueAddPost -= updateList;
        }

        void Update() {
            // Removals are deferred to here because updateList finds them while enumerating
            // listedShipsInHyperspace, which cannot be changed during enumeration.
            for (int i = 0; i < toRemove.Count; i++) {
                UIController.removeButton(listedShipsInHyperspace[toRemove[i]].gameObject);
                listedShipsInHyperspace.Remove(toRemove[i]);
            }
            toRemove.Clear();
        }

        public void on() {
            deployListPanel.SetActive(true);
            activeListPanel.SetActive(false);
        }

        public void off() {
            deployListPanel.SetActive(false);
            activeListPanel.SetActive(true);
        }

        /// <summary>
        /// Fires one deploy request for each listed ship, then switches back to the active-ship
        /// panel.
        /// </summary>
        public void deployAll() {
            foreach(System.Collections.Generic.KeyValuePair<ShipStock, ShipButtonDeployable> kvp in listedShipsInHyperspace)
            {
                Service<SupervisorService>.GetInstance().events.FireDeployQueueAddRequest(kvp.Key);
            }
            off();
        }
        

        /// <summary>
        /// Per-type tally: the local faction's active ships plus the ships queued for this jump,
        /// with one key for every ShipData in ShipData.list.
        /// </summary>
        private Dictionary<ShipData, int> typeCounts;

        public void resetTypeCounts() {
            // The dictionary is built once with a zero for each ShipData; later calls zero the
            // existing entries and keep the same keys.
            if (typeCounts == null) {
                typeCounts = new Dictionary<ShipData, int>();
                foreach (KeyValuePair<string, ShipData> kvp in ShipData.list) {
                    typeCounts.Add(kvp.Value, 0);
                }
            }
            else {
                foreach (KeyValuePair<string, ShipData> kvp in ShipData.list) {
                    typeCounts[kvp.Value] = 0;
                }
            }
        }

        public List<ShipStock> toRemove = new List<ShipStock>();
        public void updateList(object sender, GameEventArgs e) {
            IList<ShipStock> shipsCanBeQueued = ShipStock.getStock(StockManager.hyperspacePlayerShips);
            for (int i = 0; i < shipsCanBeQueued.Count; i++) {

                // Queued ships are skipped so that a ship whose button is being removed is not
                // listed again.
                if (!listedShipsInHyperspace.ContainsKey(shipsCanBeQueued[i]) && !shipsCanBeQueued[i].jumpQueued ) {
                    ShipButtonDeployable shipButton = UIController.createFromTemplate<ShipButtonDeployable>(shipListItemTemplate, true, true);
                    Debug.Log(shipsCanBeQueued[i].getPrefabName());
                    Debug.Log(shipsCanBeQueued[i].getGameData<ShipData>());
                    shipButton.init(shipsCanBeQueued[i]);
                    listedShipsInHyperspace.Add(shipsCanBeQueued[i], shipButton);
                }
            }
            //And check to remove... if they are not in hyperspace anymore.
            foreach (KeyValuePair<ShipStock, ShipButtonDeployable> kvp in listedShipsInHyperspace) {
                if (!shipsCanBeQueued.Contains(kvp.Key) || kvp.Key.jumpQueued ) {
                    // The same ship can be found on several events before Update runs, so it is
                    // added to toRemove only once.
                    if (!toRemove.Contains(kvp.Key)) {
                        toRemove.Add(kvp.Key);
                    }
                }
            }

            List<ShipStock> activeOnStartOfMatch = match.state.getTacticalSystem().getAllActiveShips(match.state.factionStates.localPlayerFaction);

            resetTypeCounts();
            for (int i = 0; i < activeOnStartOfMatch.Count; i++) {
                // Example: two active ships of one type plus one queued ship of that type give a
                // count of 3 when the buttons check their limits.
                typeCounts[activeOnStartOfMatch[i].getGameData<ShipData>()]++;
            }
            //Now count the ones in QUeue because they will deploy in this jump.
            for (int i = 0; i < shipsCanBeQueued.Count; i++) {
                if (shipsCanBeQueued[i].jumpQueued) {
                    typeCounts[shipsCanBeQueued[i].getGameData<ShipData>()]++;
                }
            }

            foreach (KeyValuePair<ShipStock, ShipButtonDeployable> kvp in listedShipsInHyperspace) {
                //Just pass a dictionary to do the checks. The precount.
                if (!kvp.Key.jumpQueued) {
                    kvp.Value.updateDeployLimitUI(typeCounts);
                }
            }

        }

        /// <summary>
        /// Empty; all setup happens in Start.
        /// </summary>
        public void init()
        {
        }
    }
}
