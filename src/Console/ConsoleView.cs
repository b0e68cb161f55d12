using TMPro;
using UnityEngine;

namespace JALNERO.Console {
    /// <summary>
    /// Shows the console service: its log in logText and, in inputField, a line that is run as a
    /// command when submitted. The panel is shown and hidden with the console's visibility.
    /// </summary>
    public class ConsoleView : MonoBehaviour {
        public GameObject viewContainer;
        public TextMeshProUGUI logText;
        public TMP_InputField inputField;

        private ConsoleController console;

        void Awake() {
            console = Service<ConsoleController>.GetInstance();
            // Listens while hidden too, so the log is current when the panel opens.
            console.visibilityChanged += onVisibilityChanged;
            console.logChanged += onLogChanged;
            if (inputField != null) {
                inputField.onEndEdit.AddListener(runCommand);
            }
            onLogChanged(console.log);
            setVisibility(console.amVisible);
        }

        void OnDestroy() {
            if (console != null) {
                console.visibilityChanged -= onVisibilityChanged;
                console.logChanged -= onLogChanged;
            }
        }

        /// <summary>
        /// Runs the submitted line and empties the field, keeping it focused; a blank line only keeps
        /// the focus.
        /// </summary>
        public void runCommand(string line) {
            if (line == null || line.Trim() == "") {
                inputField.ActivateInputField();
                return;
            }
            inputField.text = "";
            console.runCommandString(line);
            // Submitting drops the field's focus; it is taken again for the next line.
            inputField.ActivateInputField();
        }

        private void onVisibilityChanged(bool visible) {
            setVisibility(visible);
        }

        private void setVisibility(bool visible) {
            GameObject target = viewContainer != null ? viewContainer : gameObject;
            if (target.activeSelf != visible) {
                target.SetActive(visible);
            }
            if (visible && inputField != null) {
                inputField.ActivateInputField();
            }
        }

        private void onLogChanged(string[] log) {
            if (logText != null) {
                logText.text = log == null ? "" : string.Join("\n", log);
            }
        }
    }
}
