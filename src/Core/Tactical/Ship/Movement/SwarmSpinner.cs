/*
 * Spins a root at a random rate and direction, and eases a child outward along local y toward the
 * smaller of a random radius and 6% of the ship's distance to its target.
 */
using UnityEngine;

namespace JALNERO.Core.Tactical.Ship.Movement
{
    public class SwarmSpinner : MonoBehaviour
    {
        public Transform itemToExtend;
        public Transform spinRoot;
        public JALNERO.Export.UnitPrefab.UnitPrefabInfo unitPrefabInfo;
        private float rate = 10f;
        public float rateMin = 80f;
        public float rateMax = 160f;
        public float maxSpinRadius = 30f;
        public float minSpinRadius = 15f;
        private float targetSpinRadius = 30f;
        public float radiusChangeRate = 1f;

        private float currentSpinRadius;

        OperationsControl ops;

        void Start()
        {
            rate = Random.Range(rateMin, rateMax);
            ops = unitPrefabInfo.getOps();
            if(Random.Range(0, 2) == 0)
            {
                rate = 0f - rate;
            }
            // Randomises only the z roll, so swarm members start out of phase.
            spinRoot.rotation = Quaternion.Euler(spinRoot.rotation.eulerAngles.x, spinRoot.rotation.eulerAngles.y, (float)Random.Range(0, 360));
            targetSpinRadius = Random.Range(minSpinRadius, maxSpinRadius);
        }
     
        void Update () 
        {
            spinRoot.Rotate(new Vector3(0f, 0f, rate * Time.deltaTime));

            // Example: at a distance of 200 the cap is 12, so a target radius of 20 eases toward
            // 12. currentSpinRadius starts at 0, so the child grows outward from the centre.
            currentSpinRadius = Mathf.Lerp(currentSpinRadius, Mathf.Min(ops.aiControl.metrics.distanceToTarget * 0.06f, targetSpinRadius), radiusChangeRate * Time.deltaTime);
            itemToExtend.localPosition = new Vector3(0f, currentSpinRadius, 0f);
        }
    }
}
