/*
 * Provides an in-game developer console that turns typed text into calls on registered command
 * handlers and keeps a short log for the UI. Each command name maps to a registration in one
 * dictionary. runCommandString echoes the input, splits it with a quote-aware parser, dispatches
 * to the handler and records the raw text for the '!!' repeat. All output passes through
 * appendLogLine, which keeps the last 20 lines and raises logChanged. Cheat commands are added at
 * construction or later by 'devtools', and several of them only act in a particular
 * SupervisorService game mode.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using JALNERO.Data;
using JALNERO.Core.DFScript;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical;
using JALNERO.Core.Common;
using System.Text;

namespace JALNERO.Console {
    public class ConsoleController : Service<ConsoleController> {

        /// <summary>
        /// Receives the whole current scrollback, oldest line first, each time a line is appended.
        /// </summary>
        public delegate void LogChangedHandler(string[] log);
        /// <summary>
        /// Receives the new visibility whenever toggleVisibility, setVisible or the hide command
        /// changes amVisible.
        /// </summary>
        public delegate void VisibilityChangedHandler(bool visible);

        public event LogChangedHandler logChanged;
        public event VisibilityChangedHandler visibilityChanged;

        /// <summary>
        /// Gates runCommandString, which ignores all typed input while this is false; runCommand
        /// does not check it.
        /// </summary>
        [ReadOnly] public bool amVisible = false;

        /// <summary>
        /// The number of lines in the log that are kept
        /// </summary>
        private const int scrollbackSize = 20;
        /// <summary>
        /// Holds at most scrollbackSize lines: once 20 are held, appendLogLine drops the oldest
        /// before adding, so the 21st line pushes out the first.
        /// </summary>
        private Queue<string> scrollback = new Queue<string>(scrollbackSize);
        /// <summary>
        /// Each non-blank command string run while visible is added here after it runs, including
        /// '!!' itself and unknown or failed commands; repeatCommand searches it from the end.
        /// </summary>
        private List<string> commandHistory = new List<string>();
        /// <summary>
        /// Keyed by exact command name. Typed names are lowercased before lookup, so a command
        /// reachable from typed input needs a lowercase key.
        /// </summary>
        private Dictionary<string, CommandRegistration> commands = new Dictionary<string, CommandRegistration>();
        /// <summary>
        /// Array copy of the scrollback, rebuilt on every append; it is null until the first line
        /// is logged.
        /// </summary>
        public string[] log {
            get;
            private set;
        }
        // The command to repeat the last command entered (hopefully to a user friendly command)
        private const string repeatCmdName = "!!";

        /// <summary>
        /// Registers the commands that are always present; 'devtools' is registered hidden, so help
        /// does not list it. Cheat commands are added here only when Cheats.cheatsEnable is set and
        /// the system service is not running as a demo; otherwise 'devtools' can add them later.
        /// </summary>
        public ConsoleController() {
            registerCommand("help", help, "Print this help.");
            registerCommand("hide", hide, "Hide the console.");
            registerCommand(repeatCmdName, repeatCommand, "Repeat last command.");
            registerCommand("spaceload", spaceload, "Loads a space environment.");
            registerCommand("spacelist", spacelist, "Lists all available space environment names.");
            registerCommand("spacelights", spacelights, "Display light data for current space environment.");
            registerCommand("devtools", devTools, "Enable dev tools.", true);

            if (Cheats.cheatsEnable && !Service<JALNERO.Sys.SystemService>.GetInstance().runAsDemo())
            {
                RegisterCheats();
            }
        }

        /// <summary>
        /// Uses Dictionary.Add through registerCommand, so a second call on the same instance would
        /// throw on the duplicate 'win' key. devTools avoids this by calling it only while
        /// Cheats.cheatsEnable is false.
        /// </summary>
        public void RegisterCheats()
        {
            registerCommand("win", win, "Instantly win the current battle.");
            registerCommand("lose", lose, "Instantly lose the current battle.");
            registerCommand("unlockall", unlockall, "Unlock all tech.");
            registerCommand("sethull", sethull, "Set the hull percentage of selected ships.");
            registerCommand("revealmap", revealmap, "Specify 'on' or 'off' to uncover the whole starmap.");
            registerCommand("setfaction", setfaction, "Set the selected ships' faction to the specified faction id (player id is 0).");
            registerCommand("setfunds", setfunds, "Set the funds of the specified faction id (player id is 0).");
            registerCommand("setprotomatter", setprotomatter, "Set the protomatter amount of the specified faction id (player id is 0).");
            registerCommand("setresearch", setresearch, "Set the research amount of the specified faction id (player id is 0).");
            registerCommand("cheat", cheat, "Unlocks all tech and gives the player 500000 resources, research and protomatter.");
        }

        /// <summary>
        /// Toggle console visibility
        /// </summary>
        public void toggleVisibility() {
            amVisible = !amVisible;
            visibilityChanged(amVisible);
        }
        /// <summary>
        /// Raises visibilityChanged even when the new value equals the old one.
        /// </summary>
        public void setVisible(bool vis) {
            amVisible = vis;
            visibilityChanged(amVisible);
        }

        /// <summary>
        /// Holds one registered command: its name, the delegate called with the argument array, its
        /// help text and whether help hides it.
        /// </summary>
        private class CommandRegistration {
            public string command { get; private set; }
            public CommandHandler handler { get; private set; }
            public string help { get; private set; }
            /// <summary>
            /// When true, help skips this entry, but the command still runs if typed.
            /// </summary>
            public bool hide { get; private set; }

            public CommandRegistration(string command, CommandHandler handler, string help, bool hide = false) {
                this.command = command;
                this.handler = handler;
                this.help = help;
                this.hide = hide;
            }
        }

        /// <summary>
        /// Register a command that can be run by the user
        /// </summary>
        /// <param name="command">The command name</param>
        /// <param name="handler">The function to run when the command is entered</param>
        /// <param name="help">The help text shown when the help command is used</param>
        private void registerCommand(string command, CommandHandler handler, string help, bool hide = false) {
            // Dictionary.Add throws ArgumentException if the name is already registered.
            commands.Add(command, new CommandRegistration(command, handler, help, hide));
        }

        /// <summary>
        /// Only the message reaches the console, with a red prefix. The exception goes to Unity's
        /// log through Debug.LogException, and echoToLog is false, so the line is not also written
        /// with Debug.Log.
        /// </summary>
        public void logException(string message, System.Exception e) {
            appendLogLine("<color=red>Exception:</color> " + message, false);
            Debug.LogException(e);
        }

        /// <summary>
        /// The whole line is wrapped in yellow rich-text tags; logWarning uses the same colour and
        /// differs only in its prefix.
        /// </summary>
        public void logError(string message) {
            appendLogLine("<color=yellow>ERROR: " + message + "</color>");
        }
        public void logWarning(string message) {
            appendLogLine("<color=yellow>WARNING: " + message + "</color>");
        }

        /// <summary>
        /// Every handler reports its results through this method. It optionally mirrors the line to
        /// Debug.Log, appends it to the bounded scrollback, rebuilds log, and raises logChanged if
        /// there is a subscriber.
        /// </summary>
        public void appendLogLine(string line, bool echoToLog = true) {
            if (echoToLog) {
                Debug.Log(line);
            }

            // Evicting before enqueueing keeps the queue at scrollbackSize or fewer.
            if (scrollback.Count >= scrollbackSize) {
                scrollback.Dequeue();
            }
            scrollback.Enqueue(line);
            // A new array is built each time, so subscribers hold a copy that later appends do not
            // change.
            log = scrollback.ToArray();

            if (logChanged != null) {
                logChanged(log);
            }
        }

        /// <summary>
        /// Drops blank or whitespace-only input, and any input while the console is hidden, without
        /// logging it or adding it to history. Otherwise it echoes the raw line, splits it into a
        /// command name and arguments, dispatches it, and records it in history.
        /// </summary>
        public void runCommandString(string commandString) {
            if (commandString.Trim() != "" && amVisible) {
                appendLogLine("<color=#666666ff>></color> <color=yellow>" + commandString + "</color>");

                // Example: 'spaceload "Deep Nebula"' gives ['spaceload', 'Deep Nebula'], because
                // the quotes keep the inner space inside one argument.
                string[] commandSplit = parseArguments(commandString);

                string[] args = new string[0];
                // Happens for input such as '""': Trim leaves it non-empty, but removing both
                // quotes leaves no tokens.
                if (commandSplit.Length < 1) {
                    appendLogLine(string.Format("Unable to process command '{0}'", commandString));
                    return;
                } else if (commandSplit.Length >= 2) {
                    int numArgs = commandSplit.Length - 1;
                    args = new string[numArgs];
                    System.Array.Copy(commandSplit, 1, args, 0, numArgs);
                }

                // Handler exceptions are caught and logged, and the command is still added to
                // history afterwards.
                try {
                    // Only the command name is lowercased. Arguments keep their case, which
                    // matters for spaceload's exact display-name match.
                    runCommand(commandSplit[0].ToLower(), args);
                } catch (System.Exception e){
                    appendLogLine("<color=red>Exception: " + e + "</color>");
                }

                commandHistory.Add(commandString);
            }
        }

        /// <summary>
        /// Runs the given command
        /// </summary>
        /// <param name="command"></param>
        /// <param name="args"></param>
        public void runCommand(string command, string[] args) {
            // Public path that skips the visibility check, the history and the lowercasing, so the
            // name must match a registered key exactly. An unknown name or a null handler is
            // reported in the log rather than thrown.
            CommandRegistration reg = null;
            if (!commands.TryGetValue(command, out reg)) {
                appendLogLine(string.Format("Unknown command '{0}', type 'help' for list.", command));
            } else {
                if (reg.handler == null) {
                    appendLogLine(string.Format("Unable to process command '{0}', handler was null.", command));
                } else {
                    reg.handler(args);
                }
            }
        }

        /// <summary>
        /// Walks a linked list of the characters. Each double quote is removed and toggles inQuote,
        /// and each space outside quotes becomes a newline; the result is then split on newlines
        /// with empty entries dropped. Runs of spaces therefore collapse, and an unclosed quote
        /// keeps every later space inside the last token. Tabs are not separators.
        /// </summary>
        private static string[] parseArguments(string commandString) {
            LinkedList<char> charList = new LinkedList<char>(commandString.ToCharArray());

            bool inQuote = false;
            var node = charList.First;
            while (node != null) {
                // Next is read before any removal, because a node removed from a LinkedList no
                // longer links to the rest of the list.
                var next = node.Next;
                if (node.Value == '"') {
                    inQuote = !inQuote;
                    charList.Remove(node);
                }
                // A removed quote node still holds '"', so this test never changes it; only spaces
                // outside quotes become separators.
                if (!inQuote && node.Value == ' ') {
                    node.Value = '\n';
                }
                node = next;
            }
            char[] parsedChars = new char[charList.Count];
            charList.CopyTo(parsedChars, 0);
            // Example: 'a  b' becomes 'a\n\nb', which splits into ['a', 'b'].
            return new string(parsedChars).Split(new char[] { '\n'}, System.StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Registers the cheat commands only while Cheats.cheatsEnable is false, then sets that
        /// flag, so running it again just logs a notice. Unlike the constructor, this path does not
        /// check whether the system runs as a demo.
        /// </summary>
        public void devTools(string[] args)
        {
            if(!Cheats.cheatsEnable)
            {
                RegisterCheats();
                Cheats.cheatsEnable = true;
                appendLogLine("Dev tools enabled. Type 'help' to see the command list.");
            }
            else
            {
                appendLogLine("Dev tools already enabled. Type 'help' to see the command list.");
            }
        }

        /// <summary>
        /// Logs the message num times, each with its zero-based index appended. For 'hi 3' that is
        /// 'hi 0', 'hi 1', 'hi 2'. Arguments beyond the second are ignored, and a count of zero or
        /// less logs nothing.
        /// </summary>
        private void babble(string[] args) {
            // Must have 2 arguments to echo
            if (args.Length < 2) {
                appendLogLine("Expected 2 arguments.");
                return;
            }
            // Arg 1 must be a non-empty string
            string message = args[0];
            if (string.IsNullOrEmpty(message)) {
                appendLogLine("Expected arg1 to be text.");
                return;
            }
            // Arg 2 must be an int
            int num = 0;
            if (!int.TryParse(args[1], out num)) {
                appendLogLine("Expected an integer for arg2.");
                return;
            }

            // Finally echo the user's message to the console
            for (int i = 0; i < num; i++) {
                appendLogLine(string.Format("{0} {1}", message, i));
            }
        }

        /// <summary>
        /// Joins the arguments with commas into one log line, so ['a', 'b'] becomes 'a,b'; the
        /// loop's trailing comma is removed before logging.
        /// </summary>
        private void echo(string[] args) {
            var sb = new StringBuilder();
            foreach (var arg in args) {
                sb.AppendFormat("{0},", arg);
            }
            sb.Remove(sb.Length - 1, 1);
            appendLogLine(sb.ToString());
        }

        /// <summary>
        /// Lists each registered command that is not marked hidden, with its help text in grey;
        /// cheat commands appear only once they are registered.
        /// </summary>
        private void help(string[] args) {
            foreach (var reg in commands.Values) {
                if (!reg.hide) {
                    appendLogLine(string.Format("{0}: <color=#999999ff>{1}</color>", reg.command, reg.help));
                }
            }
        }

        /// <summary>
        /// Has the same effect as setVisible(false), but raises the event only when there is a
        /// subscriber.
        /// </summary>
        private void hide(string[] args) {
            amVisible = false;
            if (visibilityChanged != null) {
                visibilityChanged(false);
            }
        }

        /// <summary>
        /// Scans history newest first and reruns the first entry that is not exactly '!!' through
        /// runCommandString, so that entry is echoed again, subject to the visibility check, and
        /// appended to history once more. The '!!' itself is recorded only after this returns. With
        /// empty history nothing happens.
        /// </summary>
        private void repeatCommand(string[] args) {
            for (int i = commandHistory.Count - 1; i >= 0; i--) {
                string command = commandHistory[i];
                if(!repeatCmdName.Equals(command)) {
                    runCommandString(command);
                    break;
                }
            }
        }

        /// <summary>
        /// Only valid in Tactical mode. It marks the playable mission Complete; lose does the same
        /// with Failed.
        /// </summary>
        private void win(string[] args) {
            SupervisorService.GameMode mode = SupervisorService.GetInstance().getGameMode();
            // Outside Tactical mode nothing changes and a failure line is logged; lose uses the
            // same gate but sets Failed instead of Complete.
            if (mode == SupervisorService.GameMode.Tactical) {
                SupervisorService.GetInstance().match.state.getTacticalSystem().getPlayableMission().setMissionState(ConditionCompletionState.Complete);
            } else {
                appendLogLine("<color=red>FAIL: This command can only be used during a battle.</color>");
            }
        }

        private void lose(string[] args) {
            SupervisorService.GameMode mode = SupervisorService.GetInstance().getGameMode();
            if (mode == SupervisorService.GameMode.Tactical) {
                SupervisorService.GetInstance().match.state.getTacticalSystem().getPlayableMission().setMissionState(ConditionCompletionState.Failed);
            } else {
                appendLogLine("<color=red>FAIL: This command can only be used during a battle.</color>");
            }
        }

        /// <summary>
        /// Calls four cheat handlers directly with fixed arguments for faction 0, bypassing the
        /// dispatcher. Each setter checks that faction 0 exists and logs its own result.
        /// </summary>
        private void cheat(string[] args) {
            unlockall(null);
            setfunds(new string[] {"0", "500000"});
            setresearch(new string[] { "0", "500000" });
            setprotomatter(new string[] { "0", "500000" });
        }

        /// <summary>
        /// Never reads its argument array, which is why cheat can pass null. It is not gated on
        /// game mode, but it dereferences the supervisor's current match state.
        /// </summary>
        private void unlockall(string[] args) {
            SupervisorService.GetInstance().match.state.tech.unlockall();
            appendLogLine("All technology unlocked");
        }

        private void sethull(string[] args) {
            SupervisorService.GameMode mode = SupervisorService.GetInstance().getGameMode();
            if (mode == SupervisorService.GameMode.Tactical) {
                int hull = 0;
                // Only the first argument is read; an empty or non-numeric value reaches the
                // failure branch.
                if (args.Length > 0 && args[0].Length > 0 && int.TryParse(args[0], out hull)) {
                    JALNERO.Core.ShipSelection.setHull(hull);
                    appendLogLine("Setting selected ships hulls to " + hull + "%");
                } else {
                    appendLogLine("<color=red>FAIL: Please use a value in the range 0-100</color>");
                }
            } else {
                appendLogLine("<color=red>FAIL: This command can only be used during a battle.</color>");
            }
        }

        private void setfaction(string[] args) {
            SupervisorService.GameMode mode = SupervisorService.GetInstance().getGameMode();
            if (mode == SupervisorService.GameMode.Tactical) {
                int factionId = 0;
                // Checks the parsed id against the match's faction collection before applying it,
                // so an unknown id logs a failure and changes nothing.
                if (args.Length > 0 && args[0].Length > 0 && int.TryParse(args[0], out factionId)) {
                    if (SupervisorService.GetInstance().match.state.factionStates.factionDataCollection.getById(factionId) != null) {
                        JALNERO.Core.ShipSelection.setFaction(factionId);
                        appendLogLine("Setting selected ships factions to " + factionId);
                    } else {
                        appendLogLine("<color=red>FAIL: Not a valid faction id</color>");
                    }
                } else {
                    appendLogLine("<color=red>FAIL: Invalid syntax. Use '</color>setfaction [factionId]<color=red>'</color>");
                }
            } else {
                appendLogLine("<color=red>FAIL: This command can only be used during a battle.</color>");
            }
        }

        private void setfunds(string[] args) {
            int factionId;
            int amount;
            // Requires exactly two arguments, both parsed as int, and a non-negative amount before
            // the faction id is looked up. For 'setfunds 0 500000', faction 0 gets 500000 and the
            // log names it by the faction's name.
            if (args.Length == 2 && int.TryParse(args[0], out factionId) && int.TryParse(args[1], out amount)) {
                if(amount >= 0) {
                    if (SupervisorService.GetInstance().match.state.factionStates.factionDataCollection.getById(factionId) != null) {
                        SupervisorService.GetInstance().match.state.factionStates.setFunds(factionId, amount);
                        appendLogLine("Setting " + SupervisorService.GetInstance().match.state.factionStates.factionDataCollection.getById(factionId).name + " resources to " + amount);
                    } else {
                        appendLogLine("<color=red>FAIL: Not a valid faction id</color>");
                    }
                } else {
                    appendLogLine("<color=red>FAIL: Amount must be 0 or greater</color>");
                }
            } else {
                appendLogLine("<color=red>FAIL: Invalid syntax. Use '</color>setfunds [factionId] [amount]<color=red>'</color>");
            }
        }

        /// <summary>
        /// Uses the same argument count, parsing, non-negative and faction checks as setfunds, and
        /// differs only in the setter called.
        /// </summary>
        private void setprotomatter(string[] args) {
            int factionId;
            int amount;
            if (args.Length == 2 && int.TryParse(args[0], out factionId) && int.TryParse(args[1], out amount)) {
                if (amount >= 0) {
                    if (SupervisorService.GetInstance().match.state.factionStates.factionDataCollection.getById(factionId) != null) {
                        SupervisorService.GetInstance().match.state.factionStates.setProtomatter(factionId, amount);
                        appendLogLine("Setting " + SupervisorService.GetInstance().match.state.factionStates.factionDataCollection.getById(factionId).name + " protomatter to " + amount);
                    } else {
                        appendLogLine("<color=red>FAIL: Not a valid faction id</color>");
                    }
                } else {
                    appendLogLine("<color=red>FAIL: Amount must be 0 or greater</color>");
                }
            } else {
                appendLogLine("<color=red>FAIL: Invalid syntax. Use '</color>setprotomatter [factionId] [amount]<color=red>'</color>");
            }
        }

        /// <summary>
        /// Uses the same checks as setfunds, applied to the research amount.
        /// </summary>
        private void setresearch(string[] args) {
            int factionId;
            int amount;
            if (args.Length == 2 && int.TryParse(args[0], out factionId) && int.TryParse(args[1], out amount)) {
                if (amount >= 0) {
                    if (SupervisorService.GetInstance().match.state.factionStates.factionDataCollection.getById(factionId) != null) {
                        SupervisorService.GetInstance().match.state.factionStates.setResearch(factionId, amount);
                        appendLogLine("Setting " + SupervisorService.GetInstance().match.state.factionStates.factionDataCollection.getById(factionId).name + " research to " + amount);
                    } else {
                        appendLogLine("<color=red>FAIL: Not a valid faction id</color>");
                    }
                } else {
                    appendLogLine("<color=red>FAIL: Amount must be 0 or greater</color>");
                }
            } else {
                appendLogLine("<color=red>FAIL: Invalid syntax. Use '</color>setresearch [factionId] [amount]<color=red>'</color>");
            }
        }

        /// <summary>
        /// Compares the first argument with each SpaceData display name exactly, including case.
        /// Each match is loaded in turn through TacticalSceneService.createSpace, and the not-found
        /// line is logged only when none match. A name containing spaces must be quoted so
        /// parseArguments keeps it as one argument.
        /// </summary>
        private void spaceload(string[] args) {
            SupervisorService.GameMode mode = SupervisorService.GetInstance().getGameMode();
            if (mode == SupervisorService.GameMode.Tactical) {
                bool yetFound = false;
                if (args.Length > 0 && args[0].Length > 0) {
                    List<SpaceData> spaceDatas = JALNERO.Data.SpaceData.list.Values.ToList<SpaceData>();
                    for (int i = 0; i < spaceDatas.Count; i++) {
                        if (spaceDatas[i].displayName == args[0]) {
                            appendLogLine("Loading space environment: " + spaceDatas[i].displayName);
                            Service<TacticalSceneService>.GetInstance().createSpace(spaceDatas[i]);
                            yetFound = true;
                            appendLogLine("Finished loading: " + spaceDatas[i].displayName);
                        }
                    }

                    if(!yetFound) {
                        appendLogLine("No space environment named '" + args[0] + "'");
                    }
                } else {
                    appendLogLine("Please specify a space environment name");
                }
            } else {
                appendLogLine("<color=red>FAIL: This command can only be used during a battle.</color>");
            }
        }

        /// <summary>
        /// Logs one display name per line, so with the 20-line scrollback only the last 20 stay
        /// visible when there are more environments.
        /// </summary>
        private void spacelist(string[] args) {
            List<SpaceData> spaceDatas = JALNERO.Data.SpaceData.list.Values.ToList<SpaceData>();
            for (int i = 0; i < spaceDatas.Count; i++) {
                appendLogLine(spaceDatas[i].displayName);
            }
        }

        /// <summary>
        /// Builds a JSON-like fragment by hand from each scene Light whose GameObject name starts
        /// with 'SystemLight'. It records each light's Euler rotation, RGB colour and intensity,
        /// and logs the whole fragment as one multi-line entry.
        /// </summary>
        private void spacelights(string[] args) {
            SupervisorService.GameMode mode = SupervisorService.GetInstance().getGameMode();
            if (mode == SupervisorService.GameMode.Tactical) {
                string jsonString = "\"spaceLights\": [\n";
                // FindObjectsOfType searches only active objects, so disabled lights are left out.
                var lights = UnityEngine.Object.FindObjectsOfType<Light>();
                for (int i = 0; i < lights.Length; i++)
                {
                    if (lights[i].gameObject.name.StartsWith("SystemLight"))
                    {
                        jsonString += " {\n";
                        jsonString += " \"x\" : " + lights[i].transform.rotation.eulerAngles.x + ", ";
                        jsonString += " \"y\" : " + lights[i].transform.rotation.eulerAngles.y + ", ";
                        jsonString += " \"z\" : " + lights[i].transform.rotation.eulerAngles.z + ", \n";
                        jsonString += " \"r\" : " + lights[i].color.r + ", ";
                        jsonString += " \"g\" : " + lights[i].color.g + ", ";
                        jsonString += " \"b\" : " + lights[i].color.b + ", \n";
                        jsonString += " \"intensity\" : " + lights[i].intensity + "\n";
                        jsonString += " },\n";
                    }
                }
                jsonString += " ]";
                appendLogLine(jsonString);
            } else {
                appendLogLine("<color=red>FAIL: This command can only be used during a battle.</color>");
            }
        }

        /// <summary>
        /// Works only in Manager mode and only sets the static Cheats.mapReveal flag. The argument
        /// is compared after lowercasing, so 'ON' and 'Off' are accepted.
        /// </summary>
        private void revealmap(string[] args) {
            SupervisorService.GameMode mode = SupervisorService.GetInstance().getGameMode();
            if (mode == SupervisorService.GameMode.Manager) {
                if (args.Length > 0 && args[0].Length > 0) {
                    if(args[0].ToLower() == "on") {
                        appendLogLine("Starmap will be fully revealed on next turn");
                        Cheats.mapReveal = true;
                    } else if(args[0].ToLower() == "off") {
                        appendLogLine("Starmap is no longer fully revealed");
                        Cheats.mapReveal = false;
                    } else {
                        appendLogLine("Please specify 'on' or 'off'");
                    }
                } else {
                    appendLogLine("Please specify 'on' or 'off'");
                }
            } else {
                appendLogLine("<color=red>FAIL: This command can only be used on the starmap.</color>");
            }
        }
    }
}
