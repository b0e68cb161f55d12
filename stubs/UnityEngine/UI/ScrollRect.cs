// Stand-in for the Unity engine's UnityEngine.UI.ScrollRect (not the engine's code). It holds its scroll position.
namespace UnityEngine.UI
{
    public class ScrollRect : EventSystems.UIBehaviour
    {
        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public float horizontalNormalizedPosition { get; set; }
    }
}
