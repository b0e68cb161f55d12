/*
 * Fades a lens flare's brightness from startValue to endValue over changeTime seconds after
 * creation; Mathf.Lerp clamps, so it then holds at endValue.
 */
using UnityEngine;
namespace JALNERO.Core.Tactical.Effects
{
    public class LensFlareFader : MonoBehaviour
    {
        public LensFlare lensFlare;
        public float startValue = 1f;
        public float endValue = 1f;
        public float changeTime = 5f;

        private float createdAt;

        private void Awake()
        {
            createdAt = Time.time;
        }
        private void Update()
        {
            lensFlare.brightness = Mathf.Lerp(startValue, endValue, (Time.time - createdAt) / changeTime);
        }
    }
}
