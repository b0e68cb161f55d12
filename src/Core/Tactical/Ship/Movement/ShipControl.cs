using JALNERO.Core.Tactical.Ship.AI;
using static JALNERO.Data.GameState.ShipStateData.ShipTacticalStateData;
using UnityEngine;

namespace JALNERO.Core.Tactical.Ship.Movement {
    /// <summary>
    /// The ship's flight model. Each frame the rotation marker is set to the heading the ship
    /// wants, at the ship's position: toward the next waypoint, or the waypoint's own rotation once
    /// within its match distance. The ship then turns toward the marker and changes its velocity
    /// toward the helm speed, both eased in by the ship's inertia.
    /// </summary>
    public class ShipControl : GameState.IGameState<ShipControlStateData> {
        private OperationsControl ops;

        public GameObject rotationMarker;
        /// <summary>
        /// Angle in degrees between the ship's rotation and the marker's.
        /// </summary>
        public float angleToMarker;
        /// <summary>
        /// Pitch, yaw and roll in degrees from the ship's rotation to the marker's, each between
        /// -180 and 180. A positive yaw means the marker lies to the right.
        /// </summary>
        public Vector3 angleToTargetMarker = Vector3.zero;
        /// <summary>
        /// World-space velocity in units per second. movementRate is its length.
        /// </summary>
        public Vector3 movementRateVector = Vector3.zero;
        public float movementRate = 0;
        /// <summary>
        /// Distance covered in the last frame that moved the ship.
        /// </summary>
        public float lastDistanceMoved = 0;

        private float helmSpeed;
        private float helmSpeedNormalised;
        private float rotationRate;
        private Vector3 targetMotionVector = Vector3.zero;

        public ShipControl(OperationsControl ops) {
            this.ops = ops;
            rotationMarker = new GameObject("Rotation Marker");
            rotationMarker.transform.parent = ops.transform;
            rotationMarker.transform.localPosition = Vector3.zero;
            rotationMarker.transform.localRotation = Quaternion.identity;
        }

        public ShipControlStateData exportStateData() {
            ShipControlStateData data = new ShipControlStateData {
                helmSpeed = helmSpeed,
                helmSpeedNormalised = helmSpeedNormalised,
                angleToMarker = angleToMarker,
                rotationRate = rotationRate,
                targetMotionVector = targetMotionVector,
                movementRateVector = movementRateVector,
                movementRate = movementRate,
                lastDistanceMoved = lastDistanceMoved
            };
            return data;
        }

        public void importStateData(ShipControlStateData scsd) {
            helmSpeed = scsd.helmSpeed;
            helmSpeedNormalised = scsd.helmSpeedNormalised;
            angleToMarker = scsd.angleToMarker;
            rotationRate = scsd.rotationRate;
            targetMotionVector = scsd.targetMotionVector;
            movementRateVector = scsd.movementRateVector;
            movementRate = scsd.movementRate;
            lastDistanceMoved = scsd.lastDistanceMoved;
        }

        /// <summary>
        /// Base speed from the ship data, times the speed buff of its modules and timed effects.
        /// </summary>
        public float getMovementSpeed() {
            return ops.shipData.flightCharacteristics.movementSpeed * ops.databaseShip.shipStock.getSystems().getMaxSpeedBuff();
        }

        public float getTurnSpeed() {
            return ops.shipData.flightCharacteristics.turnSpeed * ops.databaseShip.shipStock.getSystems().getMaxTurnSpeedBuff();
        }

        public float getMovementInertia() {
            return ops.shipData.flightCharacteristics.movementInertia;
        }

        public float getTurnInertia() {
            return ops.shipData.flightCharacteristics.turnInertia;
        }

        public float getHelmSpeed() {
            return helmSpeed;
        }

        public float getHelmSpeedNormalised() {
            return helmSpeedNormalised;
        }

