/*
 * Builds and advances the waypoint list that an AI-controlled ship follows. createAIPath rebuilds
 * the list from scratch each time it runs: it may start with a reroute point pushed away from a
 * repelling ship, then add one avoidance waypoint computed from the obstacles the ObstacleFinder
 * reports, then the movement waypoints chosen by the ship's current move action, and finally
 * adjusts rotations and speed limits on the result. checkAIPath tests whether the ship is within
 * approach distance of the front waypoint; when it is, it increments waypointProgress, runs
 * docking side effects and calls createAIPath again, so staged approaches leave out the stages
 * already passed. Most position and rotation maths here uses the shared aiControl.marker transform
 * as a scratch object, so its pose after any of these methods is whatever the last computation
 * left.
 */
using JALNERO.Core.Tactical.Ship.Formations;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace JALNERO.Core.Tactical.Ship.AI.Pathing {
 public class Pather {
  public OperationsControl ops;
  public AIControl aiControl;

  /// <summary>
  /// Counts how many times checkAIPath found the ship at a non-obstacle front waypoint since the
  /// last reset. The DockHangar and DockSurface cases read it to drop approach stages already
  /// reached. For example, with a value of 1, DockSurface builds only the 50-unit approach point
  /// and the dock point.
  /// </summary>
  public int waypointProgress = 0;
  //Similarly, builds start at a planets ops and end on the destination, 
  //Waypoints visited are removed until the last one.
  //if waypoints is empty, take the destination as the first position
  public List<Waypoint> waypoints = new List<Waypoint>();//all assigned waypoints
  /// <summary>
  /// Scratch list that createAIPath clears and fills with the reroute and avoidance waypoints. It
  /// is copied into waypoints ahead of the movement waypoints, so those detour points sit at the
  /// front of the path.
  /// </summary>
  public List<Waypoint> tempWaypoints = new List<Waypoint>();//all assigned waypoints

  /// <summary>
  /// Read by the ToPosition case to set disableAvoidance on its waypoint. shouldAvoid also falls
  /// back to it when there is no next waypoint to consult.
  /// </summary>
  public bool avoidance = true;//use avoidance when computing ai movement
  /// <summary>
  /// Recent hit points on the same obstacle root, at most numberOfHitsToAverage (3) of them.
  /// findBestAvoidVector averages them so the avoidance point stays steady across rebuilds.
  /// </summary>
  public List<Vector3> obstacleHits = new List<Vector3>();
  private int numberOfHitsToAverage = 3;
  /// <summary>
  /// Cached between rebuilds. It is refreshed at most once per frame and set to null whenever
  /// shouldAvoid says no, which turns off all of the avoidance post-processing in createAIPath.
  /// </summary>
  private ObstaclesInfo obstaclesInfo;
  /// <summary>
  /// Root GameObject of the last nearest obstacle that was hit. When a different root is hit, the
  /// obstacleHits history starts over.
  /// </summary>
  public GameObject previousObstacleCollider;

  /// <summary>
  /// Ships that have asked this one to move its destination. They are consumed and cleared by the
  /// next createAIPath that runs while waypoints exist.
  /// </summary>
  public List<OperationsControl> repellers;
  /// <summary>
  /// Picked once in AttackRanged when the target comes into engagement range, and kept until the
  /// ship leaves weapons range or reset runs. AttackOrbit only reads it.
  /// </summary>
  public BroadsideOptions broadsideOption = BroadsideOptions.Unset;//used with ai attack broadside
  private Sweeper sweeper;
  public ObstacleFinder obstacleFinder;


  /// <summary>
  /// Sweeper and ObstacleFinder both get a back-reference to this Pather, so they must be created
  /// after ops and aiControl are assigned.
  /// </summary>
  public Pather(OperationsControl ops, AIControl aiControl) {
   this.ops = ops;
   this.aiControl = aiControl;
   repellers = new List<OperationsControl>();
   sweeper = new Sweeper(this);
   obstacleFinder = new ObstacleFinder(this);
  }

  /// <summary>
  /// Ignores duplicates, so asking several times in one frame still counts the ship only once.
  /// </summary>
  public void addRepeller(OperationsControl otherOps) {
   if (!repellers.Contains(otherOps)) {
    repellers.Add(otherOps);
   }
  }

  /// <summary>
  /// Also clears AIObstacleExclude, so a docking target or attack-run target that was excluded
  /// counts as an obstacle again. Repellers and the obstacle-hit history are left as they are.
  /// </summary>
  public void reset() {
   waypointProgress = 0;
   waypoints.Clear();
   aiControl.AIObstacleExclude.Clear();
   broadsideOption = BroadsideOptions.Unset;
  }

  /// <summary>
  /// Linear scan by distance from this ship. On a tie the earlier entry wins, and an empty list
  /// returns null.
  /// </summary>
  public OperationsControl getClosest(List<OperationsControl> opsList) {
   OperationsControl closest = null;
   float closestDistance = 0;
   for (int i = 0; i < opsList.Count; i++) {
    if (closest == null) {
     closestDistance = Vector3.Distance(ops.transform.position, opsList[i].transform.position);
     closest = opsList[i];
    } else {
     float distance = Vector3.Distance(ops.transform.position, opsList[i].transform.position);
     if (distance < closestDistance) {
      closestDistance = distance;
      closest = opsList[i];
     }
    }
   }
   return closest;
  }

  //this should only be used by AI as is. Could be changed for the player. 
  public void createAIPath() {
   // Rebuilds the whole path for the current move action. The old list is read first (last
   // position and next target) and only then cleared, so this order of steps must be kept.
   aiControl.clearDestinationPointCache();
   // The old final position is kept so that AttackRunDecay can reuse its exit point instead of
   // picking a new random one on every rebuild.
   bool lastWaypointsExists = true;
   //Get the last waypoint
   Vector3 lastWaypoint = new Vector3(0f, 0f, 0f);
   if (waypoints.Count > 0) {
    lastWaypoint = waypoints[waypoints.Count - 1].getPosition();
   } else {
    lastWaypointsExists = false;
   }


   tempWaypoints.Clear();
   // First non-obstacle waypoint of the old path, or its last waypoint if every one is an
   // obstacle, or null if the path is empty. Avoidance is computed toward this point.
   Waypoint nextWaypoint = getNextWaypoint(false);


   //Move the current destination because it is assigned by another AI
   if (repellers.Count > 0 && waypoints.Count > 0) {
    OperationsControl obs = getClosest(repellers);
    Waypoint rerouteWaypoint = new Waypoint();
    rerouteWaypoint.setPosition(
     getDestinationWaypointForObstruction(
      waypoints[waypoints.Count - 1],
      obs));
    rerouteWaypoint.setRotation(waypoints[waypoints.Count - 1].getRotation());
    tempWaypoints.Add(rerouteWaypoint);

    getDestinationWaypointForObstruction(waypoints[waypoints.Count - 1], obs);
    if (tempWaypoints.Count > 0) {
     nextWaypoint = tempWaypoints.First();
    }
    //remove the repellers because you have to reset them each time an AI destination change happens.
    repellers.Clear();
   }

   // Obstacles are queried at most once per frame. The stored frame number guards against repeated
   // physics queries when several rebuilds happen in the same frame.
   if (shouldAvoid()) {
    //second, use the waypoints an build avoidance off it:
    if (obstacleFinder.aiObstaclesListCreated < Time.frameCount) {
     obstaclesInfo = obstacleFinder.getObstaclesInfo();
    }
   } else {
    obstaclesInfo = null;
   }

   //test does not have dependencies from other systems:
   if (obstaclesInfo != null
     && obstaclesInfo.getObstacles().Count > 0
     && nextWaypoint != null) {
    // createAvoidancePath returns at most one obstacle waypoint. It is placed after any reroute
    // point.
    List<Waypoint> avoidanceRoute = createAvoidancePath(
     obstaclesInfo,
     nextWaypoint.getPosition());
    tempWaypoints.AddRange(avoidanceRoute);
   }


   // The previous path is dropped only here, after lastWaypoint and nextWaypoint have been taken
   // from it.
   clearWaypoints();
   waypoints.AddRange(tempWaypoints);
   Waypoint movementWaypoint;
   //Third, create the movement route
   Formation squadron = ops.formationNode.getLowestFormationAssignment();



   // Each case appends the movement waypoint or waypoints for the current action. The None case
   // adds nothing unless the ship is a missile, and any action without a case also leaves only the
   // detour points.
   switch (aiControl.state.moveAction) {
    case MoveActions.None:
     // With no move action, a missile still gets a point 1000 units straight ahead along its own
     // forward axis, so it keeps flying.
     if (ops.shipData.flightMode == FlightModes.Missile) {
      aiControl.marker.transform.position = ops.transform.position;
      aiControl.marker.transform.rotation = ops.transform.rotation;
      aiControl.marker.transform.Translate(0f, 0f, 1000f);

      movementWaypoint = new Waypoint();
      movementWaypoint.setPosition(aiControl.marker.transform.position);
      waypoints.Add(movementWaypoint);
     }
     break;
    case MoveActions.AttackRanged: {
      movementWaypoint = new Waypoint();
      // The target's position is the default destination. It is replaced below whenever a target
      // ship can be resolved.
      movementWaypoint.setPosition(aiControl.getSpecificTarget().transform.position);
      waypoints.Add(movementWaypoint);

      //This has the ship move towards the position the ship should attack from
      OperationsControl target = aiControl.getSingleTargetOps();
      GameObject targetMarker = aiControl.GetSingleTargetPoint();
      if (aiControl.outputStateInfo) {
       Debug.Log(targetMarker.transform.position);
       Debug.Log(aiControl.getTargettedPart());
      }


      if (target != null) {
       //ai position
       if (aiControl.getTargettedPart() == null) {//retain behaviour previous to snap targeting
        if (ops.shipData.flightCharacteristics.movementSpeed > 0) {
         movementWaypoint.setPosition(sweeper.sweepAroundTargetForSpace(
          target, targetMarker, 0f));
        } else if (ops.shipData.flightCharacteristics.turnSpeed > 0) {
         movementWaypoint.setPosition(targetMarker.transform.position);
        } else {
         movementWaypoint.setPosition(ops.transform.localPosition);
        }
        // The marker is reset to the ship's origin and turned to face the target, giving the
        // rotation the ship should hold. The ship matches that rotation once it is within
        // engagement range.
        aiControl.marker.transform.localPosition = Vector3.zero;
        aiControl.marker.transform.LookAt(aiControl.getSpecificTarget().transform);
        movementWaypoint.setRotation(aiControl.marker.transform.rotation);
        movementWaypoint.matchRotation = true;

        movementWaypoint.matchRotationDistance = ops.shipControl.getEngagementRange(target, targetMarker) * 1f;
       } else {//it feels weird to replace the retained behaviour
        // Snap-targeting: the marker is briefly parented to the targeted part, pitched -50
        // degrees, and turned at most 25 degrees toward a direction built from the ship's position
        // in the marker's frame. It is then pushed out along its forward by min(max(half range,
        // current distance), range). For example, with range 400, a distance of 150 gives 200 and
        // a distance of 600 gives 400.
        aiControl.marker.transform.SetParent(aiControl.getSpecificTarget().transform);
        aiControl.marker.transform.localPosition = Vector3.zero;
        aiControl.marker.transform.localRotation = Quaternion.identity;
        aiControl.marker.transform.Rotate(-50, 0, 0);
        aiControl.marker.transform.rotation = Quaternion.RotateTowards(
         aiControl.marker.transform.rotation, Quaternion.LookRotation(
          aiControl.marker.transform.InverseTransformPoint(ops.transform.position), aiControl.marker.transform.forward), 25f);
        aiControl.marker.transform.Translate(0, 0, Mathf.Min(
         Mathf.Max(ops.shipControl.getEngagementRange(target, targetMarker) * 0.5f,
         ops.aiControl.metrics.distanceToTarget), ops.shipControl.getEngagementRange(target, targetMarker)));
        movementWaypoint.setPosition(aiControl.marker.transform.position);
        // The marker goes back under the ship and is reset, then faces the target to supply the
        // rotation to hold. Rotation matching starts at twice the engagement range.
        aiControl.marker.transform.SetParent(ops.transform);
        aiControl.marker.transform.localPosition = Vector3.zero;
        aiControl.marker.transform.LookAt(aiControl.getSpecificTarget().transform);
        movementWaypoint.setRotation(aiControl.marker.transform.rotation);
        //AI needs to aim above or below target
        if ((ops.assembler.turretBias.y > 0.5f
          && aiControl.getSpecificTarget().transform.position.y > ops.transform.position.y)
         || (ops.assembler.turretBias.y < 0.5f
          && aiControl.getSpecificTarget().transform.position.y < ops.transform.position.y)) {
         movementWaypoint.setRotation(Quaternion.Euler(0,
          aiControl.marker.transform.rotation.eulerAngles.y,
          aiControl.marker.transform.rotation.eulerAngles.z));
        }

        movementWaypoint.matchRotation = true;
        movementWaypoint.matchRotationDistance = ops.shipControl.getEngagementRange(target, targetMarker) * 2f;
       }

       //ai broadside
       //we're doing this if in range to get broadside shots when in range.
       //The weapons range should directly correlate to the amount of AI 'weapons distance' when moving.
       //For a base ship, the range should be different than the weapons range though. That way it doesn't sit in place
       //This might need to be moved somewhere else. 
       if (ops.shipData.attackBroadside) {
        if (!ops.shipControl.withinWeaponsRange()) {
         broadsideOption = BroadsideOptions.Unset;
        } else if (ops.shipControl.withinEngagementRange() && broadsideOption == BroadsideOptions.Unset) {
         aiControl.marker.transform.localPosition = Vector3.zero;
         aiControl.marker.transform.LookAt(aiControl.GetSingleTargetPoint().transform);
         // Local Euler yaw lies in 0 to 360. Below 180 means the target point lies toward the
         // ship's right, which selects Port; anything else selects Starboard.
         if (aiControl.marker.transform.localRotation.eulerAngles.y < 180) {
          broadsideOption = BroadsideOptions.Port;
         } else {
          broadsideOption = BroadsideOptions.Starboard;
         }
        }
        if (broadsideOption == BroadsideOptions.Port) {
         aiControl.marker.transform.position = movementWaypoint.getPosition();
         aiControl.marker.transform.LookAt(targetMarker.transform);
         aiControl.marker.transform.Rotate(new Vector3(0, -90, 0));
         movementWaypoint.setRotation(aiControl.marker.transform.rotation);
         movementWaypoint.matchRotation = true;
        } else if (broadsideOption == BroadsideOptions.Starboard) {
         aiControl.marker.transform.position = movementWaypoint.getPosition();
         aiControl.marker.transform.LookAt(targetMarker.transform);
         aiControl.marker.transform.Rotate(new Vector3(0, 90, 0));
         movementWaypoint.setRotation(aiControl.marker.transform.rotation);
         movementWaypoint.matchRotation = true;
        }
       }
      }


      break;
     }
    // Both run types aim at a lead point. The lead is the target's movement rate times the time a
    // shot needs to cover the current distance. For example, with rate 20, distance 1000 and
    // weapon speed 500, the lead is 2 × 20 = 40 units along the chosen direction in the target's
    // local space.
    case MoveActions.AttackRun:
    case MoveActions.AttackHoming: {
      movementWaypoint = new Waypoint();
      Vector3 attackVector = aiControl.getSpecificTarget().transform.position;
      OperationsControl target = null;
      if (aiControl.getTargettedPart() == null) {
       target = aiControl.getSingleTargetOps();
      } else {
       target = aiControl.getTargettedPart().getOps();
      }
      if (target != null) {
       Vector3 movementVector = Vector3.forward;
       // For a snap-targeted part, the parent ship's forward is converted into the part's local
       // frame, so the lead follows the ship's heading rather than the part's axis.
       if (aiControl.getTargettedPart() != null) {
        //the forward position of the ship.
        movementVector = aiControl.getSpecificTarget().transform.InverseTransformDirection(target.transform.forward);
       }
       // With no unguided weapon speed, the ship aims straight at the target's current position;
       // this also avoids dividing by zero.
       if (aiControl.metrics.averageUnguidedWeaponSpeed > 0) {
        attackVector = aiControl.getSpecificTarget().transform.TransformPoint(movementVector
         * aiControl.getSingleTargetOps().shipControl.movementRate * (aiControl.metrics.distanceToTarget / aiControl.metrics.averageUnguidedWeaponSpeed));
       } else {
        attackVector = aiControl.getSpecificTarget().transform.position;
       }
      }
      movementWaypoint.setPosition(attackVector);
      waypoints.Add(movementWaypoint);
      break;
     }
    // Out of max engagement range, or with no broadside side chosen, the ship heads straight for
    // the target. Otherwise it faces the target from its own position and steps sideways by
    // movement speed × inertia: negative x for Port and positive x for Starboard, which keeps it
    // circling.
    case MoveActions.AttackOrbit:
     movementWaypoint = new Waypoint();
     if (aiControl.metrics.distanceToTarget > ops.getMaxEngagementRange()
      || broadsideOption == BroadsideOptions.Unset) { //if not in range, then go to front of target
      movementWaypoint.setPosition(aiControl.getSingleTarget().transform.position);
     } else {
      ops.aiControl.marker.transform.position = ops.transform.position;
      ops.aiControl.marker.transform.LookAt(aiControl.getSingleTarget().transform);
      if (broadsideOption == BroadsideOptions.Port) {
       ops.aiControl.marker.transform.Translate(-ops.flightCharacteristicsCache.getMovementSpeed()
        * ops.flightCharacteristicsCache.getMovementInertia(), 0f, 0f);
      } else if (broadsideOption == BroadsideOptions.Starboard) {
       ops.aiControl.marker.transform.Translate(ops.flightCharacteristicsCache.getMovementSpeed()
        * ops.flightCharacteristicsCache.getMovementInertia(), 0f, 0f);
      }
      movementWaypoint.setPosition(ops.aiControl.marker.transform.position);
     }

     waypoints.Add(movementWaypoint);
     break;
    // While an endpoint from the previous path exists, it is reused, so the run-out point stays
    // fixed. A new point is made only when the path was empty.
    case MoveActions.AttackRunDecay:

     movementWaypoint = new Waypoint();
     if (lastWaypointsExists) {
      movementWaypoint.setPosition(lastWaypoint);
     } else {
      ops.aiControl.marker.transform.position = aiControl.getSpecificTarget().transform.position;
      if (aiControl.getTargettedPart() == null) {//retain old behaviour before snap targeting
       // Non-snap variant: the marker sits at the target, looks back at the ship, is pitched 90
       // degrees and given a random yaw from 0 to 359, since the integer Random.Range excludes its
       // upper bound.
       aiControl.marker.transform.LookAt(ops.transform);
       aiControl.marker.transform.Rotate(90, 0, 0);
       aiControl.marker.transform.Rotate(0, UnityEngine.Random.Range(0, 360), 0);
      } else {//snap targeting variant
       //want to now match the rotation of the thing I'm flying over
       aiControl.marker.transform.rotation = aiControl.getSpecificTarget().transform.parent.rotation;
       aiControl.marker.transform.Rotate(-50, 0, 0);
       aiControl.marker.transform.Rotate(UnityEngine.Random.Range(-20, 20), UnityEngine.Random.Range(-25, 25), 0);
      }
      aiControl.marker.transform.Translate(0, 0, ops.getMaxWeaponsRange() * 1.2f);
      movementWaypoint.setPosition(aiControl.marker.transform.position);
     }

     waypoints.Add(movementWaypoint);
     break;
    case MoveActions.ToPosition: {
      movementWaypoint = new Waypoint();
      // The job's target pose is where the formation's center should end up. Translating by minus
      // the center offset, in the marker's local axes, puts this ship where it must be for that to
      // happen.
      Vector3 controllerOffset = ops.formationNode.getMyFormation(FormationType.Formation).getFormationCenter();
      aiControl.marker.transform.position = aiControl.activeGC.jobQueueItem.targetPosition;
      aiControl.marker.transform.rotation = aiControl.activeGC.jobQueueItem.targetRotation;
      aiControl.marker.transform.Translate(Vector3.zero - controllerOffset);
      movementWaypoint.setPosition(aiControl.marker.transform.position);
      movementWaypoint.setRotation(aiControl.marker.transform.rotation);
      movementWaypoint.matchRotation = true;
      movementWaypoint.disableAvoidance = !avoidance;
      // If another ship's colliders overlap the ship's box at the destination, the destination is
      // pulled back to that ship's surface plus this ship's radius.
      OperationsControl destObs = findDestinationObstruction(movementWaypoint);
      if (destObs != null) {
       Vector3 adjustedDestination = getDestinationWaypointForObstruction(movementWaypoint, destObs);
       movementWaypoint.setPosition(adjustedDestination);
      }
      waypoints.Add(movementWaypoint);
      break;
     }
    case MoveActions.Intercept:
     movementWaypoint = new Waypoint();
     // Intercept copies the pose of the target, or of the snap-targeted part when one is set.
     if (aiControl.getTargettedPart() == null) {
      movementWaypoint.setPosition(aiControl.getSingleTarget().transform.position);
      movementWaypoint.setRotation(aiControl.getSingleTarget().transform.rotation);
     } else {
      movementWaypoint.setPosition(aiControl.getTargettedPart().getGameObject().transform.position);
      movementWaypoint.setRotation(aiControl.getTargettedPart().getGameObject().transform.rotation);
     }
     waypoints.Add(movementWaypoint);
     break;
    case MoveActions.Guard: {
      OperationsControl target = aiControl.getSingleTargetOps();
      GameObject firstLevelTargetMarker = aiControl.GetSingleTargetPoint();
      movementWaypoint = new Waypoint();
      // The guard distance is both radii plus 20% of min weapons range. For example, 50 + 10 + 0.2
      // × 100 = 80. Inside that distance the ship holds position; outside it, it sweeps for space
      // at that distance from the target.
      float guardRadius = target.radius + ops.radius + ops.getMinWeaponsRange() * 0.2f;
      if (Vector3.Distance(aiControl.getSingleTarget().transform.position, ops.transform.position)
       < guardRadius
      ) {
       movementWaypoint.setPosition(ops.transform.position);
      } else {
       movementWaypoint.setPosition(sweeper.sweepAroundTargetForSpace(
        target, target.gameObject, guardRadius));
      }
      // Unless the guarded ship is docking to, queued for or undocking from a surface, the guard
      // faces away from it with pitch and roll zeroed. During those actions the rotation is left
      // at its default while matchRotation stays on.
      if (target.aiControl.state.moveAction != MoveActions.DockSurface
       && target.aiControl.state.moveAction != MoveActions.DockSurfaceQueue
       && target.aiControl.state.moveAction != MoveActions.UnDockSurface
      ) {
       aiControl.marker.transform.localPosition = Vector3.zero;
       aiControl.marker.transform.LookAt(aiControl.getSpecificTarget().transform);
       aiControl.marker.transform.Rotate(0, 180, 0);
       movementWaypoint.setRotation(Quaternion.Euler(0,
        aiControl.marker.transform.rotation.eulerAngles.y, 0));
      }

      movementWaypoint.matchRotation = true;
      movementWaypoint.matchRotationDistance = 1.0f;
      waypoints.Add(movementWaypoint);
      break;
     }
    case MoveActions.Formation: {
      movementWaypoint = new Waypoint();
      Vector3 adjustedDestination = Vector3.zero;
      // squadron is the ship's lowest formation assignment. A Squadron uses its own target point,
      // the leader's rotation and, for non-leaders, the leader's movementRateVector, so wingmen
      // can match its velocity.
      if (squadron.formationType == FormationType.Squadron) {
       //the adjusted destination for squadron will not take a wing into account-it would be (AddOnly, false).
       adjustedDestination = squadron.getFormationTargetPoint(ops);
       movementWaypoint.setPosition(adjustedDestination);
       movementWaypoint.setRotation(squadron.getLeader().transform.rotation);
       movementWaypoint.matchRotation = true;
       if (ops != squadron.getLeader() && squadron.getLeader() != null) {
        movementWaypoint.movementRateVector = squadron.getLeader().shipControl.movementRateVector;
       }
      } else {
       // Higher formations use the ship's world slot with the leader's destination rotation.
       // Fighters there don't match rotation, and the slot is moved out of any overlapping ship.
       adjustedDestination = squadron.getWorldDestinationInFormation(ops, true);
       movementWaypoint.setPosition(adjustedDestination);
       movementWaypoint.setRotation(squadron.getLeader().aiControl.getDestinationRotation());
       if (ops.databaseShip.shipData.flightMode != FlightModes.Fighter) {
        movementWaypoint.matchRotation = true;
       }
       OperationsControl destObs = findDestinationObstruction(movementWaypoint);
       if (destObs != null) {
        Vector3 newAdjustedDestination = getDestinationWaypointForObstruction(movementWaypoint, destObs);
        movementWaypoint.setPosition(newAdjustedDestination);
       }
      }
      waypoints.Add(movementWaypoint);
      break;
     }
    case MoveActions.DockHangar: {
      // Stage one, used only before the first waypoint is reached: a point 50 units behind the
      // hangar part along its local -z, with avoidance off and slow approach limits.
      if (waypointProgress == 0) {
       movementWaypoint = new Waypoint();
       aiControl.marker.transform.position = aiControl.activeGC.activeGoal.targettedPart.getGameObject().transform.position;
       aiControl.marker.transform.rotation = aiControl.activeGC.activeGoal.targettedPart.getGameObject().transform.rotation;
       aiControl.marker.transform.Translate(0, 0, -50);
       movementWaypoint.setPosition(aiControl.marker.transform.position);
       movementWaypoint.speedLimit = 0.7f;
       movementWaypoint.approachDistance = 20f;
       movementWaypoint.approachAngle = 15f;
       movementWaypoint.outsideApproachAngleSpeedLimit = 0.05f;
       movementWaypoint.disableAvoidance = true;
       waypoints.Add(movementWaypoint);
      }

      // The final hangar point is flagged dock. checkAIPath docks the squadron when this waypoint
      // is reached.
      movementWaypoint = new Waypoint();
      movementWaypoint.setPosition(aiControl.activeGC.activeGoal.targettedPart.getGameObject().transform.position);
      movementWaypoint.speedLimit = 0.5f;
      movementWaypoint.dock = true;
      movementWaypoint.approachDistance = 20f;
      movementWaypoint.approachAngle = 10f;
      movementWaypoint.outsideApproachAngleSpeedLimit = 0.1f;
      movementWaypoint.disableAvoidance = true;
      waypoints.Add(movementWaypoint);
      break;
     }
    case MoveActions.DockHangarQueue: {
      // The queue offset is the hangar's queue index for this ship times 100. For example, index 2
      // puts the ship a further 200 units back.
      float queuePos = ((aiControl.getSingleTargetOps().hangar.getDockingQueuePosition(aiControl.getTargettedPart().getGameObject(),
        ops)) * 100);
      movementWaypoint = new Waypoint();
      //waypoint for the queueing position
      aiControl.marker.transform.position = aiControl.getTargettedPart().getGameObject().transform.position;
      aiControl.marker.transform.rotation = aiControl.getTargettedPart().getGameObject().transform.rotation;
      // The marker starts 300 units behind the dock along its local -z, turns to face the carrier,
      // then backs away by the queue offset along that new facing.
      aiControl.marker.transform.Translate(0, 0, -300);//queue up incredibly far from the dock
      aiControl.marker.transform.LookAt(aiControl.getSingleTarget().transform);
      aiControl.marker.transform.Translate(0, 0, 0 - queuePos);//queue up incredibly far from the dock

      movementWaypoint.setPosition(aiControl.marker.transform.position);
      movementWaypoint.setRotation(aiControl.marker.transform.rotation);
      movementWaypoint.speedLimit = 0.3f;
      movementWaypoint.speedLimitDistance = 200f;
      movementWaypoint.approachDistance = 50f;
      movementWaypoint.approachAngle = 15f;
      movementWaypoint.outsideApproachAngleSpeedLimit = 0.1f;
      movementWaypoint.disableAvoidance = false;
      movementWaypoint.matchRotation = true;
      movementWaypoint.matchRotationDistance = 50f;

      waypoints.Add(movementWaypoint);
      break;
     }
    case MoveActions.DockSurfaceQueue: {
      // If no dock point is set yet, a point type is chosen from the job: Mine gives DrillSite,
      // ResourceDropoff gives ResourceReceive, and anything else gives Pad. The point cleared by
      // the surface dock is stored as the goal's targeted part.
      if (aiControl.getTargettedPart() == null) {
       SurfaceDockPoint.PointType jobDesiredPointType = SurfaceDockPoint.PointType.Pad;
       if (aiControl.state.job == Job.Mine) {
        jobDesiredPointType = SurfaceDockPoint.PointType.DrillSite;
       } else if (aiControl.state.job == Job.ResourceDropoff) {
        jobDesiredPointType = SurfaceDockPoint.PointType.ResourceReceive;
       }

       SurfaceDockPoint freeAirlock = aiControl.getSingleTargetOps().surfaceDock.getDockingClearance(ops, jobDesiredPointType);
       aiControl.activeGC.activeGoal.targettedPart = freeAirlock;
      }
      // The cast expects the targeted part to be a SurfaceDockPoint. When no point was cleared it
      // is null, and no waypoint is added this rebuild.
      SurfaceDockPoint queuingAirlock = (SurfaceDockPoint)aiControl.getTargettedPart();
      if (queuingAirlock != null) {
       Vector3 queueingAirlockApproachVector = queuingAirlock.getBaseApproachVector();
       movementWaypoint = new Waypoint();
       //waypoint for the queueing position
       aiControl.marker.transform.position = queuingAirlock.transform.position;
       aiControl.marker.transform.rotation = queuingAirlock.transform.rotation;
       // The queue spot lies 100 units along the approach vector plus 2.2 ship radii per queue
       // place, then one radius per place back along local -z. For example, with radius 10 at
       // place 3, that is 166 along the approach and 30 back.
       aiControl.marker.transform.Translate(queueingAirlockApproachVector * 100
        + queueingAirlockApproachVector
        * (ops.radius * 2.2f * queuingAirlock.getQueuePosition(ops)));
       aiControl.marker.transform.Translate(new Vector3(0f, 0f, -1f)
        * (ops.radius * queuingAirlock.getQueuePosition(ops)));
       movementWaypoint.setPosition(aiControl.marker.transform.position);
       movementWaypoint.speedLimit = 0.3f;
       movementWaypoint.speedLimitDistance = 200f;
       movementWaypoint.approachDistance = 50f;
       movementWaypoint.approachAngle = 15f;
       movementWaypoint.outsideApproachAngleSpeedLimit = 0.1f;
       movementWaypoint.disableAvoidance = false;
       movementWaypoint.matchRotation = false;
       movementWaypoint.matchRotationDistance = 50f;
       waypoints.Add(movementWaypoint);
      }

      break;
     }
    case MoveActions.JumpOut:
     movementWaypoint = new Waypoint();
     // The marker starts at the wormhole, moves by the jump-out position's x and y with z fixed at
     // 1, then turns 180 degrees so the ship faces out of it.
     aiControl.marker.transform.position = aiControl.getSingleTarget().transform.position;
     aiControl.marker.transform.rotation = aiControl.getSingleTarget().transform.rotation;
     Vector3 outPosition = aiControl.getSingleTargetOps().wormholeTraffic.exitTraffic.getJumpOutPosition(ops);
     aiControl.marker.transform.Translate(outPosition.x, outPosition.y, 1);
     aiControl.marker.transform.Rotate(0, 180, 0);
     movementWaypoint.setPosition(aiControl.marker.transform.position);
     movementWaypoint.setRotation(aiControl.marker.transform.rotation);
     movementWaypoint.matchRotation = true;
     waypoints.Add(movementWaypoint);
     break;
    case MoveActions.JumpOutQueue:
     // Registers this ship in the exit queue before asking for its position, so that
     // getJumpOutPosition sees the queued entry.
     aiControl.getSingleTargetOps().wormholeTraffic.exitTraffic.addToQueueIfNotPresent(ops);
     movementWaypoint = new Waypoint();
     aiControl.marker.transform.position = aiControl.getSingleTarget().transform.position;
     aiControl.marker.transform.rotation = aiControl.getSingleTarget().transform.rotation;
     aiControl.marker.transform.Translate(aiControl.getSingleTargetOps().wormholeTraffic.exitTraffic.getJumpOutPosition(ops));
     aiControl.marker.transform.Rotate(0, 180, 0);
     movementWaypoint.setPosition(aiControl.marker.transform.position);
     movementWaypoint.setRotation(aiControl.marker.transform.rotation);
     movementWaypoint.speedLimit = 1f;
     movementWaypoint.speedLimitDistance = 200f;
     movementWaypoint.approachDistance = 50f;
     movementWaypoint.approachAngle = 15f;
     movementWaypoint.outsideApproachAngleSpeedLimit = 0.5f;
     movementWaypoint.disableAvoidance = false;
     movementWaypoint.matchRotation = true;
     // Rotation matching begins within two of the ship's database radii of the spot.
     movementWaypoint.matchRotationDistance = ops.databaseShip.shipData.radius * 2;
     waypoints.Add(movementWaypoint);
     break;
    case MoveActions.DockSurface: {

      SurfaceDockPoint targetPoint = aiControl.activeGC.activeGoal.targettedPart.getGameObject().GetComponent<SurfaceDockPoint>();
      // offsetPosition is this ship's compatible airlock's local position carried through the dock
      // point's transform. It is subtracted from every target so the airlock, not the ship's
      // center, lands on the dock point.
      SurfaceDockPoint believableAirlock = ops.surfaceDock.getCompatibleAirlock(targetPoint.pointType);

      Vector3 offsetPosition = targetPoint.transform.TransformPoint(believableAirlock.transform.localPosition)
       - targetPoint.transform.position;
      Vector3 approachPoint = targetPoint.getBaseApproachVector();

      // Three stages: 100 units out along the approach vector (only before the first point is
      // reached), 50 units out (until the second is reached), then the dock point itself. Later
      // stages copy the dock owner's movementRateVector so the ship keeps pace with it.
      if (waypointProgress == 0) {
       movementWaypoint = new Waypoint();
       aiControl.marker.transform.position = aiControl.activeGC.activeGoal.targettedPart.getGameObject().transform.position;
       aiControl.marker.transform.rotation = aiControl.activeGC.activeGoal.targettedPart.getGameObject().transform.rotation;
       aiControl.marker.transform.Translate(approachPoint * 100 - offsetPosition);
       movementWaypoint.setPosition(aiControl.marker.transform.position);
       movementWaypoint.approachDistance = 50f;
       waypoints.Add(movementWaypoint);
      }


      if (waypointProgress <= 1) {
       movementWaypoint = new Waypoint();
       aiControl.marker.transform.position = aiControl.activeGC.activeGoal.targettedPart.getGameObject().transform.position;
       aiControl.marker.transform.rotation = aiControl.activeGC.activeGoal.targettedPart.getGameObject().transform.rotation;
       aiControl.marker.transform.Translate(approachPoint * 50 - offsetPosition);
       movementWaypoint.setPosition(aiControl.marker.transform.position);
       movementWaypoint.setRotation(aiControl.activeGC.activeGoal.targettedPart.getGameObject().transform.rotation);
       movementWaypoint.speedLimit = 0.6f;
       movementWaypoint.approachDistance = 20f;
       movementWaypoint.disableAvoidance = true;
       movementWaypoint.matchRotation = true;
       movementWaypoint.movementRateVector = targetPoint.ops.shipControl.movementRateVector;
       waypoints.Add(movementWaypoint);
      }

      // Final docking waypoint with a 5-unit approach distance. checkAIPath switches the action to
      // DockedSurface when this point is reached.
      movementWaypoint = new Waypoint();
      movementWaypoint.setPosition(aiControl.activeGC.activeGoal.targettedPart.getGameObject().transform.position - offsetPosition);
      movementWaypoint.setRotation(aiControl.activeGC.activeGoal.targettedPart.getGameObject().transform.rotation);
      movementWaypoint.speedLimit = 0.4f;
      movementWaypoint.dock = true;
      movementWaypoint.approachDistance = 5f;
      movementWaypoint.disableAvoidance = true;
      movementWaypoint.matchRotation = true;
      movementWaypoint.movementRateVector = targetPoint.ops.shipControl.movementRateVector;
      waypoints.Add(movementWaypoint);
     }
     break;
    case MoveActions.DockedSurface: {
      // Once docked, a single waypoint snaps position and rotation, sticking to the dock point and
      // copying its rotation so the ship rides along with it.
      SurfaceDockPoint targetPoint = aiControl.activeGC.activeGoal.targettedPart.getGameObject().GetComponent<SurfaceDockPoint>();
      SurfaceDockPoint believableAirlock = ops.surfaceDock.getCompatibleAirlock(targetPoint.pointType);

      Vector3 offsetPosition = targetPoint.transform.TransformPoint(believableAirlock.transform.localPosition)
       - targetPoint.transform.position;

      movementWaypoint = new Waypoint();
      movementWaypoint.setPosition(aiControl.activeGC.activeGoal.targettedPart.getGameObject().transform.position - offsetPosition);
      movementWaypoint.setRotation(aiControl.activeGC.activeGoal.targettedPart.getGameObject().transform.rotation);
      movementWaypoint.speedLimit = 0.4f;
      movementWaypoint.approachDistance = 20f;
      movementWaypoint.disableAvoidance = true;

      movementWaypoint.snapPosition = true;
      movementWaypoint.snapRotation = true;
      movementWaypoint.setCopyRotationFrom(aiControl.activeGC.activeGoal.targettedPart.getGameObject());
      movementWaypoint.setOffsetStickTo(aiControl.activeGC.activeGoal.targettedPart.getGameObject());

      waypoints.Add(movementWaypoint);
      break;
     }
    case MoveActions.UnDockSurface: {
      // Undocking backs out to the 50-unit approach point of the current dock point. If there is
      // no targeted part, nothing is added.
      if (aiControl.getTargettedPart() != null) {


       SurfaceDockPoint targetPoint = aiControl.activeGC.activeGoal.targettedPart.getGameObject().GetComponent<SurfaceDockPoint>();
       SurfaceDockPoint believableAirlock = ops.surfaceDock.getCompatibleAirlock(targetPoint.pointType);

       Vector3 offsetPosition = targetPoint.transform.TransformPoint(believableAirlock.transform.localPosition)
        - targetPoint.transform.position;
       Vector3 approachPoint = targetPoint.getBaseApproachVector();

       movementWaypoint = new Waypoint();
       aiControl.marker.transform.position = aiControl.activeGC.activeGoal.targettedPart.getGameObject().transform.position;
       aiControl.marker.transform.rotation = aiControl.activeGC.activeGoal.targettedPart.getGameObject().transform.rotation;
       aiControl.marker.transform.Translate(approachPoint * 50 - offsetPosition);
       movementWaypoint.setPosition(aiControl.marker.transform.position);
       movementWaypoint.setRotation(aiControl.activeGC.activeGoal.targettedPart.getGameObject().transform.rotation);
       movementWaypoint.approachDistance = 20f;
       movementWaypoint.disableAvoidance = true;
       waypoints.Add(movementWaypoint);
      }
      break;
     }
   }

   if (waypoints.Count > 0) {
    if (obstaclesInfo != null
     && waypoints.Count > 0) {
     // The loop keeps the last non-obstacle waypoint. If that waypoint matches rotation, every
     // obstacle waypoint copies its rotation settings, so the ship already turns toward its final
     // heading while detouring.
     Waypoint notObstacleWaypoint = null;
     for (int i = 0; i < waypoints.Count; i++) {
      if (waypoints[i].isObstacle == false) {
       notObstacleWaypoint = waypoints[i];
      }
     }

     if (notObstacleWaypoint != null
      && notObstacleWaypoint.matchRotation) {
      for (int i = 0; i < waypoints.Count; i++) {
       if (waypoints[i].isObstacle) {
        waypoints[i].matchRotation = notObstacleWaypoint.matchRotation;
        waypoints[i].matchRotationDistance = notObstacleWaypoint.matchRotationDistance;
        waypoints[i].setRotation(notObstacleWaypoint.getRotation());
       }
      }
     }
    }

    //speed limiter from avoidance
    if (obstaclesInfo != null
     && obstaclesInfo.speedLimiterActive()) {
     Waypoint current = waypoints[0];
     // The avoidance limit is converted into a fraction of full speed on the front waypoint, and
     // it applies only when it is at most 1. For example, 30 / 60 gives 0.5, while 90 / 60 gives
     // 1.5 and is ignored.
     float speedLimitFraction = obstaclesInfo.getSpeedLimit() / ops.shipControl.getMovementSpeed();
     if (speedLimitFraction <= 1f) {
      current.speedLimit = speedLimitFraction;
      current.speedLimitDistance = 0f;
      if (ops.hasDebugOutput()) {
       Debug.Log("Speed limit due to avoidance");
      }
     }
    } else if (
     ((ops.formationNode.isAssignedToOwnFormation(FormationType.Squadron)
       && !ops.formationNode.getAssignedFormation(FormationType.Squadron).lockedIn())
      || (ops.formationNode.isAssignedToOwnFormation(FormationType.Formation)
       && !ops.formationNode.getAssignedFormation(FormationType.Formation).lockedIn())//All formation or above should slowdown while confirming
      || (ops.formationNode.isAssignedToOwnFormation(FormationType.GroupFormation)
       && !ops.formationNode.getAssignedFormation(FormationType.GroupFormation).lockedIn()))) {
     // When avoidance is not limiting speed, an unlocked squadron, formation or group formation
     // that the ship is assigned to as its own halves the front waypoint's existing speed limit.
     waypoints[0].speedLimit *= 0.5f;
     if (ops.hasDebugOutput()) {
      Debug.Log("Speed limit due to formation");
     }

    }
   }

  }

  //Without avoid obstacles, It still finds the nearest obstacle for AI.
  private OperationsControl findDestinationObstruction(Waypoint targetWaypoint) {
   // Overlap box with this ship's extents, placed at the waypoint's pose, on the pathfinding
   // layer, ignoring triggers. The closest other ship by center distance is returned; this ship's
   // own colliders are skipped, and null is returned when nothing else overlaps.
   Collider[] hitColliders = Physics.OverlapBox(
    targetWaypoint.getPosition(),
    ops.extents, targetWaypoint.getRotation(),
    GameManager.layers.pathfindingColliders,
    QueryTriggerInteraction.Ignore);
   OperationsControl closest = null;
   float closestDist = 0;
   for (int i = 0; i < hitColliders.Length; i++) {
    OperationsControl otherOps = hitColliders[i].GetComponentInParent<OperationsControl>();
    if (otherOps != null && otherOps != ops) {
     float dist = Vector3.Distance(targetWaypoint.getPosition(), otherOps.transform.position);
     if (closest == null) {
      closestDist = dist;
      closest = otherOps;
     } else {
      if (dist < closestDist) {
       closestDist = dist;
       closest = otherOps;
      }
     }
    }
   }
   return closest;
  }


  /// <summary>
  /// Places a probe destObs.radius units from the waypoint toward this ship, then casts back toward
  /// the waypoint over that same length. For example, for a radius of 200 the probe starts 200
  /// units out. The first returned hit on destObs gives the surface point plus this ship's radius
  /// along the normal; with no such hit the original position is returned.
  /// </summary>
  public Vector3 getDestinationWaypointForObstruction(Waypoint waypoint, OperationsControl destObs) {
   RaycastHit[] hits;
   aiControl.marker.transform.position = waypoint.getPosition();
   aiControl.marker.transform.LookAt(ops.transform);
   aiControl.marker.transform.Translate(new Vector3(0f, 0f, destObs.radius));
   hits = Physics.RaycastAll(
    aiControl.marker.transform.position,
    waypoint.getPosition() - aiControl.marker.transform.position,
    destObs.radius, GameManager.layers.pathfindingColliders, QueryTriggerInteraction.Ignore);
   for (int i = 0; i < hits.Length; i++) {
    if (hits[i].collider.gameObject.GetComponentInParent<OperationsControl>() == destObs) {
     aiControl.marker.transform.position = hits[i].point;
     aiControl.marker.transform.position += hits[i].normal * ops.radius;
     return aiControl.marker.transform.position;
    }
   }
   return waypoint.getPosition();
  }

  //AI create path above

  //shared behaviours:

  public void clearWaypoints() {
   waypoints.Clear();
  }

  /// <summary>
  /// Returns null when the path is empty, otherwise its final waypoint.
  /// </summary>
  public Waypoint getLastWaypoint() {
   if (waypoints.Count == 0) {
    return null;
   } else {
    return waypoints[waypoints.Count - 1];
   }
  }

  //This operates when specified not at a specific waypoint. setMove
  //also move button is clicked.

  //assumes avoidance takes priority over typical waypoints
  //If the priority behaviour changes, this can be removed.
  public Waypoint getNextWaypoint(bool includeAvoidanceWaypoint) {
   // With includeAvoidanceWaypoint set, the front entry is returned even if it is an obstacle
   // detour. Otherwise the first non-obstacle entry is returned, falling back to the last entry
   // when all are obstacles. An empty path gives null.
   if (waypoints.Count > 0) {
    if (includeAvoidanceWaypoint) {
     return waypoints[0];
    } else {
     for (int i = 0; i < waypoints.Count; i++) {
      if (!waypoints[i].isObstacle) {
       ops.hasDebugOutput();
       return waypoints[i];
      }
     }
     return waypoints[waypoints.Count - 1];
    }
   } else {
    return null;
   }
  }

  /// <summary>
  /// Same result as getLastWaypoint.
  /// </summary>
  public Waypoint getLastAIPath() {
   if (waypoints.Count > 0) {
    return waypoints[waypoints.Count - 1];
   } else {
    return null;
   }
  }

  /// <summary>
  /// Avoidance is never used for DockHangar, Launch or None. For a ship assigned to its own
  /// squadron, the flag comes from the next waypoint's disableAvoidance, or from the avoidance
  /// field when there is no waypoint. For any other ship the squadron owner's action is used, but
  /// the flag is false, so the result is false.
  /// </summary>
  private bool shouldAvoid() {
   MoveActions moveAction = ops.aiControl.state.moveAction;
   bool disableAvoidance;
   if (ops.formationNode.isAssignedToOwnFormation(FormationType.Squadron)) {
    moveAction = ops.aiControl.state.moveAction;
    Waypoint up = getNextWaypoint(false);
    if (up != null) {
     disableAvoidance = !up.disableAvoidance;
    } else {
     disableAvoidance = avoidance;
    }
   } else {
    moveAction = ops.formationNode.getAssignedFormation(FormationType.Squadron)
     .getOwner().aiControl.state.moveAction;
    disableAvoidance = false;
   }

   return moveAction != MoveActions.DockHangar
    && moveAction != MoveActions.Launch
    && disableAvoidance
    && moveAction != MoveActions.None;
  }


  /// <summary>
  /// Warning: This method can be expensive, only use when necessary.
  /// </summary>
  /// <returns></returns>
  public List<Vector3> getAIVectors() {
   // The points are: the ship's position, then its formation slot (when it is not the owner of its
   // formation) or its final waypoint, then the target of every queued ToPosition job in queue
   // order.
   List<Vector3> returnValue = new List<Vector3>();
   returnValue.Add(ops.transform.position);
   if (!ops.formationNode.isAssignedToOwnFormation(FormationType.Formation)) {
    returnValue.Add(ops.formationNode.getAssignedFormation(FormationType.Formation)
     .getWorldDestinationInFormation(ops, true));
   } else {
    Waypoint last = aiControl.pather.getLastAIPath();
    if (last != null) {
     returnValue.Add(last.getPosition());
    }
   }

   List<JobQueueItem> tempJQI = aiControl.jobQueue.getAll().ToList();
   for (int i = 0; i < tempJQI.Count; i++) {
    if (tempJQI[i].aiMoveAction == MoveActions.ToPosition) {
     returnValue.Add(tempJQI[i].targetPosition);
    }
   }
   return returnValue;
  }

  public List<List<Vector3>> getAIAttackVectors() {
   // Holds one ship-to-target pair when a specific target exists; otherwise the list is empty.
   List<List<Vector3>> returnValue = new List<List<Vector3>>();
   if (aiControl.getSpecificTarget() != null) {
    returnValue.Add(new List<Vector3>());
    returnValue[0].Add(ops.transform.position);
    returnValue[0].Add(aiControl.getSpecificTarget().transform.position);
    aiControl.getAllTargets();
   }
   return returnValue;
  }

  //Warning: Next waypoint is the same as checking waypointProgress
  //and does not loop around the avoidance waypoints properly.
  public void checkAIPath() {
   Waypoint currentWaypoint = null;
   bool waypointProgressed = false;

   // The front waypoint is tested only when more than one waypoint exists, or when at least one
   // exists during Formation, DockSurface or DockHangar. In any other case a single remaining
   // waypoint is never marked as reached here.
   if (waypoints.Count > 1
     || (waypoints.Count > 0 && aiControl.state.moveAction == MoveActions.Formation)
     || (waypoints.Count > 0 && aiControl.state.moveAction == MoveActions.DockSurface)
     || (waypoints.Count > 0 && aiControl.state.moveAction == MoveActions.DockHangar)) {
    currentWaypoint = waypoints[0];
    // The default reach distance is 1.5 ship radii, for example 30 for radius 20. A waypoint's own
    // nonzero approachDistance overrides it, and obstacle waypoints never count as reached.
    float approachDistance = ops.radius * 1.5f;

    if (currentWaypoint.approachDistance != 0) {
     approachDistance = currentWaypoint.approachDistance;
    }
    if (Vector3.Distance(ops.transform.position,
       currentWaypoint.getPosition())
      < approachDistance
      && !currentWaypoint.isObstacle) {
     aiControl.pather.waypointProgress++;
     waypointProgressed = true;
    }
   }

   switch (aiControl.state.moveAction) {
    case MoveActions.DockHangar:
     // Once the hangar approach point has been passed, the carrier is added to AIObstacleExclude,
     // so it stops being treated as an obstacle on the final run in.
     if (aiControl.pather.waypointProgress > 0//reached the approach waypoint
      && !aiControl.AIObstacleExclude.Contains(aiControl.activeGC.jobQueueItem.targetOps.First().gameObject)) {
      aiControl.AIObstacleExclude.Add(aiControl.activeGC.jobQueueItem.targetOps.First().gameObject);
     }
     // Reaching the dock waypoint while owning the squadron hands it to the hangar, then removes
     // and destroys each ship. The loop runs over a copy of the squadron list so that removals
     // cannot disturb it.
     if (currentWaypoint != null
      && waypointProgressed
      && currentWaypoint.dock
      && ops.formationNode.isAssignedToOwnFormation(FormationType.Squadron)) {
      aiControl.activeGC.jobQueueItem.targetOps.First().hangar.dockSquadron(ops);
      List<OperationsControl> ships = new List<OperationsControl>(ops.formationNode.getMyFormation(FormationType.Squadron).ships);
      for (int i = 0; i < ships.Count; i++) {
       ships[i].leaveGameArea(true);
       GameObject.Destroy(ships[i].gameObject);
      }
     }
     break;
    case MoveActions.DockSurface:
     if (currentWaypoint != null) {
      // Reaching the dock point switches the ship to DockedSurface and stores the leftover offset
      // from the exact dock position, which aiControl uses for interpolation.
      if (waypointProgressed
       && currentWaypoint.dock) {
       aiControl.state.moveAction = MoveActions.DockedSurface;
       aiControl.snapPositionInterpolateOffset = ops.transform.position - currentWaypoint.getPosition();
      }
     }
     break;
   }

   // During an attack run the single target is added to AIObstacleExclude, once only; reset clears
   // it again.
   if (aiControl.state.moveAction == MoveActions.AttackRun
    && !aiControl.AIObstacleExclude
    .Contains(aiControl.activeGC.activeGoal.singleTargetOps.gameObject)) {
    aiControl.AIObstacleExclude
     .Add(aiControl.activeGC.activeGoal.singleTargetOps.gameObject);
   }

   // The path is rebuilt only after progress changes, so staged docking paths drop the stage just
   // reached.
   if (waypointProgressed) {
    createAIPath();
   }
  }

  private List<Waypoint> createAvoidancePath(
   ObstaclesInfo obstaclesInfo,
   Vector3 destination, GameObject avoidanceMarker = null) {
   // Returns an empty list when no avoidance point is found. Otherwise it returns one obstacle
   // waypoint that turns, yaw only, toward aiControl's destination point, starting within two ship
   // radii of it.
   Vector3 destinationPoint = aiControl.getDestinationPoint();
   List<Waypoint> returnValue = new List<Waypoint>();
   Vector3 avoidVector = findBestAvoidVector(obstaclesInfo, destination);
   if (avoidVector != Vector3.zero) {
    Waypoint obstacleWaypoint = new Waypoint();
    obstacleWaypoint.isObstacle = true;
    obstacleWaypoint.setPosition(avoidVector);
    obstacleWaypoint.matchRotation = true;
    Quaternion rotation = Quaternion.LookRotation(destinationPoint - avoidVector);
    rotation.eulerAngles
    = new Vector3(0, rotation.eulerAngles.y, 0);
    obstacleWaypoint.setRotation(rotation);
    obstacleWaypoint.matchRotationDistance = ops.radius * 2;
    returnValue.Add(obstacleWaypoint);
    if (ops.hasDebugOutput()) {
     Debug.Log("Waypoint added: " + avoidVector);
    }

   } else if (ops.hasDebugOutput()) {
    Debug.Log("Nothing");
   }
   return returnValue;
  }

  /// <summary>
  /// Works from the nearest obstacle's ray hit, falling back to the query origin when the hit point
  /// is zero. Repeated hits on the same root are averaged over the last three; for example, with A,
  /// B and C stored, a new hit D drops A and gives the average of B, C and D.
  /// </summary>
  private Vector3 findBestAvoidVector(ObstaclesInfo obstaclesInfo, Vector3 destination) {
   IList<OperationsControl> obstacleCollection = obstaclesInfo.getObstacleOps();
   OperationsControl obstacleOps = obstaclesInfo.getNearestObstacle();
   RaycastHit nearestObstacleHit = obstaclesInfo.getHitForObstacle(obstacleOps.gameObject);
   Vector3 obstacleHit = nearestObstacleHit.point;
   if (obstacleHit == Vector3.zero) {
    obstacleHit = obstaclesInfo.getOrigin();
   }

   Vector3 avoidVector = Vector3.zero;
   Vector3 cachedObstacleHit = Vector3.zero;
   if (previousObstacleCollider == null
    || previousObstacleCollider != nearestObstacleHit.collider.transform.root.gameObject) {
    avoidVector = obstacleOps.transform.InverseTransformPoint(obstacleHit);
    cachedObstacleHit = obstacleHit;
    previousObstacleCollider = nearestObstacleHit.collider.transform.root.gameObject;
    obstacleHits.Clear();
    obstacleHits.Add(obstacleHit);
    GizmoDisplayer.gizmoPoint(
     obstacleHit,
     ops.GetHashCode().ToString() + "pfhit");
   } else if (previousObstacleCollider == nearestObstacleHit.collider.transform.root.gameObject) {
    if (obstacleHits.Count >= numberOfHitsToAverage) {
     obstacleHits.Remove(obstacleHits.First());
    }
    obstacleHits.Add(obstacleHit);
    Vector3 totalAvg = Vector3.zero;
    for (int i = 0; i < obstacleHits.Count; i++) {
     totalAvg += obstacleHits[i];
    }
    avoidVector = obstacleOps.transform.InverseTransformPoint(totalAvg / obstacleHits.Count);
    cachedObstacleHit = totalAvg / obstacleHits.Count;
    GizmoDisplayer.gizmoPoint(
     totalAvg / obstacleHits.Count,
     ops.GetHashCode().ToString() + "pfhit");
   }

   // Single obstacle: in the obstacle's local space, the axis whose face the hit lies closest to
   // is found by taking the smallest difference between |extent| and |coordinate|. That axis is
   // pushed just past the face on the hit's side by 1.1 radii, using the squadron radius for
   // fighters. For example, extents (50,20,100) and hit (10,18,-30) give differences 40, 2 and 70,
   // so y becomes 20 + 1.1r.
   if (obstacleCollection.Count == 1) {
    int highKnot = 0;
    bool high = false;
    float bestLength = -1;
    Vector3 obstacleBounds;
    if (obstacleOps.unitPrefabInfo.pathfindingCollider == null) {
     obstacleBounds = obstacleOps.extents;
    } else {
     obstacleBounds = obstacleOps.unitPrefabInfo.pathfindingCollider.bounds.extents;
    }
    for (int i = 0; i < 3; i++) {
     float val = Mathf.Abs(Mathf.Abs(obstacleBounds[i]) - Mathf.Abs(avoidVector[i]));
     if (bestLength > val || bestLength < 0) {
      bestLength = val;
      highKnot = i;
      high = avoidVector[i] > 0;
     }
    }
    if (high) {
     if (ops.shipData.flightMode != FlightModes.Fighter) {
      avoidVector[highKnot] = obstacleBounds[highKnot] + ops.radius * 1.1f;
     } else {//I don't think this case matters.
      avoidVector[highKnot] = obstacleBounds[highKnot] + ops.formationNode.getAssignedFormation(FormationType.Squadron).squadronRadius * 1.1f;
     }
    } else {
     if (ops.shipData.flightMode != FlightModes.Fighter) {
      avoidVector[highKnot] = -(obstacleBounds[highKnot] + ops.radius * 1.1f);
     } else {//I don't think this case matters.
      avoidVector[highKnot] = -(obstacleBounds[highKnot] + ops.formationNode.getAssignedFormation(FormationType.Squadron).squadronRadius * 1.1f);
     }
    }

    //test 2:close to the way I want it but broken and not matching design goals.
    List<int> otherknots = new List<int> { 0, 1, 2 };
    otherknots.Remove(highKnot);
    int secondHighest = 0;
    bestLength = -1;
    Vector3 testDestination = obstacleOps.transform.InverseTransformPoint(destination);
    for (int i = 0; i < otherknots.Count; i++) {
     Vector3 tempTest = default(Vector3);
     tempTest = Vector3.zero;
     tempTest[highKnot] = avoidVector[highKnot];
     if (testDestination[otherknots[i]] < 0) {
      tempTest[otherknots[i]] = -obstacleBounds[otherknots[i]];
     } else {
      tempTest[otherknots[i]] = obstacleBounds[otherknots[i]];
     }
     float val = Vector3.Distance(testDestination, tempTest);
     if (bestLength > val || bestLength < 0) {
      bestLength = val;
      secondHighest = otherknots[i];
      high = testDestination[otherknots[i]] > 0;
     }
     GizmoDisplayer.gizmoPoint(
      obstacleOps.transform.TransformPoint(tempTest),
      ops.GetHashCode().ToString() + "pfedgetest" + i.ToString());
    }

    if (high) {
     if (ops.shipData.flightMode != FlightModes.Fighter) {
      avoidVector[secondHighest] = obstacleBounds[secondHighest] + ops.radius * 1.1f;
     } else {//I don't think this case matters.
      avoidVector[secondHighest] = obstacleBounds[secondHighest] + ops.formationNode.getAssignedFormation(FormationType.Squadron).squadronRadius * 1.1f;
     }
    } else {
     if (ops.shipData.flightMode != FlightModes.Fighter) {
      avoidVector[secondHighest] = -(obstacleBounds[secondHighest] + ops.radius * 1.1f);
     } else {//I don't think this case matters.
      avoidVector[secondHighest] = -(obstacleBounds[secondHighest] + ops.formationNode.getAssignedFormation(FormationType.Squadron).squadronRadius * 1.1f);
     }
    }
    if (ops.hasDebugOutput()) {
     Debug.Log(avoidVector);
    }
    otherknots.Remove(secondHighest);

    // Converts the adjusted local point back to world space, which is the value returned for a
    // single obstacle.
    Vector3 returnValue = obstacleOps.transform.TransformPoint(avoidVector);

    Vector3 destInLocalSpace = ops.shipControl.rotationMarker.transform.InverseTransformPoint(returnValue);
    bool needsFurtherAvoidance = false;
    if (destInLocalSpace.z < 0) {
     needsFurtherAvoidance = true;
    }

    if (needsFurtherAvoidance) {
     Vector3 destinationPoint = ops.aiControl.getDestinationPoint();
    }

    return returnValue;
   } else if (obstacleCollection.Count > 1) {
    // Several obstacles: the two bound positions are treated as corners of one box. Its center is
    // their midpoint and its half-size is half their difference, both in world axes. For example,
    // corners (0,0,0) and (100,40,200) give center (50,20,100) and half-size (50,20,100).
    List<Vector3> bounds = obstaclesInfo.getBoundPositions();
    Vector3 boundCenter = (Vector3.Lerp(bounds[0], bounds[1], .5f));
    Vector3 singleOpsOffset = (bounds[1] - bounds[0]) * 0.5f;
    GizmoDisplayer.gizmoCube(
     boundCenter,
     singleOpsOffset * 2);

    //avoidVector - obstacleHit = the distance from the center/middle of the obstacle to the given place.
    avoidVector = cachedObstacleHit - boundCenter;
    int boundMagVal = 0;
    bool boundMagHigh = false;
    float boundMagTemp = -1;
    for (int i = 0; i < 3; i++) {
     float val = Mathf.Abs(Mathf.Abs(singleOpsOffset[i]) - Mathf.Abs(avoidVector[i]));
     if (boundMagTemp > val || boundMagTemp < 0) {
      boundMagTemp = val;
      boundMagVal = i;
      boundMagHigh = avoidVector[i] > 0;
     }
    }
    if (boundMagHigh) {
     if (ops.shipData.flightMode != FlightModes.Fighter) {
      avoidVector[boundMagVal] = singleOpsOffset[boundMagVal] + ops.radius * 1.1f;
     } else {
      avoidVector[boundMagVal] = singleOpsOffset[boundMagVal] + ops.formationNode.getAssignedFormation(FormationType.Squadron).squadronRadius * 1.1f;
     }
    } else {
     if (ops.shipData.flightMode != FlightModes.Fighter) {
      avoidVector[boundMagVal] = -(singleOpsOffset[boundMagVal] + ops.radius * 1.1f);
     } else {
      avoidVector[boundMagVal] = -(singleOpsOffset[boundMagVal] + ops.formationNode.getAssignedFormation(FormationType.Squadron).squadronRadius * 1.1f);
     }
    }

    //test 2:
    List<int> otherknots = new List<int> { 0, 1, 2 };
    otherknots.Remove(boundMagVal);
    int bestVec = 0;
    boundMagTemp = -1;
    Vector3 testDestination = obstacleOps.transform.InverseTransformPoint(destination);
    // The second axis is picked by distance from the destination (in the nearest obstacle's local
    // space) to the box center offset by the nearest obstacle's extents on the destination's side.
    for (int i = 0; i < otherknots.Count; i++) {
     Vector3 tempTest = default(Vector3);
     tempTest = Vector3.zero;
     if (testDestination[otherknots[i]] < 0) {
      tempTest[otherknots[i]] = -obstacleOps.extents[otherknots[i]];
     } else {
      tempTest[otherknots[i]] = obstacleOps.extents[otherknots[i]];
     }
     float val = Vector3.Distance(testDestination, boundCenter + tempTest);
     if (boundMagTemp > val || boundMagTemp < 0) {
      boundMagTemp = val;
      bestVec = otherknots[i];
      boundMagHigh = testDestination[otherknots[i]] > 0;
     }
    }


    if (boundMagHigh) {
     if (ops.shipData.flightMode != FlightModes.Fighter) {
      avoidVector[bestVec] = singleOpsOffset[bestVec] + ops.radius * 1.1f;
     } else {
      avoidVector[bestVec] = singleOpsOffset[bestVec] + ops.formationNode.getAssignedFormation(FormationType.Squadron).squadronRadius * 1.1f;
     }
    } else {
     if (ops.shipData.flightMode != FlightModes.Fighter) {
      avoidVector[bestVec] = -(singleOpsOffset[bestVec] + ops.radius * 1.1f);
     } else {
      avoidVector[bestVec] = -(singleOpsOffset[bestVec] + ops.formationNode.getAssignedFormation(FormationType.Squadron).squadronRadius * 1.1f);
     }
    }
    if (ops.hasDebugOutput()) {
     Debug.Log(avoidVector);
    }
    otherknots.Remove(bestVec);

    // The result is relative to the box center, so adding the center back gives a world position.
    return avoidVector + boundCenter;
   } else {
    // With no obstacles the zero vector is returned, and createAvoidancePath treats that as "no
    // detour".
    Debug.Log("No hits found");
    return Vector3.zero;
   }
  }

  /// <summary>
  /// Cache for the largest distance of any extent marker from the ship's origin. Zero means not yet
  /// computed, so when there are no markers, or all sit at the origin, the scan repeats on every
  /// call and returns 0.
  /// </summary>
  private float cachedForwardRadius = 0;
  public float findRadiusForMovementDirection() {
   if (cachedForwardRadius == 0) {
    float bestVal = 0;
    for (int i = 0; i < ops.extentMarkers.Length; i++) {
     float testVal = ops.extentMarkers[i].localPosition.magnitude;
     if (testVal > bestVal) {
      bestVal = testVal;
     }
    }
    cachedForwardRadius = bestVal;
   }

   return cachedForwardRadius;
  }


  private List<Vector3> tempOtherVectors;

 }
}
