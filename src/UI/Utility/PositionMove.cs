/*
 * Slides the object's local position by moveAmount over timeTaken seconds, starting startDelay
 * seconds after animate is called; Awake calls it when animateOnAwake is set. Update interpolates
 * during that window and snaps to the end once it has passed.
 */
using JALNERO;
using JALNERO.Console;
using JALNERO.UI.Utility;
using Defective.JSON;
using TMPro;
using UnityEngine;

namespace JALNERO.UI.Utility {
    public class PositionMove : MonoBehaviour {
        public float timeTaken = 0.3f;
        public float startDelay = 1f;
        public float beginTime = 0;
        public float endTime = 0;
        public bool animateOnAwake = true;
        public Vector3 moveAmount = new Vector3(0f, 0f, 0f);
        private Vector3 startPosition;
        private Vector3 endPosition;
        private bool started = false;

        public void Awake() {
            // animate only sets times and the started flag, so the positions recorded just below
            // are still in place before the first Update.
            if (this.animateOnAwake) {
                this.animate();
            }
            this.startPosition = this.transform.localPosition;
            this.endPosition = this.transform.localPosition + this.moveAmount;
        }

        private void calculateStartTime(float previousEndTime = 0) {
            // Example: called at time 10 with startDelay 1 and timeTaken 0.3, the move runs from
            // 11 to 11.3.
            this.beginTime = previousEndTime + this.startDelay;
            this.endTime = this.beginTime + this.timeTaken;
        }

        public void Update() {
            if ( this.started ) {
                if (UnityEngine.Time.time > this.beginTime && UnityEngine.Time.time < this.endTime) {
                    // The lerp fraction goes from 0 at beginTime towards 1 at endTime.
                    this.transform.localPosition = Vector3.Lerp(this.startPosition, this.endPosition, (UnityEngine.Time.time - this.beginTime) / this.timeTaken);
                }
                else if ( this.transform.localPosition != this.endPosition && UnityEngine.Time.time > this.beginTime + this.timeTaken ) {
                    this.transform.localPosition = this.endPosition;
                }
            }
        }
        public void animate() {
            this.calculateStartTime(UnityEngine.Time.time);
            this.started = true;
        }
    }
}
