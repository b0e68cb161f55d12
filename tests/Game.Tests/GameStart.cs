using JALNERO;
using JALNERO.Console;
using JALNERO.Core.GameState;
using JALNERO.Core.Supervisor;
using JALNERO.UI.SystemMenus;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace Game.Tests
{
    /// Starts the game as the player does: its scene builders, the main menu, frames, a key press.
    public static class GameStart
    {
        /// Saves and options go to a new folder of the test's own; answers its path.
        public static string newDataFolder()
        {
            string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "tb-" + System.Guid.NewGuid().ToString("N"));
            Host.SetPersistentDataPath(folder);
            return folder;
        }

        public static void mainMenu()
        {
            Host.Reset();
            // The input manager keeps each input's press history (double clicks) for the process's life;
            // a new run's clock starts again at 0, so the history goes with the old clock.
            var presses = (System.Collections.IDictionary)typeof(JALNERO.Core.GBInput.GBInputManager)
                .GetField("pressTimes", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            foreach (JALNERO.Core.GBInput.PressTime press in presses.Values) press.lastPressTimes = new float[3];
            Service<SupervisorService>.Init();
            Service<ConsoleController>.GetInstance().amVisible = false;
            Player.Scenes.register();
            SceneManager.LoadScene(Player.Scenes.mainMenu);
            Host.RunFrames(3);
            // Any key reveals the home screen's buttons.
            Host.PressKey(KeyCode.Return);
            Host.RunFrames(2);
        }

        /// A new story campaign (or the prelude), started through the title menu's own handler.
        public static State storyCampaign(bool prelude = false)
        {
            mainMenu();
            var home = Object.FindObjectOfType<HomeScreenMenuController>();
            if (prelude) home.launchPreludeCampaignGame(); else home.launchStoryCampaignGame();
            Host.RunFrames(180);
            return Service<SupervisorService>.GetInstance().match.state;
        }

        /// The story's battle at Kepler Reach by the player's lines: the fleet sent there and its turn
        /// ended, the system's mission (First contact) started from its details and, unless told not to,
        /// the fleet deployed through the wormhole; beforeSending, if given, runs first on the campaign
        /// screen (e.g. a refit).
        public static State storyBattle(System.Action<State> beforeSending = null, bool deploy = true)
        {
            State state = storyCampaign();
            beforeSending?.Invoke(state);
            line("click Sol Gate");
            line("click Fleets");
            line("click New fleet/Checkbox");
            line("rclick Kepler Reach");
            turn();
            Host.RunFrames(300);
            line("click Kepler Reach");
            line("click Mission");
            line("click Start Mission", 400);
            if (deploy) line("click Deploy All", 600);
            return state;
        }

        /// Clicks the campaign screen's End Turn button and runs frames until the turn's processing
        /// reports complete, at most maxFrames; answers whether it completed.
        public static bool turn(int maxFrames = 600)
        {
            bool done = false;
            System.EventHandler<JALNERO.Core.Events.Args.GameEventArgs> complete = (s, e) => done = true;
            var events = Service<SupervisorService>.GetInstance().events;
            events.TurnProcessingComplete += complete;
            Player.Program.type("click End Turn");
            for (int i = 0; i < maxFrames && !done; i++)
            {
                Host.RunFrame();
            }
            events.TurnProcessingComplete -= complete;
            return done;
        }

        /// A stdin line as the player takes it ("click NAME", "set NAME VALUE", "key NAME", "esc", typed
        /// text), then frames.
        public static void line(string text, int frames = 2)
        {
            Player.Program.type(text);
            Host.RunFrames(frames);
        }

        /// Types a line into the focused input field, as the player passes stdin.
        public static void type(string line)
        {
            Host.SetInputString(line + "\n");
            Host.RunFrames(2);
        }
    }
}
