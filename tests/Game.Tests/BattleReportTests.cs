using System.Linq;
using JALNERO;
using JALNERO.Core.DFScript;
using JALNERO.Core.GameState;
using JALNERO.Core.Starmap;
using JALNERO.Core.Supervisor;
using JALNERO.Core;
using JALNERO.Core.Tactical;
using JALNERO.Core.Tactical.Ship;
using JALNERO.UI.CampaignManager;
using JALNERO.UI.CampaignManager.Modals;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    /// Battle reports: auto-resolved from the mission info, and handed back from a battle won by play.
    public class BattleReportTests
    {

        /// The system selected on the starmap, its battle's details opened from the hub panel's
        /// mission summary, and their Auto Resolve button clicked; the report is shown.
        static BattleReport autoResolve(StarSystem location)
        {
            GameStart.line("click " + location.name);
            GameStart.line("click Battle");
            GameStart.line("click Auto Resolve");
            ModalManager modals = Object.FindObjectOfType<ModalManager>();
            Assert.Equal(ModalManager.ModalTypes.BattleReport, modals.GetCurrentModal());
            return modals.battleReportController.battleReport.battleReport;
        }

        /// The player's five-ship fleet moved to the location, its arrival handled as the starmap
        /// handles one (the system is explored, so it can be selected).
        static void arrive(State state, StarSystem location)
        {
            StarFleet fleet = state.starMap.starSystems.SelectMany(s => s.fleets).First(f => f.getFaction() == state.factionStates.localPlayerFaction && f.shipCount() == 5);
            StarSystem from = fleet.location;
            fleet.setLocation(location);
            Service<SupervisorService>.GetInstance().events.FireStarmapArrive(fleet, from, location);
        }

        /// The story's fleet arrived at Kepler Reach and First contact started from the mission info:
        /// the battle scene replaces the campaign screen; the fleet, deployed, arrives through the
        /// wormhole and the mission brings the D-SEC patrol in; Escape pauses the battle and Resume
        /// goes on; a Knight picked by the pointer is ordered onto a destroyer; the destroyers fall to
        /// the fleet's fire, and the victory screen's Continue returns to the campaign screen with the
        /// battle's report, whose win completes the campaign's objective: its pop-up's Quit returns to
        /// the title.
        [Fact]
        public void StoryBattleFromTheMissionInfoIsWonByTheFleetsFireAndEndsTheCampaign()
        {
            State state = GameStart.storyBattle();
            SupervisorService supervisor = Service<SupervisorService>.GetInstance();
            Assert.Same(state.starMap.findByRefName("kepler-reach"), state.getTacticalSystem());
            Assert.Equal(SupervisorService.GameMode.Tactical, supervisor.getGameMode());
            Assert.False(SceneManager.GetSceneByName("manager").isLoaded);
            Assert.True(SceneManager.GetSceneByName("battle").isLoaded);
            MapController map = Object.FindObjectOfType<MapController>();
            Assert.Equal("story-first-contact", map.currentMission.missionData.refName);
            Assert.Equal(5, Object.FindObjectsOfType<OperationsControl>().Count(o => o.databaseShip.shipStock.getFaction() == state.factionStates.localPlayerFaction));
            GameStart.line("esc");
            Assert.True(Service<SupervisorService>.GetInstance().match.isPaused());
            GameStart.line("click Resume");
            Assert.False(Service<SupervisorService>.GetInstance().match.isPaused());

            GameStart.line("point Knight");
            GameStart.line("click", 3);
            OperationsControl knight = Assert.Single(ShipSelection.selectedShipOpsPlayer);
            Assert.Equal("Knight", knight.databaseShip.shipData.displayName);
            GameStart.line("point D-SEC destroyer");
            GameStart.line("rclick", 3);
            Assert.Equal("D-SEC destroyer", knight.aiControl.getSingleTargetOps().databaseShip.shipData.displayName);

            for (int i = 0; i < 20000 && map.currentMission.missionState == ConditionCompletionState.Incomplete; i++)
            {
                Host.RunFrame();
            }
            Assert.Equal(ConditionCompletionState.Complete, map.currentMission.missionState);
            GameStart.line("click Continue", 300);

            Assert.True(SceneManager.GetSceneByName("manager").isLoaded);
            ModalManager modals = Object.FindObjectOfType<ModalManager>();
            BattleReport report = modals.battleReportController.battleReport.battleReport;
            Assert.False(report.autoBattle);
            Assert.Equal(state.factionStates.localPlayerFaction, report.winners[0]);
            // the report is finalised as the mission completes (Mission.cs:597), which can come before
            // the last destroyer's loss is reported, so it may list one destroyer or both
            Assert.NotEmpty(report.lostEnemyShips);
            Assert.All(report.lostEnemyShips, s => Assert.Equal("D-SEC destroyer", s.getGameData<JALNERO.Data.ShipData>().displayName));
            Assert.Equal(ConditionCompletionState.Complete, state.campaign.objectives["objective-first-contact"].getConditionCompletionState());
            Assert.Equal(JALNERO.Core.DFScript.Campaigns.ConditionState.Complete, state.campaign.campaignState);
            Assert.Equal(ModalManager.ModalTypes.PopUpMessage, modals.GetCurrentModal());
            Assert.Equal("Patrol complete", modals.popUpMessageController.titleText.text);
            Assert.False(modals.popUpMessageController.continueButton.gameObject.activeSelf);
            Assert.True(modals.popUpMessageController.loadButton.gameObject.activeSelf);

            GameStart.line("click Quit", 120);
            Assert.True(SceneManager.GetSceneByName(Player.Scenes.mainMenu).isLoaded);
            Assert.False(SceneManager.GetSceneByName("manager").isLoaded);
        }

        [Fact]
        public void AutoResolvedLossAtTheBastionListsThePlayerAmongTheLosers()
        {
            State state = GameStart.storyCampaign();
            StarSystem bastion = state.starMap.findByRefName("dsec-bastion");
            arrive(state, bastion);

            BattleReport report = autoResolve(bastion);

            Assert.Equal(ConditionCompletionState.Failed, report.mission.missionState);
            Assert.Equal(state.factionStates.factionDataCollection.getById(1), report.winners[0]);
            Assert.Contains(state.factionStates.localPlayerFaction, report.losers);
            Assert.Equal(5, report.lostShips[state.factionStates.localPlayerFaction].Count);
            Assert.Single(report.lostEnemyShips);
            Assert.Empty(bastion.getFleets(state.factionStates.localPlayerFaction, false));
        }
    }
}
