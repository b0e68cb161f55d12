// Stand-in for the Unity engine's UnityEngine.Rendering types (CommandBuffer, CameraEvent and rendering enums) (not the engine's code).
// Nothing is rendered: a command buffer only records its name and the draws asked of it.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum CameraEvent { AfterForwardOpaque = 4 }
    public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }
    public enum DefaultReflectionMode { Skybox = 0, Custom = 1 }
    public enum ReflectionProbeMode { Baked = 0, Realtime = 1, Custom = 2 }
    public enum ReflectionProbeClearFlags { Skybox = 1, SolidColor = 2 }
    public enum ReflectionProbeRefreshMode { OnAwake = 0, EveryFrame = 1, ViaScripting = 2 }
    public enum ReflectionProbeTimeSlicingMode { AllFacesAtOnce = 0, IndividualFaces = 1, NoTimeSlicing = 2 }

    [System.Flags]
    public enum CopyTextureSupport { None = 0, Basic = 1, Copy3D = 2, DifferentTypes = 4, TextureToRT = 8, RTToTexture = 16 }

    public class CommandBuffer
    {
        private readonly List<KeyValuePair<Renderer, Material>> draws = new List<KeyValuePair<Renderer, Material>>();

        public string name { get; set; } = "";

        public void DrawRenderer(Renderer renderer, Material material, int submeshIndex = 0, int shaderPass = -1)
        {
            draws.Add(new KeyValuePair<Renderer, Material>(renderer, material));
        }
    }
}
