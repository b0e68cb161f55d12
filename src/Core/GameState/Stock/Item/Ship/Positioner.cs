/*
 * Places a ship's stock record in free space before it enters the scene. Without a spawn point of
 * interest, findPosition keeps hopping along +x past each ship that a physics overlap finds at the
 * candidate spot, until the spot is clear. With a point of interest, findPositionForPoi tests the
 * preferred spot against the location's active ships by distance only, then walks outward in a
 * square spiral whose directions come from setPoiVectorAlignment. The sweep direction indices are
 * static, so every Positioner shares them and each call starts from wherever the last one stopped.
 * Results are written back to the ship's position, and for hostile wormholes also to its rotation.
 */
using System.Collections.Generic;
using JALNERO.Core.Tactical.Map;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Data;
using UnityEngine;

namespace JALNERO.Core.GameState.Stock.Item.Ship
{
    public class Positioner
    {
        private ShipStock shipStock;
        private static List<Vector3> vectorOrder = new()
        {
            Vector3.left, Vector3.up, Vector3.right, Vector3.down
        };

        // the main vectorOrder list alignments...
        //  -x =  left 
        //   y =  up
        //   x =  right
        //  -y =  down

        // these vectorOrderPoiAligned show the positioner.transform.?? assignments
        // we are relying on orientating the 'helper' to the PointOfInterest orientation
        //  -helper.transform.right =  left
        //   helper.transform.up    =  up
        //   helper.transform.right =  right
        //  -helper.transform.up    =  down
        private static List<Vector3> vectorOrderPoiAligned;
        
        /// <summary>
        /// Shared by all instances; advanced by the direction getters, wrapped back to 0 after
        /// index 3, and never reset between placements.
        /// </summary>
        private static int currentSweepDirectionIndex = 0;
        private GameObject positionerHelper;

        public Positioner(ShipStock shipStock)
        {
            this.shipStock = shipStock;
        }

        /// <summary>
        /// Starts from the ship's current stock position. The result is written to
        /// shipStock.position only once the loop ends, and rotation is left unchanged on this path.
        /// </summary>
        public void findPosition()
        {
            if (shipStock.spawnPointOfInterest != null) // should be wormhole only
            {
                findPositionForPoi();
                return;
            }

            bool isSuccess = false;
            
            Vector3 useablePosition = shipStock.position;

            // Ships already stepped past, starting with this ship itself, so the candidate never
            // pushes off the same ship twice. Because the list only grows, the loop ends once
            // every ship overlapping the candidate is already in it.
            List<ShipStock> excludedShips = new List<ShipStock>();
            excludedShips.Add(shipStock);
            float myRadius = shipStock.getGameData<ShipData>().radius;
            Vector3 currentPosition = shipStock.position;

            do
            {
                List<ShipStock> atPosition = getAtPosition(currentPosition, myRadius);
                bool candidateIsReady = false;

                // Only the first unexcluded overlap moves the candidate, to that ship's centre
                // plus both radii along +x. For example, this ship with radius 2 overlapping a
                // radius 3 ship at (1,0,0) gives (6,0,0), which is then tested again.
                for (int i = 0; i < atPosition.Count; i++)
                {
                    if (!excludedShips.Contains(atPosition[i]) && !candidateIsReady)
                    {
                        currentPosition = atPosition[i].position;
                        currentPosition.x += atPosition[i].getGameData<ShipData>().radius + myRadius;
                        excludedShips.Add(atPosition[i]);
                        candidateIsReady = true;

                    }
                }

                // No new ship was found at the candidate, so the candidate becomes the result.
                if (!candidateIsReady)
                {
                    isSuccess = true;
                    useablePosition = currentPosition;
                } 
                
            } while (!isSuccess);

            shipStock.position = useablePosition;
            
        }
        /// <summary>
        /// Find's all stock ships at this position that could be in the way
        /// </summary>
        public static List<ShipStock> getAtPosition(Vector3 suppliedPosition, float suppliedRadius = 0)
        {
            // A ship with several colliders on the pathfinding layer is added once per collider,
            // so the list may hold duplicates. Colliders with no OperationsControl in their
            // parents are ignored.
            List<ShipStock> shipsFound = new List<ShipStock>();

            foreach (Collider col in Physics.OverlapSphere(suppliedPosition, suppliedRadius,
                         GameManager.layers.pathfindingColliders))
            {
                OperationsControl opsControl = col.gameObject.GetComponentInParent<OperationsControl>();

                if (opsControl != null)
                {
                    shipsFound.Add(opsControl.databaseShip.shipStock);
                }
                
            }
            for (int i = 0; i < shipsFound.Count; i++)
            {
                Debug.Log(shipsFound[i].getGameData<ShipData>().getPrefabName());
            }

            return shipsFound;
        }

