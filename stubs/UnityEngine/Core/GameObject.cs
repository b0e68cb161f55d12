// Stand-in for the Unity engine's UnityEngine.GameObject (not the engine's code).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal Transform transformValue;
        [NonSerialized] internal SceneData sceneData;
        // part of a prefab's template (Resources): outside every scene, never woken
        [NonSerialized] internal bool template;
        bool activeSelfValue = true;
        string tagValue = "Untagged";

        public GameObject() : this(null, false) { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, components.Contains(typeof(RectTransform)))
        {
            foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }
        internal GameObject(string name, bool rect)
        {
            this.name = name ?? "New Game Object";
            transformValue = rect ? new RectTransform() : new Transform();
            transformValue.go = this;
            components.Add(transformValue);
            Runtime.Register(this);
        }

        public Transform transform { get { return transformValue; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted as a tag in this stub; Unity throws when the tag is not defined
        /// in the project's tag list.
        /// </summary>
        public string tag { get { return tagValue; } set { tagValue = value; } }
        /// <summary>
        /// No range check here; Unity logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf { get { return activeSelfValue; } }
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transformValue; t != null; t = t.parentValue)
                    if (!t.go.activeSelfValue) return false;
                return !destroyed;
            }
        }
        public Scene scene { get { return new Scene(transform.root.gameObject.sceneData); } }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            bool wasActive = activeInHierarchy;
            activeSelfValue = value;
            bool isActive = activeInHierarchy;
            if (wasActive != isActive) Runtime.ActiveChanged(this, isActive);
        }

        internal void MoveToScene(SceneData scene)
        {
            if (transformValue.parentValue != null) transformValue.SetParent(null, true);
            sceneData = scene;
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) && !(transformValue is RectTransform)) return transformValue.ToRect();
            if (typeof(Transform).IsAssignableFrom(type)) return null;
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            Runtime.ComponentAdded(c);
            return c;
        }

        static bool Live(Component c) { return !c.destroyed; }

        public T GetComponent<T>() { return components.Where(Live).OfType<T>().FirstOrDefault(); }
        public T[] GetComponents<T>() { return components.Where(Live).OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            CollectChildren(this, includeInactive, list);
            return list.ToArray();
        }
        static void CollectChildren<T>(GameObject g, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !g.activeInHierarchy) return;
            list.AddRange(g.components.Where(Live).OfType<T>());
            foreach (var child in g.transformValue.children.ToArray()) CollectChildren(child.go, includeInactive, list);
        }
        public T GetComponentInParent<T>() { return GetComponentsInParent<T>().FirstOrDefault(); }
        public T[] GetComponentsInParent<T>()
        {
            var list = new List<T>();
            for (Transform t = transformValue; t != null; t = t.parentValue)
                if (t.go.activeInHierarchy) list.AddRange(t.go.components.Where(Live).OfType<T>());
            return list.ToArray();
        }

        /// <summary>
        /// A tag that is not defined just gives false here; Unity also logs an error for it.
        /// </summary>
        public bool CompareTag(string tag) { return tagValue == tag; }

        public void SendMessage(string methodName, object value)
        {
            bool received = false;
            foreach (var mb in GetComponents<MonoBehaviour>())
            {
                var m = Runtime.FindMethod(mb.GetType(), methodName);
                if (m == null) continue;
                received = true;
                Runtime.Call(mb, m, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // ---- find ----
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.Contains('/'))
            {
                string path = name.TrimStart('/');
                string first = path.Split('/')[0];
                foreach (var g in Runtime.LiveGameObjects().Where(g => g.transformValue.parentValue == null && g.name == first && g.activeInHierarchy))
                {
                    var t = path.Length == first.Length ? g.transformValue : g.transformValue.Find(path.Substring(first.Length + 1));
                    if (t != null && t.go.activeInHierarchy) return t.go;
                }
                return null;
            }
            return Runtime.LiveGameObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined gives null in this stub, unlike Unity, which throws.
            return Runtime.LiveGameObjects().FirstOrDefault(g => g.tagValue == tag && g.activeInHierarchy);
        }
    }
}
