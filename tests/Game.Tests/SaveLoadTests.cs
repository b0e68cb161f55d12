using System.IO;
using System.Linq;
using JALNERO;
using JALNERO.Console;
using JALNERO.Core.CampaignManager;
using JALNERO.Core.GameState;
using JALNERO.Core.Supervisor;
using JALNERO.Editors.UI.Files;
using JALNERO.UI.Animation;
using JALNERO.UI.SystemMenus;
using JALNERO.UI.Tactical.CampaignMessages;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static Player.Scenes;

namespace Game.Tests
{
    public class SaveLoadTests
    {
        [Fact]
        public void SavedGameLoadsBackThroughThePauseMenuFileBox()
        {
            State state = newCampaign();
            state.factionStates.setFunds(0, 4321);
            state.turn = 7;
            string fleets = summary(state);
            SystemMenuController menu = systemMenus();

            menu.activatePause();
            menu.goSave();
            LoadBoxController box = menu.gameSaveController.loadBoxController;
            box.saveNameField.text = "my game";
            box.confirmSaveName();
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "save", "my game.save")));

            state.factionStates.setFunds(0, 1);
            state.turn = 1;
            load(menu, "my game.save");

            State loaded = Service<SupervisorService>.GetInstance().match.state;
            Assert.NotSame(state, loaded);
            Assert.Equal(4321, loaded.factionStates.getFunds(0));
            Assert.Equal(7, loaded.turn);
            Assert.Equal(fleets, summary(loaded));
            Assert.True(SceneManager.GetSceneByName("manager").isLoaded);
            Assert.Equal(SupervisorService.GameMode.Manager, Service<SupervisorService>.GetInstance().getGameMode());
        }

        [Fact]
        public void SavedGameLoadsFromTheHomeScreen()
        {
            State state = newCampaign();
            state.factionStates.setFunds(0, 2468);
            SystemMenuController menu = systemMenus();
            menu.activatePause();
            menu.goSave();
            menu.gameSaveController.loadBoxController.confirmSaveName("from title");

            GameStart.mainMenu();
            load(systemMenus(SystemMenuController.OperatingMode.HomeScreen), "from title.save");

            Assert.Equal(2468, Service<SupervisorService>.GetInstance().match.state.factionStates.getFunds(0));
            Assert.True(SceneManager.GetSceneByName("manager").isLoaded);
        }

        [Fact]
        public void AutosaveRewritesTheFileEachTimeAndLoadsBack()
        {
            State state = newCampaign();
            AutosaveController autosave = Object.FindObjectOfType<AutosaveController>();
            Assert.True(autosave.startAutoSave());
            Host.RunFrames(5);

            state.factionStates.setFunds(0, 777);
            Assert.True(autosave.startAutoSave());
            Host.RunFrames(5);

            load(systemMenus(), "autosave.save");
            Assert.Equal(777, Service<SupervisorService>.GetInstance().match.state.factionStates.getFunds(0));
        }

        [Fact]
        public void BrokenSaveKeepsTheCurrentMatchAndFadesBackIn()
        {
            newCampaign();
            SystemMenuController menu = systemMenus();
            var match = Service<SupervisorService>.GetInstance().match;
            writeSave("broken.save", "{\"StateData\":[{}]}");

            load(menu, "broken.save");

            Assert.Same(match, Service<SupervisorService>.GetInstance().match);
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

            load(menu, "empty.save");
            Assert.True(menu.pauseMenuController.gameObject.activeSelf);
            load(menu, "double.save");

            Assert.Same(match, Service<SupervisorService>.GetInstance().match);
            Assert.True(menu.pauseMenuController.gameObject.activeSelf);
            string[] log = Service<ConsoleController>.GetInstance().log;
            Assert.Contains(log, l => l.Contains("No data found in this file"));
            Assert.Contains(log, l => l.Contains("Multiple items were found in this file"));
        }

        /// Starts the story campaign from the home screen, as StartTests does, in a save folder of its own,
        /// and adds the campaign message manager that the manager scene's exportStateData finds by type.
        static State newCampaign()
        {
            Host.SetPersistentDataPath(Path.Combine(Path.GetTempPath(), "tb-saves-" + System.Guid.NewGuid().ToString("N")));
            State state = GameStart.storyCampaign();
            campaignMessages().init(state.campaign);
            return state;
        }

        /// Opens the load box from the pause menu, picks the named file and waits for the fade and the reload.
        static void load(SystemMenuController menu, string fileName)
        {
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
            return string.Join("\n", state.starMap.starSystems.Select(s => s.refName + ":" +
                string.Join(",", s.fleets.Select(f => f.getRefName() + "/" + f.getFaction().factionId + "/" + f.ships.Count))));
        }

        /// The in-game system menus, built as the player builds the title screen's, or the title screen's own.
        static SystemMenuController systemMenus(SystemMenuController.OperatingMode mode = SystemMenuController.OperatingMode.CampaignManager)
        {
            if (mode == SystemMenuController.OperatingMode.HomeScreen)
            {
                return Object.FindObjectOfType<SystemMenuController>();
            }
            GameObject root = new GameObject("In-Game Menus");
            root.SetActive(false);
            SystemMenuController menu = Player.Scenes.systemMenus(root, mode, null);
            root.SetActive(true);
            Host.RunFrames(2);
            return menu;
        }

        static CampaignMessageManager campaignMessages()
        {
            GameObject go = new GameObject("Campaign Messages");
            CampaignMessageManager m = go.AddComponent<CampaignMessageManager>();
            m.messageBox = child(go, "Message Box");
            m.tutorialMessageBox = child(go, "Tutorial Box");
            m.title = printer(m.messageBox, "Title");
            m.description = printer(m.messageBox, "Description");
            m.icon = child(m.messageBox, "Icon").AddComponent<Image>();
            m.messageButtonContainer = child(m.messageBox, "Button");
            m.messageButtonText = printer(m.messageButtonContainer, "Text");
            m.tutorialDescription = printer(m.tutorialMessageBox, "Description");
            m.tutorialButtonContainer = child(m.tutorialMessageBox, "Button");
            m.tutorialButtonText = printer(m.tutorialButtonContainer, "Text");
            return m;
        }

        static TextPrinter printer(GameObject parent, string name)
        {
            GameObject go = child(parent, name);
            go.AddComponent<TextMeshProUGUI>();
            return go.AddComponent<TextPrinter>();
        }
    }
}
