/*
 * Finds what lies under a screen point by casting a ray from a camera and keeping the nearest hit,
 * then maps a hit object to the targettable part it belongs to. The static fields are scratch
 * state shared by every call and overwritten each time.
 */
using System.Linq;
using JALNERO.Core;
using JALNERO.Core.Tactical.Ship;
using UnityEngine;

namespace  JALNERO.UI.Common  {
    
    public class PointerItem {
        private static Ray ray;
        private static int hits;
        private static RaycastHit[] m_Results = new RaycastHit[10];
        private static RaycastHit hitInfo;
        private static ITargettablePart targettablePart;

        public static void find(Vector3 coordinates, Camera camera, int layerMask, out GameObject hitGameObject, out float distanceOfHit)
        {
            if (camera == null)
            {
                camera = Camera.main;
            }

            // A layerMask of -1 is read as not given and replaced by the ships layer, so -1 never
            // means all layers here.
            if (layerMask == -1)
            {
                layerMask = GameManager.layers.ships.value;
            }

            ray = camera.ScreenPointToRay(coordinates);
            // The buffer holds at most 10 hits, and any further hits are dropped.
            hits = Physics.RaycastNonAlloc(ray, m_Results, 10000000f, layerMask, QueryTriggerInteraction.Collide);
            if (hits > 0)
            {
                // RaycastNonAlloc does not order its results, so only the first hits entries are
                // sorted and the nearest is taken.
                hitInfo = m_Results.Take(hits).OrderBy(x => x.distance).First();

                hitGameObject = hitInfo.collider.transform.gameObject;
                distanceOfHit = hitInfo.distance;
                return;
            }
            hitGameObject = null;
            distanceOfHit = 0f;

        }


        public static ITargettablePart findPart(GameObject part)
        {
            if (part != null)
            {
                targettablePart = part.GetComponentInParent<ITargettablePart>();
                return targettablePart;
            }

            return null;
        }
    }
}
