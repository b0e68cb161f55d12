/*
 * Tests shipyard construction over campaign turns: ships ordered through the shipyard modal, a
 * station built in an empty system, which faction owns a shipyard, power holding a build, and
 * cancel and rush. StoryCampaign supplies shared helpers for the local player, its funds, its home
 * system and an empty system, plus turn(), which fails the test if a turn is not done within 120
 * frames. Tests order builds by UI clicks or Transactions, advance turns, and check funds, build
 * order, progress and delivered ships.
 */
using System.Linq;
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Starmap;
using JALNERO.Data;
using JALNERO.Database.Stock.Manager;
using JALNERO.UI.CampaignManager.Modals;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// Turns run as the end-turn button runs them, and the story campaign's player and home.
    public static class StoryCampaign
    {
        /// A turn, given at most 120 frames to process, that must complete.
        public static void turn() => Xunit.Assert.True(GameStart.turn(120), "turn processing did not complete");

        public static Faction player(State state) => state.factionStates.localPlayerFaction;

        /// <summary>
        /// Funds of the local player's faction.
        /// </summary>
        public static int funds(State state) => state.factionStates.getFunds(player(state).factionId);

        /// <summary>
        /// The first system holding a station of the player's; First throws if there is none.
        /// </summary>
        public static StarSystem home(State state) => state.starMap.starSystems.First(s => s.getStation(player(state)) != null);

        /// <summary>
        /// The first system where getStation(null) gives null and no faction owns anything; First
        /// throws if the map has none.
        /// </summary>
        public static StarSystem emptySystem(State state) => state.starMap.starSystems.First(s => s.getStation(null) == null && s.getOwners().Count == 0);
    }

    public class ShipyardTests
    {
        [Fact]
        public void ShipOrderedInTheShipyardAtThePlayersStationIsPaidUpFrontAndDeliveredOverTurns()
        {
            State state = GameStart.storyCampaign();
            // The home system's outfitting station's yard, which is where the modal's clicks below
            // place the order.
            var yard = StoryCampaign.home(state).getOutfittingStation().shipyard;
            ShipData knight = GameDataGlobal.find<ShipData>("Prefabs/Units/Ships/Knight");
            LoadoutData loadout = state.loadoutManager.getDefaultLoadout(knight.getPrefabName());
            int before = StoryCampaign.funds(state);
            // Counted before the order, for the delivery check after the first turn.
            int shipsBefore = yard.getLocation().getAllShips(StoryCampaign.player(state)).Count;
            var modals = Object.FindObjectOfType<ModalManager>();

            // Opened by the station panel's construction button.
            GameStart.line("click Sol Gate");
            GameStart.line("click Station");
            GameStart.line("click Construction");
            Assert.Equal(ModalManager.ModalTypes.Shipyard, modals.GetCurrentModal());
            // The yard's ship list is keyed by loadout, and the Knight's default loadout must be
            // among the keys.
            Assert.Contains(loadout, modals.shipyardController.shipyardShipList.listedShips.Keys);
            GameStart.line("click Knight");
            GameStart.line("click Build");
            // The + button raises the count from 1 to 2, so two hulls are ordered.
            GameStart.line("click +");
            GameStart.line("click Purchase");

            Assert.False(modals.shipyardController.gameObject.activeInHierarchy);
            // Both hulls are paid for at purchase: funds fall by 2 × the preset cost before any
            // turn passes.
            Assert.Equal(before - 2 * state.loadoutManager.getPresetCost(loadout.shipPresetData), StoryCampaign.funds(state));
            Assert.Equal(knight.prefabName, yard.getBuildOrder().buildItemPrefabName);
            StoryCampaign.turn();
            // One Knight arrives after the first turn, and one remains on order.
            Assert.Equal(shipsBefore + 1, yard.getLocation().getAllShips(StoryCampaign.player(state)).Count);
            Assert.Equal(1, yard.getBuildOrderRemainingCount());
            StoryCampaign.turn();
            // After the second turn the order is finished and removed.
            Assert.Null(yard.getBuildOrder());
            var built = yard.getLocation().getFleet(StoryCampaign.player(state), StockItemStatus.Active).getList().Where(s => s.getPrefabName() == knight.prefabName);
            // At least two, because the home system may already have held Knights.
            Assert.True(built.Count() >= 2);
        }

        [Fact]
        public void StationOrderedAtALocationShipyardIsBuiltByTurnProcessing()
        {
            State state = GameStart.storyCampaign();
            StarSystem empty = StoryCampaign.emptySystem(state);
            // Buying a utility ship gives the player a presence in the empty system; updateFaction
            // then hands the shipyard to the player.
            new Transactions(state).doShipPurchase(GameDataGlobal.find<ShipData>("Prefabs/Units/Ships/utility"), StoryCampaign.player(state), empty);
            empty.shipyard.updateFaction();
            ShipData station = GameDataGlobal.find<ShipData>("Prefabs/Units/Ships/bigStation");
            state.factionStates.setFunds(StoryCampaign.player(state).factionId, 10000, true);

            // Whether loadout costs are charged is taken from the shipyard itself.
            new Transactions(state).doShipBuild(station, state.loadoutManager.getDefaultLoadout(station.getPrefabName()), empty.shipyard, 1, empty.shipyard.includeLoadoutCosts());
            // Only the station's tradeCost is deducted from the 10000.
            Assert.Equal(10000 - station.tradeCost, StoryCampaign.funds(state));
            StoryCampaign.turn();

            // The null-conditional makes a missing station fail the assertion instead of throwing.
            Assert.Equal(station.prefabName, empty.getStation(StoryCampaign.player(state))?.getPrefabName());
            Assert.Null(empty.shipyard.getBuildOrder());
        }

        [Fact]
        public void ShipyardsFollowTheirLocationOrStation()
        {
            State state = GameStart.storyCampaign();
            Faction me = StoryCampaign.player(state);
            Faction enemy = state.factionStates.factionDataCollection.getEnemies(me)[0];
            StarSystem empty = StoryCampaign.emptySystem(state);
            var buy = new Transactions(state);

            empty.shipyard.updateFaction();
            // With no owners in the system the yard has no faction.
            Assert.Null(empty.shipyard.getFaction());
            buy.doShipPurchase(GameDataGlobal.find<ShipData>("Prefabs/Units/Ships/utility"), me, empty);
            empty.shipyard.updateFaction();
            Assert.Equal(me, empty.shipyard.getFaction());
            // Contested: two owners leave the last sole owner in place.
            buy.doShipPurchase(GameDataGlobal.find<ShipData>("Prefabs/Units/Ships/utility"), enemy, empty);
            empty.shipyard.updateFaction();
            Assert.Equal(me, empty.shipyard.getFaction());

            ShipStock station = StoryCampaign.home(state).getStation(me);
            // A station's yard follows the station, even after the yard is set to another faction.
            station.setFaction(enemy);
            station.shipyard.setFaction(me);
            station.shipyard.updateFaction();
            Assert.Equal(enemy, station.shipyard.getFaction());
        }

        [Fact]
        public void UnpoweredShipyardModuleHoldsTheBuild()
        {
            State state = GameStart.storyCampaign();
            ShipStock station = StoryCampaign.home(state).getStation(StoryCampaign.player(state));
            var yard = station.shipyard;
            // A cruiser: only the shipyard module builds it (the station itself builds frigates).
            ShipData cruiser = GameDataGlobal.find<ShipData>("Prefabs/Units/Ships/bgHeavyCruiser");
            // An order for one cruiser, charging loadout costs.
            new Transactions(state).doShipBuild(cruiser, state.loadoutManager.getDefaultLoadout(cruiser.getPrefabName()), yard, 1, true);
            foreach (ModuleStock m in yard.getShipyardModules()) m.isPowered = false;

            Assert.False(yard.hasEnoughPowerForBuild());
            StoryCampaign.turn();
            StoryCampaign.turn();
            Assert.NotNull(yard.getBuildOrder());
            // Two unpowered turns leave the order in place with no progress at all.
            Assert.Equal(0f, yard.getBuildProgress());

            foreach (ModuleStock m in yard.getShipyardModules()) m.isPowered = true;
            // Once repowered, a single turn finishes the cruiser.
            StoryCampaign.turn();
            Assert.Null(yard.getBuildOrder());
        }

        [Fact]
        public void CancelRefundsOneHullAndRushDeliversAtOnce()
        {
            State state = GameStart.storyCampaign();
            Faction me = StoryCampaign.player(state);
            var yard = StoryCampaign.home(state).getStation(me).shipyard;
            ShipData knight = GameDataGlobal.find<ShipData>("Prefabs/Units/Ships/Knight");
            state.factionStates.setFunds(me.factionId, 10000, true);
            // Three Knights are ordered with 10000 funds available, which is enough for them.
            new Transactions(state).doShipBuild(knight, state.loadoutManager.getDefaultLoadout(knight.getPrefabName()), yard, 3, true);
            int afterOrder = StoryCampaign.funds(state);

            // Cancelling refunds one hull's tradeCost and lowers both the remaining and the
            // initial count from 3 to 2.
            yard.cancelBuildOrder();
            Assert.Equal(afterOrder + knight.tradeCost, StoryCampaign.funds(state));
            Assert.Equal(2, yard.getBuildOrderRemainingCount());
            Assert.Equal(2, yard.getBuildOrderInitialCount());

            // The rush button: protomatter for the unfinished part, then the ship at once.
            Assert.Equal(Mathf.CeilToInt(knight.tradeCost * 0.06f), yard.getBuildProtomatterCost());
            yard.completeBuildProgress();
            // After progress is completed, updateBuildOrder delivers the ship and returns its
            // stock, owned by the player.
            ShipStock rushed = yard.updateBuildOrder();
            Assert.Equal(knight.prefabName, rushed.getPrefabName());
            Assert.Equal(me, rushed.getFaction());
            Assert.Equal(1, yard.getBuildOrderRemainingCount());
            // Progress resets to 0 for the next hull, leaving one still on order.
            Assert.Equal(0f, yard.getBuildProgress());
        }
    }
}
