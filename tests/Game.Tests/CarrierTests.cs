using System.Linq;
using JALNERO.Core.GameState;
using JALNERO.Core.Tactical.Ship;
using JALNERO.UI.Tactical.ShipBuild;
using JALNERO.UI.Tactical.ShipList;
using JALNERO.UI.Tactical.ShipList.Ship;
using JALNERO.UI.Tactical.StationManager;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    /// The battle's build queues, carriers and ship list, by the player's lines in the story's battle
    /// at Kepler Reach.
    public class CarrierTests
    {
        static int funds(State state)
        {
            return state.factionStates.getFunds(state.factionStates.localPlayerFaction.factionId);
        }

        static OperationsControl[] ships(State state, string name)
        {
            return Object.FindObjectsOfType<OperationsControl>().Where(o => o.databaseShip.shipData.displayName == name
                && o.databaseShip.shipStock.getFaction() == state.factionStates.localPlayerFaction).ToArray();
        }

        /// The story's battle at Kepler Reach started with the fleet left in hyperspace (the D-SEC
        /// destroyer stays whole), an Odyssey carrier queued at Sol Gate's yard with B: it comes
        /// through the wormhole; answers it.
        static OperationsControl carrierInBattle(State state)
        {
            GameStart.line("key B");
            GameStart.line("click Sol Gate/Odyssey carrier", 600);
            return ships(state, "Odyssey carrier").Single();
        }

        [Fact]
        public void KeyBOpensTheBuildQueuesAndAKnightQueuedAtSolGateIsPaidAndJoinsTheBattle()
        {
            State state = GameStart.storyBattle();
            Assert.Equal(2, ships(state, "Knight").Length);

            GameStart.line("key B");
            Assert.True(Object.FindObjectOfType<BuildQueuesUI>() != null);
            int before = funds(state);
            GameStart.line("click Sol Gate/Knight", 300);

            Assert.True(funds(state) < before);
            Assert.Equal(3, ships(state, "Knight").Count(k => k.databaseShip.shipStock.getStatus() == JALNERO.Core.GameState.Stock.StockItemStatus.Active));
        }

        /// Of two Knights queued at Sol Gate, the queued tile shows its Cancel only while the pointer
        /// is over it: hovered, its Cancel takes one off, and one Knight comes.
        [Fact]
        public void AQueuedKnightIsCancelledFromItsHoveredTile()
        {
            State state = GameStart.storyBattle();
            GameStart.line("key B");
            GameStart.line("click Sol Gate/Knight");
            GameStart.line("click Sol Gate/Knight");
            BuildQueueUIItem queued = Object.FindObjectsOfType<BuildQueueUIItem>().Single(t => !t.isDisplayedItem);
            Assert.Equal(2, queued.buildQueueItem.buildCount);
            Assert.False(queued.cancelButton.activeSelf);

            GameStart.line("hover Queued");
            GameStart.line("click Cancel", 400);

            Assert.Equal(3, ships(state, "Knight").Length);
        }

        [Fact]
        public void ShipListNamesTheFleetsShips()
        {
            GameStart.storyBattle();

            string[] names = Object.FindObjectOfType<ShipList>().GetComponentsInChildren<ShipButton>().Select(b => b.designName.text).OrderBy(n => n).ToArray();

            Assert.Equal(new[] { "Assault carrier APC", "Knight", "Knight", "Recon frigate", "Utility ship" }, names);
        }

        [Fact]
        public void CarrierLaunchesItsFightersWithShiftTTheyFireAndShiftRDocksThem()
        {
            State state = GameStart.storyBattle(deploy: false);
            OperationsControl carrier = carrierInBattle(state);
            Assert.Equal(6, carrier.hangar.hangarGroupDocked.Count);
            OperationsControl[] enemies = Object.FindObjectsOfType<OperationsControl>().Where(o => o.databaseShip.shipData.displayName.StartsWith("D-SEC")).ToArray();
            System.Func<float> hull = () => enemies.Sum(o => o.databaseShip.shipStock.getHull());
            float before = hull();

            // the patrol holds the system's centre, far from the wormhole: the carrier, selected, is
            // ordered onto a destroyer, and sends its squadrons at it
            GameStart.line("point Odyssey carrier");
            GameStart.line("click", 3);
            GameStart.line("shift key T");
            GameStart.line("point D-SEC destroyer");
            GameStart.line("rclick", 3);
            for (int i = 0; i < 4000 && hull() == before; i++) Host.RunFrame();
            Assert.NotEmpty(carrier.hangar.hangarGroupLaunched);
            Assert.Contains(carrier.hangar.hangarGroupLaunched, f => f.gameObject.GetComponentInChildren<Gunner>().lastFire > 0);
            Assert.True(hull() < before);

            GameStart.line("shift key R");
            for (int i = 0; i < 3000 && carrier.hangar.hangarGroupLaunched.Count > 0; i++) Host.RunFrame();
            Assert.Empty(carrier.hangar.hangarGroupLaunched);
            Assert.NotEmpty(carrier.hangar.hangarGroupDocked);
        }

        [Fact]
        public void AnEmptyHangarSlotBuildsAFighterIntoThatSlot()
        {
            State state = GameStart.storyBattle(deploy: false);
            OperationsControl carrier = carrierInBattle(state);
            int before = funds(state);

            GameStart.line("click Change");
            GameStart.line("click Bomber/Build", 60);

            Assert.Equal("Bomber", carrier.databaseShip.shipStock.hangarAssignment.getSlot(2)?.displayName);
            Assert.Equal(9, carrier.hangar.hangarGroupAll.Count);
            Assert.True(funds(state) < before);
        }
    }
}
