/*
 * Picks a destination near a target point, at about engagement range, whose path to the target is
 * not blocked by other ships' destination colliders. sweepAroundTargetForSpace puts the shared AI
 * marker on the target, aims it at this ship and places a candidate along that line. It then turns
 * the marker in a widening pitch/yaw zigzag until isDestinationObstructedApprox reports the box
 * between candidate and target clear, or ten candidates have been tried. The ships to avoid are
 * held in opsToCheckCache and transformToCheckCache, which are rebuilt only when cacheUpdateTicker
 * fires.
 */
using System.Collections.Generic;
using UnityEngine;

using JALNERO.Core.GameState.Stock;

namespace JALNERO.Core.Tactical.Ship.AI.Pathing {
    public class Sweeper {
        private Pather pather;
        private AIControl aiControl;
        private OperationsControl ops;

        /// <summary>
        /// Ships this one must keep clear of; the matching root transforms let obstruction hits be
        /// matched by collider root.
        /// </summary>
        private List<OperationsControl> opsToCheckCache;
        private HashSet<Transform> transformToCheckCache;
        private Ticker cacheUpdateTicker;


        #region Cached stuff for obstructed position calcs
        private Transform myTransform;
        /// <summary>
        /// Result buffer for OverlapBoxNonAlloc; hits beyond its 40 slots are not reported.
        /// </summary>
        private Collider[] hitColliders = new Collider[40];
        #endregion

        //Remembering these scores could let us predict where a the position 'wants' to float towards
        private float lastClearXRot = 0f;
        private float lastClearYRot = 0f;

        #region Helper objects for rotation calcs
        /// <summary>
        /// Shared marker from aiControl, moved and rotated on every sweep, so after a call its pose
        /// is that of the last candidate tried.
        /// </summary>
        private Transform markerTransform;
        #endregion

