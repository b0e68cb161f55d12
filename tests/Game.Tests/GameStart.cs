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
        public static void mainMenu()
        {
            Host.Reset();
            Service<SupervisorService>.Init();
            Service<ConsoleController>.GetInstance().amVisible = false;
            Player.Scenes.register();
            SceneManager.LoadScene(Player.Scenes.mainMenu);
            Host.RunFrames(3);
            // Any key reveals the home screen's buttons.
            Host.PressKey(KeyCode.Return);
            Host.RunFrames(2);
        }

        /// A new story campaign, started through the title menu's own handler.
        public static State storyCampaign()
        {
            mainMenu();
            Object.FindObjectOfType<HomeScreenMenuController>().launchStoryCampaignGame();
            Host.RunFrames(180);
            return Service<SupervisorService>.GetInstance().match.state;
        }

        /// Fires the turn as the end-turn button does and runs frames (eachFrame after each) until
        /// its processing reports complete, at most maxFrames; answers whether it completed.
        public static bool turn(int maxFrames = 600, System.Action eachFrame = null)
        {
            bool done = false;
            System.EventHandler<JALNERO.Core.Events.Args.GameEventArgs> complete = (s, e) => done = true;
            var events = Service<SupervisorService>.GetInstance().events;
            events.TurnProcessingComplete += complete;
            events.FireTurn();
            for (int i = 0; i < maxFrames && !done; i++)
            {
                Host.RunFrame();
                eachFrame?.Invoke();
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

        public static void pressConsoleKey()
        {
            Host.HoldKey(KeyCode.LeftControl, true);
            Host.PressKey(KeyCode.BackQuote);
            Host.RunFrames(2);
            Host.HoldKey(KeyCode.LeftControl, false);
        }
    }
}
