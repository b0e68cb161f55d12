// Stand-in for the Unity engine's UnityEngine.UI.Slider (not the engine's code).
// The value is kept within minValue..maxValue; a change raises onValueChanged.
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
        private float min = 0f;
        private float max = 1f;

        public float minValue { get { return min; } set { min = value; Set(current); } }
        public float maxValue { get { return max; } set { max = value; Set(current); } }

        public float value { get { return current; } set { Set(value); } }

        private void Set(float input)
        {
            float v = Mathf.Clamp(input, min, max);
            if (current == v) return;
            current = v;
            onValueChanged.Invoke(v);
        }
    }
}
