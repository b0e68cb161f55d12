// Stand-in for the Unity engine's lighting components and settings (Light, LensFlare, ReflectionProbe, Skybox, RenderSettings,
// DynamicGI) (not the engine's code). Nothing is lit or rendered: the components hold their settings.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum LightType { Spot = 0, Directional = 1, Point = 2 }
    public enum LightShadows { None = 0, Hard = 1, Soft = 2 }
    public enum LightRenderMode { Auto = 0, ForcePixel = 1, ForceVertex = 2 }

    public sealed class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public LightShadows shadows { get; set; }
        public float shadowStrength { get; set; } = 1f;
        public float shadowBias { get; set; } = 0.05f;
        public LightRenderMode renderMode { get; set; }
    }

    public sealed class LensFlare : Behaviour
    {
        public float brightness { get; set; } = 1f;
    }

    public sealed class ReflectionProbe : Behaviour
    {
        private int lastRender;

        public int resolution { get; set; } = 128;
        public Vector3 size { get; set; } = new Vector3(10f, 10f, 10f);
        public int cullingMask { get; set; } = -1;
        public bool hdr { get; set; } = true;
        public ReflectionProbeClearFlags clearFlags { get; set; } = ReflectionProbeClearFlags.Skybox;
        public ReflectionProbeMode mode { get; set; } = ReflectionProbeMode.Baked;
        public ReflectionProbeRefreshMode refreshMode { get; set; } = ReflectionProbeRefreshMode.OnAwake;
        public ReflectionProbeTimeSlicingMode timeSlicingMode { get; set; } = ReflectionProbeTimeSlicingMode.AllFacesAtOnce;
        /// <summary>
        /// In this stub the texture is never set and stays null, whereas in Unity it holds the
        /// probe's baked or rendered cubemap.
        /// </summary>
        public Texture texture { get; private set; }

        // Nothing is drawn, so every render request is finished at once.
        public int RenderProbe() { return ++lastRender; }

        /// <summary>
        /// Any id counts as finished here, even one that RenderProbe never returned.
        /// </summary>
        public bool IsFinishedRendering(int renderId) { return true; }
    }

    public sealed class Skybox : Behaviour
    {
        public Material material { get; set; }
    }

    public sealed class RenderSettings : Object
    {
        public static Material skybox { get; set; }
        public static AmbientMode ambientMode { get; set; } = AmbientMode.Skybox;
        public static float ambientIntensity { get; set; } = 1f;
        public static Cubemap customReflection { get; set; }
        public static DefaultReflectionMode defaultReflectionMode { get; set; } = DefaultReflectionMode.Skybox;
    }

    public sealed class DynamicGI
    {
        // There is no lighting to recompute.
        public static void UpdateEnvironment() { }
    }
}
