/*
 * Draws tutorial UI effects on any RectTransform when the supervisor raises UIEffect, as
 * TutorialElement.forceClick does with a Confirm effect. Confirm highlighters are spawned on every
 * show request and not tracked afterwards. Attention highlighters are kept one per element in
 * elementsAndattentionHighlights and destroyed when a matching hide request arrives.
 */
using System.Collections.Generic;
using UnityEngine;

using JALNERO.Core.Supervisor;
using JALNERO.Core.Events.Args;

namespace JALNERO.Core.Tactical.Tutorial {
    public class UIEffectController : MonoBehaviour {
        public GameObject confirmHighlighter;
        public GameObject attentionHighlighter;
        private GameObject highlighter;
        /// <summary>
        /// Element to its live Attention highlighter; the key check makes repeated show requests
        /// for one element spawn only one.
        /// </summary>
        private Dictionary<GameObject, GameObject> elementsAndattentionHighlights = new Dictionary<GameObject, GameObject>();

        public void Awake() {
            Service<SupervisorService>.GetInstance().events.UIEffect += highlightHandler;
        }

        private void OnDestroy() {
            Service<SupervisorService>.GetInstance().events.UIEffect -= highlightHandler;
        }


        //This way of doing things is not robust and will likely cause bugs in unexpected situations. It assumes it is always being used synchronously. Leave it for a tutorial for now.
        private void highlightHandler(object sender, GameEventArgsHighlightElement e) {
            // e.element must have a RectTransform, which becomes the highlighter's parent.
            RectTransform toHighlight = e.element.GetComponent<RectTransform>();
            if (e.show) {
                if(e.highlightType == GameEventArgsHighlightElement.HighlightType.Confirm) {
                    highlighter = Instantiate(confirmHighlighter, toHighlight.position, toHighlight.rotation, toHighlight);
                    placeHighlight(toHighlight, highlighter);
                } else if(e.highlightType == GameEventArgsHighlightElement.HighlightType.Attention && !elementsAndattentionHighlights.ContainsKey(e.element)) {
                    highlighter = Instantiate(attentionHighlighter, toHighlight.position, toHighlight.rotation, toHighlight);
                    placeHighlight(toHighlight, highlighter);
                    elementsAndattentionHighlights.Add(e.element, highlighter);
                }
            } else if(e.highlightType == GameEventArgsHighlightElement.HighlightType.Attention && elementsAndattentionHighlights.ContainsKey(e.element)) {
                Destroy(elementsAndattentionHighlights[e.element]);
                elementsAndattentionHighlights.Remove(e.element);
            }
        }

        private void placeHighlight(RectTransform target, GameObject highlight) {
            // Works on the highlighter field the caller just assigned: it copies the target's
            // pivot and position and makes the highlighter's Canvas sort on its own.
            highlighter.GetComponent<RectTransform>().pivot = target.pivot;
            highlighter.GetComponent<Canvas>().overrideSorting = true;
            highlighter.transform.position = target.position;
        }

    }
}
