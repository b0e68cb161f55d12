/*
 * Animates an Image's fill between 0 and 1 to hide or reveal a panel as the pointer enters open
 * triggers or leaves close triggers. motion records the current direction, so reveal and hide act
 * only when reversing it. Each cancels any running tween on the image before starting a new one
 * from the current fill. When hiding completes, the image is deactivated and the optional
 * panelWhenClosed is shown; revealing swaps them back first. Start wires the triggers and
 * schedules a hide one second later.
 */
using JALNERO;
using JALNERO.Console;
using JALNERO.UI.Utility;
using Defective.JSON;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace JALNERO.UI.Utility {
    public class RevealPanelController : MonoBehaviour {
        public enum Motion {
            Closing,
            Opening
        }
        public RevealPanelController.Motion motion = Motion.Opening;
        public Image panelImage;
        public GameObject[] openTriggers;
        public GameObject[] closeTriggers;
        public GameObject panelWhenClosed;
        /// <summary>
        /// Duration in seconds used for both opening and closing.
        /// </summary>
        private float closeRate = 0.3f;
        /// <summary>
        /// Most recent tween; null until the first reveal or hide.
        /// </summary>
        private LTDescr tween;

        public void Start() {
            for (int i = 0; i < this.openTriggers.Length; i++) {
                // Each trigger object gets a new EventTrigger at runtime, so pointer entry on any
                // of them reveals the panel.
                var trigger = this.openTriggers[i].AddComponent<EventTrigger>();
                var entry = new EventTrigger.Entry();
                entry.eventID = EventTriggerType.PointerEnter;
                entry.callback.AddListener((data) => { OnPointerEnterDelegate((PointerEventData)data); });
                trigger.triggers.Add(entry);
            }
            for (int i = 0; i < this.closeTriggers.Length; i++) {
                // Pointer exit from any close trigger hides the panel.
                var trigger = this.closeTriggers[i].AddComponent<EventTrigger>();
                var entry = new EventTrigger.Entry();
                entry.eventID = EventTriggerType.PointerExit;
                entry.callback.AddListener((data) => { OnPointerExitDelegate((PointerEventData)data); });
                trigger.triggers.Add(entry);
            }
            // Starting in Opening lets the delayed hide take effect, because hide acts only from
            // Opening.
            this.motion = Motion.Opening;
            LeanTween.delayedCall(1f,hide);
        }


        private void OnPointerExitDelegate(PointerEventData data) {
            Debug.Log("Exit");
            this.hide();
        }

        private void OnPointerEnterDelegate(PointerEventData data) {
            Debug.Log("Enter");
            this.reveal();
        }

        public void reveal() {
            // Repeated enter events while already opening or open are ignored, so the tween is not
            // restarted.
            if ( this.motion == Motion.Closing) {
                this.motion = Motion.Opening;
                if ( this.tween != null ) {
                    // Cancelling every tween on the image also stops a hide in progress, so its
                    // completion callback does not swap in the closed panel.
                    LeanTween.cancel(this.panelImage.gameObject);
                }
                // The image must be active again before its fill animates, since showClosedPanel
                // deactivated it.
                this.hideClosedPanel();
                // Starts from the current fillAmount, so reversing halfway through continues from
                // where the fill is.
                this.tween = LeanTween.value(this.panelImage.gameObject, this.updateFill, this.panelImage.fillAmount, 1f, this.closeRate).setEaseOutSine();
            }
        }
        private void updateFill(float obj) {
            this.panelImage.fillAmount = obj;
        }
        public void hide() {
            if (this.motion == Motion.Opening) {
                this.motion = Motion.Closing;
                if ( this.tween != null ) {
                    LeanTween.cancel(this.panelImage.gameObject);
                }
                // The closed-panel swap happens only when the fill reaches 0.
                this.tween = LeanTween.value(this.panelImage.gameObject, this.updateFill, this.panelImage.fillAmount, 0f, this.closeRate).setEaseOutSine().setOnComplete(this.showClosedPanel);
            }
        }

        public void showClosedPanel() {
            if ( this.panelWhenClosed != null ) {
                this.panelWhenClosed.SetActive(true);
            }
            // Once the fill is empty, the image object itself is switched off.
            this.panelImage.gameObject.SetActive(false);
        }
        public void hideClosedPanel() {
            if ( this.panelWhenClosed != null ) {
                this.panelWhenClosed.SetActive(false);
            }
            this.panelImage.gameObject.SetActive(true);
        }
 
    }
}
