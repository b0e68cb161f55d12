using System.Linq;
using JALNERO;
using JALNERO.Core.Campaign;
using JALNERO.Core.DFScript;
using JALNERO.Core.DFScript.Missions;
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Starmap;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Data;
using JALNERO.Database;
using JALNERO.UI.CampaignManager;
using JALNERO.UI.SystemMenus;
using JALNERO.UI.Tactical.MissionMessages;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static JALNERO.Data.DFScript.DFScriptController;
using CampaignScript = JALNERO.Core.DFScript.Campaigns.Campaign;
using CampaignConditionState = JALNERO.Core.DFScript.Campaigns.ConditionState;

namespace Game.Tests
{
    /// Campaign scripts (turn-based) and mission scripts (mission clock) as a new game runs them.
    public class ScriptTests
    {
        /// Starts the system's mission as the tactical map does: clock, battle report, mission.
        static Mission startMission(State state, StarSystem system)
        {
            Mission mission = system.getPlayableMission();
            Service<MapClockService>.GetInstance().startFromClockTime(0);
            Service<BattleReportService>.GetInstance().init(mission, system);
            mission.startMission();
            return mission;
        }

        /// Runs the mission clock on by whole seconds, updating the mission once a second.
        static void runSeconds(Mission mission, int seconds)
        {
            for (int i = 0; i < seconds; i++)
            {
                Host.RunFrames(60);
                mission.update();
            }
        }

        /// After a battle the manager cleans up and announces the report.
        static void reportBack(BattleReport report)
        {
            new PostBattleController().cleanUp(report);
            Service<SupervisorService>.GetInstance().events.FirePostMissionReportAvailable(report);
        }

        static MissionMessageManager missionMessages(Mission mission)
        {
            var manager = new GameObject("Mission messages").AddComponent<MissionMessageManager>();
            manager.messageBox = new GameObject("Message box");
            manager.tutorialMessageBox = new GameObject("Tutorial box");
            manager.init(mission);
            return manager;
        }

        [Fact]
        public void StoryCampaignStartTriggerAddsTheFirstObjectiveToMustComplete()
        {
            CampaignScript campaign = GameStart.storyCampaign().campaign;

            Assert.Equal(ConditionCompletionState.Complete, campaign.triggers["trigger-campaign-start"].getConditionCompletionState());
            Assert.False(campaign.triggers["trigger-campaign-start"].isActive());
            Assert.True(campaign.objectives["objective-first-contact"].isActive());
            Assert.Equal(new[] { "objective-first-contact" }, campaign.mustCompleteObjectives.Keys.ToArray());
            Assert.Equal(CampaignConditionState.Incomplete, campaign.campaignState);
        }

        [Fact]
        public void WinningTheStoryMissionCompletesItsObjectiveAndTheCampaign()
        {
            State state = GameStart.storyCampaign();
            StarSystem kepler = state.starMap.starSystems.First(s => s.refName == "kepler-reach");
            Mission mission = startMission(state, kepler);
            Assert.Equal("story-first-contact", mission.missionData.refName);
            Assert.True(state.campaign.isCampaignObjectiveMission(mission));
            Assert.Contains("objective-destroy-dsec", mission.mustCompleteObjectives.Keys);

            foreach (ShipStock enemy in ShipStock.getStock(kepler.activeEnemyShips).ToList())
            {
                enemy.destroy();
                var wreck = new GameObject("Wreck").AddComponent<OperationsControl>();
                wreck.databaseShip = new DatabaseShip(enemy);
                Service<SupervisorService>.GetInstance().events.FireShipDestroyed(wreck);
            }
            Assert.Equal(ConditionCompletionState.Complete, mission.missionState);

            BattleReport report = Service<BattleReportService>.GetInstance().getBattleReport();
            Assert.Equal(state.factionStates.localPlayerFaction, report.winners[0]);
            Assert.Equal(2, report.lostEnemyShips.Count);
            reportBack(report);

            Assert.Equal(ConditionCompletionState.Complete, state.campaign.objectives["objective-first-contact"].getConditionCompletionState());
            Assert.Equal(CampaignConditionState.Complete, state.campaign.campaignState);
        }

        [Fact]
        public void DrillClockStartsAfterItsDelayAndFailsTheMissionAndThePrelude()
        {
            State state = GameStart.storyCampaign(prelude: true);
            StarSystem range = state.starMap.starSystems.First(s => s.refName == "prelude-range");
            Mission mission = startMission(state, range);
            MissionTimer clock = mission.missionTimers["timer-drill"];

            runSeconds(mission, 4);
            Assert.False(clock.active);
            Assert.Single(mission.commandScheduler.scheduledItems);
            runSeconds(mission, 2);
            Assert.True(clock.active);
            Assert.Empty(mission.commandScheduler.scheduledItems);

            runSeconds(mission, 118);
            Assert.Equal(ConditionCompletionState.Incomplete, mission.missionState);
            runSeconds(mission, 2);
            Assert.True(clock.finished);
            Assert.Equal(ConditionCompletionState.Failed, mission.objectives["objective-destroy-dsec"].getConditionCompletionState());
            Assert.Equal(ConditionCompletionState.Failed, mission.missionState);

            reportBack(Service<BattleReportService>.GetInstance().getBattleReport());
            Assert.Equal(ConditionCompletionState.Failed, state.campaign.objectives["objective-training"].getConditionCompletionState());
            Assert.Equal(CampaignConditionState.Failed, state.campaign.campaignState);
        }