        public Sweeper(Pather pather) {
            this.pather = pather;
            this.aiControl = pather.aiControl;
            this.ops = pather.ops;
            opsToCheckCache = new List<OperationsControl>();
            transformToCheckCache = new HashSet<Transform>();
            cacheUpdateTicker = new Ticker(4.0f);


            #region Caches for obstructed position checks
            myTransform = ops.transform;

            //Cache setup
            markerTransform = aiControl.marker.transform;
            #endregion
        }

#region Obstruction calcs
        public Vector3 sweepAroundTargetForSpace(OperationsControl target, GameObject targetPoint, float distance = 0f) {
            // Zero means derive the range. Ships that can attack or repair aim for 80% of it, so a
            // range of 500 gives 400.
            if (distance == 0f) {
                if (ops.databaseShip.shipStock.canAttack() || ops.databaseShip.shipStock.canRepair()) {
                    distance = ops.shipControl.getEngagementRange(target, targetPoint) * 0.8f;
                } else {
                    distance = ops.shipControl.getEngagementRange(target, targetPoint);
                }
            }

            // When tick(true) returns true the avoid list is rebuilt from all active ships;
            // otherwise every call reuses the current lists.
            if(cacheUpdateTicker.tick(true)) {
                opsToCheckCache.Clear();
                transformToCheckCache.Clear();
                IList<ShipStock> fullList = ShipStock.getStock(StockManager.activeShips);


                int sizeToCheck = (int)ops.shipData.weightClass;
                OperationsControl oTemp=null;
                bool skip = false;
                for(int i = 0; i < fullList.Count; i++) {
                    oTemp = fullList[i].ops;
                    skip = false;
                    if(oTemp == null) {
                        Debug.LogError("NULL OPS: " + fullList[i].refName + " " + fullList[i].getPrefabName());
                        skip = true;
                    }
                    // Keeps ships no heavier than this one that are not itself, not the target,
                    // not targeting this ship, and created later. Because creationIndex must be
                    // strictly greater, of any two ships only the earlier-created one avoids the
                    // other.
                    if(!skip && (int)oTemp.shipData.weightClass <= sizeToCheck &&
                        oTemp != ops && oTemp != target && oTemp.aiControl.getSingleTargetOps() != ops &&
                        oTemp.databaseShip.shipStock.creationIndex > ops.databaseShip.shipStock.creationIndex) {
                        opsToCheckCache.Add(oTemp);
                        transformToCheckCache.Add(oTemp.transform);
                    }
                }
            }

            float incrementAmount = 10.0f;

            Transform targetTransform = targetPoint.transform;
            markerTransform.position = targetTransform.position;


            // Candidate lies on the marker's forward axis at the current distance to the target,
            // capped at the chosen range, so a ship already closer is not pushed outward.
            Vector3 localOffset = new Vector3(0f, 0f, Mathf.Min(Vector3.Distance(ops.transform.position, targetTransform.position), distance));

            //Reset to look at me.
            markerTransform.LookAt(ops.transform);

            float newX = markerTransform.rotation.eulerAngles.x;
            float newY = markerTransform.rotation.eulerAngles.y;
            float newZ = 0f;
            // Dropping roll keeps only the pitch and yaw from target to this ship, so the first
            // candidate lies on that line.
            markerTransform.rotation = Quaternion.Euler(newX, newY, newZ);


            bool targetLower = false;
            if(targetTransform.position.y < myTransform.position.y) {
                targetLower = true;
            }

            bool zigZaggingInX = false;
            int numTimes = 0;
            int zigOrZagCount = -1;
            int maxIter = 10;
            int xIterMost = 1;
            int xIter = 0;

            bool isObstructed = false;

            Vector3 localOffsetResult = Vector3.zero;

            // Stops at the first clear candidate, or after maxIter (10) candidates; in that case
            // the last, still obstructed, one is returned.
            do{
                //For each iter after the first one, perform a rotation around this point.
                if(numTimes > 0) {
                    if (zigZaggingInX) {
                        if (targetLower) {
                            newX += incrementAmount;
                        } else {
                            newX -= incrementAmount;
                        }
                    } else {
                        if (targetLower) {
                            newY += incrementAmount;
                        } else {
                            newY -= incrementAmount;
                        }
                    }
                    markerTransform.rotation = Quaternion.Euler(newX, newY, newZ);
                }
                localOffsetResult = markerTransform.TransformPoint(localOffset);
                isObstructed = isDestinationObstructedApprox(localOffsetResult, opsToCheckCache, targetTransform);


                numTimes++;


                //Zigzag. Zag once, then zig once then Zag twice, zig twice then zag three, zig three, and so on
                xIter--;
                if (xIter <= 0) {
                    zigOrZagCount++;
                    zigZaggingInX = !zigZaggingInX;

                    if (zigOrZagCount == 2) {
                        zigOrZagCount = 0;
                        targetLower = !targetLower;
                        xIterMost++;
                    }
                    xIter = xIterMost;
                }

            } while (numTimes < maxIter && isObstructed);

            lastClearXRot = newX;
            lastClearYRot = newY;

            return localOffsetResult;
        }


        /// <summary>
        /// Treats the path from targetPosition to the target as one box as wide and tall as this
        /// ship's extents, and reports whether a cached ship's collider overlaps it.
        /// </summary>
        bool isDestinationObstructedApprox(Vector3 targetPosition, List<OperationsControl> opsSource, Transform targetTransform, bool useDestination = true) {
            float myRadius = ops.radius;
            Vector3 las = (targetTransform.position - targetPosition);

            // Centred midway between the two points and turned along the line, with a z
            // half-extent equal to the whole distance. A zero vector would give LookRotation no
            // direction, hence identity.
            int len = Physics.OverlapBoxNonAlloc(
                Vector3.Lerp(targetPosition, targetTransform.position, 0.5f), 
                new Vector3(ops.extents.x, ops.extents.y, Vector3.Distance(targetPosition, targetTransform.position)), 
                hitColliders, 
                las == Vector3.zero ? Quaternion.identity : Quaternion.LookRotation(las, Vector3.up), 
                GameManager.layers.pathfindingDestinationColliders, 
                QueryTriggerInteraction.Ignore);

            int numObstructions = len;
            for (int i = 0; i < len; i++) {
                // Hits whose root is not a cached ship are discounted; 3 hits with 1 cached root
                // leaves 1, which counts as obstructed.
                if(!transformToCheckCache.Contains(hitColliders[i].transform.root)) {
                    numObstructions--;
                }
            }
            
            return numObstructions != 0;
        }
#endregion

    }
}
