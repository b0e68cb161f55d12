/*
 * Scales a lens flare's brightness inversely with the main camera's distance, so that at 1400
 * units it equals baseBrightness.
 */
using UnityEngine;

namespace JALNERO.FX {
    class HyperspaceFlash : MonoBehaviour {
        public LensFlare lensFlare;
        float nominalDistance = 1400;
        public float baseBrightness;

        private void Update() {

            float brightness = 0;
            brightness = baseBrightness * (nominalDistance / Vector3.Distance(Camera.main.transform.position, this.gameObject.transform.position));
            // Example: baseBrightness 1 at 2800 units gives 0.5, and the flare is hidden below
            // 0.01.
            if (brightness < 0.01) {
                lensFlare.enabled = false;
            } else {
                lensFlare.enabled = true;
            }
            lensFlare.brightness = brightness;
        }
    }
}
