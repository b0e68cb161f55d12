// The start: does the engine's part and no more. It sets the paths, registers the scene builders,
// loads the first scene, runs frames, and passes the lines typed on stdin to the game as keyboard
// input: "`" (or "ctrl+`") is the console key, "esc" is Escape, "click NAME" clicks the active button of
// that name or label, any other line is typed text ended with Return.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Player
{
    public static class Program
    {
        const int framesPerLine = 30;
        // The title fades in over its first two seconds; input waits for it, as a player would.
        const int framesBeforeInput = 120;
        const int framesAfterInput = 120;

        public static int Main(string[] args)
        {
            Host.SetPersistentDataPath(Environment.GetEnvironmentVariable("GAME_PERSISTENT_PATH")
                ?? Path.Combine(Path.GetTempPath(), "jalnero-player"));
            Scenes.register();
            SceneManager.LoadScene(Scenes.mainMenu);

            BlockingCollection<string> lines = new BlockingCollection<string>();
            Thread reader = new Thread(() => {
                string line;
                while ((line = Console.In.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            });
            reader.IsBackground = true;
            reader.Start();

            int framesSinceLine = framesPerLine - framesBeforeInput;
            int framesLeft = -1;
            while (!Host.QuitRequested && framesLeft != 0)
            {
                string line;
                if (framesSinceLine >= framesPerLine && lines.TryTake(out line))
                {
                    type(line);
                    framesSinceLine = 0;
                }
                else if (framesLeft < 0 && lines.IsCompleted)
                {
                    framesLeft = framesAfterInput;
                }
                else if (!Console.IsInputRedirected)
                {
                    Thread.Sleep(15);
                }
                Host.RunFrame();
                framesSinceLine++;
                if (framesLeft > 0) framesLeft--;
            }
            return 0;
        }

        static void type(string line)
        {
            string key = line.Trim().ToLowerInvariant();
            if (key == "`" || key == "ctrl+`")
            {
                Host.HoldKey(KeyCode.LeftControl, true);
                Host.PressKey(KeyCode.BackQuote);
                Host.RunFrame();
                Host.RunFrame();
                Host.HoldKey(KeyCode.LeftControl, false);
            }
            else if (key == "esc")
            {
                Host.PressKey(KeyCode.Escape);
            }
            else if (key.StartsWith("click "))
            {
                click(line.Trim().Substring("click ".Length));
            }
            else
            {
                // With the console closed, a player clicks into the field on show before typing.
                if (!JALNERO.Service<JALNERO.Console.ConsoleController>.GetInstance().amVisible)
                {
                    UnityEngine.Object.FindObjectsOfType<InputField>().FirstOrDefault(f => f.interactable)?.ActivateInputField();
                }
                Host.SetInputString(line + "\n");
                Host.PressKey(KeyCode.Return);
            }
        }

        /// A left click on the first active button whose name or label is the given text.
        public static void click(string name)
        {
            Button button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b =>
                string.Equals(b.name, name, StringComparison.OrdinalIgnoreCase)
                || string.Equals(b.gameObject.GetComponentInChildren<TextMeshProUGUI>()?.text, name, StringComparison.OrdinalIgnoreCase));
            if (button == null)
            {
                Debug.LogWarning("No button '" + name + "' to click");
                return;
            }
            // As the engine's event system does, every click handler on the button's object gets the click.
            PointerEventData click = new PointerEventData(EventSystem.current);
            foreach (IPointerClickHandler handler in button.GetComponents<IPointerClickHandler>())
            {
                handler.OnPointerClick(click);
            }
        }
    }
}
