/*
 * Tests that spawn one of the player's ships into the real-time battle and drive it frame by
 * frame. playerShips picks the local player's first fleet, makes its system the tactical one and
 * keeps only ships that can move. spawn turns a stock item into a live ship, and moveTo gives it a
 * position order. Each test calls playerShips before spawn, runs Host frames, then checks
 * position, speed and heading on both the transform and the stock.
 */
using System.Collections.Generic;
using System.Linq;
using JALNERO;
using JALNERO.Core;
using JALNERO.Core.DFScript.Missions;
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Starmap;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Core.Tactical.TacticalAI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    /// The real-time battle layer. A ship is its prefab's copy (its UnitPrefabInfo's Awake adds and
    /// inits OperationsControl), set up from its stock as SpawnController.spawn does.
    public class BattleTests
    {

        static StarFleet playerFleet(State state)
        {
            // The first fleet is the first in star-system order that belongs to the local player;
            // First throws if the player has none.
            return state.starMap.starSystems.SelectMany(s => s.fleets).First(f => f.getFaction() == state.factionStates.localPlayerFaction);
        }

        /// The player's ships that can fly, in the system of their first fleet, which becomes the battle's.
        static List<ShipStock> playerShips(State state)
        {
            StarFleet fleet = playerFleet(state);
            state.setTacticalSystem(fleet.location);
            // Ships with a movementSpeed of 0, such as stations, are dropped, so ships[0] and
            // ships[1] can always be ordered to move; the override test needs at least two such
            // ships.
            return fleet.ships.Where(s => s.getGameData<JALNERO.Data.ShipData>().flightCharacteristics.movementSpeed > 0).ToList();
        }

        static OperationsControl spawn(ShipStock ship)
        {
            // The cast gives null if the resource is not a GameObject, and the next line would
            // then throw.
            GameObject go = Object.Instantiate(Resources.Load(ship.getPrefabName())) as GameObject;
            OperationsControl ops = go.GetComponent<OperationsControl>();
            // The stock and the component point at each other before createFromStock runs, and the
            // test later reads ships[0].position to check that the stock follows the transform.
            ship.createdGameObject = go;
            ship.ops = ops;
            ops.createFromStock(ship);
            ship.setStatus(StockItemStatus.Active);
            // Two frames pass before the ship is handed back, so every test starts from a ship
            // that has already been updated.
            Host.RunFrames(2);
            return ops;
        }

        static void moveTo(OperationsControl ops, Vector3 position)
        {
            // A one-ship list, so the order applies to this ship alone.
            Orders.givePositionOrders(new List<OperationsControl> { ops }, position);
        }

        [Fact]
        public void ShipOrderedToAPointTurnsFliesThereAndStops()
        {
            State state = GameStart.storyCampaign();
            List<ShipStock> ships = playerShips(state);
            OperationsControl ops = spawn(ships[0]);
            // The ship spawns at the origin facing +z (the override test relies on both), so this
            // target 300 units along +x needs a 90° turn before it flies straight.
            Vector3 target = new Vector3(300, 0, 0);

            moveTo(ops, target);
            // 1500 frames is 25 seconds at the 60 frames a second that the credits test assumes.
            Host.RunFrames(1500);

            // Arrival allows up to 2 units of error, and the ship must be fully stopped.
            Assert.True(Vector3.Distance(ops.transform.position, target) <= 2f);
            Assert.Equal(0f, ops.shipControl.movementRate);
            Assert.True(Vector3.Angle(ops.transform.forward, Vector3.right) < 1f);
            // Exact equality: the stock's position must mirror the transform, not lag behind it.
            Assert.Equal(ops.transform.position, ships[0].position);
        }

        [Fact]
        public void ShipFacingAwayFromItsWaypointFliesSlowerUntilItFacesIt()
        {
            State state = GameStart.storyCampaign();
            List<ShipStock> ships = playerShips(state);
            OperationsControl ops = spawn(ships[0]);

            // A target 1000 units along -z lies straight behind a ship facing +z, so it has a 180°
            // turn to make.
            moveTo(ops, new Vector3(0, 0, -1000));
            Host.RunFrames(30);
            // Sampled 30 frames in, while the ship is still turning.
            float turningHelm = ops.shipControl.getHelmSpeed();
            Host.RunFrames(600);

            // While turning, the helm speed is above 0 but below full movement speed; 600 frames
            // later it has reached full speed.
            Assert.True(turningHelm > 0 && turningHelm < ops.shipControl.getMovementSpeed());
            Assert.Equal(ops.shipControl.getMovementSpeed(), ops.shipControl.getHelmSpeed());
        }

        [Fact]
        public void MovementOverridesLetAShipTurnOnlyOrHoldIt()
        {
            State state = GameStart.storyCampaign();
            List<ShipStock> ships = playerShips(state);
            OperationsControl rotating = spawn(ships[0]);
            OperationsControl immobile = spawn(ships[1]);
            // Moved 500 units along +z, so its start point is known for the check below and its
            // target is the same 300-unit +x offset.
            immobile.transform.position = new Vector3(0, 0, 500);
            // Overrides are set on the stock item behind each live ship, not on the component.
            rotating.databaseShip.shipStock.movementOverride = CommandMovementOverride.RotateOnly;
            immobile.databaseShip.shipStock.movementOverride = CommandMovementOverride.Immobilised;

            moveTo(rotating, new Vector3(300, 0, 0));
            moveTo(immobile, new Vector3(300, 0, 500));
            Host.RunFrames(600);

            // RotateOnly turns the ship to face its target but leaves it at the origin.
            Assert.Equal(Vector3.zero, rotating.transform.position);
            Assert.True(Vector3.Angle(rotating.transform.forward, Vector3.right) < 1f);
            // Immobilised neither moves nor turns: the ship keeps its spawn heading, +z.
            Assert.Equal(new Vector3(0, 0, 500), immobile.transform.position);
            Assert.Equal(Vector3.forward, immobile.transform.forward);
        }
    }
}
