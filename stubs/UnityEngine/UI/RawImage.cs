// Stand-in for the Unity engine's UnityEngine.UI.RawImage (not the engine's code). It holds its texture.
namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }
}