        /// <summary>
        /// The next approachTarget sets the helm again from the waypoints.
        /// </summary>
        public void setHelmSpeedNormalised(float normalised) {
            helmSpeedNormalised = normalised;
            helmSpeed = normalised * getMovementSpeed();
        }

        public void setMovementRateVector(Vector3 newMovementRateVector) {
            movementRateVector = newMovementRateVector;
            movementRate = movementRateVector.magnitude;
        }

        /// <summary>
        /// Distance from the target point at which this ship fights: its engagement range, but
        /// never so close that the two hulls would touch.
        /// </summary>
        public float getEngagementRange(OperationsControl target, GameObject targetPoint) {
            float clearance = target.radius + ops.radius - Vector3.Distance(targetPoint.transform.position, target.transform.position);
            return Mathf.Max(ops.getMaxEngagementRange(), clearance);
        }

        public bool withinWeaponsRange() {
            GameObject targetPoint = ops.aiControl.GetSingleTargetPoint();
            if (targetPoint == null) {
                return false;
            }
            return Vector3.Distance(ops.transform.position, targetPoint.transform.position) <= ops.getMaxWeaponsRange();
        }

        public bool withinEngagementRange() {
            OperationsControl target = ops.aiControl.getSingleTargetOps();
            GameObject targetPoint = ops.aiControl.GetSingleTargetPoint();
            if (target == null || targetPoint == null) {
                return false;
            }
            return Vector3.Distance(ops.transform.position, targetPoint.transform.position) <= getEngagementRange(target, targetPoint);
        }

        private bool isJumping() {
            return ops.jumpController.jumpInConfirmed || ops.jumpController.jumpOutConfirmed;
        }

        private delegate void Step(float deltaTime);

        /// <summary>
        /// Runs the step once per frame, or at game speeds above 1 once per unscaled frame for
        /// each whole multiple of speed, as Bank does, so fast games fly the same paths.
        /// </summary>
        private void runSteps(Step step) {
            float deltaTime;
            int timeMultipliers;
            if (Time.timeScale > 1f) {
                deltaTime = Time.unscaledDeltaTime;
                timeMultipliers = Mathf.RoundToInt(Time.timeScale);
            } else {
                deltaTime = Time.deltaTime;
                timeMultipliers = 1;
            }
            for (int i = 0; i < timeMultipliers; i++) {
                step(deltaTime);
            }
        }

        /// <summary>
        /// Heading the ship wants now. With no waypoint it keeps its heading.
        /// </summary>
        private Quaternion getDesiredRotation(Waypoint waypoint) {
            Transform myTransform = ops.transform;
            if (waypoint == null) {
                return myTransform.rotation;
            }
            Vector3 toWaypoint = waypoint.getPosition() - myTransform.position;
            // A match distance of 0 means the waypoint set none; the ship then takes the waypoint's
            // rotation once within the 1.5 radii that count as reaching it.
            float matchRotationDistance = waypoint.matchRotationDistance > 0 ? waypoint.matchRotationDistance : ops.radius * 1.5f;
            if (waypoint.matchRotation && toWaypoint.magnitude <= matchRotationDistance) {
                return waypoint.getRotation();
            }
            if (toWaypoint == Vector3.zero) {
                return myTransform.rotation;
            }
            return Quaternion.LookRotation(toWaypoint, Vector3.up);
        }

        private static float wrapAngle(float angle) {
            if (angle > 180f) {
                angle -= 360f;
            }
            return angle;
        }

        private void updateAngles(Quaternion desiredRotation) {
            Quaternion shipRotation = ops.transform.rotation;
            angleToMarker = Quaternion.Angle(shipRotation, desiredRotation);
            Vector3 relative = (Quaternion.Inverse(shipRotation) * desiredRotation).eulerAngles;
            angleToTargetMarker = new Vector3(wrapAngle(relative.x), wrapAngle(relative.y), wrapAngle(relative.z));
        }

