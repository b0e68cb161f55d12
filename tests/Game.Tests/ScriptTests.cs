using System.Linq;
using JALNERO;
using JALNERO.Core.DFScript;
using JALNERO.Core.DFScript.Missions;
using JALNERO.Core.GameState;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical;
using JALNERO.Data;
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
        /// The Prelude's training range by the player's lines: a fleet sent from the dock, the turn
        /// ended and the range's mission started from its details; answers the battle scene's map
        /// controller once it runs the mission.
        static MapController preludeBattle()
        {
            GameStart.storyCampaign(prelude: true);
            GameStart.line("click Fleet Dock");
            GameStart.line("click Fleets");
            GameStart.line("click New fleet/Checkbox");
            GameStart.line("rclick Training Range");
            Assert.True(GameStart.turn());
            Host.RunFrames(300);
            GameStart.line("click Training Range");
            GameStart.line("click Mission");
            GameStart.line("click Start Mission");
            return battleMap();
        }

        /// The battle scene's map controller, once it runs a mission (after a start or a load).
        static MapController battleMap()
        {
            MapController map = null;
            for (int i = 0; i < 600 && map?.currentMission == null; i++)
            {
                Host.RunFrame();
                map = Object.FindObjectOfType<MapController>();
            }
            return map;
        }

        /// Runs frames until the battle's mission clock reaches the given second.
        static void runTo(MapController map, float seconds)
        {
            for (int i = 0; i < 9000 && map.currentMission.missionTime < seconds; i++)
            {
                Host.RunFrame();
            }
        }

        /// Saves the battle from its pause menu under the name; the battle goes on.
        static void save(string name)
        {
            GameStart.line("esc");
            GameStart.line("click Save");
            GameStart.line(name);
            GameStart.line("click Confirm");
        }

        /// Loads the named save from the battle's pause menu; answers the map controller of the
        /// battle scene it loads.
        static MapController load(string name)
        {
            GameStart.line("esc");
            GameStart.line("click Load");
            GameStart.line("click " + name, 240);
            return battleMap();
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

        /// The drill clock starts 5 s into the training range, by the mission's delayed command;
        /// saved from the pause menu while it runs and loaded, it runs out at 120 s and fails the
        /// mission, and the defeat screen offers no Continue: the Prelude is lost.
        [Fact]
        public void DrillClockStartsAfterItsDelayAndFailsTheMissionAndThePrelude()
        {
            GameStart.newDataFolder();
            MapController map = preludeBattle();
            MissionTimer clock = map.currentMission.missionTimers["timer-drill"];

            runTo(map, 4);
            Assert.False(clock.active);
            Assert.Single(map.currentMission.commandScheduler.scheduledItems);
            runTo(map, 6);
            Assert.True(clock.active);
            Assert.Empty(map.currentMission.commandScheduler.scheduledItems);

            save("running");
            map = load("running");
            Mission mission = map.currentMission;
            clock = mission.missionTimers["timer-drill"];
            Assert.True(clock.active);
            runTo(map, 124);
            Assert.Equal(ConditionCompletionState.Incomplete, mission.missionState);
            runTo(map, 126);
            Assert.True(clock.finished);
            Assert.Equal(ConditionCompletionState.Failed, mission.objectives["objective-destroy-dsec"].getConditionCompletionState());
            Assert.Equal(ConditionCompletionState.Failed, mission.missionState);

            Transform buttons = GameObject.Find("Victory Screen").transform.Find("Buttons");
            Assert.True(buttons.gameObject.activeSelf);
            Assert.False(buttons.Find("Continue").gameObject.activeSelf);
            Assert.True(buttons.Find("Restart").gameObject.activeSelf);
        }

        /// Saved from the pause menu 3 s in, before the drill clock's delayed command, and loaded:
        /// the command waits again for 5 s of mission time, then starts the clock.
        [Fact]
        public void MissionSavedBeforeItsDelayedCommandResumesTheDrillClockAfterLoading()
        {
            GameStart.newDataFolder();
            MapController map = preludeBattle();
            runTo(map, 3);
            save("drill");

            MapController loaded = load("drill");
            Assert.NotSame(map, loaded);
            Mission mission = loaded.currentMission;
            Assert.Contains("objective-destroy-dsec", mission.mustCompleteObjectives.Keys);
            Assert.True(mission.triggers["trigger-mission-start"].isActive());
            Assert.False(mission.missionTimers["timer-drill"].active);
            Assert.Equal(5f, mission.commandScheduler.scheduledItems.Single().startTime, 3);
            runTo(loaded, 6);
            Assert.True(mission.missionTimers["timer-drill"].active);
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

        /// A cutscene ended by a skip (the camera's event) brings the mission's scheduled commands
        /// forward by the time it had left: the drill clock starts at once.
        [Fact]
        public void SkippedCutsceneBringsScheduledMissionCommandsForward()
        {
            MapController map = preludeBattle();

            Service<SupervisorService>.GetInstance().events.FireCutsceneEnded(4.5, true);
            runTo(map, 1);

            Assert.True(map.currentMission.missionTimers["timer-drill"].active);
        }
    }
}
