/*
 * Replays child particle systems as a burst on each activate call: every system and its children
 * is rewound, cleared and restarted, while deactivate rewinds and stops them. setDuration ignores
 * its argument.
 */
using UnityEngine;

namespace JALNERO.Core.Tactical.Effects
{
    public class ProjectileFire : MonoBehaviour, IEffectObject
    {
        ParticleSystem[] psList = new ParticleSystem[0];

        private void Awake()
        {
            psList = gameObject.GetComponentsInChildren<ParticleSystem>();
            deactivate();
        }

        public void activate()
        {
            for (int i = 0; i < psList.Length; i++)
            {
                psList[i].time = 0f;
                psList[i].Clear(true);
                psList[i].Play(true);
            }
        }

        public void deactivate()
        {
            for (int i = 0; i < psList.Length; i++)
            {
                psList[i].time = 0f;
                psList[i].Stop(true);
            }
        }

        public void setDuration(float duration)
        {
        }
    }
}
