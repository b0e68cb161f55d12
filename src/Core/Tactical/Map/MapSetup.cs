/*
 * Builds the tactical battle map, either for a fresh mission or from a restored save. levelSetUp
 * initialises stock, factions and space, unpacks wormholes, spawns player and NPC ship objects,
 * positions NPCs around points of interest on fresh starts, then hands the spawned ships to
 * setupForSavedGame or setupForMission. Both paths create tactical AI for active AI factions,
 * start the mission and battle report, set the camera and start the map clock.
 * supervisor.loadedState chooses the save path and is cleared after use, and the mapController
 * setup-complete flag stops a second run.
 */
using System.Collections.Generic;
using System.Linq;

namespace JALNERO.Core.Tactical.Map
{
    using DFScript.Missions;
	using GameState.Stock;
	using System;
	using Supervisor;
	using TacticalAI;
    using UI;
    using UnityEngine;

 
	public class MapSetup
	{
		private MapController mapController;
		private SupervisorService supervisor;

		#region Public methods

		public MapSetup(MapController mapController, SupervisorService supervisor)
		{
			this.mapController = mapController;
			this.supervisor = supervisor;
		}

		/// <summary>
		/// Returns the restored save state only when this call restored a saved game; returns null
		/// for a fresh mission or when setup has already run.
		/// </summary>
		public Data.GameState.StateData levelSetUp()
		{
			Data.GameState.StateData loadedGameState = null;

			if (mapController.isSetupComplete())
			{
				return loadedGameState;
			}

			Mission foundMission = getMission(supervisor.loadedState);

			// Unpopulated mission ships are hidden only on a fresh start, never when restoring a
			// save.
			if (supervisor.loadedState == null && foundMission != null)
			{
				foundMission.hideUnpopulatedShips();
			}

			// Stock is initialised for just the tactical system before the hyperspace and active
			// ship lists are queried below.
			StockManager.mapInit(
					new List<Starmap.StarSystem>() { supervisor.match.state.getTacticalSystem() });

			IFFManager.init(supervisor.match.state.campaignPackage.factionData);
			Service<TacticalSceneService>.GetInstance().createSpace(supervisor.match.state.getTacticalSystem().spaceData);
			List<GameObject> wormholeObjects = supervisor.match.state.getTacticalSystem().unpack();
			// The static wormhole list is rebuilt on each setup, with one entry per object that
			// unpack returns.
			MapController.wormholes = new List<Ship.OperationsControl>();

			for (int i = 0; i < wormholeObjects.Count; i++)
			{
				MapController.wormholes.Add(wormholeObjects[i].GetComponent<Ship.OperationsControl>());
			}
			
			List<Ship.OperationsControl> newShips = new List<Ship.OperationsControl>();
			// Create player ships that are transferring into system
			IList<ShipStock> tempShips = ShipStock.getStock(
					StockManager.hyperspaceShips);

			// Hyperspace ships with no arrivedFrom system are set active before the active player
			// stock is read.
			for (int i = 0; i < tempShips.Count; i++)
			{
				if (tempShips[i].arrivedFrom == null)
				{
					tempShips[i].setStatus(StockItemStatus.Active);
				}
			}

			// Load the gameobjects for the stock
			IList<ShipStock> shipsInSystem = ShipStock.getStock(
					StockManager.activePlayerShips);

			foreach (ShipStock shipStock in shipsInSystem)
			{
				GameObject newShip = shipStock.spawnController.addToScene(SceneAddMethod.FindPosition);
				newShips.Add(newShip.GetComponent<Ship.OperationsControl>());
			}

			// Get other ship types
			List<ShipStock> shipsInSystemNpc = supervisor.match.state.getTacticalSystem().getAllShips(
					supervisor.match.state.factionStates.localPlayerFaction, false).
					Where(x => x.getStatus() == StockItemStatus.Active).
					ToList();

			// Grouping by faction lets each faction's ships be positioned against that faction's
			// own points of interest.
			Dictionary<Data.Faction, List<ShipStock>> factionToShipMapping = ShipStock.organiseByFaction(shipsInSystemNpc);

			// Load grid data if this is a new build
			if (supervisor.loadedState == null)
			{
				// Positioning runs only on fresh starts; when restoring a save, stock positions
				// are left untouched here.
				var npcPositioner = new NpcPositioner();

				foreach(var kvp in factionToShipMapping)
				{
					var pointsOfInterest = findPointsOfInterest(kvp.Key, supervisor.match.state.getTacticalSystem());
					npcPositioner.positionShips(kvp.Value, pointsOfInterest);
				}
			}

			foreach (ShipStock s in shipsInSystemNpc)
			{
				GameObject g = null;

				// Ships that already have a scene object are reused rather than spawned a second
				// time.
				if (s.createdGameObject == null)
				{
					// World-faction ships spawn at their stored position; all others go through
					// FindPosition.
					if (s.getFaction() == supervisor.match.state.factionStates.worldFaction)
					{
						g = s.spawnController.addToScene(SceneAddMethod.AtPosition);
					}
					else
					{
						g = s.spawnController.addToScene(SceneAddMethod.FindPosition);
					}
				}
				else
				{
					g = s.createdGameObject;
				}

				// newShips ends up holding the player ships followed by the NPC ships, and this is
				// the list the save path matches against saved data.
				newShips.Add(g.GetComponent<Ship.OperationsControl>());
			}

			// Initialise station UI
			JALNERO.UI.UIController.tacticalInit();

			// Initialise ship selection
			ShipSelection.init();


			Debug.Log("Setting up map...");

			if (supervisor.loadedState != null)
			{
				// A failed restore is reported in the console instead of being thrown, so setup
				// still finishes and the completion flag is set.
				try
				{
					setupForSavedGame(supervisor.loadedState, foundMission, newShips);
				}
				catch (Exception e)
				{
					JALNERO.Console.ConsoleController console = Service<JALNERO.Console.ConsoleController>.GetInstance();
					console.setVisible(true);
					console.appendLogLine("Error restoring saved game:", true);
					console.logException(e.Message + "\n" + e.StackTrace, e);
					console.appendLogLine("Dust Fleet may now be unstable, please return to the main menu.", true);
				}

				// The loaded state goes back to the caller and is cleared on the supervisor, so a
				// later setup does not restore it again.
				loadedGameState = supervisor.loadedState;
				supervisor.loadedState = null;
			}
			else
			{
				setupForMission(foundMission);
			}

			mapController.setSetupComplete(true);

			return loadedGameState;
		}


