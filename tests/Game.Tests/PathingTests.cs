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

        /// A ship ordered to a point past an asteroid: the pather's obstacle check (a box cast
        /// toward the waypoint) finds the asteroid, and the ship goes round it, the asteroid's centre
        /// never inside the ship's radius (flying straight, it passes within a unit).
        [Fact]
        public void ShipOrderedPastAnAsteroidGoesRoundIt()
        {
            GameStart.storyBattle();
            OperationsControl[] units = Object.FindObjectsOfType<OperationsControl>();
            OperationsControl knight = units.First(u => u.databaseShip.shipData.displayName == "Knight");
            OperationsControl asteroid = units.First(u => u.databaseShip.shipData.displayName == "Small asteroid");
            Vector3 way = (asteroid.transform.position - knight.transform.position).normalized;
            knight.transform.position = asteroid.transform.position - way * 400f;
            Vector3 past = asteroid.transform.position + way * 400f;

            Orders.givePositionOrders(new List<OperationsControl> { knight }, past);
            float closest = float.MaxValue;
            for (int i = 0; i < 1200; i++)
            {
                Host.RunFrames(1);
                closest = Mathf.Min(closest, Vector3.Distance(knight.transform.position, asteroid.transform.position));
            }

            Assert.True(closest > knight.radius);
        }
    }
}
