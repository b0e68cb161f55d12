/*
 * Manages the docking points found under a ship: the constructor gathers every SurfaceDockPoint
 * child and initialises it with this ship. getDockingClearance gives a requester the nearest free
 * point of a type, or queues it on the point with the shortest queue when none is free. inUseBy
 * marks the current holder, and cancelDockingClearance and removeFromAllQueues release it. Saved
 * point state is matched by list position, so the children must be found in the same order when
 * loading.
 */
using System.Collections.Generic;

using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Tactical.Ship.AI;
using static JALNERO.Data.GameState.ShipStateData.ShipTacticalStateData;

using UnityEngine;

namespace JALNERO.Core.Tactical.Ship
{
    public class SurfaceDock : IGameState<SurfaceDockStateData>
    {
        public OperationsControl ops;
        /// <summary>
        /// The order follows GetComponentsInChildren and also sets the search priority for the
        /// airlock lookups below.
        /// </summary>
        public List<SurfaceDockPoint> dockPoints = new List<SurfaceDockPoint>();

        public SurfaceDock(OperationsControl ops)
        {
            this.ops = ops;

            SurfaceDockPoint[] tempBodies = ops.gameObject.GetComponentsInChildren<SurfaceDockPoint>();
            for (int i = 0; i < tempBodies.Length; i++)
            {
                dockPoints.Add(tempBodies[i]);
                tempBodies[i].init(ops);
            }
        }

        public SurfaceDockStateData exportStateData()
        {
            SurfaceDockStateData surfaceDockStateData = new SurfaceDockStateData();
            for (int i = 0; i < dockPoints.Count; i++)
            {
                surfaceDockStateData.surfaceDockPointStateData.Add(dockPoints[i].exportStateData());
            }
            return surfaceDockStateData;
        }

        public void importStateData(SurfaceDockStateData sdsd)
        {
            // The loop runs over the saved entries, so dockPoints must hold at least as many
            // points as were saved.
            for (int i = 0; i < sdsd.surfaceDockPointStateData.Count; i++)
            {
                dockPoints[i].importStateData(sdsd.surfaceDockPointStateData[i]);
            }
        }

        public SurfaceDockPoint getDockingClearance(OperationsControl from, SurfaceDockPoint.PointType pointType)
        {
            SurfaceDockPoint surfaceDockPoint = null;
            // A value of -1 means no free point has been seen yet; for example, free pads at 30
            // and 12 units away yield the one at 12.
            float found = -1f;

            for (int i = 0; i < dockPoints.Count; i++)
            {
                if (dockPoints[i].pointType.Contains(pointType) && dockPoints[i].inUseBy == null)
                {
                    float distance = Vector3.Distance(dockPoints[i].transform.position, from.transform.position);

                    if (found == -1f || distance < found)
                    {
                        surfaceDockPoint = dockPoints[i];
                        found = distance;
                    }
                }
            }

            if (surfaceDockPoint == null)
            {
                // This is the fallback when every matching point is taken: the matching point with
                // the shortest queue wins, with the earlier point winning ties.
                int queueSize = -1;
                for (int i = 0; i < dockPoints.Count; i++)
                {
                    if (dockPoints[i].pointType.Contains(pointType))
                    {
                        if (queueSize == -1 || dockPoints[i].getQueueLength() < queueSize)
                        {
                            surfaceDockPoint = dockPoints[i];
                            queueSize = dockPoints[i].getQueueLength();
                        }
                    }
                }
            }

            if (surfaceDockPoint != null)
            {
                // The requester is always queued on the chosen point but becomes its holder only
                // if the point is free, so a returned point does not by itself mean the ship may
                // dock now. Null is returned only when no point has the requested type.
                surfaceDockPoint.addToQueueIfNotPresent(from);
                if (surfaceDockPoint.inUseBy == null)
                {
                    surfaceDockPoint.inUseBy = from;
                }
            }

            return surfaceDockPoint;
        }

        public void cancelDockingClearance(OperationsControl from, SurfaceDockPoint.PointType fromType)
        {
            for (int i = 0; i < dockPoints.Count; i++)
            {
                // This releases every point of that type the ship holds; its queue entries stay
                // until removeFromAllQueues is called.
                if (dockPoints[i].pointType.Contains(fromType) && dockPoints[i].inUseBy == from)
                {
                    dockPoints[i].inUseBy = null;
                }
            }
        }

        public void removeFromAllQueues(OperationsControl otherOps)
        {
            for (int i = 0; i < dockPoints.Count; i++)
            {
                dockPoints[i].removeFromQueue(otherOps);
            }
        }

        public SurfaceDockPoint getCompatibleAirlock(IList<SurfaceDockPoint.PointType> forpType)
        {
            // Point order decides the result, not the order of the requested types: the first
            // point compatible with any of them is returned.
            for (int i = 0; i < dockPoints.Count; i++)
            {
                for (int j = 0; j < forpType.Count; j++)
                {
                    if (dockPoints[i].getCompatibleConnectorTypes().Contains(forpType[j]))
                    {
                        return dockPoints[i];
                    }
                }
            }
            return null;
        }

        public SurfaceDockPoint getAirlock(SurfaceDockPoint.PointType pType)
        {
            for (int i = 0; i < dockPoints.Count; i++)
            {
                // Returns the first point of the type, whether or not it is occupied.
                if (dockPoints[i].pointType.Contains(pType))
                {
                    return dockPoints[i];
                }
            }
            return null;
        }

        public List<SurfaceDockPoint> getUsedPoints(SurfaceDockPoint.PointType requiredPointType)
        {
            List<SurfaceDockPoint> points = new List<SurfaceDockPoint>();
            for (int i = 0; i < dockPoints.Count; i++)
            {
                // Marines reads the occupied pad points through this method to find the boarding
                // ships.
                if (dockPoints[i].inUseBy != null && dockPoints[i].pointType.Contains(requiredPointType))
                {
                    points.Add(dockPoints[i]);
                }
            }
            return points;
        }

        public bool hasUnusedPoints(SurfaceDockPoint.PointType requiredPointType)
        {
            for (int i = 0; i < dockPoints.Count; i++)
            {
                if (dockPoints[i].inUseBy == null && dockPoints[i].pointType.Contains(requiredPointType))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