		#endregion

		#region Private methods

		/// <summary>
		/// With no save, a MissionDataHolder in the scene with runMission set takes priority over
		/// the tactical system's playable mission. With a save, the mission is looked up by the
		/// saved missionId, giving null if the package lacks it.
		/// </summary>
		private Mission getMission(Data.GameState.StateData loadedState)
        {
			if (loadedState == null)
			{
				// Checks for missions set directly in scene
				Editors.Unity.Mission.MissionDataHolder foundMissionComponent = UnityEngine.Object.FindObjectOfType<Editors.Unity.Mission.MissionDataHolder>();
				if (foundMissionComponent != null && foundMissionComponent.runMission)
				{
					return new Mission(supervisor.match.state.campaignPackage.findMission(foundMissionComponent.missionData),
						supervisor.match.state.getTacticalSystem(), supervisor.match.state);
				}
				else if (supervisor.match.state.getTacticalSystem().getPlayableMission() != null)
				{
					// Checks for missions loaded from packages
					return supervisor.match.state.getTacticalSystem().getPlayableMission();
				}
				return null;
			}
			else
			{
				Data.MissionData foundSerializedMission = supervisor.match.state.campaignPackage.findMission(loadedState.tacticalStateData.missionId);
				if (foundSerializedMission != null)
				{
                    Debug.Log("Found mission: " + loadedState.tacticalStateData.missionId);
					return new Mission(foundSerializedMission, supervisor.match.state.getTacticalSystem(), supervisor.match.state);
				}
                else
                {
                    Debug.Log("Mission not found: " + loadedState.tacticalStateData.missionId);
                    return null;
                }
			}
		}

