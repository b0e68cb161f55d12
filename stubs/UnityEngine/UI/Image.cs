// Stand-in for the Unity engine's UnityEngine.UI.Image (not the engine's code). It holds its sprite and fill.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        public Sprite sprite { get; set; }
        public Type type { get; set; }
        public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
        private float fill = 1f;
    }
}
