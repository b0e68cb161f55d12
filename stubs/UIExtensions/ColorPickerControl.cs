// Stand-in for the Unity UI Extensions colour picker (ColorPickerControl), not the package's
// code. Nothing is drawn; it holds the colour it is given.
namespace UnityEngine.UI.Extensions.ColorPicker
{
    public class ColorPickerControl : MonoBehaviour
    {
        public Color CurrentColor { get; set; }
    }
}
