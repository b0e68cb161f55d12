using System.Linq;
using JALNERO;
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Starmap;
using JALNERO.Core.Supervisor;
using JALNERO.Database.Stock.Manager;
using JALNERO.UI.CampaignManager;
using JALNERO.UI.CampaignManager.Modals;
using JALNERO.UI.CampaignManager.Starmap;
using JALNERO.UI.CampaignManager.Starmap.HubData;
using JALNERO.UI.CampaignManager.Starmap.Network;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class CampaignTurnTests
    {
        static State campaign() => GameStart.storyCampaign();

        static void turn()
        {
            Assert.True(GameStart.turn(), "turn processing did not complete");
        }

        /// The End Turn button: the turn counter moves on, the player is paid income less upkeep (the
        /// funds counter shows it), the strategic AI takes its turn and spends, and the turn ends with
        /// an autosave.
        [Fact]
        public void EndTurnButtonPaysIncomeRunsTheAIsTurnAndAutosaves()
        {
            GameStart.newDataFolder();
            State state = campaign();
            FactionStates fs = state.factionStates;
            JALNERO.Data.Faction player = fs.localPlayerFaction;
            int turnBefore = state.turn;
            int expected = fs.getFunds(player.factionId) + fs.getIncomingResources(player).total - fs.getUpkeepResourceCost(player).total;
            Assert.Single(Service<SupervisorService>.GetInstance().match.strategicAI.strategicAIs);
            JALNERO.Data.Faction ai = fs.factionDataCollection.getActiveFactions().Single(f => f.isAi);
            ShipStock station = state.starMap.findByRefName("dsec-bastion").getStation(ai);
            var modulesBefore = station.getAllAttached<ModuleStock>().Values.ToList();
            int shipyards = state.campaignPackage.factionData.getShipyards(state.starMap.starSystems, null, true).Count(s => s.getFaction() == ai);
            int unspent = fs.getFunds(ai.factionId) + 200 * shipyards + fs.getIncomingResources(ai).total;
            string autosave = System.IO.Path.Combine(Application.persistentDataPath, "save", "autosave.save");
            Assert.False(System.IO.File.Exists(autosave));

            turn();
            Host.RunFrames(60);

            Assert.Equal(turnBefore + 1, state.turn);
            Assert.Equal((turnBefore + 1).ToString(), Object.FindObjectOfType<TurnCounter>().turnCount.text);
            Assert.Equal(expected, fs.getFunds(player.factionId));
            Assert.Equal(expected.ToString(), Object.FindObjectOfType<ResourceCounterController>().fundsValue.text);
            var built = station.getAllAttached<ModuleStock>().Values.Except(modulesBefore).ToList();
            Assert.NotEmpty(built);
            // Enemy shipyards pay 200 a turn, the AI pays no upkeep, and it is charged what it built at its cost multiplier.
            int spent = built.Sum(m => Mathf.RoundToInt(m.getGameData<JALNERO.Data.ModuleData>().tradeCost * ai.aiCostMultiplier));
            spent += state.campaignPackage.factionData.getShipyards(state.starMap.starSystems).Where(y => y.getFaction() == ai && y.getBuildOrder() != null)
                .Sum(y => Mathf.RoundToInt(y.getBuildOrder().getBuildShipData().tradeCost * ai.aiCostMultiplier));
            Assert.Equal(unspent - spent, fs.getFunds(ai.factionId));
            Assert.True(System.IO.File.Exists(autosave));
            Assert.Equal(ModalManager.ModalTypes.None, Object.FindObjectOfType<ModalManager>().GetCurrentModal());
        }

        /// The notification list opened by its toggle, and the fleet's arrival row's link clicked:
        /// the system is selected in the hub panel and the row is cleared.
        [Fact]
        public void ArrivalNotificationsLinkSelectsItsSystem()
        {
            State state = campaign();
            HubDataManager panel = Object.FindObjectOfType<HubDataManager>();
            Assert.Null(panel.getSelectedStarSystem());

            GameStart.line("set Notifications true");
            GameStart.line("click View System");

            Assert.Same(state.starMap.findByRefName("sol-gate"), panel.getSelectedStarSystem());
            Assert.Empty(state.activeNotifications);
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
            // A course through the contested system, which the player's own search refuses; it carries
            // the fleet's faction, as every path the game sets does (the autosave writes it).
            fleet.setJourney(new Path(state.starMap.getPathTo(sol, tannhauser, null).nodes, fleet.getFaction()));
            Host.RunFrames(60);
            Assert.Same(sol, fleet.location);

            turn();
            Host.RunFrames(300);
            Assert.Same(kepler, fleet.location);
            Assert.False(fleet.isInTransit());
            Assert.Equal(new IPathNode[] { kepler, tannhauser }, fleet.getPath().nodes);

            turn();
            Host.RunFrames(300);
            Assert.Same(tannhauser, fleet.location);
            Assert.Same(kepler, fleet.previousLocation);
            Assert.Null(fleet.getPath());
            Assert.Contains(fleet, tannhauser.fleets);
            Assert.DoesNotContain(fleet, kepler.fleets);
        }

        /// The hub panel's fleets, through the player's lines: a ship dragged onto the new-fleet zone
        /// splits off a fleet and dragged onto a fleet's row joins it; a fleet renamed in its row is
        /// saved under its new name; two fleets ticked (Shift for the second) and sent by a right
        /// click on a system both arrive there.
        [Fact]
        public void FleetsSplitMergeRenameAndTwoTickedFleetsSentTogetherBothArrive()
        {
            GameStart.newDataFolder();
            State state = campaign();
            JALNERO.Data.Faction player = state.factionStates.localPlayerFaction;
            StarSystem sol = state.starMap.findByRefName("sol-gate");
            StarSystem kepler = state.starMap.findByRefName("kepler-reach");
            StarFleet first = sol.fleets.Single(f => f.getFaction() == player && f.getName() == "New fleet");
            int ships = first.ships.Count;
            GameStart.line("click Sol Gate");
            GameStart.line("click New fleet/Rename");
            GameStart.line("Vanguard");
            Assert.Equal("Vanguard", first.getName());

            GameStart.line("drag Vanguard/Ship to New Fleet Zone");
            StarFleet second = sol.fleets.Single(f => f.getFaction() == player && f.getName() == "New fleet");
            Assert.Single(second.ships);
            Assert.Equal(ships - 1, first.ships.Count);
            GameStart.line("drag New fleet/Ship to Vanguard");
            Assert.Equal(ships, first.ships.Count);
            Assert.DoesNotContain(second, sol.fleets);

            GameStart.line("drag Vanguard/Ship to New Fleet Zone");
            second = sol.fleets.Single(f => f.getFaction() == player && f.getName() == "New fleet");
            GameStart.line("click Vanguard/Checkbox");
            GameStart.line("shift click New fleet/Checkbox");
            GameStart.line("rclick Kepler Reach");
            turn();
            Host.RunFrames(300);

            Assert.Same(kepler, first.location);
            Assert.Same(kepler, second.location);
            Assert.Contains("\"Vanguard\"", System.IO.File.ReadAllText(System.IO.Path.Combine(Application.persistentDataPath, "save", "autosave.save")));
        }

        [Fact]
        public void TwoLinkedStationsShowTheirNetworksPowerOnTheStarmap()
        {
            State state = campaign();
            JALNERO.Data.Faction player = state.factionStates.localPlayerFaction;
            StarSystem sol = state.starMap.findByRefName("sol-gate");
            StarSystem kepler = state.starMap.findByRefName("kepler-reach");
            // As the shipyard's purchase does: buy, then announce the hub's change to the starmap.
            new Transactions(state).doShipPurchase(JALNERO.Data.GameDataGlobal.find<JALNERO.Data.ShipData>("Prefabs/Units/Ships/bigStation"), player, kepler);
            Service<SupervisorService>.GetInstance().events.FireStarmapHubChange(kepler);
            StarmapUI starmap = Object.FindObjectOfType<StarmapUI>();

            NetworkStatusIcon icon = starmap.networkStarmapUIController.GetNetworkStatusIcon(sol, kepler);
            var network = state.starMap.networkManager.cachedNetworks[player].Single(n => n.allItems.Any(x => x.location == sol));
            Assert.Equal(string.Format("Power: {0} supplied, {1} used", network.GetTotalSupply(), network.GetTotalUsage()), icon.powerDescriptionText.text);
        }
    }
}
