using System.Linq;
using JALNERO;
using JALNERO.Core;
using JALNERO.Core.Campaign;
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Starmap;
using JALNERO.Core.Supervisor;
using UnityEngine;
using UnityEngine.StandIn;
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
            for (int i = 0; i < 60; i++) frame(manager);
            Assert.Same(sol, fleet.location);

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
            Assert.Contains(fleet, tannhauser.fleets);
            Assert.DoesNotContain(fleet, kepler.fleets);
        }
    }
}
