/*
 * Keeps a button interactable only while the local player has a shipyard without a build order.
 * Each click moves the starmap selection to the next of those idle shipyards. Update rebuilds the
 * idle list whenever the ticker fires, and handleClick reads that cached list.
 */
using System;
using System.Collections.Generic;
using JALNERO.Core;
using JALNERO.Core.GameState.Stock.Interfaces;
using JALNERO.UI.CampaignManager.Starmap.HubData;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.CampaignManager
{
    public class IdleShipyardButtonController : MonoBehaviour
    {
        private Match match;
        private Ticker updateCheck;
        private List<IShipyard> idleShipyards = new List<IShipyard>();
        public HubDataManager hubDataManager;

        private Button button;

        private List<IShipyard> shipyards;
        private int lastShipyardIndex = 0;

        public void Awake() {
            this.match = Service<Core.Supervisor.SupervisorService>.GetInstance().match;
            this.updateCheck = new Ticker(0.5f);
            this.button = this.gameObject.GetComponent<Button>();
        }

        public void Update() {
            if (this.updateCheck.tick()) {
                this.shipyards = this.match.state.factionStates.factionDataCollection.getShipyards(this.match.state.starMap.starSystems, this.match.state.factionStates.localPlayerFaction);
                this.idleShipyards.Clear();

                for (var i = 0; i < this.shipyards.Count; i++) {
                    if (this.shipyards[i].getBuildOrder() == null) {
                        this.idleShipyards.Add(this.shipyards[i]);
                    }
                }

                if (this.idleShipyards.Count == 0) {
                    this.button.interactable = false;
                }
                else {
                    this.button.interactable = true;
                }
            }
        }

        /// <summary>
        /// The index advances before it is used and wraps to 0 once it passes the end. With three
        /// idle yards and the index at 0, clicks select 1, then 2, then 0. The wrap also covers a
        /// list that shrank between ticks. This method relies on the button being disabled while
        /// the list is empty.
        /// </summary>
        public void handleClick() {
            this.lastShipyardIndex++;

            if (this.lastShipyardIndex >= this.idleShipyards.Count) {
                this.lastShipyardIndex = 0;
            }

            this.hubDataManager.selectStarSystem(this.idleShipyards[this.lastShipyardIndex].getLocation(), true);
        }
    }
}
