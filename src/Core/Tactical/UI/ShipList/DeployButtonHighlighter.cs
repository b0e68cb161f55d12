/*
 * Counts the local player's ships waiting in hyperspace that may still deploy, and raises or
 * clears an attention highlight on this object through the supervisor's UI-effect events. An owner
 * calls updateManual with the hyperspace list. The count is recomputed on every call, but the
 * highlight changes only on calls where the Ticker fires. Clicking the object clears the highlight
 * until a later tick finds ships still waiting. Guided tutorial mode switches it off for good.
 */
using JALNERO.Core.Events.Args;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Supervisor;
using JALNERO.Data;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace JALNERO.Core.Tactical.UI.ShipList {
    public class DeployButtonHighlighter : MonoBehaviour, IPointerClickHandler {

        /// <summary>
        /// Built with 2f in Awake; controls how often updateManual may change the highlight.
        /// </summary>
        Ticker checkTick;
        /// <summary>
        /// Once the tutorial event sets this, nothing in this class clears it, so automatic
        /// highlighting stays off from then on.
        /// </summary>
        bool guidedMode = false;
        int _undeployedShips;
        bool highlightOn = false;

        private Dictionary<ShipData, int> typeCountsInHyperspace;
        private Dictionary<ShipData, int> typeCountsInPlay;
        private List<ShipStock> activePlayerShips;

        private void Awake() {
            Service<SupervisorService>.GetInstance().events.TutorialSetGuidedMode += new System.EventHandler<GameEventArgsBool>(guidedModeChangeHandler);
            checkTick = new Ticker(2f);
        }
        private void OnDestroy() {
            // A newly built delegate removes the earlier subscription because delegates compare
            // equal by target and method.
            Service<SupervisorService>.GetInstance().events.TutorialSetGuidedMode -= new System.EventHandler<GameEventArgsBool>(guidedModeChangeHandler);
        }
        /// <summary>
        /// Only a true setting acts; false leaves guidedMode as it is.
        /// </summary>
        private void guidedModeChangeHandler(object sender, GameEventArgsBool e) {
            if (e.setting == true) {
                guidedMode = true;
                Service<SupervisorService>.GetInstance().events.FireUIEffect(gameObject, GameEventArgsHighlightElement.HighlightType.Attention, false);
                highlightOn = false;
            }
        }

        public void setQueuedCount(int undeployedShipsCount) {
            _undeployedShips = undeployedShipsCount;
        }

        public void updateManual(IList<ShipStock> shipsInHyperspace) {

            setQueuedCount(PlayerShipsAvailableToDeployCount(shipsInHyperspace));

            if (!guidedMode && checkTick.tick()) {
                if (_undeployedShips > 0 && !highlightOn) {
                    Service<SupervisorService>.GetInstance().events.FireUIEffect(gameObject, GameEventArgsHighlightElement.HighlightType.Attention, true);
                    highlightOn = true;
                } else if (_undeployedShips == 0 && highlightOn) {
                    Service<SupervisorService>.GetInstance().events.FireUIEffect(gameObject, GameEventArgsHighlightElement.HighlightType.Attention, false);
                    highlightOn = false;
                }
            }
        }

        public void OnPointerClick(PointerEventData eventData) {
            if (highlightOn) {
                Service<SupervisorService>.GetInstance().events.FireUIEffect(gameObject, GameEventArgsHighlightElement.HighlightType.Attention, false);
                highlightOn = false;
            }
        }

        /// <summary>
        /// The first call creates both dictionaries with one key per ShipData in ShipData.list;
        /// later calls only zero the values. Every counted ship's ShipData must be in that list, or
        /// the increments below find no key.
        /// </summary>
        public void resetTypeCounts() {
            if (typeCountsInHyperspace == null) {
                typeCountsInHyperspace = new Dictionary<ShipData, int>();
                foreach (KeyValuePair<string, ShipData> pair in ShipData.list) {
                    typeCountsInHyperspace.Add(pair.Value, 0);
                }
            } else {
                foreach (KeyValuePair<string, ShipData> pair in ShipData.list) {
                    typeCountsInHyperspace[pair.Value] = 0;
                }

            }
            if (typeCountsInPlay == null) {
                typeCountsInPlay = new Dictionary<ShipData, int>();
                foreach (KeyValuePair<string, ShipData> pair in ShipData.list) {
                    typeCountsInPlay.Add(pair.Value, 0);
                }
            } else {
                foreach (KeyValuePair<string, ShipData> pair in ShipData.list) {
                    typeCountsInPlay[pair.Value] = 0;
                }
            }
        }

        private int PlayerShipsAvailableToDeployCount(IList<ShipStock> jumpingToPlayList) {

            resetTypeCounts();

            activePlayerShips = Service<SupervisorService>.GetInstance().match.state.getTacticalSystem().getAllActiveShips(Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction);

            for (int i = 0; i < jumpingToPlayList.Count; i++) {
                if (jumpingToPlayList[i].getFaction() == Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction) {
                    // Ships already queued to jump are left out of the waiting count.
                    if (jumpingToPlayList[i].jumpQueued == false) {
                        typeCountsInHyperspace[jumpingToPlayList[i].getGameData<ShipData>()]++;
                    }
                }
            }
            for (int i = 0; i < activePlayerShips.Count; i++) {
                // Mission-temporary ships do not count towards a type's deploy limit.
                if (!activePlayerShips[i].missionTemporary) {
                    typeCountsInPlay[activePlayerShips[i].getGameData<ShipData>()]++;
                }
            }
            int undeployedShipCount = 0;
            foreach (KeyValuePair<ShipData, int> pair in typeCountsInHyperspace) {
                // deployLimit 0 means no limit. While fewer ships than the limit are in play,
                // every waiting ship of that type counts: with limit 3, 2 in play and 3 waiting
                // adds 3, while 3 in play adds 0.
                if (pair.Key.deployLimit == 0 || pair.Key.deployLimit > typeCountsInPlay[pair.Key]) {
                    undeployedShipCount += pair.Value;
                }
            }
            return undeployedShipCount;
        }
    }
}
