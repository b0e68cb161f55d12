// Stand-in for the Unity engine's UnityEngine.SceneManagement (not the engine's code).
// Scenes are not read from files: loading one runs the builder the host registered for its name.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    internal sealed class SceneData
    {
        static int nextHandle;
        public readonly int handle = ++nextHandle;
        public string name;
        public bool isLoaded, unloading;
    }

    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }

        public string name { get { return data?.name; } }
        public bool isLoaded { get { return data != null && data.isLoaded; } }
        public bool IsValid() { return data != null; }

        public override bool Equals(object other) { return other is Scene s && s.data == data; }
        public override int GetHashCode() { return data?.handle ?? 0; }
    }

    public static class SceneManager
    {
        internal static readonly List<KeyValuePair<string, Action<Scene>>> builders = new List<KeyValuePair<string, Action<Scene>>>();
        internal static List<SceneData> scenes = new List<SceneData>();
        internal static SceneData active, loadingScene;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        internal static SceneData dontDestroy;

        static SceneManager() { Reset(); }

        internal static SceneData ActiveSceneData()
        {
            if (active == null)
            {
                active = new SceneData { name = "Untitled", isLoaded = true };
                scenes.Add(active);
            }
            return active;
        }
        internal static IEnumerable<GameObject> Roots(SceneData s)
        {
            return Runtime.LiveGameObjects().Where(g => g.transformValue.parentValue == null && g.sceneData == s);
        }
        static string ShortName(string path)
        {
            int i = path.LastIndexOf('/');
            string n = i >= 0 ? path.Substring(i + 1) : path;
            return n.EndsWith(".unity", StringComparison.OrdinalIgnoreCase) ? n.Substring(0, n.Length - 6) : n;
        }
        static int IndexOf(string name)
        {
            string n = ShortName(name);
            return builders.FindIndex(b => string.Equals(b.Key, n, StringComparison.OrdinalIgnoreCase));
        }

        public static Scene GetActiveScene() { return new Scene(ActiveSceneData()); }
        public static bool SetActiveScene(Scene scene)
        {
            if (scene.data == null || !scene.data.isLoaded) return false;
            active = scene.data;
            return true;
        }
        public static Scene GetSceneByName(string name)
        {
            string n = ShortName(name ?? "");
            return new Scene(scenes.FirstOrDefault(s => s != Runtime.DontDestroyScene && !s.unloading && string.Equals(s.name, n, StringComparison.OrdinalIgnoreCase)));
        }

        public static void LoadScene(string sceneName) { Queue(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Queue(sceneName, mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Queue(sceneName, mode); }

        // the load happens at the start of the next frame, as the engine's does
        static AsyncOperation Queue(string sceneName, LoadSceneMode mode)
        {
            int index = IndexOf(sceneName);
            var data = new SceneData { name = index >= 0 ? builders[index].Key : ShortName(sceneName) };
            scenes.Add(data);
            var op = new AsyncOperation();
            Runtime.pendingSceneOps.Add(() => { Load(data, mode, index); op.Complete(); });
            return op;
        }

        static void Load(SceneData data, LoadSceneMode mode, int index)
        {
            if (!scenes.Contains(data)) return;
            if (mode == LoadSceneMode.Single)
                foreach (var s in scenes.ToArray())
                    if (s != data && s != Runtime.DontDestroyScene) Unload(s);
            if (mode == LoadSceneMode.Single) active = data;
            var scene = new Scene(data);
            var previous = loadingScene;
            loadingScene = data;
            Runtime.deferLifecycle++;
            try
            {
                if (index >= 0) builders[index].Value(scene);
            }
            catch (Exception e) { Debug.LogException(e); }
            finally
            {
                Runtime.deferLifecycle--;
                loadingScene = previous;
            }
            data.isLoaded = true;
            Runtime.ActivateTree(Roots(data));
            try { sceneLoaded?.Invoke(scene, mode); } catch (Exception e) { Debug.LogException(e); }
        }

        static void Unload(SceneData s)
        {
            foreach (var g in Roots(s).ToArray()) Runtime.DestroyNow(g);
            s.isLoaded = false;
            scenes.Remove(s);
            if (active == s) active = scenes.FirstOrDefault(x => x.isLoaded && x != Runtime.DontDestroyScene);
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (scene.data == null || !scenes.Contains(scene.data)) return null;
            // a scene being unloaded is no longer found by name
            scene.data.unloading = true;
            var op = new AsyncOperation();
            Runtime.pendingSceneOps.Add(() => { if (scenes.Contains(scene.data)) Unload(scene.data); op.Complete(); });
            return op;
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (go == null || scene.data == null) return;
            go.MoveToScene(scene.data);
        }

        internal static void Reset()
        {
            builders.Clear();
            scenes = new List<SceneData>();
            active = null;
            loadingScene = null;
            sceneLoaded = null;
            dontDestroy = new SceneData { name = "DontDestroyOnLoad", isLoaded = true };
            scenes.Add(dontDestroy);
        }
    }
}
