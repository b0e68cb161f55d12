/*
 * Handles ships arriving through a wormhole. It reserves clear slot offsets around a spawn point
 * 100 units ahead of the wormhole, drives the animator's "Open" flag and drops reservations whose
 * jump-in is no longer confirmed. init must run after construction and before registerArrival or
 * isSlotPhysicallyClear, because both use the spawnPoint it creates. registerArrival searches
 * rings of candidates from getCheckVectors, confirms a slot with a physics overlap test and stores
 * it in registeredArrivals. update prunes registeredArrivals, and getSlot and isVectorClear read
 * it.
 */
using JALNERO;
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Data;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

namespace JALNERO.Core.Tactical.Ship {
    public class WormholeTraffic {

        // Jump in state
        public float spawnPointCheckInterval = 0.25f;
        /// <summary>
        /// Reads Time.time when the object is built and adds a random 0 to 1 second offset; only
        /// isSlotPhysicallyClear overwrites it.
        /// </summary>
        public float spawnPointLastCheck = Time.time+UnityEngine.Random.Range(0f,1f);
        /// <summary>
        /// Minimum seconds between arrivals, counted from lastJump, which jumpUse moves forward.
        /// </summary>
        public float jumpInRate = 0.2f;
        public float lastJump = Time.time;
        /// <summary>
        /// setOpenState will not change the animator more often than this. Because
        /// lastAnimationStateChangeTime starts at 0.5, the first change needs Time.time above 1.
        /// </summary>
        private float minimumAnimationStateChangeTime = 0.5f;
        private float lastAnimationStateChangeTime = 0.5f;
        /// <summary>
        /// Keys are slot offsets in the spawn point's local space, each mapped to the ship holding
        /// that slot.
        /// </summary>
        public Dictionary<Vector3, ShipStock> registeredArrivals;
        public OperationsControl ops;
        private Match match;
        /// <summary>
        /// The ring search stops once its radius reaches this value, which registerArrival resets
        /// on every call.
        /// </summary>
        private float maxCheckRadius = 200f;

        /// <summary>
        /// Both registerArrival and isSlotPhysicallyClear write this field, so it reflects
        /// whichever ran last.
        /// </summary>
        public bool spawnPointClear;
        public float spawnPointLastCheckSize;
        public GameObject createMarker;
        public GameObject spawnPoint;
        public Animator animator;
        private IList<ShipStock> shipsInHyperspace;
        private IList<ShipStock> shipsInPlay;
        public WormholeExitTraffic exitTraffic;
        /// <summary>
        /// This field and most of the private fields below hold per-call working values for
        /// registerArrival, getCheckVectors and isSlotPhysicallyClear rather than lasting state.
        /// </summary>
        private ShipData arrivingShipData;
        private float biggestRadius;
        private float currentCheckRadius;
        private bool result;
        private Vector3 resultVector = Vector3.zero;
        private List<Vector3> currentVectors;
        private bool issueFound;
        private List<Vector3> positions;
        private float radiusX;
        private float radiusY;
        private int numPoints;
        private int pointNum;
        private float progressRoundCircle;
        private float angle;
        private float xpos;
        private float ypos;
        /// <summary>
        /// Fixed buffer for the overlap test; hits beyond 50 are not seen.
        /// </summary>
        private Collider[] hitColliders = new Collider[50];
        private int hitCount;
        private GameObject obstacleGo;
        private OperationsControl obstacleOps;

