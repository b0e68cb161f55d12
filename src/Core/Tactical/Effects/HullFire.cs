/*
 * Stops a fire effect without cutting off live particles: emission drops to zero, then the object
 * is detached and destroyed after ten seconds.
 */
using UnityEngine;
namespace JALNERO.Core.Tactical.Effects
{
    public class HullFire : MonoBehaviour
    {
        private ParticleSystem[] particleSystems;

        public void Awake()
        {
            particleSystems = gameObject.GetComponentsInChildren<ParticleSystem>();
        }

        public void destroy()
        {
            for (int i = 0; i < particleSystems.Length; i++)
            {
                var em = particleSystems[i].emission;
                em.rateOverTime = 0f;
            }
            // Unparenting keeps the fading particles alive even if the former parent object is
            // destroyed first.
            transform.SetParent(null);
            gameObject.AddComponent<AutoDestruct>().setLifespan(10f);
        }
    }
}
