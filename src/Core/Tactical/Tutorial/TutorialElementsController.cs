/*
 * Keeps the registry that maps tutorial tags to TutorialElement components, and carries out
 * tutorial requests against it: showing or hiding, highlighting and force-clicking. Awake collects
 * every element in the scene, including inactive ones, and subscribes to supervisor events;
 * OnDestroy unsubscribes the same handlers. Highlights are tracked in highlightedTutorialElements
 * even when a tag has no element yet, through a null entry, so a highlight asked for early is
 * applied once the element registers. A highlight can name a campaign condition, and is switched
 * off when that condition leaves the Incomplete state. The guided mode screen fades in when the
 * first highlight appears and fades out when the last one goes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using JALNERO.Core.Supervisor;
using JALNERO.Core.Events.Args;

namespace JALNERO.Core.Tactical.Tutorial {
    public class TutorialElementsController : MonoBehaviour {
        public Dictionary<string, TutorialElement> tutorialElements = new Dictionary<string, TutorialElement>();

        /// <summary>
        /// Tags meant to be highlighted; a null value means requested but not yet registered.
        /// </summary>
        public Dictionary<string, TutorialElement> highlightedTutorialElements = new Dictionary<string, TutorialElement>();

        /// <summary>
        /// Campaign condition ref name to the elements whose highlight ends once that condition is
        /// no longer Incomplete.
        /// </summary>
        public Dictionary<string, List<TutorialElement>> highlightsToClearOnTriggerComplete = new Dictionary<string, List<TutorialElement>>();

        public GameObject tutorialHighlighter;

        public bool guidedModeEnabled = false;

        public GameObject guidedModeScreen;

        /// <summary>
        /// Black at 25% alpha, tweened onto guidedModeImage while any highlight is tracked.
        /// </summary>
        private Color guidedModeVisible = new Color(0f, 0f, 0f, 0.25f);

        private Color guidedModeHidden = new Color(0f, 0f, 0f, 0f);

        private Image guidedModeImage;

        public void Awake() {
            // Passing true includes inactive objects, so elements on hidden panels are registered
            // too.
            TutorialElement[] allTutorialElements = FindObjectsOfType<TutorialElement>(true);
            for (int i = 0; i < allTutorialElements.Length; i++) {
                // The first element with a tag wins; later ones are logged, and init is never
                // called on them.
                if (tutorialElements.ContainsKey(allTutorialElements[i].tutorialTag)) {
                    Debug.LogError("Tutorial element cannot be added twice: " + allTutorialElements[i].tutorialTag);
                } else if(allTutorialElements[i].tutorialTag != "") {
                    tutorialElements.Add(allTutorialElements[i].tutorialTag, allTutorialElements[i]);
                    allTutorialElements[i].init(this);
                }
            }
            // guidedModeScreen must carry an Image; highlightHandler tweens its colour.
            guidedModeImage = guidedModeScreen.GetComponent<Image>();
            
            Service<SupervisorService>.GetInstance().events.TutorialElementVisiblity += visibilityHandler;
            Service<SupervisorService>.GetInstance().events.TutorialElementHighlight += highlightHandler;
            Service<SupervisorService>.GetInstance().events.TutorialElementForceClick += forceClickHandler;
            Service<SupervisorService>.GetInstance().events.NewTutorialElement += newTutorialElementHandler;
            Service<SupervisorService>.GetInstance().events.DestroyedTutorialElement += destroyedTutorialElementHandler;

            Service<SupervisorService>.GetInstance().events.CampaignConditionStateChange += triggerChangeHandler;

            Service<SupervisorService>.GetInstance().events.TutorialSetGuidedMode += guidedModeChangeHandler;
        }

        private void OnDestroy() {
            Service<SupervisorService>.GetInstance().events.TutorialElementVisiblity -= visibilityHandler;
            Service<SupervisorService>.GetInstance().events.TutorialElementHighlight -= highlightHandler;
            Service<SupervisorService>.GetInstance().events.TutorialElementForceClick -= forceClickHandler;
            Service<SupervisorService>.GetInstance().events.NewTutorialElement -= newTutorialElementHandler;
            Service<SupervisorService>.GetInstance().events.DestroyedTutorialElement -= destroyedTutorialElementHandler;

            Service<SupervisorService>.GetInstance().events.CampaignConditionStateChange -= triggerChangeHandler;

            Service<SupervisorService>.GetInstance().events.TutorialSetGuidedMode -= guidedModeChangeHandler;
        }

        private void guidedModeChangeHandler(object sender, GameEventArgsBool e) {
            // Existing highlights keep the Canvas setup from when they were turned on;
            // TutorialElement reads guidedModeEnabled only when it highlights, unhighlights or is
            // enabled.
            guidedModeEnabled = e.setting;
            guidedModeScreen.SetActive(guidedModeEnabled);
        }

        private void triggerChangeHandler(object sender, CampaignConditionArgs e) {
            //Clear stored triggers
            if (highlightsToClearOnTriggerComplete.ContainsKey(e.campaignCondition.getRefName()) && 
                e.campaignCondition.getConditionCompletionState() != DFScript.ConditionCompletionState.Incomplete) {
                List<TutorialElement> tutorialElementsToClearHighlights = highlightsToClearOnTriggerComplete[e.campaignCondition.getRefName()];

                for (int i = 0; i < tutorialElementsToClearHighlights.Count; i++) {
                    // Going through highlightHandler also removes each tag from
                    // highlightedTutorialElements and updates the fade.
                    highlightHandler(null, new GameEventArgsTutorialElement() { elementName = tutorialElementsToClearHighlights[i].tutorialTag, setting = false });
                }

                // Later changes to the same condition do nothing until a new highlight names it
                // again.
                highlightsToClearOnTriggerComplete.Remove(e.campaignCondition.getRefName());
            }
        }

        private void forceClickHandler(object sender, GameEventArgsTutorialElement e) {
            if(tutorialElements.ContainsKey(e.elementName)) {
                tutorialElements[e.elementName].forceClick(e);
            }
        }

        //This is necessary because when moving between campaigns, some tutorial elements are getting changed/recreated.
        private void newTutorialElementHandler(object sender, GameEventTutorialArgs e) {
            //This could cause issues when elements get recreated
            if (e.tutorialItemTag != "") {
                // A re-created element replaces the registered one under the same tag.
                if (tutorialElements.ContainsKey(e.tutorialItemTag)) {
                    e.tutorialElement.init(this);
                    tutorialElements[e.tutorialItemTag] = e.tutorialElement;

                    // Re-highlights only when the tracked entry is not this instance. The off call
                    // resolves the tag to the new element, as the map entry was already replaced,
                    // and drops the entry; the on call then highlights the new element and tracks
                    // it again.
                    if (highlightedTutorialElements.ContainsKey(e.tutorialItemTag) && highlightedTutorialElements[e.tutorialItemTag] != e.tutorialElement) {
                        if (highlightedTutorialElements[e.tutorialItemTag] != null) {
                            highlightHandler(null, new GameEventArgsTutorialElement() { elementName = e.tutorialItemTag, setting = false });
                        }
                        highlightHandler(null, new GameEventArgsTutorialElement() { elementName = e.tutorialItemTag, setting = true });
                    }
                } else {
                    tutorialElements.Add(e.tutorialItemTag, e.tutorialElement);
                    e.tutorialElement.init(this);
                    // Turns a pending null placeholder into a real highlight; placeholders keep no
                    // triggerRef, so no condition-based clear is attached here.
                    if (highlightedTutorialElements.ContainsKey(e.tutorialItemTag) && highlightedTutorialElements[e.tutorialItemTag] == null) {
                        highlightHandler(null, new GameEventArgsTutorialElement() { elementName = e.tutorialItemTag, setting = true });
                    }
                }
            }
        }

        private void destroyedTutorialElementHandler(object sender, GameEventTutorialArgs e) {
            if(e.tutorialItemTag != "" && tutorialElements.ContainsKey(e.tutorialItemTag)) {
                // The fade is not touched here; it changes only inside highlightHandler.
                tutorialElements.Remove(e.tutorialItemTag);

                if (highlightedTutorialElements.ContainsKey(e.tutorialItemTag)) {
                    highlightedTutorialElements.Remove(e.tutorialItemTag);
                }
            }
        }

        private void visibilityHandler(object sender, GameEventArgsTutorialElement e) {
            if(tutorialElements.ContainsKey(e.elementName)) {
                // Showing the object again runs the element's OnEnable, which restores its sort
                // override if it is highlighted.
                tutorialElements[e.elementName].gameObject.SetActive(e.setting);
            }
        }

        //This is done this iffy way in case it receives the close signal 'before it receives the open one'. But we don't know which is which without some storage. Hence, the highlightedTutorialElements.
        private void highlightHandler(object sender, GameEventArgsTutorialElement e) {
            if(tutorialElements.ContainsKey(e.elementName)) {
                if (e.setting) {
                    tutorialElements[e.elementName].highlightOn();
                    // Indexer assignment, so repeated on requests for one tag still leave a single
                    // entry.
                    highlightedTutorialElements[e.elementName] = tutorialElements[e.elementName];

                    //Attach triggers for highlight removals when conditions are resolved
                    if (e.triggerRef != null && e.triggerRef != "") {
                        // An element highlighted repeatedly with the same ref is added to that
                        // list once per request.
                        addHighlightClearTrigger(e.triggerRef, tutorialElements[e.elementName]);
                    }
                } else {
                    if (tutorialElements[e.elementName] != null) {
                        tutorialElements[e.elementName].highlightOff();
                    }
                    highlightedTutorialElements.Remove(e.elementName);
                }
            } else {
                if (e.setting) {
                    // Remembers the request until newTutorialElementHandler sees the tag
                    // registered.
                    highlightedTutorialElements[e.elementName] = null;
                } else {
                    highlightedTutorialElements.Remove(e.elementName);
                }
            }

            // Fades run only when the count lands on exactly one or zero: 0 to 1 fades in, 2 to 1
            // re-runs the fade-in to the colour already shown, and 3 to 2 does nothing.
            if(highlightedTutorialElements.Count == 1) {
                LeanTween.cancel(guidedModeImage.rectTransform);
                LeanTween.color(guidedModeImage.rectTransform, guidedModeVisible, 0.3f);
            } else if(highlightedTutorialElements.Count == 0) {
                LeanTween.cancel(guidedModeImage.rectTransform);
                LeanTween.color(guidedModeImage.rectTransform, guidedModeHidden, 0.3f);
            }
        }

        public void addHighlightClearTrigger(string triggerRef, TutorialElement te) {
            // Creates the list on the first highlight tied to this condition.
            if (!highlightsToClearOnTriggerComplete.ContainsKey(triggerRef)) {
                highlightsToClearOnTriggerComplete.Add(triggerRef, new List<TutorialElement>());
            }
            highlightsToClearOnTriggerComplete[triggerRef].Add(te);
        }
    }
}
