using System.Linq;
using JALNERO.Core;
using JALNERO.Core.DFScript;
using JALNERO.Core.Tactical;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Core.Tactical.Ship.AI;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    /// The battle screen's orders, keys, abilities and withdraw, by the player's lines in the story's
    /// battle at Kepler Reach.
    public class BattleScreenTests
    {
        static string text(string name)
        {
            return string.Join(" ", GameObject.Find(name).GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text));
        }

        /// The utility ship, pointed at beside the wormhole and selected, is ordered into empty space
        /// (Move, its key M, then a right click there), then, the patrol destroyed by the fleet, to mine
        /// the nearest asteroid (H); Y doubles the game speed meanwhile.
        [Fact]
        public void TheUtilityShipMovesIntoEmptySpaceByItsKeyAndMinesByMineNearest()
        {
            GameStart.storyBattle();
            Assert.Contains("Your ships are exiting hyperspace", Object.FindObjectsOfType<TextMeshProUGUI>().Select(t => t.text));
            GameStart.line("point Utility ship");
            GameStart.line("click", 3);
            OperationsControl utility = Assert.Single(ShipSelection.selectedShipOps);
            Assert.Equal("Utility ship", utility.databaseShip.shipData.displayName);

            GameStart.line("key M", 3);
            GameStart.line("point 1600 540", 3);
            Assert.Null(ShipSelection.getPointerItemOps());
            Vector3 target = ShipSelection.moveOrderPosition;
            Assert.NotEqual(Vector3.zero, target);
            float before = Vector3.Distance(utility.transform.position, target);
            GameStart.line("rclick", 300);
            Assert.True(Vector3.Distance(utility.transform.position, target) < before / 2);

            GameStart.line("key Y", 3);
            Assert.Contains("2x", text("Game Speed"));
            Assert.Equal("Mine Nearest", Object.FindObjectsOfType<JALNERO.UI.Buttons.ConfigurableButton>().Single(b => b.name == "MineNearest").toolTip.label.text);
            // the asteroids lie beyond the patrol at the centre, so the utility ship, sent at once, can
            // meet the destroyers on its way and be shot down: it mines once the fleet has won
            MapController map = Object.FindObjectOfType<MapController>();
            for (int i = 0; i < 20000 && map.currentMission.missionState == ConditionCompletionState.Incomplete; i++)
            {
                Host.RunFrame();
            }
            GameStart.line("key H", 3);
            for (int i = 0; i < 12000 && utility.databaseShip.shipStock.getOre() == 0; i++)
            {
                Host.RunFrame();
            }
            Assert.True(utility.databaseShip.shipStock.getOre() > 0);
        }

        /// The Repair bay researched (its research set by the console), fitted in the loadout editor to a new Knight loadout and the
        /// Knight refitted with it in Outfitting; in the battle, that Knight, damaged (console sethull), repairs its
        /// hull from its ability button once the bay has charged. H, Mine Nearest's key, leaves its fire
        /// alone and K holds it; the hull's two loadouts queued at Sol Gate are two items.
        [Fact]
        public void AKnightRefittedWithARepairBayRepairsItselfFromItsAbilityButton()
        {
            GameStart.storyBattle(state =>
            {
                foreach (string line in new[] { "`", "devtools", "setresearch 0 40", "`" })
                {
                    GameStart.line(line);
                }
                GameStart.line("click Research");
                GameStart.line("click Repair bay");
                foreach (string line in new[] { "click Design", "click Loadout", "click Create", "click Module Port", "click Change",
                    "click Equipment", "click Equip", "click Save", "click Close", "click Close", "click Outfitting", "click Ship" })
                {
                    GameStart.line(line);
                }
                GameStart.line("click Loadout", 30);
                GameStart.line("click <New loadout>");
                GameStart.line("click Starmap");
            });
            GameStart.line("point Knight 2");
            GameStart.line("click", 3);
            OperationsControl knight = Assert.Single(ShipSelection.selectedShipOps);
            AbilityTracker bay = Assert.Single(knight.abilityController.getTrackers());
            // H is Mine Nearest's key alone; K holds the Knight's fire
            GameStart.line("key H", 3);
            Assert.Equal(WeaponBehaviours.FireAtWill, knight.aiControl.getWeaponBehaviour());
            GameStart.line("key K", 3);
            Assert.Equal(WeaponBehaviours.HoldFire, knight.aiControl.getWeaponBehaviour());
            foreach (string line in new[] { "`", "sethull 50", "`" })
            {
                GameStart.line(line);
            }
            float damaged = knight.databaseShip.shipStock.getHull();
            Assert.True(damaged < knight.databaseShip.shipData.hull);
            for (int i = 0; i < 3000 && !bay.isReady(); i++)
            {
                Host.RunFrame();
            }

            GameStart.line("click Repair bay", 300);
            Assert.True(knight.databaseShip.shipStock.getHull() > damaged);

            // the hull's two loadouts, queued one after the other at Sol Gate, are two items
            GameStart.line("key B");
            GameStart.line("click Sol Gate/Knight");
            GameStart.line("click Sol Gate/<New loadout>");
            Assert.Equal(2, Object.FindObjectsOfType<JALNERO.UI.Tactical.ShipBuild.BuildQueueUIItem>().Select(t => t.buildQueueItem).Distinct().Count());
        }

        /// Every ship ordered into the wormhole (Evacuate, J),
        /// then Withdraw: the battle ends as failed, and the defeat screen's Quit with its confirm
        /// returns to the title.
        [Fact]
        public void EvacuatingEveryShipThenWithdrawFailsTheBattleAndQuitReturnsToTheTitle()
        {
            GameStart.storyBattle();
            MapController map = Object.FindObjectOfType<MapController>();
            // Clicks half a second apart, as the player takes its lines: two releases within
            // GBInputManager.doublePressTime are a double click, which toggles the ship back off.
            GameStart.line("point Knight");
            GameStart.line("click", 31);
            foreach (string ship in new[] { "Knight 2", "Utility ship", "Assault carrier APC" })
            {
                GameStart.line("point " + ship);
                GameStart.line("shift click", 31);
            }
            // The recon frigate stands behind the second Knight from the camera: its ship list button.
            GameStart.line("shift click Ship List/Recon frigate", 31);
            Assert.Equal(5, ShipSelection.selectedShipOps.Distinct().Count());
            GameStart.line("key J", 3);
            GameObject offer = GameObject.Find("Withdraw").transform.Find("Offer").gameObject;
            for (int i = 0; i < 6000 && !offer.activeSelf; i++)
            {
                Host.RunFrame();
            }

            GameStart.line("click Withdraw", 400);
            Assert.Equal(ConditionCompletionState.Failed, map.currentMission.missionState);
            var battleAis = map.tacticalAi.ToList();
            Assert.NotEmpty(battleAis);
            GameStart.line("click Quit");
            GameStart.line("click Confirm", 120);
            Assert.False(SceneManager.GetSceneByName("battle").isLoaded);
            Assert.True(SceneManager.GetSceneByName(Player.Scenes.mainMenu).isLoaded);
            // The battle's AIs no longer hear of new ships once the battle is gone.
            var newShip = (System.Delegate)typeof(JALNERO.Core.Events.GameEvents).GetField("NewShip", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .GetValue(JALNERO.Core.Supervisor.SupervisorService.GetInstance().events);
            Assert.DoesNotContain(newShip?.GetInvocationList() ?? new System.Delegate[0], d => battleAis.Contains(d.Target));
        }
    }
}
