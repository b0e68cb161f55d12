// Stand-in for the Unity engine's UnityEngine.UI.InputField (not the engine's code).
// A field that has been activated (or selected) takes the text typed each frame (Input.inputString): characters are added, a backspace removes the last one, and Enter ends the
// edit, which gives up the focus and raises onEndEdit with the text. Activating it selects its text, so the first character typed replaces it.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        public Text textComponent { get; set; }

        private string current = "";
        [NonSerialized] private bool focused, allSelected;

        public void ActivateInputField() { focused = allSelected = true; }

        public override void Select()
        {
            base.Select();
            ActivateInputField();
        }

        public void SetTextWithoutNotify(string input) { current = input ?? ""; }

        public string text
        {
            get { return current; }
            set { current = value ?? ""; }
        }

        private void LateUpdate()
        {
            if (!focused || !IsInteractable()) return;
            foreach (char c in Input.inputString)
            {
                if (c == '\n' || c == '\r')
                {
                    focused = false;
                    onEndEdit.Invoke(current);
                    return;
                }
                if (allSelected) { allSelected = false; text = ""; }
                if (c == '\b') { if (current.Length > 0) text = current.Substring(0, current.Length - 1); }
                else text = current + c;
            }
        }

        private void OnDisable() { focused = false; }
    }
}
