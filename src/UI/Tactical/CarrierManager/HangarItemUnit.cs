/*
 * Shows one hangar slot's light for a squadron. Slot i is dark when the squadron has fewer than
 * i+1 members; otherwise the light is filled and coloured by that member's hull ratio, so 45 of 60
 * gives 0.75.
 */
using JALNERO.Core;
using JALNERO.Core.Tactical.Ship;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.Tactical.CarrierManager {
    public class HangarItemUnit : MonoBehaviour {
        public Image activeLight;

        private Squadron squadron;

        public void init(Squadron s, int i)
        {
            squadron = s;
            if (s.members.Count < i+1)
            {
                setLight(false);
                return;
            }


            setLight(true);

            float lightLevel = (float)squadron.members[i].getHull() / (float)squadron.members[i].getMaxHull();
            activeLight.fillAmount = lightLevel;

            activeLight.color = Colors.getBarColor(lightLevel, Bars.Hull);
        }


        /// <summary>
        /// Mirrors the light's active flag and starts true; SetActive runs only when the flag
        /// changes.
        /// </summary>
        private bool state = true;

        private void setLight(bool lightState)
        {
            if (lightState !=  state)
            {
                activeLight.gameObject.SetActive(lightState);
                state = lightState;
            }

        }

    }
}
