/*
 * Drives the game through console lines, clicks and frame steps to check that a campaign saved
 * from the pause menu or by autosave comes back with its turn, funds, fleets and ship hull, and
 * that malformed save files leave the running match in place. Each test starts a story campaign in
 * a fresh data folder. Hand-written JSON files are placed in the save folder and opened through
 * the system menus' load box, which waits 240 frames for the reload. Reference comparisons of the
 * supervisor's match or state before and after a load tell a real reload from a kept match.
 */
using System.IO;
using System.Linq;
using JALNERO;
using JALNERO.Console;
using JALNERO.Core.CampaignManager;
using JALNERO.Core.GameState;
using JALNERO.Core.Supervisor;
using JALNERO.Editors.UI.Files;
using JALNERO.UI.SystemMenus;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class SaveLoadTests
    {
        /// Funds set from the console on the campaign screen; Escape opens the pause menu; Save, a
        /// typed name and Confirm write the file; Quit To Title and the title's Load bring the same
        /// turn, funds and fleets back in the manager scene.
        [Fact]
        public void GameSavedFromThePauseMenuLoadsFromTheTitle()
        {
            State state = newCampaign();
            // The two console commands are typed between the backtick lines that open and close
            // the console.
            GameStart.line("`");
            GameStart.type("devtools");
            GameStart.type("setfunds 0 4321");
            GameStart.line("`");
            Assert.Equal(4321, state.factionStates.getFunds(0));
            // The turn is set on the state directly, so a loaded turn of 7 can only come from the
            // saved file.
            state.turn = 7;
            // The fleet summary is taken before saving so it can be compared with the loaded
            // state.
            string fleets = summary(state);

            GameStart.line("esc");
            GameStart.line("click Save");
            // The name field is selected first so the typed name lands in it.
            Object.FindObjectOfType<LoadBoxController>().saveNameField.Select();
            GameStart.type("my game");
            GameStart.line("click Confirm");
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "save", "my game.save")));

            GameStart.line("esc");
            GameStart.line("click Quit To Title");
            GameStart.line("click Confirm");
            // The 120 frames give the scene change to the title time to finish before the scene
            // check.
            Host.RunFrames(120);
            Assert.True(SceneManager.GetSceneByName(Player.Scenes.mainMenu).isLoaded);
            Host.PressKey(KeyCode.Return);
            Host.RunFrames(2);
            GameStart.line("click Load");
            GameStart.line("click my game");
            Host.RunFrames(240);

            State loaded = Service<SupervisorService>.GetInstance().match.state;
            // A different State object shows the state was rebuilt from the file and not kept.
            Assert.NotSame(state, loaded);
            Assert.Equal(4321, loaded.factionStates.getFunds(0));
            Assert.Equal(7, loaded.turn);
            Assert.Equal(fleets, summary(loaded));
            Assert.True(SceneManager.GetSceneByName("manager").isLoaded);
            Assert.Equal(SupervisorService.GameMode.Manager, Service<SupervisorService>.GetInstance().getGameMode());
        }

        [Fact]
        public void AutosaveRewritesTheFileEachTimeAndLoadsBack()
        {
            State state = newCampaign();
            AutosaveController autosave = Object.FindObjectOfType<AutosaveController>();
            // The second autosave must overwrite this one, since funds of 777 are set only between
            // the two.
            Assert.True(autosave.startAutoSave());
            Host.RunFrames(5);

            state.factionStates.setFunds(0, 777);
            // A seasoned ship, damaged but above its recruit's max hull, keeps its hull.
            var ship = state.starMap.starSystems.SelectMany(s => s.fleets).First(f => f.getFaction() == state.factionStates.localPlayerFaction).ships[0];
            ship.setXp(250);
            ship.setHull(ship.getMaxHull() * 0.98f);
            float hull = ship.getHull();
            Assert.True(autosave.startAutoSave());
            Host.RunFrames(5);

            load(systemMenus(), "autosave.save");
            Assert.Equal(777, Service<SupervisorService>.GetInstance().match.state.factionStates.getFunds(0));
            // The ship is looked up by refName in the loaded stock, and its hull is compared to
            // three decimal places.
            Assert.Equal(hull, JALNERO.Core.GameState.Stock.ShipStock.findByRefName(ship.refName).getHull(), 3);
        }

        [Fact]
        public void BrokenSaveKeepsTheCurrentMatchAndFadesBackIn()
        {
            newCampaign();
            SystemMenuController menu = systemMenus();
            var match = Service<SupervisorService>.GetInstance().match;
            // A single empty state object gets past the count check but fails when the game state
            // is initialised.
            writeSave("broken.save", "{\"StateData\":[{}]}");

            load(menu, "broken.save");

            Assert.Same(match, Service<SupervisorService>.GetInstance().match);
            // An alpha of 0 means the fader has faded back in after the failed load.
            Assert.Equal(0f, menu.gameSaveController.fader.fadeImage.color.a);
            Assert.Contains(Service<ConsoleController>.GetInstance().log, l => l.Contains("Error initialising game state"));
        }

        [Fact]
        public void FileWithoutExactlyOneStateReturnsToTheMenu()
        {
            newCampaign();
            SystemMenuController menu = systemMenus();
            var match = Service<SupervisorService>.GetInstance().match;
            writeSave("empty.save", "{\"StateData\":[]}");
            writeSave("double.save", "{\"StateData\":[{},{}]}");

            // The pause menu is checked after the first load, so the second load also starts from
            // it.
            load(menu, "empty.save");
            Assert.True(menu.pauseMenuController.gameObject.activeSelf);
            load(menu, "double.save");

            Assert.Same(match, Service<SupervisorService>.GetInstance().match);
            Assert.True(menu.pauseMenuController.gameObject.activeSelf);
            string[] log = Service<ConsoleController>.GetInstance().log;
            Assert.Contains(log, l => l.Contains("No data found in this file"));
            Assert.Contains(log, l => l.Contains("Multiple items were found in this file"));
        }

        /// Starts the story campaign from the home screen, as StartTests does, in a save folder of its own.
        static State newCampaign()
        {
            GameStart.newDataFolder();
            return GameStart.storyCampaign();
        }

        /// Opens the load box from the pause menu, picks the named file and waits for the fade and the reload.
        static void load(SystemMenuController menu, string fileName)
        {
            // On the home screen there is no pause menu to open, so the load box is opened
            // directly.
            if (menu.operatingMode != SystemMenuController.OperatingMode.HomeScreen)
            {
                menu.activatePause();
            }
            menu.goLoad();
            LoadBoxController box = menu.gameSaveController.loadBoxController;
            box.selectEntry(box.entries.FindIndex(e => e.Name == fileName));
            Host.RunFrames(240);
        }

        static void writeSave(string fileName, string text)
        {
            Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "save"));
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "save", fileName), text);
        }

        static string summary(State state)
        {
            // One line per star system, such as "sys:fleetA/1/3,fleetB/2/2", giving each fleet's
            // refName, faction id and ship count. Two summaries match only if the systems and
            // fleets are in the same order.
            return string.Join("\n", state.starMap.starSystems.Select(s => s.refName + ":" +
                string.Join(",", s.fleets.Select(f => f.getRefName() + "/" + f.getFaction().factionId + "/" + f.ships.Count))));
        }

        /// The scene's system menus.
        static SystemMenuController systemMenus()
        {
            return Object.FindObjectOfType<SystemMenuController>();
        }
    }
}
