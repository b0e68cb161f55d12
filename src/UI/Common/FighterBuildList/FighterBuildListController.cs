/*
 * Lists the fighter designs a carrier slot can build and passes the chosen one to the hangar build
 * controller. init rebuilds the list from every ship design that is unlocked for the local player
 * and is of the Fighter class, then enables each build button according to the carrier faction's
 * funds. FundsChange events refresh those buttons while the list is alive; choosing a fighter
 * hands it on and hides the list.
 */
using System.Collections.Generic;
using JALNERO.Core;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Supervisor;
using JALNERO.Data;
using JALNERO.UI.Common.ItemView;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.Common.FighterBuildList {
    public class FighterBuildListController : MonoBehaviour {
        public FighterBuildListItem fighterBuildListItemTemplate;
        private List<FighterBuildListItem> fighterBuildListItems;
        
        /// <summary>
        /// Must be set through init before funds events arrive, because the handler reads the
        /// carrier through it.
        /// </summary>
        public IHangerItemBuildController hangarItemBuildController;
        
        public GameObject noFighters;
        
        void Start() {
            SupervisorService.GetInstance().events.FundsChange += updateButtonFundsHandler;
        }

        private void OnDestroy() {
            SupervisorService.GetInstance().events.FundsChange -= updateButtonFundsHandler;
        }

        /// <summary>
        /// Funds changes of other factions are ignored; only the carrier's own faction refreshes
        /// the buttons.
        /// </summary>
        private void updateButtonFundsHandler(object sender, JALNERO.Core.Events.Args.GameEventArgs e) {
            if (e.faction == hangarItemBuildController.getCarrier().getFaction()) {
                updateButtonFunds(e.faction);
            }
        }

        /// <summary>
        /// A button is enabled when the cost is at most the funds: with funds of 300, a 300 cost is
        /// buildable and a 301 cost is not. Before the first init the list is null and nothing
        /// happens.
        /// </summary>
        private void updateButtonFunds(Faction f) {
            if (fighterBuildListItems != null) {
                for (int i = 0; i < fighterBuildListItems.Count; i++) {
                    if (fighterBuildListItems[i].buildCostInt <= SupervisorService.GetInstance().match.state.factionStates.getFunds(f.factionId)) {
                        fighterBuildListItems[i].buildButton.interactable = true;
                    } else {
                        fighterBuildListItems[i].buildButton.interactable = false;
                    }
                }
            }
        }

        /// <summary>
        /// Calling init again destroys the rows from the previous call first, so the list never
        /// holds duplicates.
        /// </summary>
        public void init(IHangerItemBuildController hangarItemBuildController, bool showCostWithRefund = true) {
            fighterBuildListItemTemplate.gameObject.SetActive(false);
            this.hangarItemBuildController = hangarItemBuildController;
            
            if (fighterBuildListItems == null) {
                fighterBuildListItems = new List<FighterBuildListItem>();
            } else {
                for (int i = 0; i < fighterBuildListItems.Count; i++) {
                    GameObject.Destroy(fighterBuildListItems[i].gameObject);
                }
                fighterBuildListItems.Clear();
            }

            Match match = SupervisorService.GetInstance().match;
            
            foreach(KeyValuePair<string, ShipData> kvp in JALNERO.Data.ShipData.list) {
                // Unlocks are checked for the local player's faction, while funds are checked for
                // the carrier's faction.
                if (match.state.tech.isUnlocked(match.state.factionStates.localPlayerFaction, kvp.Value)) {
                    if (kvp.Value.weightClass == WeightClass.Fighter) {
                        FighterBuildListItem newItem = UIController.createFromTemplate(fighterBuildListItemTemplate.gameObject).GetComponent<FighterBuildListItem>();

                        newItem.init(kvp.Value, this, hangarItemBuildController.getSlotId(), showCostWithRefund);

                        fighterBuildListItems.Add(newItem);
                    }
                }
            }

            updateButtonFunds(hangarItemBuildController.getCarrier().getFaction());
            // The empty-state message appears only when no unlocked fighter was found.
            noFighters.SetActive(fighterBuildListItems.Count == 0);
        }

        /// <summary>
        /// Hides the whole list after a choice, so one click makes one build request.
        /// </summary>
        public void build(ShipData shipData) {
            hangarItemBuildController.setNewBuild(shipData);
            gameObject.SetActive(false);
        }
    }
}
