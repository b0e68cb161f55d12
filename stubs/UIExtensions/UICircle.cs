// Stand-in for the Unity UI Extensions UICircle graphic (not the package's code). Nothing is
// drawn; it holds its settings like the other UI graphics.
namespace UnityEngine.UI.Extensions
{
    public class UICircle : MaskableGraphic
    {
        public int ArcSteps { get; set; }
    }
}
