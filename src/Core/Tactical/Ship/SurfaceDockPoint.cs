/*
 * A Unity component marking one docking point on a ship's surface: its types, approach direction,
 * effects, current occupant and a wait queue of ships. init must run first, because it sets the
 * owning ops, which getId reads, and builds the compatible connector list, which stays empty until
 * then. Each type pairs with one partner (Pad with Airlock, Drill with DrillSite, ResourceExit
 * with ResourceReceive). Occupant and queue are saved and restored as ship ref names, so they
 * reconnect through ShipStock lookups.
 */
using JALNERO.Core.GameState.Stock;
using System.Collections.Generic;
using UnityEngine;
using JALNERO.Data;
using static JALNERO.Data.GameState.ShipStateData.ShipTacticalStateData.SurfaceDockStateData;
using JALNERO.Core.GameState;

namespace JALNERO.Core.Tactical.Ship
{
    public class SurfaceDockPoint : MonoBehaviour, ITargettablePart, IGameState<SurfaceDockPointStateData>
    {

        [Header("Airlocks and dockpoints")]
        public int dockPointId;

        /// <summary>
        /// Queue order is arrival order, so the list index is the ship's place in line.
        /// </summary>
        private List<OperationsControl> queuedUsers = new List<OperationsControl>();

        /// <summary>
        /// A point can carry several types; each one adds its partner type in
        /// setUpCompatibleConnectorTypes.
        /// </summary>
        public List<PointType> pointType = new List<PointType> { PointType.Pad };

        public enum PointType { Pad, Airlock, Drill, DrillSite, ResourceExit, ResourceReceive }

        public enum ApproachVector { Xp, Xn, Yp, Yn, Zp, Zn }

        public ApproachVector approachVector = ApproachVector.Yp;

        public List<SimpleFXController> simpleFx = new List<SimpleFXController>();

        /// <summary>
        /// Guards activateFX and deactivateFX so repeated calls do not restart or re-stop the
        /// effects.
        /// </summary>
        private bool fxOn = false;

        /// <summary>
        /// Current occupant; Mining reads it to find who is drilling or unloading here.
        /// </summary>
        public OperationsControl inUseBy;
        public OperationsControl ops;


        /// <summary>
        /// Saves the occupant and queue as ship ref names; null queue entries are left out.
        /// </summary>
        public SurfaceDockPointStateData exportStateData()
        {
            SurfaceDockPointStateData sdsd = new SurfaceDockPointStateData();

            sdsd.fxOn = fxOn;

            if (inUseBy != null)
            {
                sdsd.inUseBy = inUseBy.databaseShip.shipStock.refName;
            }

            for (int i = 0; i < queuedUsers.Count; i++)
            {
                if (queuedUsers[i] != null)
                {
                    sdsd.queuedUsers.Add(queuedUsers[i].databaseShip.shipStock.refName);
                }
            }

            return sdsd;
        }

        /// <summary>
        /// Only the fxOn flag is restored here; the effect controllers are not run. Saved names
        /// that resolve to no ship are dropped, and found ships are appended to the current queue.
        /// </summary>
        public void importStateData(SurfaceDockPointStateData sdsd)
        {
            fxOn = sdsd.fxOn;

            ShipStock usedByStock;

            if (sdsd.inUseBy != "")
            {
                usedByStock = ShipStock.findByRefName(sdsd.inUseBy);
                if (usedByStock != null)
                {
                    inUseBy = usedByStock.ops;
                }
            }

            for (int i = 0; i < sdsd.queuedUsers.Count; i++)
            {
                usedByStock = ShipStock.findByRefName(sdsd.queuedUsers[i]);
                if (usedByStock != null)
                {
                    queuedUsers.Add(usedByStock.ops);
                }
            }

        }

        /// <summary>
        /// Prunes null entries first, then adds the ship only if it is not already queued, so a
        /// ship holds at most one place.
        /// </summary>
        public void addToQueueIfNotPresent(OperationsControl otherOps)
        {
            queuedUsers.RemoveAll(item => item == null);
            if (!queuedUsers.Contains(otherOps))
            {
                queuedUsers.Add(otherOps);
            }
        }

