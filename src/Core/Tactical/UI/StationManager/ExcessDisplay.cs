/*
 * Shows how many more ships of each type the local player has now than at battle start. Each type
 * gets one ExcessItem cloned from a hidden template, alongside the total ship count and a warning
 * symbol when the mission does not allow excess ships. Awake takes the starting counts once from
 * the battle report. updateItems recomputes current counts on enable and whenever a build-queue
 * change, ship destruction or capture event fires. Event subscriptions exist only while the
 * component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Linq;
using System.Collections.Generic;
using JALNERO.Core.Events.Args;
using JALNERO.UI;
using JALNERO.UI.CampaignManager;
using JALNERO.Core;
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Supervisor;
using JALNERO.Data;

namespace JALNERO.Core.Tactical.UI.StationManager {

    public class ExcessDisplay : MonoBehaviour {

        public ExcessItem excessItemTemplate;

        private BattleReport battleReport;
        private State state;

        /// <summary>
        /// Items are kept once created and reused on later updates; ExcessItem hides itself when
        /// its excess drops to 0 or below.
        /// </summary>
        private Dictionary<ShipData, ExcessItem> itemList = new Dictionary<ShipData, ExcessItem>();
        private Dictionary<ShipData, int> currentCountsByType;
        private Dictionary<ShipData, int> startingCountsByType;

        public GameObject warningSymbol;
        public TextMeshProUGUI shipCount;

        private ExcessItem newItem;

        public void Awake() {

            battleReport = Service<BattleReportService>.GetInstance().getBattleReport();
            state = Service<SupervisorService>.GetInstance().match.state;
            startingCountsByType = ShipStock.GetCountsByType(battleReport.startingShips[state.factionStates.localPlayerFaction]);
            // The template stays hidden; the visible rows are its clones.
            excessItemTemplate.gameObject.SetActive(false);
        }

        public void OnEnable() {

            updateItems();

            Service<SupervisorService>.GetInstance().events.BuildQueueChange += new System.EventHandler<GameEventArgs>(buildQueueChangeHandler);

            Service<SupervisorService>.GetInstance().events.ShipDestroyed += new System.EventHandler<GameEventArgs>(shipDestroyedHandler);
            Service<SupervisorService>.GetInstance().events.ShipCaptured += new System.EventHandler<GameEventArgs>(shipCapturedHandler);
        }
        public void OnDisable() {

            Service<SupervisorService>.GetInstance().events.BuildQueueChange -= new System.EventHandler<GameEventArgs>(buildQueueChangeHandler);

            Service<SupervisorService>.GetInstance().events.ShipDestroyed -= new System.EventHandler<GameEventArgs>(shipDestroyedHandler);
            Service<SupervisorService>.GetInstance().events.ShipCaptured -= new System.EventHandler<GameEventArgs>(shipCapturedHandler);
        }

        private void buildQueueChangeHandler(object sender, GameEventArgs e) {
            updateItems();
        }

        private void shipDestroyedHandler(object sender, GameEventArgs e) {
            updateItems();
        }
        private void shipCapturedHandler(object sender, GameEventArgs e) {
            updateItems();
        }

        public void updateItems() {

            // Temporary and mission-temporary ships are excluded before counting.
            currentCountsByType = ShipStock.GetCountsByType(state.getTacticalSystem().getAllShips(state.factionStates.localPlayerFaction).Where(x => !x.missionTemporary && !x.temporary).ToList());

            int excessCount;
            int excessShipCount = 0;
            int currentShipCount = 0;

            foreach (KeyValuePair<ShipData, int> pair in currentCountsByType) {
                // Fighters and any weight class ordered after them are skipped, so they count
                // neither as excess nor in shipCount.
                if (pair.Key.weightClass >= WeightClass.Fighter) {
                    continue;
                }
                // Every counted type needs an entry in the starting counts; starting with 2
                // frigates and now having 3 gives 1.
                excessCount = pair.Value - startingCountsByType[pair.Key];

                if (itemList.ContainsKey(pair.Key)) {
                    itemList[pair.Key].manualUpdate(excessCount);
                } else {
                    // A row is created only when a type first exceeds its starting count.
                    if (excessCount > 0) {
                        newItem = UIController.createFromTemplate<ExcessItem>(excessItemTemplate.gameObject);
                        newItem.init(pair.Key);
                        newItem.manualUpdate(excessCount);
                        itemList.Add(pair.Key, newItem);
                    }
                }

                // Counts types with excess, not ships; when allowExcessShips is set the warning
                // stays off.
                if (excessCount > 0 && !battleReport.mission.missionData.allowExcessShips) {
                    excessShipCount++;
                }
                if (warningSymbol.activeSelf != excessShipCount > 0) {
                    warningSymbol.SetActive(excessShipCount > 0);
                }

                currentShipCount += pair.Value;
            }

            shipCount.text = currentShipCount.ToString();
        }
    }
}