        public WormholeTraffic(OperationsControl ops) {
            this.ops = ops;
            registeredArrivals = new Dictionary<Vector3, ShipStock>();
            animator = ops.gameObject.GetComponent<Animator>();
            match = Service<Supervisor.SupervisorService>.GetInstance().match;
            exitTraffic = new WormholeExitTraffic(this);
        }
        public void jumpUse() {
            lastJump = Time.time;
        }
        /// <summary>
        /// Same cooldown as registerArrival but with a strict comparison: at exactly jumpInRate
        /// after lastJump this returns false while registerArrival goes ahead.
        /// </summary>
        public bool hasEnoughTimePassedSinceLastJump() {
            if (Time.time > jumpInRate+lastJump) {
                return true;
            } else {
                return false;
            }
        }
        public void init() {
            
            // Both markers are placed under the tactical hub at the wormhole's position and
            // rotation, then moved 100 units along its forward axis; slot offsets are measured in
            // the spawn point's local frame.
            createMarker = new GameObject();
            createMarker.transform.parent = match.state.getTacticalSystem().hub.transform;
            createMarker.name = "Wormhole create marker";
            createMarker.transform.localPosition = ops.transform.localPosition;
            createMarker.transform.rotation = ops.transform.rotation;
            createMarker.transform.Translate(0, 0, 100);
            spawnPoint = new GameObject();
            spawnPoint.transform.parent = match.state.getTacticalSystem().hub.transform;
            spawnPoint.name = "Wormhole spawn point";
            spawnPoint.transform.localPosition = ops.transform.localPosition;
            spawnPoint.transform.rotation = ops.transform.rotation;
            spawnPoint.transform.Translate(0, 0, 100);
            ops.gameObject.name = "Wormhole to "+ops.jumpsTo.name;
        }
        public bool registerArrival(ShipStock arrivingShip) {
            // find a vector that is clear
            arrivingShipData = arrivingShip.getGameData<ShipData>();
            // During the cooldown the ship is refused at once and spawnPointClear keeps its
            // previous value.
            if (Time.time >= jumpInRate+lastJump) {
                biggestRadius = 0;
                foreach (KeyValuePair<Vector3,ShipStock> entry in registeredArrivals) {
                    if (entry.Value.getGameData<ShipData>().radius > biggestRadius) {
                        biggestRadius = entry.Value.getGameData<ShipData>().radius; 
                    }
                }
                // Ring spacing is based on the largest reserved ship plus 10 percent.
                biggestRadius = biggestRadius*1.1f;
                maxCheckRadius = 200f;
                currentVectors = new List<Vector3> {Vector3.zero};
                currentCheckRadius = 0;
                result = false;
                resultVector = Vector3.zero;
                // Starts from the centre offset, then widens the rings until a candidate is free
                // or the radius reaches 200; with nothing reserved, the centre is taken at once.
                // One reserved ship of radius 10 and an arriving ship of radius 5 give rings at
                // 16, 32 and so on, each with 36 points.
                while (currentCheckRadius < maxCheckRadius && !result) {
                    if (registeredArrivals.Count == 0) {
                        result = true;
                    } else {
                        for (int i = 0; i < currentVectors.Count; i++) {
                            issueFound = false;
                            foreach (KeyValuePair<Vector3,ShipStock> entry in registeredArrivals) {
                                // A candidate fails if it exactly matches a reserved key or lies
                                // closer to any reserved slot than the two ships' radii combined.
                                if (registeredArrivals.ContainsKey(currentVectors[i]) || Vector3.Distance(currentVectors[i],entry.Key) < arrivingShipData.radius + entry.Value.getGameData<ShipData>().radius) {
                                    issueFound = true;
                                    break;
                                }
                            }
                            if (!issueFound) {
                                result = true;
                                resultVector = currentVectors[i];
                                break;
                            }
                        }
                    }
                    if (!result) {
                        currentCheckRadius += biggestRadius+arrivingShipData.radius; 
                        currentVectors = getCheckVectors(currentCheckRadius,arrivingShipData.radius);
                    }                                  
                }
                if (result) {
                    // A slot that is free on paper is still dropped if the overlap test finds an
                    // obstructing ship.
                    result = result && isSlotPhysicallyClear(resultVector,arrivingShip);
                }
                spawnPointClear = result;
                // Slots are only given out while the animator's base layer is in the "Idle Open"
                // state.
                if (!animator.GetCurrentAnimatorStateInfo(0).IsName("Idle Open")) {
                    spawnPointClear = false;
                }
                if (spawnPointClear) {
                    // resultVector is never an existing key: the search excludes reserved keys,
                    // and the centre is only chosen when the dictionary is empty.
                    registeredArrivals.Add(resultVector,arrivingShip);
                }                  
            } else {
                return false;
            }
            return spawnPointClear;         
        }
        /// <summary>
        /// Builds candidate offsets evenly spaced on a circle of radius circleSize in the local XY
        /// plane, which lies across the spawn point's forward axis. The point count depends on ship
        /// size, not circle size: ceil(360/(2*forShipSize)), so a ship of radius 5 gets 36 points
        /// 10 degrees apart on every ring. The first point, at angle 0, is (0, circleSize, 0).
        /// </summary>
        public List<Vector3> getCheckVectors(float circleSize,float forShipSize) {
            positions = new List<Vector3>();
            radiusX = circleSize;      
            radiusY = circleSize;        
            numPoints = Mathf.CeilToInt(360/(forShipSize*2));
            pointNum = 0;
            while (pointNum < numPoints) { 
                progressRoundCircle = (float)pointNum/(float)numPoints; 
                angle = progressRoundCircle * Mathf.PI * 2; 
                xpos = Mathf.Sin(angle) * radiusX; 
                ypos = Mathf.Cos(angle) * radiusY;
                positions.Add(new Vector3(xpos,ypos,0));
                pointNum += 1;
            } 
            return positions;
        }
        public bool isSlotPhysicallyClear(Vector3 slot, ShipStock arrivingShip) {
            arrivingShipData = arrivingShip.getGameData<ShipData>();
            // Tests a sphere of the ship's radius at the slot's world position, on the ships layer
            // only.
            hitCount = Physics.OverlapSphereNonAlloc(spawnPoint.transform.TransformPoint(slot), arrivingShipData.radius, hitColliders,GameManager.layers.ships.value);  
            if (hitCount > 0) {
                spawnPointClear = true;
                for (int i = 0; i < hitCount; i++) {
                    // Each collider is traced to its root object, where OperationsControl is
                    // looked up; hits without one, or with obstructsJump false, do not block.
                    obstacleGo = hitColliders[i].gameObject.transform.root.gameObject;
                    obstacleOps = obstacleGo.GetComponent<OperationsControl>();
                    if (obstacleOps != null) {
                        if (obstacleOps.databaseShip.shipData.obstructsJump) {
                            spawnPointClear = false;
                            // An idle obstructing ship is ordered to move off the spawn point, but
                            // the slot still counts as blocked for this call.
                            if (obstacleOps.aiControl.isIdle()) {
                                obstacleOps.clearSpawnPoint(spawnPoint, arrivingShipData.radius);
                                if (obstacleOps.aiControl.outputStateInfo) {
                                    Debug.Log("Clear spawn point order");
                                }
                            }
                        }                      
                    }
                }
            } else {
                spawnPointClear = true;
            }
            // The time and size of the check are recorded whatever the result.
            spawnPointLastCheck = Time.time;
            spawnPointLastCheckSize = arrivingShipData.radius;
            return spawnPointClear;
        }
        /// <summary>
        /// Changes "Open" only if the new value differs from the current one and more than
        /// minimumAnimationStateChangeTime has passed since the last change, so rapid flips are
        /// ignored.
        /// </summary>
        public void setOpenState(bool open) {
            if (open != animator.GetBool("Open") && lastAnimationStateChangeTime+minimumAnimationStateChangeTime < Time.time) {
                lastAnimationStateChangeTime = Time.time;
                animator.SetBool("Open",open);
            } 
            
        }
        public void update() {
            // Runs only when the hyperspace player list exists, though the loop then reads
            // hyperspaceShips.
            if (StockManager.hyperspacePlayerShips != null) {
                 shipsInHyperspace = ShipStock.getStock(StockManager.hyperspaceShips);
                 bool keepOpen = false;
                 for(int i = 0; i < shipsInHyperspace.Count; i++) {
                    // Any queued jump in hyperspace whose arrivedFrom is this wormhole's jumpsTo
                    // keeps it open, and the active-ship scan is then skipped.
                    if (shipsInHyperspace[i].jumpQueued && shipsInHyperspace[i].arrivedFrom == ops.jumpsTo) {
                        keepOpen = true;
                    }
                }
                 if (!keepOpen) {
                     shipsInPlay = ShipStock.getStock(StockManager.activeShips);
                     for(int i = 0; i < shipsInPlay.Count; i++) {
                        if (shipsInPlay[i].ops != null) {
                            if (shipsInPlay[i].ops.aiControl.state.job == AI.Job.Jump) {
                                if (shipsInPlay[i].ops.aiControl.state.goal.singleTargetOps == ops) {
                                    // Stays open if a ship jumping to this wormhole is under 4
                                    // seconds away, taking distance minus its radius over its
                                    // movement speed: (500-20)/150 = 3.2 qualifies. It also stays
                                    // open if the ship is already within its radius of the target.
                                    if (Mathf.Abs((shipsInPlay[i].ops.aiControl.metrics.distanceToAITarget-shipsInPlay[i].ops.shipData.radius)/(shipsInPlay[i].ops.flightCharacteristicsCache.getMovementSpeed())) < 4
                                    || shipsInPlay[i].ops.aiControl.metrics.distanceToTarget < shipsInPlay[i].ops.shipData.radius) {
                                        keepOpen = true;
                                    }
                                }
                            }
                        }
                    }
                }
                setOpenState(keepOpen); 
                
                // Keys are gathered first because removing from a Dictionary inside its own
                // foreach would throw.
                List<Vector3> toRemove = new List<Vector3>();
                foreach (KeyValuePair<Vector3,ShipStock> entry in registeredArrivals) {
                    // Reservations whose ship has no ops are kept; only those with ops but an
                    // unconfirmed jump-in are released.
                    if (entry.Value.ops != null) {
                        if (!entry.Value.ops.jumpController.jumpInConfirmed) {
                            toRemove.Add(entry.Key);
                        }
                    }
                }
                for(int i = 0; i < toRemove.Count; i++) {
                    registeredArrivals.Remove(toRemove[i]);
                }                  

            
            }
        }

        /// <summary>
        /// Only an exact key match counts as taken; a nearby but different offset is reported
        /// clear.
        /// </summary>
        public bool isVectorClear(Vector3 vector) {
            if (registeredArrivals.ContainsKey(vector)) {
                return false;
            } else {
                return true;
            }
        }

        /// <summary>
        /// Linear search over the reservations; Vector3.zero is returned both for an unregistered
        /// ship and for a ship holding the centre slot.
        /// </summary>
        public Vector3 getSlot(ShipStock shipStock) {
            foreach (KeyValuePair<Vector3,ShipStock> entry in registeredArrivals) {
                if (entry.Value == shipStock) {
                    return entry.Key;
                }
            }
            return Vector3.zero;
        }
    }

}
