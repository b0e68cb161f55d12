/*
 * Finds ships in the way of the next waypoint and summarises them for the pather. ObstacleFinder
 * casts a ray or box from the ship toward the waypoint on each getObstaclesInfo call. It reuses
 * one ObstaclesInfo, which it resets first, and records ships close enough to matter. Nearly
 * parallel moving ships ahead cap the speed instead of being recorded. Hits on the ship's AI
 * target also report their distance back to Metrics. ObstaclesInfo keeps the found ships, their
 * OperationsControl and hit data in parallel collections, plus the lowest speed cap seen.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using JALNERO.Core.Tactical.Ship.Formations;

namespace JALNERO.Core.Tactical.Ship.AI.Pathing
{
    public class ObstacleFinder
    {
        Pather pather;
        OperationsControl ops;
        AIControl aiControl;

        /// <summary>
        /// Frame number of the last getObstaclesInfo call, taken from Time.frameCount.
        /// </summary>
        public int aiObstaclesListCreated;

        Transform myTransform;

        // Temp vars
        Transform foundTransform;
        /// <summary>
        /// Like foundTransform and otherOps, this is scratch state overwritten for each hit and
        /// only meaningful inside getObstaclesInfo.
        /// </summary>
        GameObject foundGameObject;
        OperationsControl otherOps;

        /// <summary>
        /// getObstaclesInfo returns this same object, so callers hold a reference that the next
        /// call resets.
        /// </summary>
        public ObstaclesInfo obstaclesInfo;

        RaycastHit[] obstacleRaycastHits;

        public ObstacleFinder(Pather pather)
        {
            this.pather = pather;
            ops = pather.ops;
            aiControl = pather.aiControl;

            myTransform = ops.myTransform;

            obstaclesInfo = new ObstaclesInfo();
        }

        /// <summary>
        /// minDist, stopping plus turning distance, sets how close a hit must be to count. Nothing
        /// is cast when obstacle detection is off for this ship or there is no next waypoint. In
        /// that case the info is still reset and returned empty.
        /// </summary>
        public ObstaclesInfo getObstaclesInfo()
        {
            Waypoint wayPoint = pather.getNextWaypoint(false);

            Vector3 origin = myTransform.position;

            obstaclesInfo.reset(origin);

            float minDist = aiControl.metrics.distanceToStop + aiControl.metrics.turnDistance;
            float radiusOfGO = 0f;
            float ang = 0f;

            if (ops.databaseShip.shipData.AIObstacleDetectionEnabled)
            {
                float radius = pather.findRadiusForMovementDirection();

                if (wayPoint != null)
                {
                    Vector3 waypointPosition = wayPoint.getPosition();

                    // Missile-class ships cast a thin ray up to ten times their top speed plus the
                    // movement radius. Every cast is capped at the distance to the waypoint, so
                    // nothing beyond it is found.
                    if(ops.databaseShip.shipData.weightClass == WeightClass.Missile) // Fighter ships should be using squadron extents as that is what our position is representing
                    {
                        obstacleRaycastHits = Physics.RaycastAll(origin, waypointPosition - origin, Mathf.Min((ops.flightCharacteristicsCache.getMovementSpeed() * 10f) + radius, Vector3.Distance(waypointPosition, origin)), (int)GameManager.layers.pathfindingColliders, QueryTriggerInteraction.Collide);
                    }
                    else
                    {
                        // Other classes sweep a box, oriented by the rotation marker, for three
                        // times top speed plus radius. Fighter-class ships use their squadron's
                        // centre, offset from the ship position, and the squadron's extents
                        // instead of their own.
                        obstacleRaycastHits = Physics.BoxCastAll(ops.databaseShip.shipData.weightClass == WeightClass.Fighter ? ops.formationNode.getAssignedFormation(FormationType.Squadron).getFormationCenter() + origin : origin, ops.databaseShip.shipData.weightClass == WeightClass.Fighter ? ops.formationNode.getAssignedFormation(FormationType.Squadron).getSquadronExtents() : ops.extents, waypointPosition - origin, ops.shipControl.rotationMarker.transform.rotation, Mathf.Min((ops.flightCharacteristicsCache.getMovementSpeed() * 3f) + radius, Vector3.Distance(waypointPosition, origin)), (int)GameManager.layers.pathfindingColliders, QueryTriggerInteraction.Collide);
                    }
                    for (int i = 0; i < obstacleRaycastHits.Length; ++i)
                    {
                        // Hits are resolved to their root transform, so any collider of a ship
                        // counts as that ship. Hits on this ship itself are skipped.
                        foundTransform = obstacleRaycastHits[i].transform.root;

                        if (foundTransform.position != origin && foundTransform != myTransform)
                        {
                            foundGameObject = foundTransform.gameObject;

                            // A hit on the current AI target passes its hit distance to Metrics.
                            // This runs before the duplicate and exclusion checks, so excluded
                            // targets still report it.
                            if (aiControl.getSingleTarget() == foundGameObject)
                            {
                                aiControl.metrics.setDistanceToAITargetRaycast(obstacleRaycastHits[i].distance);
                            }

                            if (obstaclesInfo.obstacleAdded(foundGameObject) || aiControl.AIObstacleExclude.Contains(foundGameObject))
                            {
                                continue;
                            }

                            otherOps = foundGameObject.GetComponent<OperationsControl>();

                            // Only objects with an OperationsControl go further. A ship is skipped
                            // when its own info already lists this ship, so of two ships that see
                            // each other, only the one checked first records the other.
                            if (otherOps != null && !otherOps.aiControl.pather.obstacleFinder.obstaclesInfo.obstacleAdded(ops.gameObject))
                            {
                                if (otherShipShouldMove(otherOps))
                                {
                                    otherOps.aiControl.pather.addRepeller(ops);
                                }
                                else
                                {
                                    // Missile-mode ships are never recorded. A moving ship with
                                    // lower turn inertia than this one is skipped as well.
                                    if (otherOps.databaseShip.shipData.flightMode != FlightModes.Missile)
                                    {
                                        if (otherOps.flightCharacteristicsCache.getTurnInertia() < ops.flightCharacteristicsCache.getTurnInertia() && otherOps.shipControl.getHelmSpeed() != 0f)
                                        {
                                            continue;
                                        }

                                        // Base clearance is minDist plus this ship's radius,
                                        // scaled down when headings are within 25 degrees. At 10
                                        // degrees it is multiplied by 0.4, and at 0 degrees it
                                        // becomes 0. Moving ships under 25 degrees leave at the
                                        // next check, so the scaled value only applies to nearly
                                        // stopped ones.
                                        radiusOfGO = minDist + ops.radius;

                                        ang = Quaternion.Angle(myTransform.rotation, otherOps.transform.rotation);

                                        if (ang < 25f)
                                        {
                                            radiusOfGO *= ang / 25f;
                                        }

                                        // A nearly parallel ship above 5% helm is handled as
                                        // traffic, not an obstacle. If it is ahead, this ship's
                                        // speed is capped at its helm speed times the hit distance
                                        // over 1.1 × this ship's radius, clamped to 0.8..1. With
                                        // radius 10, a hit at 5.5 gives 0.5, clamped to 0.8, so
                                        // behind a ship at helm 30 the cap is 24.
                                        if (ang < 25f && otherOps.shipControl.getHelmSpeedNormalised() > 0.05f)
                                        {
                                            if (obstacleIsInFrontOfMe(otherOps))
                                            {
                                                float breakingPointDist = ops.radius * 1.1f;

                                                if (ops.hasDebugOutput())
                                                {
                                                    Debug.Log("Distance vs min distance: " + obstacleRaycastHits[i].distance.ToString() + " vs " + breakingPointDist.ToString());
                                                    Debug.Log("Braking value: " + (obstacleRaycastHits[i].distance / breakingPointDist).ToString());
                                                }

                                                obstaclesInfo.setMaxSpeed(otherOps.shipControl.getHelmSpeed() * Mathf.Min(1f, Mathf.Max(0.8f, (obstacleRaycastHits[i].distance / breakingPointDist))));
                                            }
                                            else if (ops.hasDebugOutput())
                                            {
                                                Debug.Log("Not in front of me");
                                            }

                                            continue;
                                        }

                                        // Recorded when the gap left after subtracting both radii
                                        // from the hit distance is below the clearance.
                                        if (obstacleRaycastHits[i].distance - ((ops.radius + otherOps.radius)) < radiusOfGO)
                                        {
                                            obstaclesInfo.addObstacle(foundGameObject, otherOps, obstacleRaycastHits[i]);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            aiObstaclesListCreated = Time.frameCount;

            return obstaclesInfo;
        }

        public bool otherShipShouldMove(OperationsControl otherOps)
        {
            return false;
        }

        public bool obstacleIsInFrontOfMe(OperationsControl obstacle)
        {
            // Converts the obstacle's centre into this ship's local space. A positive forward (z)
            // component means it is ahead, so a ship exactly alongside is not in front.
            Vector3 lClosest = myTransform.InverseTransformPoint(obstacle.transform.position);

            if (Vector3.Dot(Vector3.forward, lClosest) > 0f)
            {
                return true;
            }

            return false;
        }
    }

    public class ObstaclesInfo
    {
        Vector3 origin = Vector3.zero;

        /// <summary>
        /// addObstacle fills obstaclesToAvoid and obstaclesToAvoidOps together, so the same index
        /// refers to the same ship in both.
        /// </summary>
        List<GameObject> obstaclesToAvoid;
        List<OperationsControl> obstaclesToAvoidOps;
        Dictionary<GameObject, RaycastHit> obstaclesAndHits;

        bool _speedLimiterActive;
        float speedLimit;

        public ObstaclesInfo()
        {
            obstaclesToAvoid = new List<GameObject>();
            obstaclesToAvoidOps = new List<OperationsControl>();
            obstaclesAndHits = new Dictionary<GameObject, RaycastHit>();
        }

        public IList<GameObject> getObstacles()
        {
            return obstaclesToAvoid;
        }

        public IList<OperationsControl> getObstacleOps()
        {
            return obstaclesToAvoidOps;
        }
        
        /// <summary>
        /// Returns a fresh list whose order is the dictionary's enumeration order.
        /// </summary>
        public IList<RaycastHit> getHits()
        {
            return new List<RaycastHit>(obstaclesAndHits.Values);
        }

        public RaycastHit getHitForObstacle(GameObject obstacle)
        {
            // Throws KeyNotFoundException for an object not added since the last reset.
            return obstaclesAndHits[obstacle];
        }

        public Vector3 getOrigin()
        {
            return origin;
        }

        /// <summary>
        /// Clears the limiter flag but not the stored limit. getSpeedLimit is only meaningful while
        /// speedLimiterActive returns true.
        /// </summary>
        public void reset(Vector3 origin)
        {
            obstaclesToAvoid.Clear();
            obstaclesAndHits.Clear();
            obstaclesToAvoidOps.Clear();

            _speedLimiterActive = false;

            this.origin = origin;
        }

        public void addObstacle(GameObject go, OperationsControl ops, RaycastHit rayCastHit)
        {
            obstaclesToAvoid.Add(go);
            obstaclesToAvoidOps.Add(ops);
            // Dictionary.Add throws on a repeated object, so callers check obstacleAdded first, as
            // getObstaclesInfo does.
            obstaclesAndHits.Add(go, rayCastHit);
        }

        public bool obstacleAdded(GameObject obstacle)
        {
            return obstaclesToAvoid.Contains(obstacle);
        }

        /// <summary>
        /// The first call sets the limit and later calls can only lower it, so the tightest cap
        /// wins. Caps of 24 then 30 leave 24.
        /// </summary>
        public void setMaxSpeed(float newMaxSpeed)
        {
            if (!_speedLimiterActive)
            {
                _speedLimiterActive = true;
                speedLimit = newMaxSpeed;
            }
            else if (speedLimit > newMaxSpeed)
            {
                speedLimit = newMaxSpeed;
            }
        }

        public bool speedLimiterActive()
        {
            return _speedLimiterActive;
        }

        public float getSpeedLimit()
        {
            return speedLimit;
        }

        /// <summary>
        /// Destroyed entries are skipped. Returns null when the list is empty or every entry is
        /// gone.
        /// </summary>
        public OperationsControl getNearestObstacle()
        {
            float distClosest = -1;
            int index = -1;

            for (int i = 0; i < obstaclesToAvoid.Count; i++)
            {
                if (obstaclesToAvoid[i] != null) // Obstacles can be missing when a ship is destroyed whilst calling this
                {
                    float distThis = Vector3.Distance(origin, obstaclesToAvoid[i].transform.position);

                    if (distClosest == -1 || distThis < distClosest)
                    {
                        distClosest = distThis;
                        index = i;
                    }
                }
            }

            if (index != -1)
            {
                return obstaclesToAvoidOps[index];
            }

            return null;
        }

        /// <summary>
        /// Returns the axis-aligned minimum and maximum corners over all obstacles' extent markers,
        /// seeded with the first ship's position. It reads the first entry directly, so at least
        /// one obstacle must be recorded.
        /// </summary>
        public List<Vector3> getBoundPositions()
        {
            Vector3 minV = obstaclesToAvoidOps[0].transform.position;
            Vector3 maxV = obstaclesToAvoidOps[0].transform.position;

            for (int i = 0; i < obstaclesToAvoidOps.Count; i++)
            {
                for (int j = 0; j < obstaclesToAvoidOps[i].extentMarkers.Length; j++)
                {
                    minV = Vector3.Min(obstaclesToAvoidOps[i].extentMarkers[j].position, minV);
                    maxV = Vector3.Max(obstaclesToAvoidOps[i].extentMarkers[j].position, maxV);
                }
            }

            return new List<Vector3>() { minV, maxV };
        }
    }
}
