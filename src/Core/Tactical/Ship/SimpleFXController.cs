/*
 * Wraps one particle system behind an active flag, so repeated activate or deActivate calls
 * neither restart a playing effect nor stop a stopped one.
 */
using JALNERO.Data;

using UnityEngine;

namespace JALNERO.Core.Tactical.Ship
{
    public class SimpleFXController : MonoBehaviour
    {
        public ParticleSystem particles;

        public bool active;

        public void activate()
        {
            if (!active)
            {
                particles.Play();
                active = true;
            }
        }

        public void deActivate()
        {
            if (active)
            {
                particles.Stop();
                active = false;
            }
        }
    }
}
