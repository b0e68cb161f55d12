// Stand-in for the Unity engine's UnityEngine.UI.Text (not the engine's code). It holds its string.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
    }
}
