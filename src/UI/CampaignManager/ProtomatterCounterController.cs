/*
 * Shows the local player's protomatter with a count-up animation, plus the net change per turn.
 * Start subscribes to three events and seeds both values; OnDestroy removes the same handlers.
 * updateValue only sets the target, and Update moves the displayed number toward it in steps paced
 * by the Ticker.
 */
using JALNERO.Core.Events.Args;
using JALNERO.Core.Supervisor;
using TMPro;
using UnityEngine;

namespace JALNERO.UI.CampaignManager {
    public class ProtomatterCounterController : MonoBehaviour {
        public TextMeshProUGUI fundsValue;
        public TextMeshProUGUI fundsChangeValue;

        private int displayedValue;
        private int targetValue;
        private Ticker tick;

        void Start() {
            Service<SupervisorService>.GetInstance().events.ProtomatterChange += updateValue;
            Service<SupervisorService>.GetInstance().events.TurnProcessingComplete += turnIncrementHandler;
            Service<SupervisorService>.GetInstance().events.StationPortFitting += turnIncrementHandler;

            tick = new Ticker(0.05f);
            fundsValue.text = "0";
            // Called with null arguments to seed the values before any event fires. Neither
            // handler reads its arguments.
            updateValue(null, null);
            turnIncrementHandler(null, null);
        }

        void OnDestroy() {
            Service<SupervisorService>.GetInstance().events.ProtomatterChange -= updateValue;
            Service<SupervisorService>.GetInstance().events.TurnProcessingComplete -= turnIncrementHandler;
            Service<SupervisorService>.GetInstance().events.StationPortFitting -= turnIncrementHandler;
        }

        private void turnIncrementHandler(object sender, GameEventArgs e) {
            Core.GameState.FactionStates state = Service<SupervisorService>.GetInstance().match.state.factionStates;
            // Income minus upkeep. A result of zero is shown in green as "+0".
            int income = state.getIncomingProtomatter(state.localPlayerFaction) - state.getUpkeepProtomatterCost(state.localPlayerFaction);
            if(income >= 0) {
                fundsChangeValue.color = Color.green;
                fundsChangeValue.text = "+" + income.ToString();

            } else {
                fundsChangeValue.color = Color.red;
                fundsChangeValue.text = income.ToString();
            }
        }

        void Update() {
            if(targetValue != displayedValue && tick.tick(true)) {

                // The integer division happens before the float conversion, so each step is half
                // the gap, truncated toward zero. For example, from 0 to a target of 10 the
                // display shows 5, 7, 8 and 9. At that point 1/2 gives 0, so the value snaps to
                // 10.
                float difference = (targetValue - displayedValue) / 2;
                if(Mathf.Abs(difference) < 1) {
                    displayedValue = targetValue;
                } else {
                    displayedValue += (int)Mathf.Round(difference);
                }
                fundsValue.text = displayedValue.ToString();
            }
        }

        void updateValue(object sender, GameEventArgs e) {
            targetValue = Service<SupervisorService>.GetInstance().match.state.factionStates.getProtomatter(Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction.factionId);
        }
    }
}
