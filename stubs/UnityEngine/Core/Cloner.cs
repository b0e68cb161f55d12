// Stand-in for the Unity engine's Object.Instantiate copying (not the engine's code).
// Copies a GameObject tree with its components; serialized field values are copied (public or [SerializeField],
// not [NonSerialized] or readonly; every field of the stand-in's own components), and references to objects
// inside the copied tree are pointed at the copies, persistent listeners of events too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine.StandIn
{
    internal static class Cloner
    {
        static readonly Assembly stubs = typeof(Object).Assembly;
        static readonly object Skip = new object();
        static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();
        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (original is Material mat) return new Material(mat) { name = mat.name + "(Clone)" };
            if (srcGo == null)
            {
                var copy = (Object)memberwiseClone.Invoke(original, null);
                copy.instanceId = Object.NewId();
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            GameObject root;
            Runtime.deferLifecycle++;
            try
            {
                root = CopyTree(srcGo, null, map);
                foreach (var kv in new List<KeyValuePair<object, object>>(map))
                    if (kv.Key is Component) CopyFields(kv.Key, kv.Value, map, 0);
                root.name = srcGo.name + "(Clone)";
                Transform t = root.transform, st = srcGo.transform;
                if (position.HasValue)
                {
                    if (parent != null) t.SetParent(parent, false);
                    t.position = position.Value;
                    t.rotation = rotation.Value;
                }
                else if (parent != null)
                {
                    t.SetParent(parent, false);
                    if (worldSpace) { t.position = st.position; t.rotation = st.rotation; }
                }
                else
                {
                    t.localPosition = st.position;
                    t.localRotation = st.rotation;
                }
            }
            finally { Runtime.deferLifecycle--; }
            Runtime.ActivateTree(new[] { root });
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var g = new GameObject(src.name, src.transform is RectTransform);
            map[src] = g;
            g.tag = src.tag;
            g.layer = src.layer;
            if (!src.activeSelf) g.SetActive(false);
            if (parent != null)
            {
                g.transformValue.parentValue = parent;
                parent.children.Add(g.transformValue);
                g.sceneData = null;
            }
            foreach (var c in src.components)
            {
                if (c.destroyed) continue;
                if (c is Transform) { map[c] = g.transformValue; continue; }
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.go = g;
                g.components.Add(nc);
                map[c] = nc;
                Runtime.ComponentAdded(nc);
            }
            foreach (var child in src.transform.children) CopyTree(child.go, g.transformValue, map);
            return g;
        }

        static List<FieldInfo> Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var list)) return list;
            list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
                    if (f.DeclaringType.Assembly == stubs || f.IsPublic || f.IsDefined(typeof(SerializeField), false)) list.Add(f);
                }
            fieldCache[type] = list;
            return list;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            if (src is ISerializationCallbackReceiver before) Callback(before.OnBeforeSerialize);
            foreach (var f in Fields(src.GetType()))
            {
                var v = CopyValue(f.GetValue(src), map, depth);
                if (v != Skip) f.SetValue(dst, v);
            }
            if (dst is ISerializationCallbackReceiver after) Callback(after.OnAfterDeserialize);
        }
        static void Callback(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            // A null stays null in the copy, also for arrays, lists and [Serializable] class
            // fields; Unity's serializer does not keep null for these and gives the copy an empty
            // collection or a new instance instead.
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            // A persistent listener on an object inside the copied tree is pointed at its copy.
            if (v is Delegate d) return d.Target is Object target && map.TryGetValue(target, out var m2) ? Delegate.CreateDelegate(d.GetType(), m2, d.Method) : d;
            Type t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (depth >= 10) return Skip;
            if (v is Array a)
            {
                if (a.Rank != 1) return Skip;
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) { var e = CopyValue(a.GetValue(i), map, depth + 1); na.SetValue(e == Skip ? null : e, i); }
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) { var e = CopyValue(x, map, depth + 1); nl.Add(e == Skip ? null : e); }
                return nl;
            }
            if (!t.IsDefined(typeof(SerializableAttribute), false) || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>)) return Skip;
            object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }
    }
}
