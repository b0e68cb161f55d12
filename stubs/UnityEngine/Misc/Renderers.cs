// Stand-in for the Unity engine's renderer components (Renderer, MeshRenderer, LineRenderer, TrailRenderer, MeshFilter,
// MaterialPropertyBlock) (not the engine's code). Nothing is drawn: renderers hold their materials and settings.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Materials, line widths, line positions and the property block are stored as data only:
    /// nothing here reads the block or the positions back, whereas in Unity both change what is
    /// drawn.
    /// </summary>
    public class Renderer : Component
    {
        private Material[] shared = new Material[0];
        [System.NonSerialized] private Material[] instanced;
        [System.NonSerialized] private MaterialPropertyBlock block;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get { return shared.Length > 0 ? shared[0] : null; }
            set { sharedMaterials = new[] { value }; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])shared.Clone(); }
            set { shared = value == null ? new Material[0] : (Material[])value.Clone(); instanced = null; }
        }

        // As in the engine, reading material(s) gives this renderer its own copies of the shared materials.
        public Material[] materials
        {
            get
            {
                if (instanced == null)
                {
                    instanced = new Material[shared.Length];
                    for (int i = 0; i < shared.Length; i++)
                        instanced[i] = shared[i] == null ? null : new Material(shared[i]);
                    shared = (Material[])instanced.Clone();
                }
                return (Material[])instanced.Clone();
            }
            set { sharedMaterials = value; instanced = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        public Material material
        {
            get { Material[] m = materials; return m.Length > 0 ? m[0] : null; }
            set { materials = new[] { value }; }
        }

        // World-space box around the mesh of this object's MeshFilter; a point at the object's position when it has none.
        public Bounds bounds
        {
            // A LineRenderer's positions play no part here, whereas Unity gives a line renderer
            // bounds that cover its line.
            get
            {
                MeshFilter mf = GetComponent<MeshFilter>();
                if (mf == null || mf.sharedMesh == null) return new Bounds(transform.position, Vector3.zero);
                Bounds local = mf.sharedMesh.bounds;
                Vector3 min = local.min, max = local.max;
                Bounds world = new Bounds(transform.TransformPoint(min), Vector3.zero);
                for (int i = 1; i < 8; i++)
                    world.Encapsulate(transform.TransformPoint(new Vector3(
                        (i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z)));
                return world;
            }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties) { block = properties; }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] points = new Vector3[0];

        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;

        public int positionCount
        {
            get { return points.Length; }
            set { System.Array.Resize(ref points, Mathf.Max(0, value)); }
        }

        public void SetPosition(int index, Vector3 position) { points[index] = position; }
    }

    public class TrailRenderer : Renderer
    {
    }

    public sealed class MeshFilter : Component
    {
        private Mesh shared;
        [System.NonSerialized] private bool instanced;

        public Mesh sharedMesh { get { return shared; } set { shared = value; instanced = false; } }

        // As in the engine, reading mesh gives this filter its own copy of the shared mesh.
        public Mesh mesh
        {
            // With no shared mesh this returns null, whereas Unity creates a new empty mesh,
            // assigns it and returns it.
            get
            {
                if (!instanced && shared != null) { shared = Object.Instantiate(shared); instanced = true; }
                return shared;
            }
            set { shared = value; instanced = true; }
        }
    }

    public sealed class MaterialPropertyBlock
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void SetColor(string name, Color value) { values[name] = value; }
        public void SetFloat(string name, float value) { values[name] = value; }
    }
}
