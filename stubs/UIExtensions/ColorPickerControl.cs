// Stand-in for the Unity UI Extensions colour picker (ColorPickerControl), not the package's
// code. Nothing is drawn; it holds the colour it is given, and a change raises onValueChanged.
using UnityEngine.Events;

namespace UnityEngine.UI.Extensions.ColorPicker
{
    public class ColorPickerControl : MonoBehaviour
    {
        public UnityEvent<Color> onValueChanged { get; set; } = new UnityEvent<Color>();

        private Color current;

        public Color CurrentColor
        {
            get { return current; }
            set
            {
                if (current == value) return;
                current = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}
