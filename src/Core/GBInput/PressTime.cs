/*
 * PressTime keeps a rolling history of the last three release times for one input, shifting it at
 * most once per frame. It reports a double or triple press only in the frame of the latest record.
 * Times come from unscaled time, so game time scaling does not stretch the window.
 */
using UnityEngine;

namespace JALNERO.Core.GBInput
{
    public class PressTime
    {
        /// <summary>
        /// Oldest at index 0, newest at index 2. All start at zero, so a first release within
        /// doublePressTime seconds of startup already counts as a double.
        /// </summary>
        public float[] lastPressTimes; // the last three press timestamps
        public int lastPressFrame; // frame count

        public PressTime()
        {
            lastPressTimes = new float[3];
        }

        public void recordPress()
        {
            // The frame guard keeps several getUp calls in one frame from shifting the history
            // more than once.
            if (Time.frameCount != lastPressFrame)
            {
                lastPressFrame = Time.frameCount;
                lastPressTimes[0] = lastPressTimes[1];
                lastPressTimes[1] = lastPressTimes[2];
                lastPressTimes[2] = Time.unscaledTime;
            }
        }
        
        public bool doublePress()
        {
            // Example: releases at 10.0 and 10.3 with the default 0.5 give 0.3 <= 0.5, so it is
            // true in the frame of the 10.3 release.
            return lastPressFrame == Time.frameCount && lastPressTimes[2] - lastPressTimes[1] <= GBInputManager.doublePressTime;
        }
        
        public bool triplePress()
        {
            return lastPressFrame == Time.frameCount
                   && lastPressTimes[2] - lastPressTimes[1] <= GBInputManager.doublePressTime
                   && lastPressTimes[1] - lastPressTimes[0] <= GBInputManager.doublePressTime;
        }
    }
}
