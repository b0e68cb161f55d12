/*
 * Scales each object from zero to full size in a chain with its siblings that also carry
 * ScaleUpReveal, each one starting startDelay seconds after the previous one ends. Awake collects
 * those direct children of the same parent in hierarchy order and links each to the one before it.
 * In Start, only the first of them computes start times for the whole chain. OnEnable collapses
 * the scale to zero so Update can grow it back inside its window.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;

namespace JALNERO.UI.Utility {
    public class ScaleUpReveal : MonoBehaviour {
        private ScaleUpReveal previousSibling;
        public float timeTaken = 0.3f;
        public float startDelay = 1f;
        public float beginTime = 0;
        public float endTime = 0;
        private List<ScaleUpReveal> siblings;


        public void Awake() {
            // The search includes inactive objects and deeper descendants, so the loop keeps only
            // direct children of the same parent.
            ScaleUpReveal[] scaleUpRevealComponents = this.transform.parent.GetComponentsInChildren<ScaleUpReveal>(true);
            this.siblings = new List<ScaleUpReveal>();
            for ( int i = 0; i < scaleUpRevealComponents.Length; i++) {
                if (scaleUpRevealComponents[i].transform.parent == this.transform.parent) {
                    this.siblings.Add(scaleUpRevealComponents[i]);
                }
            }
            // Only the first sibling is left with no previousSibling, which makes it the one that
            // schedules the chain.
            if ( this.siblings.Count > 1 && this.siblings.IndexOf(this) > 0 ) {
                this.previousSibling = this.siblings[this.siblings.IndexOf(this)-1];
            }
        }
        public void OnEnable() {
            // Hidden as soon as it is enabled, until its window begins.
            this.transform.localScale = Vector3.zero;
        }
        public void Start() {
            // The 1st element negotiates start times for ScaleUpReveal siblings
            if ( this.previousSibling == null ) {
                for (int i = 0; i < this.siblings.Count; i++) {
                    if ( i == 0 ) {
                        this.siblings[i].calculateStartTime(Time.time);
                        Debug.Log("TIME:" + Time.time.ToString());
                    }
                    else {
                        // Example: with startDelay 1 and timeTaken 0.3 for each, started at time
                        // 5, the first grows from 6 to 6.3 and the second from 7.3 to 7.6.
                        this.siblings[i].calculateStartTime(this.siblings[i-1].endTime);
                    }
                }
            }
              
        }
        private void calculateStartTime(float previousEndTime = 0) {
            this.beginTime = previousEndTime + this.startDelay;
            this.endTime = this.beginTime + this.timeTaken;
        }

        public void Update() {
            if (Time.time > this.beginTime && Time.time < this.endTime) {
                // The lerp fraction runs from 0 at beginTime towards 1 at endTime.
                this.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, (Time.time - this.beginTime) / this.timeTaken);
            }
            else if ( this.transform.localScale != Vector3.one && Time.time > this.beginTime + this.timeTaken ) {
                this.transform.localScale = Vector3.one;
            }
        }
    }
}
