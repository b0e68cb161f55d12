/*
 * Shows the local faction's resource production split into stations, ships and locations, and its
 * upkeep split into stations and ships. The figures are read again at start and whenever a turn
 * completes or a station port fitting event fires. Both subscriptions are removed on destroy.
 */
using JALNERO.Core.Events.Args;
using JALNERO.Core.Supervisor;
using TMPro;
using UnityEngine;

namespace JALNERO.UI.CampaignManager {
    public class ResourceBreakdownController : MonoBehaviour {
        public TextMeshProUGUI stationProduction;
        public TextMeshProUGUI shipProduction;
        public TextMeshProUGUI locationProduction;
        public TextMeshProUGUI stationCost;
        public TextMeshProUGUI shipCost;

        void Start() {
            Service<SupervisorService>.GetInstance().events.TurnProcessingComplete += turnIncrementHandler;
            Service<SupervisorService>.GetInstance().events.StationPortFitting += turnIncrementHandler;

            // shipProduction and locationProduction get no placeholder here, but the handler call
            // below overwrites all five fields at once.
            stationProduction.text = "0";
            stationCost.text = "0";
            shipCost.text = "0";
            turnIncrementHandler(null, null);
        }

        void OnDestroy() {
            Service<SupervisorService>.GetInstance().events.TurnProcessingComplete -= turnIncrementHandler;
            Service<SupervisorService>.GetInstance().events.StationPortFitting -= turnIncrementHandler;
        }

        private void turnIncrementHandler(object sender, GameEventArgs e) {
            Core.GameState.FactionStates state = Service<SupervisorService>.GetInstance().match.state.factionStates;
            // Both production and upkeep are fetched again on each call, so the labels always show
            // the current state rather than a running sum.
            Core.GameState.ResourceInfo production = state.getIncomingResources(state.localPlayerFaction);
            Core.GameState.ResourceInfo cost = state.getUpkeepResourceCost(state.localPlayerFaction);
            stationProduction.text = production.stations.ToString();
            shipProduction.text = production.ships.ToString();
            locationProduction.text = production.locations.ToString();
            stationCost.text = cost.stations.ToString();
            shipCost.text = cost.ships.ToString();
        }
    }
}
