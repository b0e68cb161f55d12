/*
 * Holds per-ship navigation and combat figures that the AI reads. These cover distance and time to
 * the end of the current path, stopping and turning estimates, weapon ranges, and a lead point for
 * unguided shots. The constructor averages the projectile speed of the ship's weapons once, and
 * calculateWeaponRange scans weapon ranges when called. update refreshes the movement figures from
 * the pather's last waypoint and the ship's current movement rate. The obstacle finder can inject
 * a ray distance to the AI's target, which update keeps for one call.
 */
using System.Collections.Generic;

using JALNERO.Data;

using UnityEngine;

namespace JALNERO.Core.Tactical.Ship.AI
{
    public class Metrics
    {
        /// <summary>
        /// Replaced in the constructor by the mean of the non-beam weapons' projectile speeds, or
        /// by 0 when there are none. The 10 here never outlasts construction.
        /// </summary>
        public float averageUnguidedWeaponSpeed = 10f;
        public float distanceToTarget;
        public float distanceToTargetFactoringSpeed;
        public float distanceToAITarget;
        public float distanceToAITargetRaycast;
        public float timeToTarget;
        public float timeToTargetFactoringSpeed;
        public float distanceToStop;
        public float timeToStop;
        public float turnTime;
        public float turnDistance;
        public float angleToMatchTarget;

        public float maxWeaponsRange;
        public float minWeaponsRange;

        public float maxEngagementRange;

        OperationsControl ops;
        AIControl aiControl;

        /// <summary>
        /// Set by setDistanceToAITargetRaycast and cleared by update. It lets a measured ray
        /// distance stand in for the centre-to-centre distance for one update.
        /// </summary>
        bool distanceToAITargetRaycastSet;

        public Metrics(OperationsControl ops, AIControl aiControl)
        {
            this.ops = ops;
            this.aiControl = aiControl;

            List<float> trackSpeeds = new List<float>();
            float mergedTrackSpeed = 0f;

            // Beam weapons are skipped, so the average covers projectile weapons only. For two
            // guns at speeds 20 and 40 the average is 30.
            Gunner[] gunners = ops.gameObject.GetComponentsInChildren<Gunner>();

            for (int i = 0; i < gunners.Length; i++)
            {
                WeaponData wd = gunners[i].getController().getWeaponData();

                if(wd.isBeam) { continue; }

                trackSpeeds.Add(wd.flightCharacteristics.movementSpeed);
                mergedTrackSpeed += wd.flightCharacteristics.movementSpeed;
            }

            if (trackSpeeds.Count > 0)
            {
                averageUnguidedWeaponSpeed = mergedTrackSpeed / (float)trackSpeeds.Count;
            }
            else
            {
                averageUnguidedWeaponSpeed = 0f;
            }
        }

        public void setDistanceToAITargetRaycast(float distance)
        {
            distanceToAITargetRaycast = distance;
            distanceToAITargetRaycastSet = true;
        }

        /// <summary>
        /// The maximum starts from the field's current value rather than zero, and the minimum then
        /// starts from that maximum. On a fresh instance, weapons at 100 and 60 give max 100, min
        /// 60 and engagement range 90. With no gunners all three stay at their previous values.
        /// </summary>
        public void calculateWeaponRange()
        {
            Gunner[] gunners = ops.gameObject.GetComponentsInChildren<Gunner>();

            for (int i = 0; i < gunners.Length; i++)
            {
                float thisRange = gunners[i].getWeaponRange();
                if (thisRange > maxWeaponsRange)
                {
                    maxWeaponsRange = thisRange;
                }
            }

            minWeaponsRange = maxWeaponsRange;

            for (int i = 0; i < gunners.Length; i++)
            {
                float thisRange = gunners[i].getWeaponRange();
                if (thisRange < minWeaponsRange)
                {
                    minWeaponsRange = thisRange;
                }
            }

            maxEngagementRange = maxWeaponsRange * 0.9f;
        }
        
