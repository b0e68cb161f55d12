/*
 * Marks a child object of a ship as a dock or launch point, chosen by pointType. Hangar sorts
 * these into its lists, and they serve as targetable parts.
 */
using UnityEngine;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Data;

namespace JALNERO.Core.Tactical.Ship
{
    public class HangarPoint : MonoBehaviour, ITargettablePart {

        private string targettablePartId = "";

        public enum PointType { Dock, Launch };

        public PointType pointType;

        public OperationsControl ops;

        public int hangarId;

        /// <summary>
        /// Finds and keeps the owning controller from the parents when it has not been assigned.
        /// </summary>
        public OperationsControl getOps()
        {
            if(ops == null)
            {
                ops = this.gameObject.GetComponentInParent<OperationsControl>();
            }

            return ops;
        }

        public GameObject getGameObject()
        {
            return this.gameObject;
        }
        public GameData getGameData()
        {
            return null;
        }
        public Hull getHullObject()
        {
            return null;
        }

        /// <summary>
        /// Built on first call and reused afterwards. A ship with refName X and hangarId 2 yields
        /// "X|hangarPoint2".
        /// </summary>
        public string getId()
        {
            if (targettablePartId == "")
            {
                targettablePartId = this.getOps().databaseShip.shipStock.refName + "|hangarPoint" + hangarId.ToString();
            }

            return targettablePartId;
        }
    }
}