        public static bool isPositionObstructed(Vector3 suppliedPosition, float suppliedRadius = 0)
        {
            int count = Physics.OverlapSphereNonAlloc(suppliedPosition, suppliedRadius, null, GameManager.layers.pathfindingColliders);

            if (count > 0)
            {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Distance-only test against the supplied ships. The comparison is strict, so spheres that
        /// just touch do not count as obstructed.
        /// </summary>
        public static bool isPositionObstructedNoPhysics(Vector3 suppliedPosition, float suppliedRadius, IList<ShipStock> suppliedShips)
        {
            for (int i = 0; i < suppliedShips.Count; i++)
            {
                if (Vector3.Distance(suppliedShips[i].position, suppliedPosition) < (suppliedRadius + suppliedShips[i].getGameData<ShipData>().radius))
                    return true;
            }

            return false;
        }

        public void findPositionForPoi()
        {
            // Only the location's active ships are checked, not physics colliders.
            IList<ShipStock> existingShips = ShipStock.getStock(shipStock.getLocation().activeShips);
            float myRadius = shipStock.getGameData<ShipData>().radius;
            PointOfInterest poi = shipStock.spawnPointOfInterest; // must be wormhole for this to be valid
            
            // Cleared first so that a later findPosition call takes the non-POI path.
            shipStock.spawnPointOfInterest = null; // it's got a position now
            
            Vector3 outputPosition = poi.item.position;
            
            if (poi.interestType == PointOfInterest.InterestType.HostileWormhole)
            {
                // For hostile wormholes the preferred spot is half the wormhole's position vector,
                // midway between it and the world origin. The ship is also yawed 180 degrees from
                // the wormhole's rotation.
                outputPosition = poi.item.position * 0.5f;
                shipStock.rotation = poi.item.rotation; // invert the rotation
                shipStock.rotation = Quaternion.Euler(poi.item.rotation.eulerAngles.x,
                    poi.item.rotation.eulerAngles.y + 180, poi.item.rotation.eulerAngles.z);
            }


            // check prefered position
            if (!isPositionObstructedNoPhysics(outputPosition, myRadius, existingShips))
            {
                shipStock.position = outputPosition;
                return;
            }
            
            // aim clockwise from left

            setPoiVectorAlignment(poi);
            
            // The spiral moves one diameter per step, so with radius 5 each step is 10 units. Legs
            // run 1, 1, 2, 2, 3, 3... steps, and the direction turns after each leg.
            int attemptNumber = 0;
            int currentSweepLengthMultiplier = 0;
            int currentSweepLength = 1; // each sweep is +1 slot further
            Vector3 currentSweepDirection = getNextSweepStartDirection();

            do
            {
                for (int i = 0; i < currentSweepLength; i++)
                {
                    outputPosition += (currentSweepDirection * (myRadius * 2));
                    if (!isPositionObstructedNoPhysics(outputPosition, myRadius, existingShips))
                    {
                        // found a free point of space
                        shipStock.position = outputPosition;
                        return;
                    }

                    // Counts blocked steps. The count is checked only at the end of a leg, so once
                    // it reaches 500 the loop stops and the ship keeps the last, still blocked,
                    // point tried.
                    attemptNumber += 1;
                }

                // when we've done two sweeps in that direction, add another block
                currentSweepDirection = getNextPoiAlignedSweepDirection();// get the new direction for the next point
                
                currentSweepLengthMultiplier++;
                // The leg length grows on every second turn, which makes the path a square spiral.
                if (currentSweepLengthMultiplier % 2 == 0)
                {
                    currentSweepLength += 1;
                }



            } while (attemptNumber < 500);
            
            shipStock.position = outputPosition;
        }
  
        // set the position vector order around the final poi
        // because we are at arbitrary positions and these vector directions need to match the *magnets* on the gizmo
        private void setPoiVectorAlignment(PointOfInterest poi)
        {
            if (poi.interestType == PointOfInterest.InterestType.HostileWormhole)
            {
                // The helper takes the POI's pose, so its right and up vectors are the POI's local
                // axes.
                positionerHelper = new GameObject("Positioner helper");
                
                positionerHelper.transform.position = poi.item.position; // this is what the poi gizmo does on the wormholeJumpIn tac event
                positionerHelper.transform.rotation = poi.item.rotation;

                vectorOrderPoiAligned = new List<Vector3>()
                {
                    -positionerHelper.transform.right,
                    positionerHelper.transform.up,
                    positionerHelper.transform.right,
                    -positionerHelper.transform.up,
                };
                
                return;
            }

            // Other POI types use the world-axis order unchanged.
            vectorOrderPoiAligned = vectorOrder;
        }

        // get the next sweep direction
        private Vector3 getNextSweepDirection()
        {
            currentSweepDirectionIndex += 1;
            if (currentSweepDirectionIndex > vectorOrder.Count - 1)
            {
                currentSweepDirectionIndex = 0;
            }

            return vectorOrder[currentSweepDirectionIndex];
        }
        
        // get the next sweep direction but match to poi
        private Vector3 getNextPoiAlignedSweepDirection()
        {
            // Wraps on the count of vectorOrder while indexing vectorOrderPoiAligned; both lists
            // hold four entries.
            currentSweepDirectionIndex += 1;
            if (currentSweepDirectionIndex > vectorOrder.Count - 1)
            {
                currentSweepDirectionIndex = 0;
            }

            return vectorOrderPoiAligned[currentSweepDirectionIndex];
        }

        private static int startSweepDirectionIndex = 0;
        
        // get the next sweep direction
        private Vector3 getNextSweepStartDirection()
        {
            // The first leg direction comes from the world-axis list, not the POI-aligned one.
            // This static index moves on every placement, so successive spawns start their spirals
            // in different directions.
            startSweepDirectionIndex += 1;
            if (startSweepDirectionIndex > vectorOrder.Count - 1)
            {
                startSweepDirectionIndex = 0;
            }

            return vectorOrder[startSweepDirectionIndex];
        }
        
        
        
        
        
    }
}
