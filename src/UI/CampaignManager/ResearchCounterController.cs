/*
 * Shows the local player's research total, which counts toward each new value, and the expected
 * change per turn in green or red. Research changes only set targetValue; Update moves
 * displayedValue toward it whenever the ticker fires. Turn completion and station port fitting
 * both recompute the change label.
 */
using JALNERO.Core.Events;
using JALNERO.Core.Events.Args;
using JALNERO.Core.Supervisor;
using JALNERO.UI.CampaignManager.Modals;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.CampaignManager
{
    public class ResearchCounterController : MonoBehaviour
    {
        public TextMeshProUGUI fundsValue;
        public TextMeshProUGUI fundsChangeValue;

        private int displayedValue;
        private int targetValue;
        private Ticker tick;

        void Start() {
            Service<SupervisorService>.GetInstance().events.ResearchChange += this.updateValue;
            Service<SupervisorService>.GetInstance().events.TurnProcessingComplete += this.turnIncrementHandler;
            Service<SupervisorService>.GetInstance().events.StationPortFitting += this.turnIncrementHandler;
            this.tick = new Ticker(0.1f);

            // The handlers are subscribed before both values are seeded, so neither label starts
            // empty. The total starts at 0 and animates up to the current research.
            this.fundsValue.text = "0";
            this.updateValue(null, null);
            turnIncrementHandler(null, null);
        }

        void OnDestroy() {
            Service<SupervisorService>.GetInstance().events.ResearchChange -= this.updateValue;
            Service<SupervisorService>.GetInstance().events.TurnProcessingComplete -= this.turnIncrementHandler;
            Service<SupervisorService>.GetInstance().events.StationPortFitting -= this.turnIncrementHandler;
        }

        private void turnIncrementHandler(object sender, GameEventArgs e) {
            var factionStates = Service<SupervisorService>.GetInstance().match.state.factionStates;
            int change = factionStates.getIncomingResearch(factionStates.localPlayerFaction);

            if (this.fundsChangeValue != null) {
                // Zero counts as growth and shows "+0" in green.
                if (change >= 0) {
                    this.fundsChangeValue.color = Color.green;
                    this.fundsChangeValue.text = "+" + change.ToString();
                }
                else {
                    this.fundsChangeValue.color = Color.red;
                    this.fundsChangeValue.text = change.ToString();
                }
            }
        }

        void Update() {
            if (this.targetValue != this.displayedValue) {
                if (this.tick.tick()) {
                    // The subtraction uses integer division before the float conversion, so each
                    // step halves the gap, rounded toward zero. From 0 toward 100 the shown value
                    // goes 50, 75, 87, 93, 96, 98, 99; the last gap of 1 halves to 0, which snaps
                    // to 100.
                    float diff = (this.targetValue - this.displayedValue) / 2;

                    if (Mathf.Abs(diff) < 1) {
                        this.displayedValue = this.targetValue;
                    }
                    else {
                        this.displayedValue += (int) Mathf.Round(diff);
                    }

                    this.fundsValue.text = this.displayedValue.ToString();
                }
            }
        }

        void updateValue(object sender, GameEventArgs e) {
            var match = Service<SupervisorService>.GetInstance().match;
            this.targetValue = match.state.factionStates.getResearch(match.state.factionStates.localPlayerFaction.factionId);
        }

        public void showTechTree() {
            Service<SupervisorService>.GetInstance().events.FireCampaignModalChange(ModalManager.ModalTypes.TechTree, Service<SupervisorService>.GetInstance().match.state);
        }
    }
}