		/// <summary>
		/// Fresh-start path: starts the mission without restored state, creates one TacticalAI per
		/// active AI faction, then places the camera from mission data or, failing that, at an
		/// arrival wormhole or on the first active player ship.
		/// </summary>
		private void setupForMission(Mission foundMission)
        {
			Service<MapClockService>.GetInstance().start();

			if (foundMission != null)
            {
				mapController.currentMission = foundMission;
				mapController.currentMission.startMission(false);
				mapController.battleReportService.init(mapController.currentMission, supervisor.match.state.getTacticalSystem());
			}
			else
			{
				mapController.battleReportService.init(null, supervisor.match.state.getTacticalSystem());
			}

			List<Data.Faction> facts = supervisor.match.state.getTacticalSystem().getFactionsAny();
			mapController.tacticalAi = new List<TacticalAI>();
			for(int i = 0; i < facts.Count; i++)
            {
				if (facts[i].isAi && facts[i].active)
				{
					mapController.tacticalAi.Add(
						new TacticalAI(facts[i], supervisor.match.state)
						);
				}
			}

			// If mission camera usage is set, set the camera accordingly
			if (mapController.currentMission != null && mapController.currentMission.missionData.useStartCameraPosition)
			{
				mapController.cameraScript.setCameraRotationInstant(mapController.currentMission.missionData.startCameraRotation);
				mapController.cameraScript.setCameraPositionInstant(mapController.currentMission.missionData.startCameraPosition);
				mapController.cameraScript.setCameraDistanceInstant(mapController.currentMission.missionData.startCameraDistance);
			}
			else
			{
				// Set the camera to an approaching wormhole
				IList<ShipStock> arrivals = ShipStock.getStock(StockManager.hyperspacePlayerShips);
				// Distinct origin systems of player ships in hyperspace; a null arrivedFrom can
				// appear as one entry.
				List<Starmap.StarSystem> arrivedFrom = new List<Starmap.StarSystem>();
				for (int i = 0; i < arrivals.Count; i++)
				{
					if (!arrivedFrom.Contains(arrivals[i].arrivedFrom))
					{
						arrivedFrom.Add(arrivals[i].arrivedFrom);
					}
				}

				Ship.OperationsControl foundWormhole = null;
				// If several wormholes match, the last one in the list wins, because the loop does
				// not stop at the first match.
				for (int i = 0; i < MapController.wormholes.Count; i++)
				{
					if (arrivedFrom.Contains(MapController.wormholes[i].jumpsTo))
					{
						foundWormhole = MapController.wormholes[i];
					}
				}

				IList<ShipStock> playerShips = ShipStock.getStock(StockManager.activePlayerShips);
				if (foundWormhole != null)
				{
					Service<TacticalSceneService>.GetInstance().positionCameraAtWormhole(foundWormhole);
                    Debug.Log("CAMERA WORMHOLE CHOSEN");
                }
				else if (playerShips.Count > 0)
				{
                    for (int i = 0; i < playerShips.Count; i++)
                    {
                        Debug.Log(playerShips[i].getGameData<Data.ShipData>().displayName + " " + playerShips[i].getStatus().ToString());
                    }
                    // Falls back to focusing on the first active player ship when no arrival
                    // wormhole matches.
                    mapController.cameraScript.setCameraFocus(new List<Ship.OperationsControl> { playerShips[0].ops });
                    Debug.Log("CAMERA SHIP CHOSEN");
                }
                else
                {
                    Debug.Log("CAMERA NO DESTINATION");
                }
            }

            Service<MapClockService>.GetInstance().start();
        }

		/// <summary>
		/// Save-restore path, where order matters. The mission imports its state before it starts,
		/// and the battle report imports starting ships first. Per-ship state is then applied by
		/// refName, and postImportTasks runs only after every ship has imported, so links between
		/// ships can find their partners.
		/// </summary>
		private void setupForSavedGame(Data.GameState.StateData loadedState, Mission foundMission, List<Ship.OperationsControl> spawnedShipOps)
		{
			// 'loadedState' may contain initialisation/setup data for the system
			Starmap.StarSystem mapSystem = supervisor.match.state.getTacticalSystem();

			if (foundMission != null)
			{
				mapController.currentMission = foundMission;
				foundMission.importStateData(loadedState.tacticalStateData.missionStateData);
				foundMission.startMission(true);
				mapController.battleReportService.init(mapController.currentMission, mapSystem);
				// load in the starting ship counts as these have a special relationship with the battle report and therefore must be dealt with first
				mapController.battleReportService.getBattleReport().importStartingShips(loadedState.tacticalStateData.startingShips);
				mapSystem.setMission(mapController.currentMission);
				// Events must be updated after importing mission state
				Service<SupervisorService>.GetInstance().events.FireMissionStateChange(mapController.currentMission);
			}
			else
			{
				mapController.battleReportService.init(null, supervisor.match.state.getTacticalSystem());
			}

			List<Data.Faction> facts = supervisor.match.state.getTacticalSystem().getFactionsAny();
			mapController.tacticalAi = new List<TacticalAI>();
			for (int i = 0; i < facts.Count; i++)
			{
				if (facts[i].isAi && facts[i].active)
				{
					mapController.tacticalAi.Add(
						new TacticalAI(facts[i], supervisor.match.state)
						);
				}
			}

			// Maps each spawned ship's stock refName to its stock; Dictionary.Add throws on a
			// duplicate refName, and the catch in levelSetUp turns that into a console error.
			Dictionary<string, ShipStock> shipStocks = new Dictionary<string, ShipStock>();
			for (int i = 0; i < spawnedShipOps.Count; i++)
			{
				// Mark these ship creations as coming from a saved game
				spawnedShipOps[i].createdFromSavedGame = true;

				shipStocks.Add(spawnedShipOps[i].databaseShip.shipStock.refName, spawnedShipOps[i].databaseShip.shipStock);
			}

			List<Data.GameState.ShipStateData> loadedShipSet = null;
			// If the save lists this system more than once, the last matching entry is used.
			for (int i = 0; i < loadedState.starmapData.starSystems.Count; i++)
			{
				if (loadedState.starmapData.starSystems[i].refName == mapSystem.refName)
				{
					loadedShipSet = loadedState.starmapData.starSystems[i].ships;
				}
			}
			if (loadedShipSet != null)
			{
				for (int i = 0; i < loadedShipSet.Count; i++)
				{
					// Saved ships with no spawned counterpart are logged and skipped; spawned
					// ships missing from the save still get postImportTasks.
					if (shipStocks.ContainsKey(loadedShipSet[i].refName))
					{
						// Restore the battle state for the ship
						shipStocks[loadedShipSet[i].refName].ops.importStateData(loadedShipSet[i].tacticalStateData);
					}
					else
					{
						Debug.LogWarning("Unable to find spawned ship for " + loadedShipSet[i].shipData + "(" + loadedShipSet[i].refName + ")");
					}
				}
				// Defer post-import tasks until all ships are loaded. For example, Remora link must have the master set in order to function properly
				for (int i = 0; i < spawnedShipOps.Count; i++)
				{
					spawnedShipOps[i].postImportTasks();
				}
			}
			else
			{
				// Without saved ship data, neither ship state nor postImportTasks is applied, but
				// the camera and clock are still restored.
				Debug.LogError("Unable to find ship data for system " + mapSystem.name + "(" + mapSystem.refName + ")");
			}

			mapController.cameraScript.importStateData(loadedState.tacticalStateData.cameraStateData);
			// The clock resumes from the saved mapTime.
			Service<MapClockService>.GetInstance().startFromClockTime(loadedState.tacticalStateData.mapTime);
        }

