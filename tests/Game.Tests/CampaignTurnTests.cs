using System.Linq;
using JALNERO;
using JALNERO.Core;
using JALNERO.Core.Campaign;
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Starmap;
using JALNERO.Core.Supervisor;
using JALNERO.Core.CampaignManager.UI.Starmap.Exploration;
using JALNERO.Core.Tactical.Tutorial;
using JALNERO.Database.Stock.Manager;
using JALNERO.UI.Animation;
using JALNERO.UI.CampaignManager;
using JALNERO.UI.CampaignManager.Starmap;
using JALNERO.UI.CampaignManager.Starmap.EditorInfo;
using JALNERO.UI.CampaignManager.Starmap.HubData;
using JALNERO.UI.CampaignManager.Starmap.Hubs;
using JALNERO.UI.CampaignManager.Starmap.Network;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class CampaignTurnTests
    {
        static State campaign()
        {
            State state = GameStart.storyCampaign();
            // The starmap view fills the power networks when it opens; the manager scene here has no view.
            state.starMap.networkManager.UpdateNetwork();
            return state;
        }

        /// A turn, moving fleets each frame as the manager does.
        static void turn(ManagerController manager = null)
        {
            Assert.True(GameStart.turn(600, () => { if (manager != null) manager.updateFleets(); }), "turn processing did not complete");
        }

        static void frame(ManagerController manager)
        {
            Host.RunFrame();
            if (manager != null) manager.updateFleets();
        }

        /// The manager's fleet mover, without the drawn starmap its Awake sets up.
        static ManagerController fleetMover()
        {
            GameObject go = new GameObject("Manager");
            go.SetActive(false);
            return go.AddComponent<ManagerController>();
        }

        static GameObject part(string name, GameObject parent)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// The starmap screen as its prefab holds it (hubs, links, fog camera and network icon), opened on the state.
        static StarmapUI starmapView(State state)
        {
            GameObject canvas = new GameObject("Canvas", typeof(RectTransform));
            canvas.AddComponent<Canvas>();
            canvas.AddComponent<CanvasScaler>();
            new GameObject("Fog camera") { tag = "FogOverlayCamera" }.AddComponent<Camera>();
            GameObject go = part("Starmap", canvas);
            go.SetActive(false);
            StarmapUI ui = go.AddComponent<StarmapUI>();
            ui.starmap = part("Map", go);
            ui.starmapView = part("View", go);
            ui.background = part("Background", go);
            ui.background.AddComponent<Image>();
            ui.hubsContainer = part("Hubs", ui.starmap);
            ui.linksContainer = part("Links", ui.starmap);
            ui.routeLinesContainer = part("Routes", ui.starmap);
            ui.hubTemplate = part("Hub", ui.hubsContainer);
            ui.hubTemplate.AddComponent<Hub>();
            ui.selectedHubIcon = part("Selected", ui.starmap);
            ui.noStarmapLoadedLabel = part("No starmap", go);
            ui.editorInfoManager = part("Editor info", go).AddComponent<EditorInfoManager>();
            ui.exploredAreaController = part("Fog", go).AddComponent<ExploredAreaController>();
            ui.exploredAreaController.fogOverlayImage = part("Fog overlay", go).AddComponent<RawImage>();
            NetworkStatusIcon icon = part("Network status", ui.starmap).AddComponent<NetworkStatusIcon>();
            icon.gameObject.AddComponent<ScaleChange>();
            icon.tutorialElement = icon.gameObject.AddComponent<TutorialElement>();
            icon.borderOk = part("Ok", icon.gameObject).AddComponent<Image>();
            icon.borderBad = part("Bad", icon.gameObject).AddComponent<Image>();
            icon.networkOkText = part("Ok text", icon.gameObject);
            icon.networkBadText = part("Bad text", icon.gameObject);
            icon.details = part("Details", icon.gameObject);
            icon.powerDescriptionText = part("Power", icon.gameObject).AddComponent<TextMeshProUGUI>();
            icon.strategicStringTable = new LocalizedStringTable("Strategic");
            ui.networkStatusIconTemplate = icon;
            go.SetActive(true);
            ui.init(state);
            return ui;
        }

        [Fact]
        public void TurnAdvancesCounterAndPaysPlayerIncomeLessUpkeep()
        {
            State state = campaign();
            FactionStates fs = state.factionStates;
            JALNERO.Data.Faction player = fs.localPlayerFaction;
            int turnBefore = state.turn;
            int expected = fs.getFunds(player.factionId) + fs.getIncomingResources(player).total - fs.getUpkeepResourceCost(player).total;

            turn();

            Assert.Equal(turnBefore + 1, state.turn);
            Assert.Equal(expected, fs.getFunds(player.factionId));
        }

        [Fact]
        public void PlayerFleetOrderedToLinkedSystemWaitsForTheTurnThenArrives()
        {
            State state = campaign();
            JALNERO.Data.Faction player = state.factionStates.localPlayerFaction;
            StarSystem from = state.starMap.findByRefName("sol-gate");
            StarSystem to = state.starMap.findByRefName("kepler-reach");
            StarFleet fleet = from.fleets.First(f => f.getFaction() == player && f.canHyperspace());
            ManagerController manager = fleetMover();

            // As the starmap's set-course handler does.
            Path path = state.starMap.getPathTo(from, to, player);
            Assert.Equal(new IPathNode[] { from, to }, path.nodes);
            fleet.setJourney(path);
            for (int i = 0; i < 60; i++) frame(manager);
            Assert.Same(from, fleet.location);

            turn(manager);
            Assert.Same(to, fleet.location);
            Assert.True(fleet.isInTransit());
            for (int i = 0; i < 300 && fleet.getPath() != null; i++) frame(manager);

            Assert.Null(fleet.getPath());
            Assert.False(fleet.isInTransit());
            Assert.Contains(fleet, to.fleets);
            Assert.DoesNotContain(fleet, from.fleets);
            Assert.Same(from, fleet.previousLocation);
        }

        [Fact]
        public void StrategicAITakesItsTurnAndSpends()
        {
            State state = campaign();
            FactionStates fs = state.factionStates;
            Assert.Single(Service<SupervisorService>.GetInstance().match.strategicAI.strategicAIs);
            JALNERO.Data.Faction ai = fs.factionDataCollection.getActiveFactions().Single(f => f.isAi);
            ShipStock station = state.starMap.findByRefName("dsec-bastion").getStation(ai);
            var modulesBefore = station.getAllAttached<ModuleStock>().Values.ToList();
            int shipyards = state.campaignPackage.factionData.getShipyards(state.starMap.starSystems, null, true).Count(s => s.getFaction() == ai);
            int unspent = fs.getFunds(ai.factionId) + 200 * shipyards + fs.getIncomingResources(ai).total;

            turn();

            var built = station.getAllAttached<ModuleStock>().Values.Except(modulesBefore).ToList();
            Assert.NotEmpty(built);
            // Enemy shipyards pay 200 a turn, the AI pays no upkeep, and it is charged what it built at its cost multiplier.
            int spent = built.Sum(m => Mathf.RoundToInt(m.getGameData<JALNERO.Data.ModuleData>().tradeCost * ai.aiCostMultiplier));
            spent += state.campaignPackage.factionData.getShipyards(state.starMap.starSystems).Where(y => y.getFaction() == ai && y.getBuildOrder() != null)
                .Sum(y => Mathf.RoundToInt(y.getBuildOrder().getBuildShipData().tradeCost * ai.aiCostMultiplier));
            Assert.Equal(unspent - spent, fs.getFunds(ai.factionId));
        }
    
        [Fact]
        public void ContestedSystemCanBeEnteredButNotPassedThrough()
        {
            State state = campaign();
            JALNERO.Data.Faction player = state.factionStates.localPlayerFaction;
            StarSystem sol = state.starMap.findByRefName("sol-gate");
            StarSystem kepler = state.starMap.findByRefName("kepler-reach");
            StarSystem tannhauser = state.starMap.findByRefName("tannhauser-drift");
            Assert.NotNull(kepler.getPlayableMission());

            Assert.NotNull(state.starMap.getPathTo(sol, kepler, player));
            Assert.Null(state.starMap.getPathTo(sol, tannhauser, player));
            Assert.Null(state.starMap.getPathTo(kepler, sol, player));
            Assert.Equal(new IPathNode[] { sol, kepler, tannhauser }, state.starMap.getPathTo(sol, tannhauser, null).nodes);
        }

        [Fact]
        public void FleetJumpsOneSystemPerTurnAndStopsAtEachOnTheWay()
        {
            State state = campaign();
            StarSystem sol = state.starMap.findByRefName("sol-gate");
            StarSystem kepler = state.starMap.findByRefName("kepler-reach");
            StarSystem tannhauser = state.starMap.findByRefName("tannhauser-drift");
            StarFleet fleet = sol.fleets.First(f => f.getFaction() == state.factionStates.localPlayerFaction && f.canHyperspace());
            ManagerController manager = fleetMover();
            fleet.setJourney(state.starMap.getPathTo(sol, tannhauser, null));

            turn(manager);
            for (int i = 0; i < 300; i++) frame(manager);
            Assert.Same(kepler, fleet.location);
            Assert.False(fleet.isInTransit());
            Assert.Equal(new IPathNode[] { kepler, tannhauser }, fleet.getPath().nodes);

            turn(manager);
            for (int i = 0; i < 300; i++) frame(manager);
            Assert.Same(tannhauser, fleet.location);
            Assert.Same(kepler, fleet.previousLocation);
            Assert.Null(fleet.getPath());
        }

        [Fact]
        public void TwoFleetsTickedAndSentTogetherBothArrive()
        {
            State state = campaign();
            JALNERO.Data.Faction player = state.factionStates.localPlayerFaction;
            StarSystem sol = state.starMap.findByRefName("sol-gate");
            StarSystem kepler = state.starMap.findByRefName("kepler-reach");
            StarFleet first = sol.fleets.First(f => f.getFaction() == player && f.canHyperspace());
            StarFleet second = new StarFleet(sol, player);
            second.add(first.ships.First(s => s.getGameData<JALNERO.Data.ShipData>().flightCharacteristics.movementSpeed > 0));
            StarmapUI starmap = starmapView(state);
            starmap.highlightStarSystem(sol);
            GameObject panelObject = new GameObject("Hub data");
            panelObject.SetActive(false);
            HubDataManager panel = panelObject.AddComponent<HubDataManager>();
            panel.starMap = starmap;
            panel.strategicUIAudio = panelObject.AddComponent<StrategicUIAudio>();
            panel.selectedFleets.Add(first, null);
            panel.selectedFleets.Add(second, null);
            ManagerController manager = fleetMover();

            panel.setCourseTo(kepler);
            turn(manager);
            for (int i = 0; i < 300; i++) frame(manager);

            Assert.Same(kepler, first.location);
            Assert.Same(kepler, second.location);
        }

        [Fact]
        public void TwoLinkedStationsShowTheirNetworksPowerOnTheStarmap()
        {
            State state = campaign();
            JALNERO.Data.Faction player = state.factionStates.localPlayerFaction;
            StarSystem sol = state.starMap.findByRefName("sol-gate");
            StarSystem kepler = state.starMap.findByRefName("kepler-reach");
            new Transactions(state).doShipPurchase(JALNERO.Data.GameDataGlobal.find<JALNERO.Data.ShipData>("Prefabs/Units/Ships/bigStation"), player, kepler);

            StarmapUI starmap = starmapView(state);

            NetworkStatusIcon icon = starmap.networkStarmapUIController.GetNetworkStatusIcon(sol, kepler);
            var network = state.starMap.networkManager.cachedNetworks[player].Single(n => n.allItems.Any(x => x.location == sol));
            Assert.Equal(string.Format("Power: {0} supplied, {1} used", network.GetTotalSupply(), network.GetTotalUsage()), icon.powerDescriptionText.text);
        }
    }
}
