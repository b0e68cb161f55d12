// Stand-in engine host: what the player and the tests use to drive the engine stand-in (not the engine's code).
using System;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    public static class Host
    {
        /// Set by Application.Quit.
        public static bool QuitRequested { get; set; }

        /// Registers the builder run when a scene of that name (or a path ending in it) loads.
        public static void RegisterScene(string name, Action<Scene> builder)
        {
            SceneManager.builders.RemoveAll(b => b.Key == name);
            SceneManager.builders.Add(new System.Collections.Generic.KeyValuePair<string, Action<Scene>>(name, builder));
        }

        /// Registers the builder of the asset Resources.Load answers for that path, or for every path starting with it
        /// (a prefix): it is run once, on the path's first load; what it creates is the template, outside every scene
        /// and never woken, whose copies (Instantiate) live.
        public static void RegisterPrefab(string pathOrPrefix, Func<string, Object> builder)
        {
            Resources.builders[pathOrPrefix] = builder;
        }

        /// Runs one frame: pending scene loads, Start, FixedUpdate, Update, coroutines, Invoke, LateUpdate,
        /// end-of-frame coroutines, then the destruction of destroyed objects.
        public static void RunFrame() { Runtime.RunFrame(); }
        public static void RunFrames(int n) { for (int i = 0; i < n; i++) Runtime.RunFrame(); }

        /// The key is down (GetKey, GetKeyDown) during the next frame and up (GetKeyUp) the frame after.
        public static void PressKey(KeyCode key) { Input.pending.Add(key); }
        /// From the next frame the key is held (GetKey; GetKeyDown on the first frame) until released (GetKeyUp the frame after).
        public static void HoldKey(KeyCode key, bool down) { if (down) Input.held.Add(key); else Input.held.Remove(key); }
        /// Input.inputString for the next frame.
        public static void SetInputString(string s) { Input.pendingString = s ?? ""; }

        public static void SetPersistentDataPath(string path)
        {
            Directory.CreateDirectory(path);
            Application.persistentPath = path;
        }

        /// Destroys every object and scene, forgets registered scenes and prefabs, input and time.
        public static void Reset()
        {
            Runtime.Reset();
            SceneManager.Reset();
            Resources.Reset();
            Input.Reset();
            Time.Reset();
            QuitRequested = false;
        }
    }
}
