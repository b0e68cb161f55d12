/*
 * Writes text to whichever of a legacy UI Text or a TextMeshPro label is assigned or found on the
 * same object. The choice is made once, on the first enable or the first setText call, whichever
 * comes first, and is then cached in usingTm.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.Animation
{
    public class TextSetter : MonoBehaviour
    {
        public TextMeshProUGUI textComponentTM;
        public Text textComponent;
        private bool usingTm;
        private bool selfInitComplete;
        private Color _color;
        public Color color {
            get { return _color; }
            set { _color = value; }
        }

        public void OnEnable() {
            if (!this.selfInitComplete) {
                this.selfInit();
            }
        }

        /// <summary>
        /// Components assigned in the inspector take precedence. Only when both are empty does it
        /// search the object, and it prefers Text, so TextMeshPro is looked up only when no Text is
        /// present. If both are assigned, Text is used.
        /// </summary>
        private void selfInit() {
            if (this.textComponent == null && this.textComponentTM == null) {
                this.textComponent = this.gameObject.GetComponent<Text>();

                if (this.textComponent == null) {
                    this.textComponentTM = this.gameObject.GetComponent<TextMeshProUGUI>();
                }
            }

            if (this.textComponent != null) {
                this.usingTm = false;
            }
            else if (this.textComponentTM != null) {
                this.usingTm = true;
            }

            this.selfInitComplete = true;
        }

        public void setText(string newText) {
            if (!this.selfInitComplete) {
                this.selfInit();
            }

            if (this.usingTm) {
                this.textComponentTM.text = newText;
            }
            else {
                this.textComponent.text = newText;
            }
        }
    }
}
