// Stand-in for the Unity engine's UnityEngine.Events (UnityEvent, UnityAction) (not the engine's code).
// Listeners added at run time are kept in order and called by Invoke, after the persistent ones (those the
// scene's wiring set, with their argument if any), which a copy of the object keeps, pointed at the copy.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> listeners = new List<Delegate>();
        // Serialized (copied by Instantiate); an argument of null means the event's own.
        private List<Delegate> persistentCalls = new List<Delegate>();
        private List<object> persistentArguments = new List<object>();

        protected void AddDelegate(Delegate call) { if (call != null) listeners.Add(call); }

        internal void AddPersistent(Delegate call, object argument)
        {
            persistentCalls.Add(call);
            persistentArguments.Add(argument);
        }

        protected Delegate[] Snapshot() { return listeners.ToArray(); }

        protected void InvokePersistent(object eventArgument)
        {
            for (int i = 0; i < persistentCalls.Count; i++)
            {
                Delegate d = persistentCalls[i];
                try
                {
                    if (d.Method.GetParameters().Length == 0) d.DynamicInvoke();
                    else d.DynamicInvoke(persistentArguments[i] ?? eventArgument);
                }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
        }

        public int GetPersistentEventCount() { return persistentCalls.Count; }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddDelegate(call); }
        public void Invoke() { InvokePersistent(null); foreach (Delegate d in Snapshot()) ((UnityAction)d)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddDelegate(call); }
        public void Invoke(T0 arg0) { InvokePersistent(arg0); foreach (Delegate d in Snapshot()) ((UnityAction<T0>)d)(arg0); }
    }
}