		/// <summary>
		/// Lists the places where faction f's ships should gather in location. Each linked system
		/// that f does not own, or that enemies are arriving from, becomes a HostileWormhole; f's
		/// station becomes a FriendlyStation; and spread-out mineable ships become Mining points.
		/// </summary>
		public List<PointOfInterest> findPointsOfInterest(Data.Faction f, Starmap.StarSystem location)
        {
			var ret = new List<PointOfInterest>();

			// Check wormholes
			var enemies = new List<Starmap.StarSystem>();
			var arrivals = ShipStock.getStock(StockManager.hyperspaceShips);
			// Collects the origin systems of hyperspace ships whose faction is an enemy of f.
			for (int i = 0; i < arrivals.Count; i++)
			{
				// Find if there are enemies on route
				if (f.hasEnemy(arrivals[i].getFaction().factionId))
				{
					if (!enemies.Contains(arrivals[i].arrivedFrom))
					{
						enemies.Add(arrivals[i].arrivedFrom);
					}
				}
			}

			for (int j = 0; j < location.links.Count; j++)
			{
				// Each link is a system, and it contributes its local wormhole's stock as the
				// point.
				if (!location.links[j].getOwners().Contains(f) || enemies.Contains(location.links[j]))
				{
					ret.Add(new PointOfInterest()
					{
						interestType = PointOfInterest.InterestType.HostileWormhole,
						item = location.links[j].localWormholeOps.databaseShip.shipStock
					});
				}
			}

			// Check for stations
			var station = location.getStation(f, false);
            if (station != null)
            {
				ret.Add(new PointOfInterest()
				{
					interestType = PointOfInterest.InterestType.FriendlyStation,
					item = station
				});
			}

			var allActiveStock = ShipStock.getStock(StockManager.activeShips);
			var mineableShips = new List<ShipStock>();
			float minimumMiningDistance = 1000f;
			bool farEnough = false;
            for (int j = 0; j < allActiveStock.Count; j++)
            {
                // Greedily keeps a mineable ship that has ore only if no ship already kept lies
                // within 1000 units. For example, asteroids at 0, 600 and 1500 on a line keep 0
                // and 1500.
                if (allActiveStock[j].getGameData<Data.ShipData>().canBeMined && allActiveStock[j].getOre() > 0f)
                {
					farEnough = true;
					for (int k = 0; k < mineableShips.Count; k++)
                    {
                        if (mineableShips[k] != allActiveStock[j] && Vector3.Distance(allActiveStock[j].position, mineableShips[k].position) < minimumMiningDistance)
						{
							farEnough = false;
						}
                    }
					if (farEnough)
                    {
						mineableShips.Add(allActiveStock[j]);
					}
				}
            }

			for (int j = 0; j < mineableShips.Count; j++)
			{
				ret.Add(new PointOfInterest()
				{
					interestType = PointOfInterest.InterestType.Mining,
					item = mineableShips[j]
				});
			}

			return ret;
        }

		#endregion
	}
}
