/*
 * Lists ship loadouts that can be built at the selected shipyard. updateList derives the
 * shipyard's weight classes, keeps ship types of those classes that the local player has unlocked,
 * and collects their loadouts. It then creates a button for each new loadout, refreshes the lock
 * state of existing ones, queues vanished ones for removal and restores a selection. Removal goes
 * through toRemove, which Update also flushes every frame. init must supply the game state before
 * updateList runs, and the ship selection change event refreshes every button's highlight.
 */
using System.Collections.Generic;
using JALNERO.Core;
using JALNERO.Core.Events.Args;
using JALNERO.Core.Supervisor;
using JALNERO.UI.CampaignManager.Shipyard.ShipyardList;
using JALNERO.UI.Common;
using JALNERO.UI.Interfaces;
using UnityEngine;

namespace JALNERO.UI.CampaignManager.Shipyard.ShipList {
    public class ShipyardShipList : MonoBehaviour {
        public GameObject shipListItemTemplate;
        /// <summary>
        /// listedShips and selectables hold the same buttons, and removeUnwanted removes from both
        /// so they stay in step.
        /// </summary>
        public Dictionary<Data.LoadoutData, ShipButtonLarge> listedShips = new Dictionary<Data.LoadoutData, ShipButtonLarge>();
        /// <summary>
        /// Loadouts waiting for their buttons to be removed; emptied by removeUnwanted.
        /// </summary>
        public List<Data.LoadoutData> toRemove = new List<Data.LoadoutData>();
        public ShipyardListController shipyardListController;
        public List<ISelectable> selectables = new List<ISelectable>();

        private Core.GameState.State state;

        private void Awake() {
            // The template stays hidden, and buttons are cloned from it.
            shipListItemTemplate.SetActive(false);
        }

        /// <summary>
        /// Must run before updateList, which reads tech, faction and loadouts from this state.
        /// </summary>
        public void init(Core.GameState.State state) {
            this.state = state;
        }

        private void Start() {
            Service<SupervisorService>.GetInstance().events.ShipyardShipSelectionChange += updateSelectedStates;
        }

        private void OnDestroy() {
            Service<SupervisorService>.GetInstance().events.ShipyardShipSelectionChange -= updateSelectedStates;
        }

        private void OnEnable() {
            
        }

        void Update() {
            removeUnwanted();
        }

        /// <summary>
        /// Has an event-handler signature, and rebuilds the list from the shipyard selected in
        /// shipyardListController.
        /// </summary>
        public void updateList(object sender, GameEventArgs e) {
            List<Data.BuildData> availableBuildData = shipyardListController.selectedShipyard.getBuildData(false);
            List<WeightClass> weightClasses = getWeightClasses(availableBuildData);
            List<Data.ShipData> availableShipData = new List<Data.ShipData>();
            foreach (KeyValuePair<string, Data.ShipData> pair in Data.ShipData.list) {
                // A ship type qualifies only if its weight class appears in the shipyard's build
                // data and the local player's faction has it unlocked.
                if (weightClasses.Contains(pair.Value.weightClass) && state.tech.isUnlocked(state.factionStates.localPlayerFaction, pair.Value)) {
                    availableShipData.Add(pair.Value);
                }
            }
            List<Data.LoadoutData> loadouts = new List<Data.LoadoutData>();
            for (int i = 0; i < availableShipData.Count; i++) {
                // Loadouts are gathered per qualifying ship type by its prefab name.
                loadouts.AddRange(state.loadoutManager.getLoadouts(availableShipData[i].getPrefabName()));
            }
            // loadouts loop 
            for (int i = 0; i < loadouts.Count; i++) {
                // create it if not in list we already have
                if (!listedShips.ContainsKey(loadouts[i])) {
                    // Each new button is registered in selectables for highlighting and in
                    // listedShips for lookup and removal.
                    ShipButtonLarge sb = UIController.createFromTemplate(shipListItemTemplate, true, true).GetComponent<ShipButtonLarge>();
                    selectables.Add(sb);
                    sb.init(loadouts[i], Service<ShipyardUIService>.GetInstance());
                    listedShips.Add(loadouts[i], sb);
                }
                // update it if in list
                else {
                    listedShips[loadouts[i]].updateLockedState();
                }
            }
            // Make a list of ships we no longer have and remove from the UI
            foreach (KeyValuePair<Data.LoadoutData, ShipButtonLarge> pair in listedShips) {
                // The Contains check keeps a key from being queued twice; a second copy would make
                // removeUnwanted index a key it had already removed.
                if (!loadouts.Contains(pair.Key) && !toRemove.Contains(pair.Key)) {
                    toRemove.Add(pair.Key);
                }
            }
            // Removal comes after the enumeration, because the dictionary cannot change while it
            // is being enumerated.
            removeUnwanted();

            // If the previously selected design is still listed, it is selected again. Otherwise
            // the last entry the dictionary enumerates is selected. An empty list leaves the
            // selection untouched.
            Data.LoadoutData selectedDesign = Service<ShipyardUIService>.GetInstance().getSelectedDesign();
            bool selectedDesignStillExists = false;
            Data.LoadoutData lastEntry = null;
            foreach (KeyValuePair<Data.LoadoutData, ShipButtonLarge> pair in listedShips) {
                lastEntry = pair.Key;
                if (pair.Key == selectedDesign) {
                    Service<ShipyardUIService>.GetInstance().selectShip(selectedDesign);
                    selectedDesignStillExists = true;
                }
            }
            if (!selectedDesignStillExists && lastEntry != null) {
                Service<ShipyardUIService>.GetInstance().selectShip(lastEntry);
            }
        }

        private void removeUnwanted() {
            // Remove the things we no longer have
            for (int i = 0; i < toRemove.Count; i++) {
                // Every queued key must still be in listedShips, or the indexer throws.
                ShipButtonLarge sb = listedShips[toRemove[i]];
                UIController.removeButton(listedShips[toRemove[i]].gameObject);
                selectables.Remove(sb);
                listedShips.Remove(toRemove[i]);
            }
            // Clearing the queue makes the per-frame call from Update do nothing until new keys
            // are queued.
            toRemove.Clear();
        }

        /// <summary>
        /// On a ship selection change, every listed button recomputes its highlight.
        /// </summary>
        private void updateSelectedStates(object sender, GameEventArgs e) {
            for (int i = 0; i < selectables.Count; i++) {
                selectables[i].updateHighlightState();
            }
        }

        /// <summary>
        /// Collects the distinct weight classes in first-seen order; for example, build data with
        /// classes A, B, A gives [A, B].
        /// </summary>
        public List<WeightClass> getWeightClasses(List<Data.BuildData> bdList) {
            List<WeightClass> wcl = new List<WeightClass>();
            for (int i = 0; i < bdList.Count; i++) {
                if (!wcl.Contains(bdList[i].weightClass)) {
                    wcl.Add(bdList[i].weightClass);
                }
            }
            return wcl;
        }
    }
}