        [Fact]
        public void MissionSavedBeforeItsDelayedCommandResumesTheDrillClockAfterLoading()
        {
            State state = GameStart.storyCampaign(prelude: true);
            StarSystem range = state.starMap.starSystems.First(s => s.refName == "prelude-range");
            Mission mission = startMission(state, range);
            missionMessages(mission);
            runSeconds(mission, 3);

            var saved = mission.exportStateData();
            mission.endMission();
            var loaded = new Mission(mission.missionData, range, state);
            loaded.importStateData(saved);
            loaded.startMission(true);
            Service<BattleReportService>.GetInstance().init(loaded, range);
            Service<MapClockService>.GetInstance().startFromClockTime(saved.missionTime);

            Assert.Contains("objective-destroy-dsec", loaded.mustCompleteObjectives.Keys);
            Assert.True(loaded.triggers["trigger-mission-start"].isActive());
            Assert.Equal(5f, loaded.commandScheduler.scheduledItems.Single().startTime, 3);
            runSeconds(loaded, 3);
            Assert.True(loaded.missionTimers["timer-drill"].active);

            // saved again while the clock runs, then loaded: the finish still fails the mission
            var running = loaded.exportStateData();
            loaded.endMission();
            var reloaded = new Mission(mission.missionData, range, state);
            reloaded.importStateData(running);
            reloaded.startMission(true);
            Service<BattleReportService>.GetInstance().init(reloaded, range);
            Service<MapClockService>.GetInstance().startFromClockTime(running.missionTime);
            runSeconds(reloaded, 120);
            Assert.Equal(ConditionCompletionState.Failed, reloaded.missionState);
        }

        [Fact]
        public void CampaignProgressSurvivesExportAndImport()
        {
            State state = GameStart.storyCampaign();
            var saved = state.campaign.exportStateData();

            var restored = new CampaignScript(state.campaign.campaignData, state);
            restored.importStateData(saved);

            Assert.Equal(new[] { "objective-first-contact" }, restored.mustCompleteObjectives.Keys.ToArray());
            Assert.True(restored.objectives["objective-first-contact"].isActive());
            Assert.False(restored.triggers["trigger-campaign-start"].isActive());
            Assert.Equal(new[] { "story-first-contact,Incomplete" }, restored.objectives["objective-first-contact"].getConditionState().stateDataStr);
        }

        [Fact]
        public void CampaignCommandWithADelayWaitsWholeTurns()
        {
            State state = GameStart.storyCampaign();
            CampaignScript campaign = state.campaign;
            campaign.removeFromMustCompleteObjectives("objective-first-contact");
            var delayed = command("AddToMustCompleteObjectives", "campaignObjective", "objective-first-contact", 1.6f);

            int turn = state.turn;
            campaign.commandScheduler.run(delayed);
            Assert.Equal(turn + 2, campaign.commandScheduler.scheduledItems.Single().startTime);

            endTurn();
            Assert.Equal(turn + 1, state.turn);
            Assert.Empty(campaign.mustCompleteObjectives);
            endTurn();
            Assert.Contains("objective-first-contact", campaign.mustCompleteObjectives.Keys);
            Assert.Empty(campaign.commandScheduler.scheduledItems);
        }

        static void endTurn()
        {
            Assert.True(GameStart.turn());
        }

        [Fact]
        public void FailingAMustNotFailObjectiveLosesTheCampaign()
        {
            CampaignScript campaign = GameStart.storyCampaign().campaign;
            campaign.removeFromMustCompleteObjectives("objective-first-contact");

            campaign.commandScheduler.run(command("AddToMustNotFailObjectives", "campaignObjective", "objective-first-contact"));
            Assert.Equal(CampaignConditionState.Incomplete, campaign.campaignState);
            campaign.commandScheduler.run(command("FailObjective", "campaignObjective", "objective-first-contact"));

            Assert.False(campaign.objectives["objective-first-contact"].isActive());
            Assert.Equal(CampaignConditionState.Failed, campaign.campaignState);
        }

        static CommandData command(string name, string key, string value, float delay = 0)
        {
            var data = new CommandData { refName = "command-" + name, command = name, delay = delay, parameterData = new ParameterData() };
            data.parameterData.parameters.Add(new KVPData { key = key, value = value });
            return data;
        }

        [Fact]
        public void SkippedCutsceneBringsScheduledMissionCommandsForward()
        {
            State state = GameStart.storyCampaign(prelude: true);
            Mission mission = startMission(state, state.starMap.starSystems.First(s => s.refName == "prelude-range"));

            mission.cutsceneEnded(new JALNERO.Core.Events.Args.CutsceneArgs { skipTime = true, secondsRemaining = 4.5f });
            runSeconds(mission, 1);

            Assert.True(mission.missionTimers["timer-drill"].active);
        }
    }
}
