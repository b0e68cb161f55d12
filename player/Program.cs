// The start: does the engine's part and no more. It sets the paths, registers the scene builders,
// loads the first scene, runs frames, and passes the lines typed on stdin to the game as keyboard
// input: "`" (or "ctrl+`") is the console key, any other line is typed text ended with Return.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace Player
{
    public static class Program
    {
        const int framesPerLine = 30;
        const int framesAfterInput = 120;

        public static int Main(string[] args)
        {
            Host.SetPersistentDataPath(Environment.GetEnvironmentVariable("GAME_PERSISTENT_PATH")
                ?? Path.Combine(Path.GetTempPath(), "dustfleet-player"));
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

            int framesSinceLine = 0;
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
            else
            {
                Host.SetInputString(line + "\n");
            }
        }
    }
}