        public void rotateToTarget() {
            if (isJumping()) {
                return;
            }
            Transform myTransform = ops.transform;
            Waypoint waypoint = ops.aiControl.pather.getNextWaypoint(true);
            Quaternion desiredRotation = getDesiredRotation(waypoint);

            if (waypoint != null && waypoint.snapRotation) {
                // Docked ships take the dock point's rotation as it is.
                myTransform.rotation = desiredRotation;
                rotationRate = 0;
            } else {
                float turnSpeed = getTurnSpeed();
                float turnInertia = getTurnInertia();
                runSteps(deltaTime => {
                    float angle = Quaternion.Angle(myTransform.rotation, desiredRotation);
                    if (turnSpeed <= 0) {
                        rotationRate = 0;
                    } else if (turnInertia <= 0) {
                        rotationRate = turnSpeed;
                    } else {
                        // The rate builds up at turnSpeed / turnInertia per second, and is braked
                        // at the same rate once the angle left is within the braking angle, so
                        // the turn eases out without overshooting.
                        float turnAcceleration = turnSpeed / turnInertia;
                        float brakingAngle = rotationRate * rotationRate / (2f * turnAcceleration);
                        if (angle <= brakingAngle) {
                            rotationRate = Mathf.Max(0f, rotationRate - turnAcceleration * deltaTime);
                        } else {
                            rotationRate = Mathf.Min(turnSpeed, rotationRate + turnAcceleration * deltaTime);
                        }
                    }
                    myTransform.rotation = Quaternion.RotateTowards(myTransform.rotation, desiredRotation, rotationRate * deltaTime);
                });
            }

            // The marker is placed after the turn, so it holds the wanted heading until the next
            // frame.
            rotationMarker.transform.position = myTransform.position;
            rotationMarker.transform.rotation = desiredRotation;
            updateAngles(desiredRotation);
        }

        /// <summary>
        /// Attack runs and missiles fly through their last waypoint; every other move stops at it.
        /// </summary>
        private bool stopsAtLastWaypoint() {
            if (ops.shipData.flightMode == FlightModes.Missile) {
                return false;
            }
            MoveActions moveAction = ops.aiControl.state.moveAction;
            return moveAction != MoveActions.AttackRun && moveAction != MoveActions.AttackRunDecay && moveAction != MoveActions.AttackHoming;
        }

        /// <summary>
        /// Helm as a fraction of full speed for the waypoint: its speed limit (within
        /// speedLimitDistance, or everywhere when that is 0), the slower limit while the ship faces
        /// more than approachAngle away from it, and at the last waypoint the speed it can still
        /// stop from.
        /// </summary>
        private float getHelmForWaypoint(Waypoint waypoint, bool stopsHere, float movementSpeed, float movementAcceleration) {
            if (waypoint == null || movementSpeed <= 0) {
                return 0;
            }
            Vector3 toWaypoint = waypoint.getPosition() - ops.transform.position;
            float distance = toWaypoint.magnitude;
            float helm = 1f;
            if (waypoint.speedLimitDistance == 0 || distance <= waypoint.speedLimitDistance) {
                helm = Mathf.Min(helm, waypoint.speedLimit);
            }
            if (waypoint.approachAngle > 0 && toWaypoint != Vector3.zero && Vector3.Angle(ops.transform.forward, toWaypoint) > waypoint.approachAngle) {
                helm = Mathf.Min(helm, waypoint.outsideApproachAngleSpeedLimit);
            }
            if (stopsHere) {
                // Speed from which the ship can still stop in the distance left, e.g. 100 units at
                // 8 units/s² gives 40 units/s. Without inertia it can stop at once.
                if (movementAcceleration > 0) {
                    helm = Mathf.Min(helm, Mathf.Sqrt(2f * movementAcceleration * distance) / movementSpeed);
                } else if (distance == 0) {
                    helm = 0;
                }
            }
            return Mathf.Clamp01(helm);
        }

