// Stand-in for the Unity engine's UnityEngine.UI.Dropdown (not the engine's code).
// It holds its options and selected index; a change of index raises onValueChanged.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>
    /// Index and options are kept as data only: no caption is refreshed on a change of value,
    /// unlike Unity's dropdown, which updates its caption text.
    /// </summary>
    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public List<OptionData> options { get; set; } = new List<OptionData>();

        private int current;

        public int value
        {
            get { return current; }
            set
            {
                int v = options.Count == 0 ? 0 : Mathf.Clamp(value, 0, options.Count - 1);
                if (current == v) return;
                current = v;
                onValueChanged.Invoke(current);
            }
        }

        public void SetValueWithoutNotify(int input)
        {
            current = options.Count == 0 ? 0 : Mathf.Clamp(input, 0, options.Count - 1);
        }

        public void AddOptions(List<string> labels)
        {
            foreach (string label in labels) options.Add(new OptionData(label));
        }

        public void ClearOptions()
        {
            options.Clear();
            current = 0;
        }
    }
}
