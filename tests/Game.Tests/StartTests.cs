using System.Linq;
using JALNERO;
using JALNERO.Console;
using JALNERO.Core.Supervisor;
using JALNERO.Data;
using JALNERO.UI.SystemMenus;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainMenuBootsFromShippedDataAndConsoleRunsCommands()
        {
            GameStart.mainMenu();

            Assert.True(WeightClassData.list.Count > 0);
            Assert.True(ShipData.list.Count > 0);
            JALNERO.Core.Match match = Service<SupervisorService>.GetInstance().match;
            Assert.Equal(JALNERO.Core.GameType.TitleScreen, match.state.gameOptions.gameType);

            GameStart.pressConsoleKey();
            ConsoleController console = Service<ConsoleController>.GetInstance();
            Assert.True(console.amVisible);

            GameStart.type("devtools");
            GameStart.type("setfunds 0 500");
            Assert.Equal(500, match.state.factionStates.getFunds(0));
            Assert.Contains(console.log, l => l.Contains("setfunds 0 500"));
        }

        [Fact]
        public void NewStoryCampaignFromTheMenuLoadsSupervisorAndManager()
        {
            var state = GameStart.storyCampaign();

            Assert.True(SceneManager.GetSceneByName("!supervisor").isLoaded);
            Assert.True(SceneManager.GetSceneByName("manager").isLoaded);
            Assert.Equal("campaign/story", state.campaignPackage.campaignData.campaignId);
            Assert.Equal(SupervisorService.GameMode.Manager, Service<SupervisorService>.GetInstance().getGameMode());
            Assert.NotNull(state.factionStates.localPlayerFaction);
            Assert.True(state.starMap.starSystems.Count > 1);
            Assert.Contains(state.starMap.starSystems.SelectMany(s => s.fleets), f => f.getFaction() == state.factionStates.localPlayerFaction);
        }
    }
}
