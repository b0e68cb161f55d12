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
    /// Battle reports: auto-resolved from the mission info, and handed back from a battle.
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

        [Fact]
        public void AutoResolvedWinReportsEnemyLossesAndLeavesTheStoryObjectiveOpen()
        {
            State state = GameStart.storyCampaign();
            StarSystem kepler = state.starMap.findByRefName("kepler-reach");
            arrive(state, kepler);
            Assert.True(kepler.isContested());

            BattleReport report = autoResolve(kepler);

            Assert.True(report.autoBattle);
            Assert.Equal(ConditionCompletionState.Complete, report.mission.missionState);
            Assert.Equal(state.factionStates.localPlayerFaction, report.winners[0]);
            Assert.Contains(state.factionStates.factionDataCollection.getById(1), report.losers);
            Assert.Equal(2, report.lostEnemyShips.Count);
            Assert.False(kepler.isContested());
            // a contested battle is the kill-all mission, not the story mission the objective names
            Assert.False(state.campaign.isCampaignObjectiveMission(report.mission));
            Assert.Equal(ConditionCompletionState.Incomplete, state.campaign.objectives["objective-first-contact"].getConditionCompletionState());
        }

        /// The story's fleet arrived at Kepler Reach and its battle started from the mission info: the
        /// fleet, deployed, arrives through the wormhole; Escape pauses the battle and Resume goes on;
        /// a Knight picked by the pointer is ordered onto a destroyer; the destroyers fall to the
        /// fleet's fire, and the victory screen's Continue returns to the campaign screen with the
        /// battle's report.
        [Fact]
        public void StoryBattleFromTheMissionInfoIsWonByTheFleetsFireAndContinueShowsItsReport()
        {
            State state = GameStart.storyBattle();
            Assert.True(SceneManager.GetSceneByName("battle").isLoaded);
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

            MapController map = Object.FindObjectOfType<MapController>();
            for (int i = 0; i < 20000 && map.currentMission.missionState == ConditionCompletionState.Incomplete; i++)
            {
                Host.RunFrame();
            }
            Assert.Equal(ConditionCompletionState.Complete, map.currentMission.missionState);
            GameStart.line("click Continue", 300);

            Assert.True(SceneManager.GetSceneByName("manager").isLoaded);
            ModalManager modals = Object.FindObjectOfType<ModalManager>();
            Assert.Equal(ModalManager.ModalTypes.BattleReport, modals.GetCurrentModal());
            BattleReport report = modals.battleReportController.battleReport.battleReport;
            Assert.False(report.autoBattle);
            // the report is finalised as the mission completes (Mission.cs:597), which can come before
            // the last destroyer's loss is reported, so it may list one destroyer or both
            Assert.NotEmpty(report.lostEnemyShips);
            Assert.All(report.lostEnemyShips, s => Assert.Equal("D-SEC destroyer", s.getGameData<JALNERO.Data.ShipData>().displayName));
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

        /// The story battle won and its report handed back to the campaign screen, as the battle
        /// scene hands it back: the report is shown, the winning objective ends the campaign with
        /// its pop-up, and the pop-up's quit button returns to the title.
        [Fact]
        public void WonStoryBattleEndsTheCampaignWithAPopUpWhoseQuitReturnsToTheTitle()
        {
            State state = GameStart.storyCampaign();
            StarSystem kepler = state.starMap.findByRefName("kepler-reach");
            SupervisorService supervisor = Service<SupervisorService>.GetInstance();
            supervisor.setGameMode(SupervisorService.GameMode.Tactical, new TacticalPayload(kepler));
            Host.RunFrames(60);
            Assert.False(SceneManager.GetSceneByName("manager").isLoaded);
            // The battle, which stops in its preload here, won, and its report handed back as
            // the battle scene's return hands it back.
            BattleReportService battle = Service<BattleReportService>.GetInstance();
            battle.init(kepler.mission, kepler);
            kepler.mission.missionState = ConditionCompletionState.Complete;
            battle.finaliseBattleReport();
            supervisor.setGameMode(SupervisorService.GameMode.Manager, new ManagerPayload { battleReport = battle.getBattleReport() });
            Host.RunFrames(120);

            Assert.Equal(ConditionCompletionState.Complete, state.campaign.objectives["objective-first-contact"].getConditionCompletionState());
            Assert.Equal(JALNERO.Core.DFScript.Campaigns.ConditionState.Complete, state.campaign.campaignState);
            ModalManager modals = Object.FindObjectOfType<ModalManager>();
            Assert.Equal(ModalManager.ModalTypes.PopUpMessage, modals.GetCurrentModal());
            Assert.Equal("Patrol complete", modals.popUpMessageController.titleText.text);
            Assert.False(modals.popUpMessageController.continueButton.gameObject.activeSelf);
            Assert.True(modals.popUpMessageController.loadButton.gameObject.activeSelf);

            GameStart.line("click Quit");
            Host.RunFrames(120);
            Assert.True(SceneManager.GetSceneByName(Player.Scenes.mainMenu).isLoaded);
            Assert.False(SceneManager.GetSceneByName("manager").isLoaded);
        }
    }
}
