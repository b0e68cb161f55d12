/*
 * Invokes onParticleFinish when Unity reports that this GameObject's particle system has stopped.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.DF.Core.Tactical.Weapons
{
    public class ParticleStopDetector : MonoBehaviour
    {
        public UnityEvent onParticleFinish;

        void OnParticleSystemStopped()
        {
            onParticleFinish.Invoke();
        }
    }
}
