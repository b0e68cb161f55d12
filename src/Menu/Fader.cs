/*
 * Fades a black Image over the screen using a Glide tweener that this component updates itself
 * with unscaled time. On Awake and on each enable, the image is made opaque, or transparent if
 * doInitialFadeIn is off. Update starts the first fade-in once startDelay has passed since Awake.
 * fadeIn and fadeOut each cancel the running tween before starting a new one. fadeOut calls its
 * callback 0.05 seconds after the screen is fully black.
 */
using Glide;
using UnityEngine;
using UnityEngine.UI;
using GlideUtils;
using System;

namespace JALNERO.Menu {
    public class Fader : MonoBehaviour {

        public float startDelay = 1;
        public bool doInitialFadeIn = true;

        public Image fadeImage;
        public float fadeTime = 1f;
        private float created;
        private bool firstFadeInStarted;

        public Tweener tweener;
        private Action nextCallback;

        void Awake() {
            // Set only here, so after a re-enable the start delay is still measured from Awake.
            created = Time.time;
            initialFadeIn();
        }

        private void OnEnable() {
            initialFadeIn();
        }

        private void initialFadeIn() {
            if (!doInitialFadeIn) {
                firstFadeInStarted = true;
                fadeImage.color = new Color(0, 0, 0, 0);
            } else {
                firstFadeInStarted=false;
                fadeImage.color = new Color(0, 0, 0, 1);
            }
        }

        private Tweener getTweener() {
            // Created on first use, so fadeIn or fadeOut called before any Update still get a
            // tweener.
            if (tweener == null) {
                tweener = new Glide.Tweener();
            }
            return tweener;
        }

        // Update is called once per frame
        void Update() {


            // Uses scaled Time.time, while the tween itself advances on unscaled time.
            if (!firstFadeInStarted && (created + startDelay < Time.time)) {
                fadeIn();
                firstFadeInStarted = true;
            }

            // Unscaled delta time lets fades run while Time.timeScale is 0.
            getTweener().Update(Time.unscaledDeltaTime);
            getTweener().Resume();
        }

        public void fadeIn() {
            Color newColor = new Color(0, 0, 0, 1);

            fadeImage.color = newColor;
            newColor.a = 0;

            getTweener().Cancel();
            getTweener().TweenColor(fadeImage, "color", newColor, fadeTime);
            // The image stops catching clicks as soon as the fade-in starts.
            fadeImage.raycastTarget = false;
            Debug.Log("Fade in");
        }

        public void fadeOut(Action callback = null) {
            Color newColor = new Color(0, 0, 0, 0);
            fadeImage.color = newColor;
            newColor.a = 1;

            getTweener().Cancel();
            getTweener().TweenColor(fadeImage, "color", newColor, fadeTime).OnComplete(() => {
                getTweener().Timer(0.05f).OnComplete(() => {
                    if (callback != null) callback();
                });
            });
            // The image blocks clicks for the whole fade-out and while it stays black.
            fadeImage.raycastTarget = true;
        }
    }
}