        public void approachTarget() {
            Transform myTransform = ops.transform;
            Vector3 startPosition = myTransform.position;
            float frameTime = 0;
            // Jumping and docked ships are carried rather than flown.
            bool carried = true;

            if (isJumping()) {
                // The jump controller eases its offset toward 0 (jump in) or away from it (jump
                // out); the ship travels forward by each change, so a jump in ends at its spawn
                // point and a jump out runs into the wormhole.
                float jumpMove = ops.jumpController.oldJumpOffset - ops.jumpController.jumpOffset;
                myTransform.position += myTransform.forward * jumpMove;
                frameTime = Time.deltaTime;
            } else {
                Waypoint waypoint = ops.aiControl.pather.getNextWaypoint(true);
                float movementSpeed = getMovementSpeed();
                float movementInertia = getMovementInertia();
                float movementAcceleration = movementInertia > 0 ? movementSpeed / movementInertia : 0;

                if (waypoint != null && waypoint.snapPosition) {
                    // Docked ships follow the dock point; the offset left at docking is eased away
                    // at the waypoint's speed limit.
                    helmSpeedNormalised = 0;
                    helmSpeed = 0;
                    targetMotionVector = Vector3.zero;
                    runSteps(deltaTime => {
                        ops.aiControl.snapPositionInterpolateOffset = Vector3.MoveTowards(ops.aiControl.snapPositionInterpolateOffset, Vector3.zero, movementSpeed * waypoint.speedLimit * deltaTime);
                        frameTime += deltaTime;
                    });
                    myTransform.position = waypoint.getPosition() + ops.aiControl.snapPositionInterpolateOffset;
                } else {
                    carried = false;
                    bool stopsHere = waypoint != null && waypoint == ops.aiControl.pather.getLastWaypoint() && stopsAtLastWaypoint();
                    helmSpeedNormalised = getHelmForWaypoint(waypoint, stopsHere, movementSpeed, movementAcceleration);
                    helmSpeed = helmSpeedNormalised * movementSpeed;
                    runSteps(deltaTime => {
                        if (waypoint == null) {
                            targetMotionVector = Vector3.zero;
                        } else {
                            // The ship heads for the waypoint whichever way it faces. A moving
                            // waypoint adds its own velocity, so followers keep pace.
                            Vector3 direction = (waypoint.getPosition() - myTransform.position).normalized;
                            targetMotionVector = direction * helmSpeed + waypoint.movementRateVector;
                        }
                        if (movementAcceleration > 0) {
                            movementRateVector = Vector3.MoveTowards(movementRateVector, targetMotionVector, movementAcceleration * deltaTime);
                        } else {
                            movementRateVector = targetMotionVector;
                        }
                        myTransform.position += movementRateVector * deltaTime;
                        if (stopsHere) {
                            // Arrived once the waypoint is within this step at a speed the ship
                            // can stop from in one step: it then sits on the waypoint with only
                            // the waypoint's own velocity, rather than dithering around it.
                            float relativeRate = (movementRateVector - waypoint.movementRateVector).magnitude;
                            bool canStopNow = movementAcceleration <= 0 || relativeRate <= movementAcceleration * deltaTime;
                            float reach = (movementAcceleration > 0 ? Mathf.Max(relativeRate, movementAcceleration * deltaTime) : relativeRate) * deltaTime;
                            if (canStopNow && Vector3.Distance(myTransform.position, waypoint.getPosition()) <= reach) {
                                myTransform.position = waypoint.getPosition();
                                movementRateVector = waypoint.movementRateVector;
                            }
                        }
                        frameTime += deltaTime;
                    });
                }
            }

            lastDistanceMoved = Vector3.Distance(startPosition, myTransform.position);
            // A carried ship's rate is what it covered this frame.
            if (carried && frameTime > 0) {
                movementRateVector = (myTransform.position - startPosition) / frameTime;
            }
            movementRate = movementRateVector.magnitude;
        }
    }
}
