// Stand-in for the Unity engine's player loop: life cycle, coroutines, Invoke, destruction, the main thread's
// synchronization context (not the engine's code).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    internal static class Runtime
    {
        sealed class Hooks
        {
            public MethodInfo Awake, OnEnable, OnDisable, Start, Update, LateUpdate, FixedUpdate, OnDestroy;
        }
        sealed class InvokeEntry
        {
            public MonoBehaviour target; public string method; public float at;
        }

        static readonly Dictionary<Type, Hooks> hookCache = new Dictionary<Type, Hooks>();
        internal static List<GameObject> gameObjects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static List<Coroutine> running = new List<Coroutine>();
        static List<Coroutine> endOfFrame = new List<Coroutine>();
        static List<InvokeEntry> invokes = new List<InvokeEntry>();
        static List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        internal static List<Action> pendingSceneOps = new List<Action>();
        static MainThreadContext mainThread = new MainThreadContext();

        /// The main thread's synchronization context: what is posted to it (the continuations of async
        /// methods, an exception escaping an async void method) runs at the next frame's start, and an
        /// exception there is logged, as the engine does.
        sealed class MainThreadContext : SynchronizationContext
        {
            readonly ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>> posted = new ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>>();
            public override void Post(SendOrPostCallback d, object state) { posted.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state)); }
            internal void Run()
            {
                int n = posted.Count;
                for (int i = 0; i < n && posted.TryDequeue(out var p); i++)
                {
                    try { p.Key(p.Value); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
        internal static int deferLifecycle;
        // while above 0, new objects are a prefab's template: not registered (no Find finds them), never woken
        internal static int buildingTemplate;
        internal static SceneData DontDestroyScene { get { return SceneManager.dontDestroy; } }

        // ---- registry ----
        internal static void Register(GameObject g)
        {
            if (buildingTemplate > 0) { g.template = true; return; }
            gameObjects.Add(g);
            g.sceneData = SceneForNewObject();
        }
        internal static SceneData SceneForNewObject() { return SceneManager.loadingScene ?? SceneManager.ActiveSceneData(); }
        internal static IEnumerable<GameObject> LiveGameObjects() { return gameObjects.Where(g => !g.destroyed); }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            if (typeof(GameObject).IsAssignableFrom(type))
                return LiveGameObjects().Where(g => includeInactive || g.activeInHierarchy).ToList();
            if (typeof(Component).IsAssignableFrom(type) || type.IsInterface)
                return LiveGameObjects().Where(g => includeInactive || g.activeInHierarchy)
                    .SelectMany(g => g.components.Where(c => !c.destroyed && type.IsInstanceOfType(c))).Cast<Object>().ToList();
            return new List<Object>();
        }

        // ---- reflection helpers ----
        internal static MethodInfo FindMethod(Type t, string name)
        {
            for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && !x.IsGenericMethodDefinition).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                if (m != null) return m;
            }
            return null;
        }
        static MethodInfo Hook(Type t, string name)
        {
            for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) return m;
            }
            return null;
        }
        static Hooks HooksOf(Type t)
        {
            if (!hookCache.TryGetValue(t, out var h))
            {
                h = new Hooks
                {
                    Awake = Hook(t, "Awake"), OnEnable = Hook(t, "OnEnable"), OnDisable = Hook(t, "OnDisable"), Start = Hook(t, "Start"),
                    Update = Hook(t, "Update"), LateUpdate = Hook(t, "LateUpdate"), FixedUpdate = Hook(t, "FixedUpdate"), OnDestroy = Hook(t, "OnDestroy")
                };
                hookCache[t] = h;
            }
            return h;
        }
        internal static object Call(Object target, MethodInfo m, object[] args = null)
        {
            if (m == null) return null;
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }
        static void CallHook(MonoBehaviour mb, MethodInfo m)
        {
            if (m == null) return;
            var r = Call(mb, m);
            // Here any hook that returns an IEnumerator, Awake and Update included, is run as a
            // coroutine, whereas Unity reports an error for an Awake or Update written as a
            // coroutine and does not run it that way.
            if (r is IEnumerator e && !mb.destroyed && mb.isActiveAndEnabled) StartCoroutine(mb, e);
        }

        // ---- life cycle ----
        internal static void ComponentAdded(Component c)
        {
            if (!(c is MonoBehaviour mb) || c.go.template) return;
            behaviours.Add(mb);
            if (deferLifecycle == 0 && c.go.activeInHierarchy) Activate(mb);
        }
        static void Activate(MonoBehaviour mb)
        {
            var h = HooksOf(mb.GetType());
            if (!mb.awoken) { mb.awoken = true; CallHook(mb, h.Awake); }
            if (!mb.destroyed && mb.enabled && !mb.onEnableCalled && mb.go.activeInHierarchy) { mb.onEnableCalled = true; CallHook(mb, h.OnEnable); }
        }
        static void Deactivate(MonoBehaviour mb, bool stopCoroutines = true)
        {
            if (stopCoroutines) StopCoroutinesOf(mb);
            if (!mb.onEnableCalled) return;
            mb.onEnableCalled = false;
            CallHook(mb, HooksOf(mb.GetType()).OnDisable);
        }
        static void StopCoroutinesOf(MonoBehaviour mb) { foreach (var c in mb.coroutines) c.stopped = true; mb.coroutines.Clear(); }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (deferLifecycle > 0 || mb.go.template || !mb.go.activeInHierarchy || mb.destroyed) return;
            if (mb.enabled) Activate(mb); else Deactivate(mb, false);
        }
        internal static void ActiveChanged(GameObject g, bool active)
        {
            if (deferLifecycle > 0 || g.template) return;
            // walk the subtree in hierarchy order, only where the active state follows from this change
            foreach (var t in Subtree(g.transformValue))
                foreach (var mb in t.go.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (mb.destroyed) continue;
                    if (active) Activate(mb); else Deactivate(mb);
                }
        }
        static IEnumerable<Transform> Subtree(Transform t)
        {
            var list = new List<Transform>();
            void Walk(Transform x)
            {
                if (x != t && !x.go.activeSelf) return;
                list.Add(x);
                foreach (var c in x.children) Walk(c);
            }
            Walk(t);
            return list;
        }
        /// Runs Awake/OnEnable for every object of the hierarchy under the given roots that is active (after a scene build or an Instantiate).
        internal static void ActivateTree(IEnumerable<GameObject> roots)
        {
            if (deferLifecycle > 0) return;
            foreach (var r in roots.ToArray())
                if (!r.destroyed && r.activeInHierarchy) ActiveChanged(r, true);
        }

        // ---- frame ----
        internal static void RunFrame()
        {
            SynchronizationContext.SetSynchronizationContext(mainThread);
            mainThread.Run();
            Input.BeginFrame();
            Time.Advance();
            var ops = pendingSceneOps.ToArray();
            pendingSceneOps.Clear();
            foreach (var op in ops) op();

            var list = behaviours.ToArray();
            foreach (var mb in list)
                if (!mb.started && !mb.destroyed && mb.awoken && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    CallHook(mb, HooksOf(mb.GetType()).Start);
                }
            // FixedUpdate runs exactly once per frame here, whatever time has passed, while Unity
            // runs it zero or more times per frame according to its fixed timestep.
            foreach (var mb in list) if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) CallHook(mb, HooksOf(mb.GetType()).FixedUpdate);
            foreach (var mb in list) if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) CallHook(mb, HooksOf(mb.GetType()).Update);
            StepCoroutines(running, false);
            RunInvokes();
            foreach (var mb in list) if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) CallHook(mb, HooksOf(mb.GetType()).LateUpdate);
            var eof = endOfFrame; endOfFrame = new List<Coroutine>();
            StepCoroutines(eof, true);
            // Destruction happens here after the end-of-frame coroutines, so an object destroyed
            // earlier in the frame still compares non-null when WaitForEndOfFrame resumes. Unity
            // completes the destruction before rendering, and so before those coroutines resume.
            FlushDestroy();
            behaviours.RemoveAll(b => b.destroyed);
            gameObjects.RemoveAll(g => g.destroyed);
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine(owner, routine);
            owner.coroutines.Add(c);
            Advance(c);
            if (!c.finished) running.Add(c);
            return c;
        }
        static void StepCoroutines(List<Coroutine> list, bool endFrame)
        {
            foreach (var c in list.ToArray())
            {
                if (c.stopped || c.finished || c.owner.destroyed) { c.finished = true; continue; }
                if (!endFrame && (c.waitingEndOfFrame || c.yieldFrame == Time.frameCount)) continue;
                if (c.Ready()) Advance(c);
            }
            running.RemoveAll(c => c.finished || c.stopped);
        }
        // runs the coroutine until its next wait
        static void Advance(Coroutine c)
        {
            c.waitingEndOfFrame = false;
            c.wait = null;
            while (true)
            {
                if (c.stack.Count == 0) { Finish(c); return; }
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(c); return; }
                if (c.stopped) { Finish(c); return; }
                if (!more) { c.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                if (y is WaitForEndOfFrame) { c.waitingEndOfFrame = true; endOfFrame.Add(c); return; }
                c.wait = y;
                c.yieldFrame = Time.frameCount;
                return;
            }
        }
        static void Finish(Coroutine c)
        {
            c.finished = true;
            c.owner.coroutines.Remove(c);
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour mb, string method, float time)
        {
            invokes.Add(new InvokeEntry { target = mb, method = method, at = Time.time + time });
        }
        internal static void CancelInvoke(MonoBehaviour mb, string method) { invokes.RemoveAll(i => ReferenceEquals(i.target, mb) && (method == null || i.method == method)); }
        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (i.target.destroyed) { invokes.Remove(i); continue; }
                if (i.at > Time.time + 1e-5f) continue;
                invokes.Remove(i);
                // When no method of that name exists, FindMethod gives null and Call returns
                // without a word, whereas Unity logs an error for an Invoke whose method cannot be
                // called.
                Call(i.target, FindMethod(i.target.GetType(), i.method));
            }
        }

        // ---- destruction ----
        internal static void ScheduleDestroy(Object o, float t) { pendingDestroy.Add(new KeyValuePair<Object, float>(o, Time.time + t)); }
        static void FlushDestroy()
        {
            var due = pendingDestroy.Where(p => p.Value <= Time.time + 1e-5f).ToList();
            pendingDestroy.RemoveAll(p => p.Value <= Time.time + 1e-5f);
            foreach (var p in due) DestroyNow(p.Key);
        }
        internal static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed) return;
            if (o is GameObject g)
            {
                if (g.activeInHierarchy)
                    foreach (var t in Subtree(g.transformValue))
                        foreach (var mb in t.go.components.OfType<MonoBehaviour>()) if (!mb.destroyed) Deactivate(mb);
                DestroyTree(g);
                g.transformValue.parentValue?.children.Remove(g.transformValue);
                g.transformValue.parentValue = null;
            }
            else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted.");
            else if (o is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    Deactivate(mb);
                    if (mb.awoken) CallHook(mb, HooksOf(mb.GetType()).OnDestroy);
                    CancelInvoke(mb, null);
                }
                c.destroyed = true;
                c.go?.components.Remove(c);
            }
            else o.destroyed = true;
        }
        static void DestroyTree(GameObject g)
        {
            foreach (var child in g.transformValue.children.ToArray()) DestroyTree(child.go);
            foreach (var c in g.components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) { CallHook(mb, HooksOf(mb.GetType()).OnDestroy); CancelInvoke(mb, null); }
                c.destroyed = true;
            }
            g.destroyed = true;
        }

        internal static void Reset()
        {
            foreach (var g in gameObjects.ToArray()) if (!g.destroyed && g.transformValue.parentValue == null) DestroyNow(g);
            gameObjects = new List<GameObject>();
            behaviours = new List<MonoBehaviour>();
            running = new List<Coroutine>();
            endOfFrame = new List<Coroutine>();
            invokes = new List<InvokeEntry>();
            pendingDestroy = new List<KeyValuePair<Object, float>>();
            pendingSceneOps = new List<Action>();
            mainThread = new MainThreadContext();
            deferLifecycle = 0;
            buildingTemplate = 0;
        }
    }

}

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool stopped, finished, waitingEndOfFrame;
        internal int yieldFrame = -1;
        internal object wait;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }
        internal bool Ready()
        {
            switch (wait)
            {
                case null: return true;
                case Coroutine other: return other.finished || other.stopped;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.unscaledTime + time; }
        public override bool keepWaiting { get { return Time.unscaledTime < until - 1e-5f; } }
    }

    public class AsyncOperation : YieldInstruction
    {
        Action<AsyncOperation> completedHandlers;
        public bool isDone { get; private set; }
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value(this); else completedHandlers += value; }
            remove { completedHandlers -= value; }
        }
        internal void Complete()
        {
            isDone = true;
            var h = completedHandlers; completedHandlers = null;
            if (h == null) return;
            try { h(this); } catch (Exception e) { Debug.LogException(e); }
        }
    }
}
