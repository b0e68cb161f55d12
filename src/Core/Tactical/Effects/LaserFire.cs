/*
 * Keeps laser particle effects emitting for a short window after an activate call. Awake caches
 * the child particle systems and starts them switched off, activate enables emission and stamps
 * the time, and Update switches everything off once onDuration has passed since that stamp.
 */
using UnityEngine;
namespace JALNERO.Core.Tactical.Effects
{
    public class LaserFire : MonoBehaviour, IEffectObject
    {
        ParticleSystem[] psList = new ParticleSystem[0];
        public float onDuration = 0.5f;

        bool on = false;
        float lastOnTime;

        private void Awake()
        {
            psList = gameObject.GetComponentsInChildren<ParticleSystem>();
            deactivate();
        }

        public void activate()
        {
            // Calls made while already on do not refresh lastOnTime, so the window runs from the
            // first activation, not the latest one.
            if (!on)
            {
                for (int i = 0; i < psList.Length; i++)
                {
                    var em = psList[i].emission;
                    if (!em.enabled)
                    {
                        var emission = psList[i].emission;
                        emission.enabled = true;
                    }
                }
                lastOnTime = Time.time;
            }
            on = true;
        }

        public void Update()
        {
            if (Time.time > lastOnTime + onDuration)
            {
                deactivate();
            }
        }

        public void deactivate()
        {
            for (int i = 0; i < psList.Length; i++)
            {
                var em = psList[i].emission;
                em.enabled = false;
            }
            on = false;
        }

        public void setDuration(float duration)
        {
            onDuration = duration;
        }
    }
}
