/*
 * Keeps an ordered list of ships led by an owner, gives each member a local offset from the leader
 * according to the chosen shape, and turns those offsets into world slots using the leader's
 * transform or the leader's last waypoint. init places the owner first. addShip and removeShip
 * keep the per-weight lists, collider cache and spacing unit in step, then greedily reassign slots
 * by distance and recompute the centre. Offsets are cached per ship until clearCache, which runs
 * after every change to membership, order or shape. When the leader leaves, the remaining ships go
 * to FormationNode.putInFormation to build a new formation, and the new leader inherits the old
 * leader's assignments and AI status. Export and import carry the membership as ship reference
 * names, along with the shape and type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using JALNERO.Core.Tactical.Ship.AI;
using JALNERO.Core.Tactical.Ship.Movement;

namespace JALNERO.Core.Tactical.Ship.Formations
{
    public class Formation
    {
        /// <summary>
        /// Order matters here: a ship's index picks its slot in every shape, addShip puts the owner
        /// at index 0, and figureOutBestPositions reorders the rest.
        /// </summary>
        public List<OperationsControl> ships = new List<OperationsControl>();

        /// <summary>
        /// Only filled in for Squadron formations; it is the full box size (twice the half-extent),
        /// not a half-size.
        /// </summary>
        public Vector3 squadronExtents = Vector3.zero;
        /// <summary>
        /// Average of the cached local offsets, so it is expressed in the leader's local space, not
        /// in world space.
        /// </summary>
        public Vector3 formationCenter = Vector3.zero;
        private OperationsControl owner;
        public FormationShapes shape;
        public FormationType formationType;
        /// <summary>
        /// Spacing unit that most shapes scale their offsets by; getSize recomputes it on every add
        /// and remove.
        /// </summary>
        public float shipSize;
        /// <summary>
        /// The same ships grouped by weight class in insertion order; the Line shape builds one row
        /// per class from these lists.
        /// </summary>
        public Dictionary<WeightClass, List<OperationsControl>> shipsByWeight;
        //from sq leader
        public float squadronRadius;
        /// <summary>
        /// Largest offset distance that calculatePositionInFormation has produced; the code here
        /// only ever raises it and never lowers it.
        /// </summary>
        public float radius;
        /// <summary>
        /// Member limits per shape, read through getFormationMaxCount; shapes not listed give 0.
        /// </summary>
        private static Dictionary<FormationShapes, int> formationSizes = new Dictionary<FormationShapes, int> {
            { FormationShapes.Claw, 13 },
            { FormationShapes.Cross, 9 },
            { FormationShapes.Delta, 5 },
            { FormationShapes.Line, 10 },
            { FormationShapes.Wall, 10 }
        };
        /// <summary>
        /// When true, the next getColliders call rebuilds the cache from every ship's child
        /// colliders; add and remove otherwise update the cache one ship at a time.
        /// </summary>
        public bool collidersDirty = false;
        /// <summary>
        /// lockedIn only re-evaluates when this ticker fires, and locked holds the last result in
        /// between.
        /// </summary>
        private Ticker lockCheck;
        private bool locked;

        /// <summary>
        /// Local offsets filled lazily by getPositionInFormation and emptied by clearCache, so a
        /// stale entry would point a ship at its old slot.
        /// </summary>
        private Dictionary<OperationsControl, Vector3> positionsInFormation;
        private List<Collider> colliderCache = new List<Collider>();
        /// <summary>
        /// Enum values in ascending numeric order; the Line shape walks them in this order, so
        /// classes earlier in the enum form the rows with smaller z.
        /// </summary>
        private List<WeightClass> weightClassValues;

        public Formation()
        {
            positionsInFormation = new Dictionary<OperationsControl, Vector3>();
            shipsByWeight = new Dictionary<WeightClass, List<OperationsControl>>();
            lockCheck = new Ticker(0.2f);
            weightClassValues = Enum.GetValues(typeof(WeightClass)).Cast<WeightClass>().ToList<WeightClass>();
        }

        /// <summary>
        /// Rebuilds the cache only when collidersDirty is set; otherwise it returns the
        /// incrementally maintained list.
        /// </summary>
        public List<Collider> getColliders()
        {
            if(collidersDirty)
            {
                colliderCache = new List<Collider>();
                for (int i = 0; i < ships.Count; i++)
                {
                    colliderCache.AddRange(ships[i].gameObject.GetComponentsInChildren<Collider>());
                }
                collidersDirty = false;
            }
            // Colliders destroyed since they were cached compare equal to null under Unity's
            // equality, so they are pruned on every call.
            colliderCache.RemoveAll((item) => item == null);
            return colliderCache;
        }

        public void calculateFormationCenter()
        {
            // For Formation type this guarantees that at least the first ship's offset is in the
            // cache before averaging.
            if (ships.Count > 0 && formationType == FormationType.Formation)
            {
                //Because this doesn't call the square root calcs in the get:
                getPositionInFormation(ships[0], true);
            }

            // Only offsets already cached take part, so right after clearCache the centre reflects
            // just ships[0] for Formation type, or whatever entries were requested since.
            List<Vector3> posList = new List<Vector3>(positionsInFormation.Values);

            formationCenter = global::Utility.VectorAverage.get(posList);
        }

        public Vector3 getFormationCenter()
        {
            return formationCenter;
        }

        /// <summary>
        /// type and owner must be set before addShip so that the owner is inserted at index 0 and
        /// getSize sees the right formation type.
        /// </summary>
        public void init(OperationsControl owner, FormationType formationType)
        {
            this.formationType = formationType;
            this.owner = owner;
            addShip(owner);
            register();
        }

        public OperationsControl getOwner()
        {
            return owner;
        }

        private void calculateSquadronRadius()
        {
            if (formationType == FormationType.Squadron)
            {
                // Distance from the leader to the last slot of a full squadron (index squadronSize
                // - 1, with the owner standing in for the ship), plus the owner's radius. Example,
                // Delta with shipSize 10 and squadronSize 5: index 4 gives (-14, -3, -9), about
                // 16.9, plus the radius.
                squadronRadius = Vector3.Distance(Vector3.zero, calculatePositionInFormation(owner.shipData.squadronSize - 1, true, owner)) + owner.shipData.radius;
            }
        }

        private void calculateSquadronExtents()
        {
            if (formationType == FormationType.Squadron)
            {
                // Starting min and max at zero keeps the leader's origin inside the box even when
                // every offset lies on one side.
                Vector3 min = Vector3.zero;
                Vector3 max = Vector3.zero;
                for (int i = 0; i < ships.Count; i++)
                {
                    min = Vector3.Min(min, getPositionInFormation(ships[i], true));
                    max = Vector3.Max(max, getPositionInFormation(ships[i], true));
                }
                //Absolutes haha
                min = new Vector3(Mathf.Abs(min.x), Mathf.Abs(min.y), Mathf.Abs(min.z));
                max = new Vector3(Mathf.Abs(max.x), Mathf.Abs(max.y), Mathf.Abs(max.z));

                //Because a formation just the leader and follower will have an offset of 0
                Vector3 maxAll = Vector3.Max(min, max);

                // The symmetric half-extent plus the first ship's extents, doubled. Example:
                // offsets (-14,-3,-9) and (14,-3,-9) give a half-extent of (14,3,9); with extents
                // (2,1,3) the result is (32,8,24).
                squadronExtents = (maxAll + ships[0].extents) * 2f;
            }
        }

        public Vector3 getSquadronExtents()
        {
            return squadronExtents;
        }

        private void clearCache()
        {
            if (positionsInFormation.Count > 0)
            {
                positionsInFormation.Clear();
            }
        }

        /// <summary>
        /// True when every non-owner ship is within 1.5 times its radius of its slot relative to
        /// the leader's current transform. It is also true for a formation holding only the leader.
        /// </summary>
        public bool lockedIn()
        {
            //Ran on ticker for performance. Formation (de)age may cause issues
            if (lockCheck.tick())
            {
                locked = true;
                for (int i = 0; i < ships.Count; i++)
                {
                    //Uses 1.5x radius, as circling allocated points for rotation change will cause problems with speed
                    if (ships[i] != owner && Vector3.Distance(getWorldPositionInFormation(ships[i], true), ships[i].transform.position) > ships[i].radius * 1.5f)
                    {
                        locked = false;
                        break;
                    }
                }
            }
            return locked;
        }

        public static int getFormationMaxCount(FormationShapes fs)
        {
            // Unlisted shapes, such as Crocodile and Parade, report 0.
            int max = 0;
            if (formationSizes.ContainsKey(fs))
            {
                max = formationSizes[fs];
            }
            return max;
        }

        public void register()
        {
        }

        public void unRegister()
        {
            // A formation with only its owner has nobody to hand over to, so nothing is rebuilt.
            if(ships.Count > 1)
            {
                recreateWithNewLeader();
            }
        }

        public void removeOtherShips()
        {
            recreateWithNewLeader();
        }

        /// <summary>
        /// Collects every ship but the owner and has FormationNode build a new formation from them
        /// with the same shape and type. This object's own lists are not changed here.
        /// </summary>
        private void recreateWithNewLeader()
        {

            List<OperationsControl> updatedShips = new List<OperationsControl>();
            for (int i = 0; i < ships.Count; i++)
            {
                if (ships[i] != owner)
                {
                    updatedShips.Add(ships[i]);
                }
            }
            Formation newFormation = FormationNode.putInFormation(updatedShips, shape, formationType);
            if (newFormation != null)
            {
                // The new leader takes over the old owner's higher-level formation assignments and
                // AI status; both steps are skipped when no formation comes back.
                newFormation.owner.formationNode.inheritHigherFormationAssignmentsFrom(owner, formationType);
                newFormation.owner.aiControl.inheritStatus(owner, false);
                UnityEngine.Debug.Log("Recreate formation with new leader: " + formationType.ToString());
            }
        }

        /// <summary>
        /// Returns the first member whose prefab name matches, or null when there is none.
        /// </summary>
        public OperationsControl getMemberOfType(JALNERO.Data.ShipData shipData)
        {
            for(int i = 0; i < ships.Count; i++)
            {
                if(ships[i].shipData.prefabName == shipData.prefabName)
                {
                    return ships[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first member in list order with this weight class, or null when there is
        /// none.
        /// </summary>
        public OperationsControl getMemberOfWeightClass(WeightClass weightClass)
        {
            for (int i = 0; i < ships.Count; i++)
            {
                if (ships[i].shipData.weightClass == weightClass)
                {
                    return ships[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Moves the members that are not in the action team into a new formation and returns it.
        /// It returns null when at is null or when every member is in the team.
        /// </summary>
        public Formation requireMembers(JALNERO.Core.Tactical.Ship.AI.ActionTeam at)
        {
            if (at != null)
            {
                List<OperationsControl> ownList = new List<OperationsControl>();
                for (int j = 0; j < ships.Count; j++)
                {
                    if (!at.contains(ships[j]))
                    {
                        ownList.Add(ships[j]);
                    }
                }
                if (ownList.Count > 0)
                {
                    Formation newFormation = FormationNode.putInFormation(ownList, shape, formationType);
                    // A new leader picked from the split-off ships inherits the owner's AI status,
                    // with the flag set to true.
                    if (newFormation.owner != owner)
                    {
                        newFormation.owner.aiControl.inheritStatus(owner, true);
                    }
                    return newFormation;
                }
            }
            return null;
        }

        public void setShape(FormationShapes shape)
        {
            this.shape = shape;
            // The cache is cleared first so that the radius, extents and centre recomputed below
            // all use offsets for the new shape.
            clearCache();
            calculateSquadronRadius();
            calculateSquadronExtents();
            calculateFormationCenter();
        }
        public FormationShapes getShape()
        {
            return shape;
        }

        public void addShip(OperationsControl ops, int insertIndex = -1)
        {
            // An index of -1, or one past the end, appends the ship, except the owner, which
            // always goes to the front. Example: with 3 ships, insertIndex 3 appends, while
            // insertIndex 1 inserts at position 1.
            if(insertIndex == -1 || insertIndex > ships.Count - 1)
            {
                if (ops == owner)
                {
                    ships.Insert(0, ops);
                }
                else
                {
                    ships.Add(ops);
                }
            }
            else
            {
                ships.Insert(insertIndex, ops);
            }
            if(!shipsByWeight.ContainsKey(ops.shipData.weightClass))
            {
                shipsByWeight.Add(ops.shipData.weightClass, new List<OperationsControl>());
            }
            shipsByWeight[ops.shipData.weightClass].Add(ops);
            // shipSize must be updated before any offset is computed, because most shapes scale by
            // it.
            shipSize = getSize();
            clearCache();
            colliderCache.AddRange(ops.gameObject.GetComponentsInChildren<Collider>());
            // A lone ship has no slots to reassign.
            if(ships.Count > 1)
            {
                figureOutBestPositions();
            }
            
            calculateFormationCenter();
        }

        public void removeShip(OperationsControl ops)
        {
            // When the leader leaves, the others are handed to a new formation first; this object
            // then still removes the owner from its own lists.
            if(ops == owner)
            {
                recreateWithNewLeader();
            }
            ships.Remove(ops);
            shipsByWeight[ops.shipData.weightClass].Remove(ops);
            shipSize = getSize();
            clearCache();
            Collider[] foundColliders = ops.gameObject.GetComponentsInChildren<Collider>();
            for(int i = 0; i < foundColliders.Length; i++)
            {
                colliderCache.Remove(foundColliders[i]);
            }


            if (ships.Count > 1)
            {
                figureOutBestPositions();
            }
            // The centre is left untouched once the formation is empty.
            if (ships.Count > 0)
            {
                calculateFormationCenter();
            }
        }

        /// <summary>
        /// Largest of 3.5 times each member's radius; Formation type also considers 2.5 times the
        /// radius of each squadron a member leads, and GroupFormation the radius of each member's
        /// own Formation. Example: ship radii 4 and 6 give 21, and a led squadron of radius 10
        /// raises it to 25. An empty formation gives 0.
        /// </summary>
        public float getSize()
        {
            float max = 0;
            float formationMultiplier = 3.5f;
            for (int i = 0; i < ships.Count; i++)
            {
                //Maybe apply for all lower
                if(formationType == FormationType.Formation)
                {
                    if(ships[i].formationNode.isAssignedToOwnFormation(FormationType.Squadron))
                    {
                        if(owner.hasDebugOutput())
                        {
                            UnityEngine.Debug.Log("Squadron radius: " + ships[i].formationNode.getMyFormation(FormationType.Squadron).squadronRadius);
                        }
                        if (max < ships[i].formationNode.getMyFormation(FormationType.Squadron).squadronRadius * 2.5f)
                        {
                            max = ships[i].formationNode.getMyFormation(FormationType.Squadron).squadronRadius * 2.5f;
                        }
                    }
                    
                }

                if ( formationType == FormationType.GroupFormation && ships[i].formationNode.isAssignedToOwnFormation(FormationType.Formation))
                {
                    if (max < ships[i].formationNode.getMyFormation(FormationType.Formation).radius)
                    {
                        max = ships[i].formationNode.getMyFormation(FormationType.Formation).radius;
                    }
                }
                if(max < ships[i].shipData.radius * formationMultiplier)
                {
                    max = ships[i].shipData.radius * formationMultiplier;
                }
            }
            return max;
        }

        public float getCount()
        {
            return ships.Count;
        }

        public List<GameObject> getGameObjects()
        {
            List<GameObject> newGOs = new List<GameObject>();
            for (int i = 0; i < ships.Count; i++)
            {
                newGOs.Add(ships[i].gameObject);
            }
            return newGOs;
        }

        /// <summary>
        /// A copy, so callers can change the returned list without reordering the formation.
        /// </summary>
        public List<OperationsControl> getOpsMembers()
        {
            return new List<OperationsControl>(this.ships);
        }

        /// <summary>
        /// Greedy slot assignment: destinations are computed for the current order, then each slot
        /// from index 1 takes the nearest ship not yet placed and moves it to that index. Example:
        /// if B is nearest slot 1, B moves to index 1 and A takes slot 2. The result is not
        /// necessarily the lowest total distance.
        /// </summary>
        public void figureOutBestPositions()
        {
            List<Vector3> worldPositions = new List<Vector3>();
            List<OperationsControl> data = new List<OperationsControl>(ships);
            //Don't need to move him about
            data.Remove(owner);
            for (int i = 0; i < ships.Count; i++)
            {
                // Uncached, because the cache may still hold offsets from before the latest add or
                // remove.
                worldPositions.Add(getWorldDestinationInFormation(ships[i], false));
            }
            float closest = -1;
            int selectedIndex = -1;
            float distance = 0;
            //Skips leader
            for (int i = 1; i < worldPositions.Count; i++)
            {
                closest = -1;
                selectedIndex = -1;
                for (int j = 0; j < data.Count; j++)
                {
                    distance = Vector3.Distance(data[j].transform.position, worldPositions[i]);
                    if (selectedIndex == -1 || distance < closest)
                    {
                         closest = distance;
                         selectedIndex = j;
                    }
                }
                OperationsControl newPosition = data[selectedIndex];
                ships.Remove(newPosition);
                ships.Insert(i, newPosition);
                data.Remove(newPosition);
            }
            // The order has changed, so the cached offsets no longer match their indexes.
            clearCache();
        }

        public Vector3 getPositionInFormation(OperationsControl ops, bool useCache = true)
        {
            // The uncached path recomputes from the current index without storing anything.
            if (!useCache)
            {
                int index = ships.IndexOf(ops);
                return calculatePositionInFormation(index);
            }
            if (!positionsInFormation.ContainsKey(ops))
            {
                int index = ships.IndexOf(ops);
                // A ship that is not a member gets index -1, which makes
                // calculatePositionInFormation return Vector3.zero, and that zero is then cached.
                if(index == -1)
                {
                    UnityEngine.Debug.Log(ops.databaseShip.shipStock.refName);
                    UnityEngine.Debug.Log(ships.Count);
                    UnityEngine.Debug.Log(formationType);
                }
                positionsInFormation.Add(ops, calculatePositionInFormation(index));
            }

            return positionsInFormation[ops];
        }

        /// <summary>
        /// In a Formation, a member leading a squadron of more than one ship is sized as a cube of
        /// its squadron's diameter (radius 12 gives (24,24,24)); otherwise the ship's own bounds
        /// are used.
        /// </summary>
        public Vector3 getFormationMemberSize(OperationsControl memberOps)
        {
            //Squadrons
            if(formationType == FormationType.Formation && memberOps.formationNode.isAssignedToOwnFormation(FormationType.Squadron) && memberOps.formationNode.getMyFormation(FormationType.Squadron).ships.Count > 1)
            {
                if (owner.hasDebugOutput())
                {
                    UnityEngine.Debug.Log("Squadron radius: " + memberOps.formationNode.getMyFormation(FormationType.Squadron).squadronRadius);
                }
                float sqSize = memberOps.formationNode.getMyFormation(FormationType.Squadron).squadronRadius;
                return new Vector3(sqSize * 2f, sqSize * 2f, sqSize * 2f);
            }
            else
            {
                return memberOps.bounds;
            }
        }

        //I take the crafts own offset, but I recalculate it every time for it to work using it's own
        public Vector3 calculatePositionInFormation(int index, bool includeOffsetFromLeader=true, OperationsControl suppliedShip = null)
        {
            Vector3 position = Vector3.zero;
            try
            {
            
                OperationsControl ships_index = null;
                // A supplied ship takes priority over the list lookup, which lets the slot for an
                // index be computed for a ship that is not at that index.
                if (suppliedShip == null && index != -1)
                {
                    ships_index = ships[index];
                }
                else
                {
                    ships_index = suppliedShip;
                }

                //Seems to me that you basically allocate a 'Collider Box' for a row, then get a deviation from the centre, in order to position within that centre

                float xAllocation = 0;
                // An index past the end, or -1 with no supplied ship, falls to the error log and
                // yields zero.
                if (index != -1 && ships.Count - 1 >= index || suppliedShip != null)
                {
                    switch (shape)
                    {
                        case FormationShapes.Line:
                            float combinedCount = 0;
                            float offsetTotal = 0;

                            bool found = false;
                            bool exitSearch = false;

                            // x is the sum of 1.75 times the widths of the earlier ships in the
                            // same class, plus half this ship's own. z is the sum of the depths of
                            // earlier classes' rows, plus half the own row's depth unless the
                            // class is the first enum value. Example: two ships of width 4 get x
                            // values of 3.5 and 10.5.
                            for (int j = 0; j < weightClassValues.Count; j++)
                            {
                                if (shipsByWeight.ContainsKey(weightClassValues[j]))
                                {
                                    if (weightClassValues[j] == ships_index.shipData.weightClass)
                                    {
                                        found = true;
                                        for (int k = 0; k < shipsByWeight[weightClassValues[j]].Count && !exitSearch; k++)
                                        {
                                            if (!exitSearch)
                                            {
                                                float bounds = getFormationMemberSize(shipsByWeight[weightClassValues[j]][k]).x;
                                                if (shipsByWeight[weightClassValues[j]][k] == ships_index)
                                                {
                                                    exitSearch = true;
                                                    offsetTotal += (bounds * 1.75f) / 2;
                                                }
                                                else
                                                {
                                                    offsetTotal += bounds * 1.75f;
                                                }
                                            }
                                        }
                                        if(j != 0)
                                        {
                                            combinedCount += getRowSize(weightClassValues[j]).z / 2f;
                                        }
                                    }
                                    else if (!found)
                                    {
                                        combinedCount += getRowSize(weightClassValues[j]).z;
                                    }
                                }
                            }

                            position = new Vector3(offsetTotal, 0, combinedCount);

                            if (includeOffsetFromLeader)
                            {
                                // Subtracting the leader's own unshifted offset puts the leader at
                                // the origin; in the example above the offsets become 0 and 7.
                                position -= calculatePositionInFormation(ships.IndexOf(getOwner()), false);
                                if(ships_index.shipData.weightClass != getOwner().shipData.weightClass)
                                {
                                    float ownWide = getRowSize(getOwner().shipData.weightClass).x;
                                    float shipWide = getRowSize(ships_index.shipData.weightClass).x;

                                    // Rows of other weight classes shift by half the difference in
                                    // row widths, which lines up their centres with the leader's
                                    // row.
                                    position = new Vector3(position.x + (ownWide - shipWide) / 2, position.y, position.z);
                                }
                                
                            }

                            break;
                        case FormationShapes.Crocodile:
                            // A single column behind the leader, for example index 3 with shipSize
                            // 10 gives (0,0,-30).
                            position = new Vector3(0, 0, -index * shipSize);
                            break;
                        case FormationShapes.Delta:
                            if (index == 0)
                            {
                                position = new Vector3(0f, 0f, 0f);
                            }
                            else
                            {
                                // Ships alternate sides: odd indexes go to +x, even ones to -x,
                                // and the rank is ceil(index/2). Example, shipSize 10: index 1
                                // gives (7,-1.5,-4.5) and index 2 gives (-7,-1.5,-4.5).
                                float x = (0 - Mathf.Ceil(index / 2f)) * shipSize;
                                float y = x;
                                float offsetMulti = 1;
                                if (index % 2 == 0)
                                {
                                    offsetMulti = -1;
                                }
                                xAllocation = Mathf.Ceil(index / 2f) * shipSize * offsetMulti;
                                position = new Vector3(xAllocation * 0.7f, y * 0.15f, x * 0.45f);
                            }
                            break;
                        case FormationShapes.Cross:
                            if (index == 0)
                            {
                                position = new Vector3(0f, 0f, 0f);
                            }
                            else
                            {
                                Vector3 offset = Vector3.zero;
                                // Ships cycle through the four diagonals (up-left, up-right,
                                // down-left, down-right), and the ring is ceil(index/4). Example,
                                // shipSize 10: index 5 gives (-20,20,0).
                                int item = (index - 1) % 4;
                                switch (item)
                                {
                                    case 0:
                                        offset = new Vector3(-1, 1, 0);
                                        break;
                                    case 1:
                                        offset = new Vector3(1, 1, 0);
                                        break;
                                    case 2:
                                        offset = new Vector3(-1, -1, 0);
                                        break;
                                    case 3:
                                        offset = new Vector3(1, -1, 0);
                                        break;
                                }
                                xAllocation = Mathf.Ceil(index / 4f) * shipSize;
                                position = offset * xAllocation;
                            }
                            break;
                        case FormationShapes.Wall:

                            // Rows hold at most 8 ships, with the ships spread evenly across rows;
                            // rows and columns alternate sides of the centre. Example, 10 ships
                            // and shipSize 10: there are 2 rows of 5, and index 7 (row 1, column
                            // 2) gives (-10,10,0).
                            int rowCount = Mathf.CeilToInt(ships.Count / 8f);
                            int rowLength = Mathf.CeilToInt((float) ships.Count / (float) rowCount);
                            int actualRow = Mathf.FloorToInt(index / rowLength);
                            int signarRow = index % rowLength;


                            float yxOffsetMulti = 1;
                            float onNumYMultiple = 0;
                            if (actualRow % 2 == 0)
                            {
                                yxOffsetMulti = -1;
                            }
                            onNumYMultiple = Mathf.CeilToInt(actualRow / 2f) * shipSize * yxOffsetMulti;

                            float xOffsetMulti = 1;
                            if (signarRow % 2 == 0)
                            {
                                xOffsetMulti = -1;
                            }
                            xAllocation = Mathf.CeilToInt(signarRow / 2f) * shipSize * xOffsetMulti;


                            position = new Vector3(xAllocation, onNumYMultiple, 0);
                            break;
                        case FormationShapes.Claw:
                            if (index == 0)
                            {
                                position = new Vector3(0f, 0f, 0f);
                            }
                            else
                            {
                                Vector3 offset = Vector3.zero;
                                int item = (index - 1) % 4;
                                switch (item)
                                {
                                    case 0:
                                        offset = new Vector3(-1, 1, 0);
                                        break;
                                    case 1:
                                        offset = new Vector3(1, 1, 0);
                                        break;
                                    case 2:
                                        offset = new Vector3(-1, -1, 0);
                                        break;
                                    case 3:
                                        offset = new Vector3(1, -1, 0);
                                        break;
                                }
                                float xAndYAllocation = Mathf.Ceil(index / 4f) * shipSize;
                                position = offset * xAndYAllocation;
                                // Same diagonals as Cross, with z growing with the square of the
                                // ring: index 5 and shipSize 10 give (-20,20,4).
                                position.z = Mathf.Ceil(index / 4f) * (shipSize * (xAndYAllocation * 0.01f));
                            }
                            break;
                        case FormationShapes.Parade:
                            // Every index, the leader included, gets this same offset.
                            position = new Vector3(shipSize * 0.5f, 0, shipSize * 0.25f);
                            break;
                        default:
                            break;
                    }

                    float max = Vector3.Distance(Vector3.zero, position);
                    // radius keeps the largest offset seen across all calls, not just the current
                    // members.
                    if (max > radius)
                    {
                        radius = max;
                    }
                }
                else
                {
                    Debug.LogError("Ship not found in formation");
                }
            }
            catch (Exception foo)
            {
                Debug.LogError(foo.ToString());
                Debug.LogError("Owner: " + getOwner());
                Debug.LogError("Index: " + index);
                Debug.LogError(shape);
                Debug.LogError("Count: " + ships.Count);

            }



            return position;
        }

        /// <summary>
        /// Row width sums 1.75 times each member's width, while height and depth take the largest
        /// 1.75-scaled value. Example: widths 4 and 6 with depths 5 and 3 give x 17.5 and z 8.75.
        /// </summary>
        public Vector3 getRowSize(WeightClass wc)
        {
            Vector3 totalSize = Vector3.zero;
            for(int i = 0; i < shipsByWeight[wc].Count; i++)
            {
                float mx = totalSize.x;
                float my = totalSize.y;
                float mz = totalSize.z;
                Vector3 size = getFormationMemberSize(shipsByWeight[wc][i]);
                mx += size.x * 1.75f;
                if(my < size.y * 1.75f)
                {
                    my = size.y * 1.75f;
                }
                if (mz < size.z * 1.75f)
                {
                    mz = size.z * 1.75f;
                }
                totalSize = new Vector3(mx, my, mz);
            }
            return totalSize;
        }

        public Vector3 getFormationTargetPoint(OperationsControl ops)
        {
            return getWorldPositionInFormation(ops, true);
        }

        public Vector3 getWorldPositionInFormation(OperationsControl ops, bool useCache = true)
        {
            Vector3 rebase = getPositionInFormation(ops, useCache);
            if (owner != null)
            {
                // The offset is taken through the leader's full transform, so the leader's
                // rotation and scale turn and stretch the slot.
                return owner.gameObject.transform.TransformPoint(rebase);
            }
            return Vector3.zero;
        }

        //Gets where a ship should be going, based on the leader going there
        public Vector3 getWorldDestinationInFormation(OperationsControl ops, bool useCache = true)
        {
            //Compatible with multiple
            Vector3 result = getPositionInFormation(ops, useCache);

            // Uses the member's own marker as a scratch transform and moves it as a side effect.
            Waypoint useOwnWaypoint = owner.aiControl.pather.getLastWaypoint();

            if(useOwnWaypoint == null)
            {
                // Without a leader waypoint, the slot around the leader's current pose is used
                // instead.
                return getWorldPositionInFormation(ops, useCache);
            }
            ops.aiControl.marker.transform.position = useOwnWaypoint.getPosition();
            ops.aiControl.marker.transform.rotation = useOwnWaypoint.getRotation();
            // Translate works in the marker's local space, so the offset is rotated by the
            // waypoint's rotation, giving the slot the ship should hold once the leader arrives.
            ops.aiControl.marker.transform.Translate(result);
            return ops.aiControl.marker.transform.position;
        }

        public OperationsControl getLeader()
        {
            return owner;
        }

        //Note: Squadrons are imported and exported as a Formation, with a squadron leader
        public JALNERO.Data.GameState.ShipStateData.ShipTacticalStateData.FormationNodeStateData.FormationStateData exportStateData()
        {
            JALNERO.Data.GameState.ShipStateData.ShipTacticalStateData.FormationNodeStateData.FormationStateData fsd = new JALNERO.Data.GameState.ShipStateData.ShipTacticalStateData.FormationNodeStateData.FormationStateData();
            // Ships are stored by reference name in list order, and the owner appears both here
            // and in the ships list.
            fsd.owner = owner.databaseShip.shipStock.refName;
            for(int i = 0; i < ships.Count; i++)
            {
                fsd.ships.Add(ships[i].databaseShip.shipStock.refName);
            }
            fsd.shape = shape;
            fsd.formationType = formationType;
            return fsd;
        }

        public void importStateData(JALNERO.Data.GameState.ShipStateData.ShipTacticalStateData.FormationNodeStateData.FormationStateData fsd)
        {
            if(fsd.owner != "")
            {
                owner = JALNERO.Core.GameState.Stock.ShipStock.findByRefName(fsd.owner).ops;
            }
            if(fsd.ships != null)
            {
                for (int i = 0; i < fsd.ships.Count; i++)
                {
                    // The owner's entry is skipped because addShip would otherwise insert it a
                    // second time; the owner itself is not added to ships here.
                    if (fsd.ships[i] != owner.databaseShip.shipStock.refName)
                    {
                        addShip(JALNERO.Core.GameState.Stock.ShipStock.findByRefName(fsd.ships[i]).ops);
                    }

                }
            }
            // Shape and type are assigned only after the ships are added, so the offset and size
            // calculations inside addShip use whatever values this object held before.
            shape = fsd.shape;
            formationType = fsd.formationType;
        }
    }
}
