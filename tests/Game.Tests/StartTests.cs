/*
 * End-to-end start-up tests: the main menu boots from the shipped data, the console runs commands,
 * each route into a game (story campaign, zone-control skirmish, sector assault, custom campaign)
 * loads the manager scene with the right settings, and the credits roll and return. Each test
 * boots through GameStart, drives the UI with console lines such as "click", "set", "shift click",
 * "rclick" and "esc", and reads results from SupervisorService's match, the loaded scenes and
 * objects found in them.
 */
using System.IO;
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

            // Both static data lists are filled during boot, so they must not be empty.
            Assert.True(WeightClassData.list.Count > 0);
            Assert.True(ShipData.list.Count > 0);
            JALNERO.Core.Match match = Service<SupervisorService>.GetInstance().match;
            // The title screen runs a match of its own, of type TitleScreen.
            Assert.Equal(JALNERO.Core.GameType.TitleScreen, match.state.gameOptions.gameType);

            GameStart.line("`");
            ConsoleController console = Service<ConsoleController>.GetInstance();
            Assert.True(console.amVisible);

            // A blank line keeps the field's focus for the lines after it.
            GameStart.type("");
            GameStart.type("devtools");
            // Sets faction 0's funds to 500; the command is available only after devtools.
            GameStart.type("setfunds 0 500");
            Assert.Equal(500, match.state.factionStates.getFunds(0));
            // The console log records the command line itself.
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
            // At least one fleet on the map belongs to the local player.
            Assert.Contains(state.starMap.starSystems.SelectMany(s => s.fleets), f => f.getFaction() == state.factionStates.localPlayerFaction);
        }

        /// The skirmish opens on the Shipyard tab, where a ship bought is built at once (instant
        /// build) at the player's staging area and raises its Ship built notification; the fleets
        /// there, ticked, are sent at the D-SEC's staging area, the second of that name.
        [Fact]
        public void ZoneControlSkirmishBuildsABoughtShipAtOnceAndSendsItsFleetsAtTheSecondStagingArea()
        {
            GameStart.mainMenu();

            GameStart.line("click Skirmish");
            GameStart.line("click ZoneControl");
            // The ZoneControl map is expected to include a fleet named Relay station.
            GameStart.line("click Launch", 180);

            Assert.True(SceneManager.GetSceneByName("manager").isLoaded);
            var state = Service<SupervisorService>.GetInstance().match.state;
            Assert.Equal(JALNERO.Core.GameType.Skirmish, state.gameOptions.gameType);
            Assert.Equal(JALNERO.Core.VictoryConditionInfo.VictoryCondition.ZoneControl, state.gameOptions.objectiveType);
            Assert.Contains(state.starMap.starSystems.SelectMany(s => s.fleets), f => f.getName() == "Relay station");

            var me = state.factionStates.localPlayerFaction;
            // Single: exactly one system holds the player's station, and that system is the
            // staging area.
            var staging = state.starMap.starSystems.Single(s => s.getStation(me) != null);
            int ships = staging.getAllShips(me).Count;
            GameStart.line("click Build");
            GameStart.line("click Purchase");
            // With instant build the count rises by one straight after Purchase, and no build
            // order is left behind.
            Assert.Equal(ships + 1, staging.getAllShips(me).Count);
            Assert.Null(staging.getStation(me).shipyard.getBuildOrder());
            Assert.Contains(state.notificationController.getNotifications(), n => n.notificationType == JALNERO.Core.Campaign.Notifications.NotificationController.NotificationType.ShipBuilt && n.location == staging);

            // The D-SEC system is the one holding D-SEC's main station fleet; Single throws unless
            // there is exactly one.
            var dsec = state.starMap.starSystems.Single(s => s.fleets.Any(f => f.isMainStationFleet() && f.getFaction().name == "D-SEC"));
            GameStart.line("click Starmap", 10);
            GameStart.line("click Staging area");
            GameStart.line("click Fleets");
            // Ticks the new fleet; the shift click on the second checkbox ticks the rest, and the
            // right click on the second Staging area sends them there.
            GameStart.line("click New fleet/Checkbox");
            GameStart.line("shift click Checkbox 2");
            GameStart.line("rclick Staging area 2");
            Assert.True(GameStart.turn());
            Host.RunFrames(300);
            // Two turns with 300 frames between them give the fleets time to arrive.
            Assert.True(GameStart.turn());
            // every ship but the station
            Assert.Single(staging.getAllShips(me));
            // Every ship that was at staging before the purchase arrives: if staging had a station
            // and 3 ships (4) and then bought one (5), 4 leave and 4 reach the D-SEC system.
            Assert.Equal(ships, dsec.getAllShips(me).Count);
        }

        [Fact]
        public void SectorAssaultFromItsSetupScreenLoadsManager()
        {
            GameStart.mainMenu();

            GameStart.line("click Sector Assault");
            GameStart.line("set Difficulty 2");
            GameStart.line("click Hull Color");
            GameStart.line("set Hull Color Picker #FF0000");
            GameStart.line("click Launch", 180);

            Assert.True(SceneManager.GetSceneByName("manager").isLoaded);
            var state = Service<SupervisorService>.GetInstance().match.state;
            Assert.Equal("campaign/sectorAssault", state.campaignPackage.campaignData.campaignId);
            // With difficulty 2 set, the test expects a starting value of 10000.
            Assert.Equal(10000, state.gameOptions.playerStartingValue);
            // #FF0000 is pure red, Color.red, and must end up as the player's areas colour.
            Assert.Equal(Color.red, state.factionStates.localPlayerFaction.areas);
        }

        /// The custom list's Back returns to the title's buttons. A custom campaign folder whose
        /// main.campaign is broken is logged and left out of the list.
        [Fact]
        public void CampaignClickedInTheCustomListStartsBesideABrokenFolder()
        {
            GameStart.newDataFolder();
            string broken = Path.Combine(Application.persistentDataPath, "customData", "campaigns", "broken");
            Directory.CreateDirectory(broken);
            // An empty JSON object as main.campaign makes this campaign folder broken.
            File.WriteAllText(Path.Combine(broken, "main.campaign"), "{}");
            GameStart.mainMenu();

            GameStart.line("click Custom");
            GameStart.line("click Back");
            // Back removes the custom list and brings back the title's menu.
            Assert.Null(Object.FindObjectOfType<JALNERO.UI.SystemMenus.CustomCampaigns.CustomCampaignListController>());
            Assert.NotNull(Object.FindObjectOfType<HomeScreenMenuController>());
            GameStart.line("click Custom");
            GameStart.line("click Station defence");
            GameStart.line("click Start", 180);

            Assert.True(SceneManager.GetSceneByName("manager").isLoaded);
            Assert.Equal("ia/stationDefence", Service<SupervisorService>.GetInstance().match.state.campaignPackage.campaignData.campaignId);
        }

        [Fact]
        public void CreditsRollAndEscapeReturnsToTheTitle()
        {
            GameStart.mainMenu();

            GameStart.line("click Credits", 120);
            JALNERO.Menu.Credits credits = Object.FindObjectOfType<JALNERO.Menu.Credits>();
            string first = credits.lines[0].text;
            // The frame count covers one whole credit interval: creditTime 2.5 gives 150 + 1 = 151
            // frames, enough for the first line to change.
            Host.RunFrames((int)(credits.creditTime * 60) + 1);
            Assert.NotEqual(first, credits.lines[0].text);

            GameStart.line("esc", 3);
            // Escape unloads the credits scene and loads the title scene again.
            Assert.True(SceneManager.GetSceneByName(Player.Scenes.mainMenu).isLoaded);
            Assert.False(SceneManager.GetSceneByName("credits").isLoaded);
        }
    }
}
