/*
 * Shows the current turn number from the match state. It is read at Start and again after each
 * TurnProcessingComplete event; the subscription is removed on destroy.
 */
using JALNERO.Core.Events.Args;
using JALNERO.Core.Supervisor;
using TMPro;
using UnityEngine;

namespace JALNERO.UI.CampaignManager {
    public class TurnCounter : MonoBehaviour {
        public TextMeshProUGUI turnCount;

        void Start() {
            Service<SupervisorService>.GetInstance().events.TurnProcessingComplete += turnIncrementHandler;
            turnCount.text = Service<SupervisorService>.GetInstance().match.state.turn.ToString();
        }

        void OnDestroy() {
            Service<SupervisorService>.GetInstance().events.TurnProcessingComplete -= turnIncrementHandler;
        }

        private void turnIncrementHandler(object sender, GameEventArgs e) {
            turnCount.text = Service<SupervisorService>.GetInstance().match.state.turn.ToString();
        }
    }
}
