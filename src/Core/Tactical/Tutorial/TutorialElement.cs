/*
 * Marks a UI element that tutorial scripts can highlight, click or force-click by its tutorialTag.
 * A tagged element announces itself through the supervisor's NewTutorialElement event on Awake and
 * on each tag change. TutorialElementsController then calls init, and later highlightOn and
 * highlightOff by tag. In guided mode, highlighting also gives the element its own sorting Canvas
 * one order below the highlighter. It records whether it added that Canvas and a GraphicRaycaster,
 * or what the old sort settings were, so highlightOff can remove or restore them. Clicks are
 * forwarded as tutorial click events, gated by buttonMustBeInteractable when one is set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

using JALNERO.Core.Supervisor;

namespace JALNERO.Core.Tactical.Tutorial {
    public class TutorialElement : MonoBehaviour, IPointerClickHandler {
        private TutorialElementsController tutorialElementsController;

        public string tutorialTag = "";
        /// <summary>
        /// When true, OnPointerClick raises no tutorial click, including the click that forceClick
        /// delivers to this component; manualTrigger still raises one.
        /// </summary>
        public bool onlyTriggerExternally;

        [Header("Optional")]
        public Button buttonMustBeInteractable;

        [Header("Optionally auto populated")]
        public RectTransform targetRectTransform;

        [Header("Auto populated")]
        public GameObject highlighter;

        public GameObject forceClickHighlighter;

        /// <summary>
        /// Makes repeat highlightOn or highlightOff calls do nothing; it is serialized, so a value
        /// saved with the object also takes effect.
        /// </summary>
        [SerializeField]
        private bool highlightIsOn;

        //These variables are used to 'put back' the canvas to its previous state.
        private bool addedCanvas;
        private bool addedGrc;
        private bool canvasOldSortOverride;
        private int canvasOldSortOrder;

        public void init(TutorialElementsController tutorialElementsController) {
            this.tutorialElementsController = tutorialElementsController;
        }

        public void Awake() {
            // Untagged elements stay out of the controller's registry; the empty string means no
            // tag throughout.
            if(tutorialTag != "") {
                Service<SupervisorService>.GetInstance().events.FireNewTutorialElement(this);
            }
        }

        public void OnDestroy() {
        }

        public void SetTutorialTag(string newTag) {
            tutorialTag = newTag;
            // Re-announcing lets the controller register the element under its new tag; nothing
            // here removes the old tag's entry.
            Service<SupervisorService>.GetInstance().events.FireNewTutorialElement(this);
        }

        public void OnEnable() {
            // After a disable/enable cycle while highlighted in guided mode, overrideSorting is
            // turned back on so the element keeps its own sort order.
            if(highlightIsOn) {
                if(tutorialElementsController.guidedModeEnabled) {
                    Canvas canvas = gameObject.GetComponent<Canvas>();
                    if(!canvas.overrideSorting) {
                        canvas.overrideSorting = true;
                    }
                }
            }
        }

        public void highlightOn() {
            // Falls back to this object's own RectTransform when none was assigned.
            if(targetRectTransform == null) {
                targetRectTransform = this.gameObject.GetComponent<RectTransform>();
            }

            if (!highlightIsOn) {
                // The highlighter is parented to the target and copies its position, rotation and
                // pivot, so it follows and lines up with the element. Its own Canvas override lets
                // it sort separately.
                highlighter = Instantiate(tutorialElementsController.tutorialHighlighter, targetRectTransform.position, targetRectTransform.rotation, targetRectTransform);
                highlighter.GetComponent<RectTransform>().pivot = targetRectTransform.pivot;
                highlighter.GetComponent<Canvas>().overrideSorting = true;
                highlighter.transform.position = targetRectTransform.position;
                highlightIsOn = true;

                if (tutorialElementsController.guidedModeEnabled) {
                    //If we already have a canvas elsewhere in the rect hierarchy, this will probably not work.

                    Canvas c = gameObject.GetComponent<Canvas>();
                    GraphicRaycaster gr = gameObject.GetComponent<GraphicRaycaster>();

                    // Sort settings are saved only for a Canvas that already existed; an added
                    // Canvas is destroyed in highlightOff rather than restored.
                    if(c == null) {
                        addedCanvas = true;
                        c = gameObject.AddComponent<Canvas>();
                    } else {
                        canvasOldSortOrder = c.sortingOrder;
                        canvasOldSortOverride = c.overrideSorting;
                        addedCanvas = false;
                    }

                    if(gr == null) {
                        addedGrc = true;
                        // A nested Canvas needs its own GraphicRaycaster, or UI raycasts stop
                        // reaching the element.
                        gameObject.AddComponent<GraphicRaycaster>();
                    } else {
                        addedGrc = false;
                    }

                    c.overrideSorting = true;
                    // One order below the highlighter, so highlighter order 10 gives 9 and the
                    // highlighter draws over the element.
                    c.sortingOrder = highlighter.GetComponent<Canvas>().sortingOrder - 1;

                    if (addedCanvas) {
                        //Refreshing TMPs makes them render in front again. (This is hacky, shouldn't have to do this, but does work...)
                        TextMeshProUGUI[] tmps = c.gameObject.GetComponentsInChildren<TextMeshProUGUI>();
                        for (int i = 0; i < tmps.Length; i++) {
                            if (tmps[i].enabled) {
                                tmps[i].enabled = false;
                                tmps[i].enabled = true;
                            }
                        }
                    }
                }
            }
        }

        public void highlightOff() {
            //This should always ensure the highlighter 'goes away'. However, it could have a state random difference from 'on' in the case of changing guided mode during the highlight
            if (highlighter != null) {
                Destroy(highlighter);
            }

            //Whether or not we should turn off based on the variables set by tutorial calls
            if (highlightIsOn) {
                highlightIsOn = false;

                if (tutorialElementsController.guidedModeEnabled) {
                    GraphicRaycaster gr = gameObject.GetComponent<GraphicRaycaster>();
                    // addedGrc and addedCanvas come from the last highlightOn, so only components
                    // this class added are destroyed; a pre-existing Canvas gets its saved sort
                    // values back.
                    if(addedGrc && gr != null) {
                        Destroy(gr);
                    }
                    Canvas c = gameObject.GetComponent<Canvas>();
                    if(addedCanvas && c != null) {
                        Destroy(c);
                    } else {
                        if(c != null) {
                            c.sortingOrder = canvasOldSortOrder;
                            c.overrideSorting = canvasOldSortOverride;
                        }
                    }
                }
            }
        }

        public RectTransform getTargetRectTransform() {
            if(targetRectTransform == null) {
                targetRectTransform = this.gameObject.GetComponent<RectTransform>();
            }
            return targetRectTransform;
        }

        //Called when pointer interacts with this. This happens for any clicks on this. Hence, using an 'is interactable' check if it is a button.
        public void OnPointerClick(PointerEventData eventData) {
            if (!onlyTriggerExternally) {
                // A null button means the click is always forwarded.
                if(buttonMustBeInteractable == null || buttonMustBeInteractable.interactable) {
                    Service<SupervisorService>.GetInstance().events.FireTutorialClick(this, eventData);
                }
            }
        }

        public void manualTrigger() {
            if (buttonMustBeInteractable == null || buttonMustBeInteractable.interactable) {
                // Synthetic left-button event with no EventSystem; unlike OnPointerClick, this
                // path ignores onlyTriggerExternally.
                Service<SupervisorService>.GetInstance().events.FireTutorialClick(this, new PointerEventData(null) { button = PointerEventData.InputButton.Left });
            }
        }

        public void forceClick(JALNERO.Core.Events.Args.GameEventArgsTutorialElement e) {
            // Raises a Confirm UI effect on the target, which UIEffectController shows by spawning
            // a confirm highlighter.
            Service<SupervisorService>.GetInstance().events.FireUIEffect(getTargetRectTransform().gameObject, JALNERO.Core.Events.Args.GameEventArgsHighlightElement.HighlightType.Confirm, true);
            PointerEventData data = new PointerEventData(null);
            data.button = e.mouseButton;

            // GetComponentsInChildren includes this component, so this element's own
            // OnPointerClick runs along with any other handlers, such as a Button.
            IPointerClickHandler[] ipch = this.GetComponentsInChildren<IPointerClickHandler>();
            for(int i = 0; i < ipch.Length; i++) {
                ipch[i].OnPointerClick(data);
            }
        }
    }
}
