using System.Collections.Generic;
using System.Linq;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Core.Tactical.TacticalAI;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    /// The pather's obstacle checks against the pathfinding colliders of the battle's units.
    public class PathingTests
    {
        /// A ship ordered onto an asteroid: the pather's destination check (a box at the waypoint)
        /// finds the asteroid and moves the destination out of it by the ship's radius.
        [Fact]
        public void ShipOrderedOntoAnAsteroidStopsOutsideIt()
        {
            GameStart.storyBattle();
            OperationsControl[] units = Object.FindObjectsOfType<OperationsControl>();
            OperationsControl knight = units.First(u => u.databaseShip.shipData.displayName == "Knight");
            OperationsControl asteroid = units.First(u => u.databaseShip.shipData.displayName == "Small asteroid");

            Orders.givePositionOrders(new List<OperationsControl> { knight }, asteroid.transform.position);
            Host.RunFrames(5);

            Assert.True(Vector3.Distance(knight.aiControl.pather.getLastWaypoint().getPosition(), asteroid.transform.position) > knight.radius);
        }
    }
}
