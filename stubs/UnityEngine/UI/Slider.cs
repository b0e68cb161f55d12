// Stand-in for the Unity engine's UnityEngine.UI.Slider (not the engine's code).
// The value is kept within 0..1; a change raises onValueChanged.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        private float current;

        public float value { get { return current; } set { Set(value); } }

        private void Set(float input)
        {
            float v = Mathf.Clamp01(input);
            if (current == v) return;
            current = v;
            onValueChanged.Invoke(v);
        }
    }
}
