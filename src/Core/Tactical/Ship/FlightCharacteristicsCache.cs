/*
 * Holds a snapshot of movement speed, turn speed and both inertias, so readers don't query the
 * ship each time. One constructor reads live values from the ship's control and keeps the ship.
 * The other copies base values from ShipData and keeps no ship. The getters return the snapshot
 * until updateWithFullInfo runs again.
 */
using JALNERO.Data;
using UnityEngine;

namespace JALNERO.Core.Tactical.Ship
{
    public class FlightCharacteristicsCache
    {
        private OperationsControl ops;
        
        private float movementSpeed;

        private float turnSpeed;
        
        private float turnInertia;
        
        private float movementInertia;

        
        public FlightCharacteristicsCache(OperationsControl ops)
        {
            updateWithFullInfo(ops);
        }
        
        public FlightCharacteristicsCache(ShipData shipData)
        {
            movementSpeed = shipData.flightCharacteristics.movementSpeed;
            turnSpeed = shipData.flightCharacteristics.turnSpeed;
            turnInertia = shipData.flightCharacteristics.turnInertia;
            movementInertia = shipData.flightCharacteristics.movementInertia;
        }

        /// <summary>
        /// Call this again after the ship's control values change; the getters don't refresh on
        /// their own.
        /// </summary>
        public void updateWithFullInfo(OperationsControl ops)
        {
            this.ops = ops;
        
            movementSpeed = ops.shipControl.getMovementSpeed();

            turnSpeed = ops.shipControl.getTurnSpeed();
            
            turnInertia = ops.shipControl.getTurnInertia();
            
            movementInertia = ops.shipControl.getMovementInertia();
        }
        
        
        public float getMovementSpeed()
        {
            return movementSpeed;
        }

        public float getTurnSpeed()
        {
            return turnSpeed;
        }

        public float getTurnInertia()
        {
            return turnInertia;
        }

        public float getMovementInertia()
        {
            return movementInertia;
        }
    }
}
