using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.Animation
{
    /// <summary>
    /// Prints text into a TextMeshProUGUI or a legacy Text on the same GameObject, a few
    /// characters per frame like a typewriter. text always holds the full string, even while it
    /// is still being printed.
    /// </summary>
    public class TextPrinter : MonoBehaviour
    {
        public TextMeshProUGUI textComponentTM;
        public Text textComponent;
        public float charactersPerSecond = 300f;

        private string fullText = "";
        private float printed;
        private bool printing;
        private bool selfInitComplete;

        public string text {
            get { return fullText; }
            set { setText(value); }
        }

        public Color color {
            get {
                selfInit();
                return textComponentTM != null ? textComponentTM.color : (textComponent != null ? textComponent.color : Color.white);
            }
            set {
                selfInit();
                if (textComponentTM != null) {
                    textComponentTM.color = value;
                }
                if (textComponent != null) {
                    textComponent.color = value;
                }
            }
        }

        private void selfInit() {
            if (selfInitComplete) {
                return;
            }
            // Inspector assignments win; otherwise TextMeshPro on this object, then a legacy Text.
            if (textComponentTM == null && textComponent == null) {
                textComponentTM = GetComponent<TextMeshProUGUI>();
                if (textComponentTM == null) {
                    textComponent = GetComponent<Text>();
                }
            }
            selfInitComplete = true;
        }

        /// <summary>
        /// Starts printing newText from its first character. An inactive printer shows it at once,
        /// since it gets no frames to print in.
        /// </summary>
        public void setText(string newText) {
            fullText = newText ?? "";
            if (!gameObject.activeInHierarchy) {
                setTextInstant(fullText);
                return;
            }
            printed = 0;
            printing = true;
            show(0);
        }

        public void setTextInstant(string newText) {
            fullText = newText ?? "";
            printing = false;
            show(fullText.Length);
        }

        private void Update() {
            if (printing) {
                printed += charactersPerSecond * Time.unscaledDeltaTime;
                if (printed >= fullText.Length) {
                    printing = false;
                    show(fullText.Length);
                } else {
                    show((int)printed);
                }
            }
        }

        private void OnDisable() {
            // Printing left unfinished is completed, so a re-enabled printer never shows a stub.
            if (printing) {
                setTextInstant(fullText);
            }
        }

        /// <summary>
        /// Writes the first count characters; a rich text tag is written whole, never cut.
        /// </summary>
        private void show(int count) {
            selfInit();
            int end = 0;
            while (end < fullText.Length && end < count) {
                if (fullText[end] == '<') {
                    int close = fullText.IndexOf('>', end);
                    end = close < 0 ? end + 1 : close + 1;
                } else {
                    end++;
                }
            }
            string shown = fullText.Substring(0, end);
            if (textComponentTM != null) {
                textComponentTM.text = shown;
            } else if (textComponent != null) {
                textComponent.text = shown;
            }
        }
    }
}
