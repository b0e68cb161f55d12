// The start: does the engine's part and no more. It sets the paths, registers the scene builders,
// loads the first scene, runs frames, and passes the lines typed on stdin to the game as keyboard
// input: "`" (or "ctrl+`") is the console key, "click NAME" clicks the active button of that name or
// label, "set NAME VALUE" moves the active slider, dropdown or toggle of that name, "key NAME" presses
// that key ("esc": Escape), any other line is typed text ended with Return.
using System;
using System.Collections.Concurrent;
using System.Globalization;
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

        public static void type(string line)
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
            else if (key.StartsWith("key "))
            {
                Host.PressKey(Enum.Parse<KeyCode>(line.Trim().Substring("key ".Length), true));
            }
            else if (key.StartsWith("set "))
            {
                set(line.Trim().Substring("set ".Length));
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

        /// A left click on the first active button whose name or label (or, for an icon button, its
        /// tooltip) is the given text, to each of its object's click handlers as the event system sends it.
        static void click(string name)
        {
            Button button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b =>
                string.Equals(b.name, name, StringComparison.OrdinalIgnoreCase)
                || string.Equals(b.gameObject.GetComponentInChildren<TextMeshProUGUI>()?.text, name, StringComparison.OrdinalIgnoreCase)
                || string.Equals(b.gameObject.GetComponentInChildren<Text>()?.text, name, StringComparison.OrdinalIgnoreCase)
                || string.Equals(b.GetComponent<JALNERO.UI.Buttons.ConfigurableButton>()?.toolTip.label.text, name, StringComparison.OrdinalIgnoreCase));
            if (button == null)
            {
                Debug.LogWarning("No button '" + name + "' to click");
                return;
            }
            // As the event system does, an exception in a handler is logged and the game goes on.
            foreach (IPointerClickHandler handler in button.GetComponents<IPointerClickHandler>())
            {
                try { handler.OnPointerClick(new PointerEventData(EventSystem.current)); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        /// Sets the value of the first active slider, dropdown or toggle of that name, as dragging or
        /// choosing it does.
        static void set(string nameAndValue)
        {
            int split = nameAndValue.LastIndexOf(' ');
            string name = split < 0 ? nameAndValue : nameAndValue.Substring(0, split);
            string value = split < 0 ? "" : nameAndValue.Substring(split + 1);
            Selectable control = UnityEngine.Object.FindObjectsOfType<Selectable>().FirstOrDefault(s =>
                (s is Slider || s is Dropdown || s is Toggle) && string.Equals(s.name, name, StringComparison.OrdinalIgnoreCase));
            if (control is Slider slider) slider.value = float.Parse(value, CultureInfo.InvariantCulture);
            else if (control is Dropdown dropdown) dropdown.value = int.Parse(value);
            else if (control is Toggle toggle) toggle.isOn = bool.Parse(value);
            else Debug.LogWarning("No slider, dropdown or toggle '" + name + "' to set");
        }
    }
}
