// The start: does the engine's part and no more. It sets the paths, registers the scene builders,
// loads the first scene, runs frames at the game's rate, and passes the lines typed or piped on stdin
// to the game as keyboard input: "`" (or "ctrl+`") is the console key, "click NAME" clicks the active
// button (or other object with a click handler) of that name or label ("rclick NAME" right-clicks it,
// "shift click NAME" holds Shift; "ROW/NAME" is the one inside the object named or labelled ROW;
// "NAME N" the Nth of NAME), "hover NAME" moves the pointer onto it (pointer exit, then enter),
// "drag NAME to NAME" drags one object onto another, "set NAME VALUE" moves the active slider,
// dropdown, toggle or colour picker (#RRGGBB) of that name, "key NAME" presses that key ("esc":
// Escape; "shift key NAME", "shift click" with Shift held), "show NAME" prints the texts the object
// of that name shows, "point NAME" puts the mouse over the unit of that name in a battle ("point NAME
// N" the Nth, "point X Y" at that screen point; "click" and "rclick" alone click there), any other
// line is typed text ended with Return.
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
using UnityEngine.UI.Extensions.ColorPicker;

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

            System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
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
                Host.RunFrame();
                // Frames keep the game's own time, typed or piped: a frame's step is waited out.
                int ahead = (int)(Time.unscaledTime * 1000 - clock.ElapsedMilliseconds);
                if (ahead > 0) Thread.Sleep(ahead);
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
            else if (key.StartsWith("click ") || key.StartsWith("rclick "))
            {
                click(line.Trim().Substring(key.IndexOf(' ') + 1), key[0] == 'r' ? PointerEventData.InputButton.Right : PointerEventData.InputButton.Left);
            }
            else if (key.StartsWith("shift "))
            {
                Host.HoldKey(KeyCode.LeftShift, true);
                Host.RunFrame();
                type(line.Trim().Substring("shift ".Length));
                // A key or mouse button is released the frame after it is pressed; Shift is held until then.
                Host.RunFrames(2);
                Host.HoldKey(KeyCode.LeftShift, false);
            }
            else if (key.StartsWith("drag ") && key.Contains(" to "))
            {
                int to = key.IndexOf(" to ");
                drag(line.Trim().Substring("drag ".Length, to - "drag ".Length), line.Trim().Substring(to + " to ".Length));
            }
            else if (key == "click" || key == "rclick")
            {
                Host.PressKey(key == "click" ? KeyCode.Mouse0 : KeyCode.Mouse1);
            }
            else if (key.StartsWith("hover "))
            {
                hover(line.Trim().Substring("hover ".Length));
            }
            else if (key.StartsWith("point "))
            {
                point(line.Trim().Substring("point ".Length));
            }
            else if (key.StartsWith("key "))
            {
                Host.PressKey(Enum.Parse<KeyCode>(line.Trim().Substring("key ".Length), true));
            }
            else if (key.StartsWith("set "))
            {
                set(line.Trim().Substring("set ".Length));
            }
            else if (key.StartsWith("show "))
            {
                show(line.Trim().Substring("show ".Length));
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

        /// A click on the first active object with a click handler (a button, a hub, a tab, ...) whose
        /// name or label is the given text (the innermost, where one holds another), to each of its
        /// click handlers as the event system sends it.
        static void click(string name, PointerEventData.InputButton button)
        {
            GameObject target = find<IPointerClickHandler>(name, true);
            if (target == null) Debug.LogWarning("No button '" + name + "' to click");
            else send<IPointerClickHandler>(target, h => h.OnPointerClick(new PointerEventData(EventSystem.current) { button = button }));
        }

        static GameObject hovered;

        /// The pointer moved onto the first active object of that name with a pointer enter handler
        /// (the innermost): as the event system sends them, the object it was over and its parents
        /// get pointer exit, then that one and its parents pointer enter, but for the parents the
        /// two share.
        static void hover(string name)
        {
            GameObject target = find<IPointerEnterHandler>(name, true);
            if (target == null) { Debug.LogWarning("Nothing '" + name + "' to hover"); return; }
            Transform[] left = hovered == null ? new Transform[0] : hovered.GetComponentsInParent<Transform>();
            Transform[] entered = target.GetComponentsInParent<Transform>();
            // The pointer has left each object that gets its exit, children and all.
            PointerEventData pointer = new PointerEventData(EventSystem.current) { fullyExited = true };
            foreach (Transform t in left.Except(entered)) send<IPointerExitHandler>(t.gameObject, h => h.OnPointerExit(pointer));
            hovered = target;
            foreach (Transform t in entered.Except(left)) send<IPointerEnterHandler>(t.gameObject, h => h.OnPointerEnter(pointer));
        }

        /// Prints the texts the first active object of that name (or label) and its children show, as
        /// a player reads them off the screen.
        static void show(string name)
        {
            GameObject target = find<Transform>(name);
            if (target == null) Debug.LogWarning("Nothing '" + name + "' to show");
            else Debug.Log(name + ": " + string.Join(" ", target.GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text)
                .Concat(target.GetComponentsInChildren<Text>().Select(t => t.text)).Where(t => t != "")));
        }

        /// A drag of the first object onto the second: the drag begins on the first, the second takes
        /// the drop, the drag ends (the moves between, which need a camera, are left out).
        static void drag(string name, string onto)
        {
            GameObject source = find<IBeginDragHandler>(name);
            if (source == null) { Debug.LogWarning("Nothing '" + name + "' to drag"); return; }
            PointerEventData pointer = new PointerEventData(EventSystem.current);
            send<IBeginDragHandler>(source, h => h.OnBeginDrag(pointer));
            GameObject target = find<IDropHandler>(onto);
            if (target == null) Debug.LogWarning("Nothing '" + onto + "' to drop on");
            else send<IDropHandler>(target, h => h.OnDrop(pointer));
            send<IEndDragHandler>(source, h => h.OnEndDrag(pointer));
        }

        /// The first active object with a T whose name (a copy's too) or label (an icon button's: its
        /// tooltip) is the given text; of "ROW/NAME", the one inside the nearest object named or
        /// labelled ROW; innermost: not one that holds another such object. Of "NAME N", where
        /// nothing bears the whole text, the Nth of NAME (of three "Staging area"s, "Staging area 3").
        static GameObject find<T>(string path, bool innermost = false)
        {
            int slash = path.LastIndexOf('/');
            string name = path.Substring(slash + 1), row = slash < 0 ? null : path.Substring(0, slash);
            Func<string, GameObject[]> all = n => UnityEngine.Object.FindObjectsOfType<GameObject>()
                .Where(g => g.GetComponent<T>() != null && named(g, n) && depth(g.transform, row) >= 0)
                .OrderBy(g => depth(g.transform, row)).ToArray();
            string stem = nth(name, out int n);
            GameObject[] found = all(name);
            if (found.Length > 0) n = 1;
            else if (stem != name) found = all(stem);
            return found.Where(g => !innermost || !found.Any(f => f != g && f.GetComponentsInParent<Transform>().Contains(g.transform))).Skip(n - 1).FirstOrDefault();
        }

        /// Of "NAME N", NAME and N; of any other text, the text and 1.
        static string nth(string name, out int n)
        {
            int space = name.LastIndexOf(' ');
            if (space > 0 && int.TryParse(name.Substring(space + 1), out n)) return name.Substring(0, space);
            n = 1;
            return name;
        }

        /// How many objects lie between the object and its nearest parent named or labelled row; -1: none.
        static int depth(Transform t, string row)
        {
            if (row == null) return 0;
            int d = 0;
            for (t = t.parent; t != null && !named(t.gameObject, row); t = t.parent) d++;
            return t == null ? -1 : d;
        }

        static bool named(GameObject g, string name)
        {
            return string.Equals(g.name.Replace("(Clone)", ""), name, StringComparison.OrdinalIgnoreCase)
                || string.Equals(g.GetComponentInChildren<TextMeshProUGUI>()?.text, name, StringComparison.OrdinalIgnoreCase)
                || string.Equals(g.GetComponentInChildren<Text>()?.text, name, StringComparison.OrdinalIgnoreCase)
                || string.Equals(g.GetComponent<JALNERO.UI.Buttons.ConfigurableButton>()?.toolTip.label.text, name, StringComparison.OrdinalIgnoreCase);
        }

        /// Sends an event to each enabled handler on the object, as the event system does: an
        /// exception in a handler is logged and the game goes on.
        static void send<T>(GameObject target, Action<T> call)
        {
            foreach (T handler in target.GetComponents<T>())
            {
                if (handler is Behaviour b && !b.isActiveAndEnabled) continue;
                try { call(handler); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        /// Puts the mouse over the first unit in play of that name (its ship's name, or its object's), where the main
        /// camera shows it.
        static void point(string name)
        {
            // "point X Y": the mouse at that screen point (pixels from the bottom left), e.g. on empty space.
            string[] xy = name.Split(' ');
            if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
                && float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
            {
                Host.SetMousePosition(new Vector3(x, y, 0));
                return;
            }
            // "point NAME N": the Nth unit of that name (of two Knights, "point Knight 2" the second).
            name = nth(name, out int n);
            JALNERO.Core.Tactical.Ship.OperationsControl unit = UnityEngine.Object.FindObjectsOfType<JALNERO.Core.Tactical.Ship.OperationsControl>().Where(o =>
                string.Equals(o.databaseShip?.shipData?.displayName, name, StringComparison.OrdinalIgnoreCase) || named(o.gameObject, name)).Skip(n - 1).FirstOrDefault();
            if (unit == null)
            {
                Debug.LogWarning("No unit '" + name + "' to point at");
                return;
            }
            // A unit behind the camera is brought into view first, by the camera's own focus.
            if (Camera.main.WorldToScreenPoint(unit.transform.position).z <= 0)
            {
                JALNERO.Service<JALNERO.Core.Tactical.TacticalSceneService>.GetInstance().getCameraPositionScript().setCameraFocus(new System.Collections.Generic.List<GameObject> { unit.gameObject });
                Host.RunFrames(60);
            }
            Host.SetMousePosition(Camera.main.WorldToScreenPoint(unit.transform.position));
        }

        /// Sets the value of the first active slider, dropdown or toggle of that name, or the colour
        /// (#RRGGBB) of a colour picker, as dragging or choosing it does.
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
            else if (UnityEngine.Object.FindObjectsOfType<ColorPickerControl>().FirstOrDefault(p => string.Equals(p.name, name, StringComparison.OrdinalIgnoreCase)) is ColorPickerControl picker
                && ColorUtility.TryParseHtmlString(value, out Color color)) picker.CurrentColor = color;
            else Debug.LogWarning("No slider, dropdown, toggle or colour picker '" + name + "' to set");
        }
    }
}