        public void removeFromQueue(OperationsControl otherOps)
        {
            queuedUsers.RemoveAll(item => item == null);
            if (queuedUsers.Contains(otherOps))
            {
                queuedUsers.Remove(otherOps);
            }
        }

        /// <summary>
        /// A ship not in the queue gets 0, the same value as the front of the line.
        /// </summary>
        public int getQueuePosition(OperationsControl otherOps)
        {
            int indexOutput = queuedUsers.IndexOf(otherOps);
            if (indexOutput == -1)
                indexOutput = 0;

            return indexOutput;
        }

        public int getQueueLength()
        {
            return queuedUsers.Count;
        }

        public void activateFX()
        {
            if (!fxOn)
            {
                for (int i = 0; i < simpleFx.Count; i++)
                {
                    simpleFx[i].activate();
                }
                fxOn = true;
            }
        }

        public void deactivateFX()
        {
            if (fxOn)
            {
                for (int i = 0; i < simpleFx.Count; i++)
                {
                    simpleFx[i].deActivate();
                }
                fxOn = false;
            }
        }

        public void init(OperationsControl ops)
        {
            this.ops = ops;
            setUpCompatibleConnectorTypes();
        }

        public OperationsControl getOps()
        {
            return ops;
        }

        public GameObject getGameObject()
        {
            return gameObject;
        }

        public GameData getGameData()
        {
            return null;
        }

        private IList<PointType> compatibleConnectors = new List<PointType>();
        private void setUpCompatibleConnectorTypes()
        {
            List<PointType> compatibleConnectorTypes = new List<PointType>();
            for (int i = 0; i < pointType.Count; i++)
            {
                switch (pointType[i])
                {
                    case PointType.Pad:
                        compatibleConnectorTypes.Add(PointType.Airlock);
                        break;
                    case PointType.Airlock:
                        compatibleConnectorTypes.Add(PointType.Pad);
                        break;
                    case PointType.Drill:
                        compatibleConnectorTypes.Add(PointType.DrillSite);
                        break;
                    case PointType.DrillSite:
                        compatibleConnectorTypes.Add(PointType.Drill);
                        break;
                    case PointType.ResourceExit:
                        compatibleConnectorTypes.Add(PointType.ResourceReceive);
                        break;
                    case PointType.ResourceReceive:
                        compatibleConnectorTypes.Add(PointType.ResourceExit);
                        break;
                }
            }
            compatibleConnectors = compatibleConnectorTypes.AsReadOnly();

        }

        public IList<PointType> getCompatibleConnectorTypes()
        {
            return compatibleConnectors;
        }

        public Vector3 getBaseApproachVector()
        {
            // Maps the approach enum to a unit axis vector, for example Yn to (0, -1, 0); zero is
            // only a fallback default.
            Vector3 approachVectorConvert = Vector3.zero;
            switch (approachVector)
            {
                case ApproachVector.Xp:
                    approachVectorConvert = new Vector3(1, 0, 0);
                    break;
                case ApproachVector.Xn:
                    approachVectorConvert = new Vector3(-1, 0, 0);
                    break;
                case ApproachVector.Yp:
                    approachVectorConvert = new Vector3(0, 1, 0);
                    break;
                case ApproachVector.Yn:
                    approachVectorConvert = new Vector3(0, -1, 0);
                    break;
                case ApproachVector.Zp:
                    approachVectorConvert = new Vector3(0, 0, 1);
                    break;
                case ApproachVector.Zn:
                    approachVectorConvert = new Vector3(0, 0, -1);
                    break;
            }

            return approachVectorConvert;
        }

        public Hull getHullObject()
        {
            return null;
        }
        private string targettablePartId = "";

        public string getId()
        {
            // Built once and cached, for example ref name Alpha with dockPointId 3 gives
            // Alpha|hangarPoint3; later changes to either are not reflected.
            if (targettablePartId == "")
            {
                targettablePartId = getOps().databaseShip.shipStock.refName + "|hangarPoint" + dockPointId.ToString();
            }

            return targettablePartId;
        }
    }
}
