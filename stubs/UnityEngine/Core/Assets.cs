// Stand-in for the Unity engine's asset classes and Resources (not the engine's code).
// Art is not shipped: loading art answers a blank placeholder of the asked type. A prefab path answers the template
// the builder the host registered for it (or for a prefix of it) builds on its first load; a path no builder serves
// answers null, as a missing asset does.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Func<string, Object>> builders = new Dictionary<string, Func<string, Object>>();
        static readonly Dictionary<string, Object> templates = new Dictionary<string, Object>();

        // the built template: the builder of the path, else of its longest registered prefix; built once, outside every
        // scene and never woken (only its copies live)
        static Object Template(string path)
        {
            if (path == null) return null;
            if (templates.TryGetValue(path, out var built)) return built;
            string key = null;
            foreach (var k in builders.Keys)
                if (path.StartsWith(k, StringComparison.Ordinal) && (key == null || k.Length > key.Length)) key = k;
            if (key == null) return null;
            StandIn.Runtime.buildingTemplate++;
            try { built = builders[key](path); }
            catch (Exception e) { Debug.LogException(e); }
            finally { StandIn.Runtime.buildingTemplate--; }
            if (built != null) templates[path] = built;
            return built;
        }
        internal static void Reset() { builders.Clear(); templates.Clear(); }

        // art (any asset type of the stand-in with a parameterless constructor) answers a blank placeholder named after the
        // path; a GameObject or component (a prefab) never answers
        static Object Placeholder(string path, Type type)
        {
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)
                || type.Assembly != typeof(Object).Assembly || type.IsAbstract
                || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            var o = (Object)Activator.CreateInstance(type, true);
            int slash = path.LastIndexOf('/');
            o.name = slash >= 0 ? path.Substring(slash + 1) : path;
            return o;
        }

        public static Object Load(string path) { return Template(path); }
        public static T Load<T>(string path) where T : Object
        {
            Object template = Template(path);
            if (typeof(Component).IsAssignableFrom(typeof(T))) return (template as GameObject)?.GetComponent<T>();
            return template as T ?? (T)Placeholder(path, typeof(T));
        }
        public static T[] LoadAll<T>(string path) where T : Object { return new T[0]; }
        // the asset is ready at the start of the next frame
        public static ResourceRequest LoadAsync(string path)
        {
            var r = new ResourceRequest(Template(path));
            StandIn.Runtime.pendingSceneOps.Add(r.Complete);
            return r;
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        readonly Object loaded;
        internal ResourceRequest(Object asset) { loaded = asset; }
        public Object asset { get { return loaded; } }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public enum TextureFormat { RGBA32 = 4, ARGB32 = 5, RGBAHalf = 17 }

    public class Texture2D : Texture
    {
        internal Texture2D() : this(2, 2) { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
        public byte[] EncodeToPNG() { return new byte[0]; }
        public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
    }

    public class Cubemap : Texture
    {
        internal Cubemap() { }
        public Cubemap(int width, TextureFormat textureFormat, bool mipChain) { this.width = width; height = width; }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        internal RenderTexture() : this(256, 256, 24) { }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public void Release() { }
    }

    public static class Graphics
    {
        public static void CopyTexture(Texture src, Texture dst) { }
    }

    public class Sprite : Object
    {
        internal Sprite() { }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { name = texture?.name }; }
    }

    public class Shader : Object
    {
        internal Shader() { }
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        Dictionary<string, object> properties = new Dictionary<string, object>();
        internal Material() { }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            properties = new Dictionary<string, object>(source.properties);
        }
        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        T Get<T>(string name) { return properties.TryGetValue(name, out var v) && v is T t ? t : default(T); }
        public void SetColor(string name, Color value) { properties[name] = value; }
        public Color GetColor(string name) { return properties.TryGetValue(name, out var v) && v is Color c ? c : Color.white; }
        public void SetFloat(string name, float value) { properties[name] = value; }
        public float GetFloat(string name) { return Get<float>(name); }
        public void SetTexture(string name, Texture value) { properties[name] = value; }
        public bool HasProperty(string name) { return properties.ContainsKey(name); }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Color32[] colors32 { get; set; } = new Color32[0];
        public int vertexCount { get { return vertices.Length; } }
        public void GetVertices(List<Vector3> list) { list.Clear(); list.AddRange(vertices); }
        public void GetNormals(List<Vector3> list) { list.Clear(); list.AddRange(normals); }
        public Bounds bounds { get; set; }
    }

    public class AudioClip : Object
    {
        public float length { get; set; }
    }
}

namespace UnityEngine
{
    public class ScriptableObject : Object { }
}
