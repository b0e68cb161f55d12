/*
 * Shows the local player's funds with a count-up animation, plus the net per-turn change in total
 * resources. Start subscribes to the funds, turn completion and station port fitting events and
 * seeds both values; OnDestroy removes them. updateFunds only sets the target, and Update steps
 * the displayed value toward it, paced by the Ticker.
 */
using JALNERO.Core.Events.Args;
using JALNERO.Core.Supervisor;
using TMPro;
using UnityEngine;

namespace JALNERO.UI.CampaignManager {
    public class ResourceCounterController : MonoBehaviour {
        public TextMeshProUGUI fundsValue;
        public TextMeshProUGUI fundsChangeValue;

        private int displayedFunds;
        private int targetFunds;
        private Ticker tick;
        void Start() {
            Service<SupervisorService>.GetInstance().events.FundsChange += updateFunds;
            Service<SupervisorService>.GetInstance().events.TurnProcessingComplete += turnIncrementHandler;
            Service<SupervisorService>.GetInstance().events.StationPortFitting += turnIncrementHandler;

            tick = new Ticker(0.05f);
            fundsValue.text = "0";
            updateFunds(null, null);
            turnIncrementHandler(null, null);
        }

        void OnDestroy() {
            Service<SupervisorService>.GetInstance().events.FundsChange -= updateFunds;
            Service<SupervisorService>.GetInstance().events.TurnProcessingComplete -= turnIncrementHandler;
            Service<SupervisorService>.GetInstance().events.StationPortFitting -= turnIncrementHandler;
        }

        private void turnIncrementHandler(object sender, GameEventArgs e) {
            Core.GameState.FactionStates state = Service<SupervisorService>.GetInstance().match.state.factionStates;
            // Uses the totals of the incoming and upkeep ResourceInfo rather than the per-category
            // values.
            int income = state.getIncomingResources(state.localPlayerFaction).total - state.getUpkeepResourceCost(state.localPlayerFaction).total;
            // The change label is optional. Without it, only the animated total is shown.
            if(fundsChangeValue != null) {
                if(income >= 0) {
                    fundsChangeValue.color = Color.green;
                    fundsChangeValue.text = "+" + income.ToString();

                } else {
                    fundsChangeValue.color = Color.red;
                    fundsChangeValue.text = income.ToString();
                }
            }
        }

        void Update() {
            if(targetFunds != displayedFunds && tick.tick(true)) {

                float difference = 0;
                if(targetFunds - displayedFunds != 0) {
                    // Integer division truncates toward zero before the value becomes a float. For
                    // example, from 9 down to 0 the display shows 5, 3, 2 and 1. Then -1/2 gives
                    // 0, and the value snaps to 0.
                    difference = (targetFunds - displayedFunds) / 2;
                }
                if(Mathf.Abs(difference) < 1) {
                    displayedFunds = targetFunds;
                } else {
                    displayedFunds += (int)Mathf.Round(difference);
                }
                fundsValue.text = displayedFunds.ToString();
            }
        }

        void updateFunds(object sender, GameEventArgs e) {
            targetFunds = Service<SupervisorService>.GetInstance().match.state.factionStates.getFunds(Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction.factionId);
        }
    }
}