        public void update()
        {
            // Every path-based figure keeps its previous value when the pather has no last
            // waypoint.
            Waypoint lastWaypoint = aiControl.pather.getLastAIPath();

            if (lastWaypoint != null)
            {
                Vector3 oTransPos = ops.myTransform.position;

                distanceToTarget = Vector3.Distance(oTransPos, lastWaypoint.getPosition());
                distanceToTargetFactoringSpeed = lastWaypoint.distanceWithSpeedFactor(oTransPos, ops.shipControl.movementRate);

                // These divide by the current movement rate. At a rate of 0 the float division
                // gives infinity or NaN instead of throwing.
                timeToTarget = distanceToTarget / ops.shipControl.movementRate;
                timeToTargetFactoringSpeed = distanceToTargetFactoringSpeed / ops.shipControl.movementRate;

                // Stopping scales with how close the ship is to its top speed. At rate 10, top
                // speed 20 and inertia 2, timeToStop is 2 × 0.5 = 1 and distanceToStop is 0.5 × 2
                // × 10 = 10.
                distanceToStop = (ops.shipControl.movementRate / ops.flightCharacteristicsCache.getMovementSpeed()) * ops.flightCharacteristicsCache.getMovementInertia() * ops.shipControl.movementRate;
                timeToStop = ops.flightCharacteristicsCache.getMovementInertia() * (ops.shipControl.movementRate / ops.flightCharacteristicsCache.getMovementSpeed());

                // Estimates a 90-degree turn: turn speed 45 and turn inertia 1.5 give 90 / 45 ×
                // 1.5 = 3. turnDistance is how far the ship moves at its current rate in that
                // time.
                turnTime = 90f / ops.flightCharacteristicsCache.getTurnSpeed() * ops.flightCharacteristicsCache.getTurnInertia();
                turnDistance = turnTime * ops.shipControl.movementRate;

                angleToMatchTarget = Quaternion.Angle(ops.myTransform.rotation, lastWaypoint.getRotation());
            }

            // distanceToAITarget keeps its last value while there is no active goal or single
            // target.
            if (aiControl.activeGC != null && aiControl.activeGC.activeGoal != null && aiControl.getSingleTargetOps() != null)
            { 
                distanceToAITarget = Vector3.Distance(ops.myTransform.position, aiControl.getSingleTargetOps().myTransform.position);
            }

            // A ray distance injected since the last call is kept once and the flag is cleared.
            // Otherwise the plain distance is copied in.
            if (!distanceToAITargetRaycastSet)
            {
                distanceToAITargetRaycast = distanceToAITarget;
            }
            else
            {
                distanceToAITargetRaycastSet = false;
            }
        }

        /// <summary>
        /// For projectiles, aims ahead of the target along its forward axis by the distance it
        /// covers during the shot's flight. Example: at 100 units away with projectile speed 50 and
        /// inertia 2, the effective speed is 25 and the flight time 4, so a target moving at 5 is
        /// led by 20 units. Inertia below 1 leaves the speed unchanged, and beams aim straight at
        /// the target root.
        /// </summary>
        public Vector3 findWeaponTargetPosition(GameObject weaponTargetRoot, OperationsControl targetOps, Transform gunPart, WeaponData weaponData)
        {
            if (!weaponData.isBeam)
            {
                Transform targetT = weaponTargetRoot.transform;

                float distToTarget = Vector3.Distance(targetT.position, gunPart.position);

                float weaponMoveEffectiveSpeed = weaponData.flightCharacteristics.movementSpeed;

                if (weaponData.flightCharacteristics.movementInertia >= 1f)
                {
                    weaponMoveEffectiveSpeed = weaponMoveEffectiveSpeed / weaponData.flightCharacteristics.movementInertia;
                }

                Vector3 localFwd = Vector3.forward;

                return targetT.position + (targetT.TransformDirection(localFwd * (targetOps.shipControl.movementRate * (distToTarget / weaponMoveEffectiveSpeed))));
            }
            else
            {
                return weaponTargetRoot.transform.position;
            }
        }
    }
}
