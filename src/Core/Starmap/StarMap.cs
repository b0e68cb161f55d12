/*
 * Builds and holds the galaxy's star systems, either loaded from preset campaign data or generated
 * as a sector or hub layout, and repositions them so the lowest star sits one margin in from the
 * origin. After the map exists, the populate methods place ships and missions into its systems,
 * looking systems up by refName, and then refresh sensor coverage for the local player's faction.
 * It also serialises systems and fleets back into data objects and answers queries: lookups,
 * random picks, bounding extents, stations and paths. Most methods share the starSystems list and
 * the game State passed to the constructor.
 */
namespace JALNERO.Core.Starmap
{
	using UnityEngine;
    using System.Collections.Generic;
    using JALNERO.Utility;
    using JALNERO.UI.Utility;
    using Data;
    using JALNERO.Core.GameState;
    using JALNERO.Core.DFScript.Missions;
    using Core.GameState.Stock;
    using Data.GameState;

	public class StarMap
    {
	    public string name = "";
	    public enum StarNetworkCheck {NeedsRecheck, UpToDate }
	    /// <summary>
	    /// Starts as the option-defined size in generate; fixMargins then replaces it with the star
	    /// span plus twice the margin, which the Hub layout does not do.
	    /// </summary>
	    public Vector2 mapSize;
		public List<StarSystem> starSystems = new List<StarSystem>();
	    public int systemsCount;
	    /// <summary>
	    /// Set in generate to 400 and 200; systemsMinRange is both the spacing createNeighbours
	    /// places new stars at and the radius checkMinimumProximity rejects within.
	    /// </summary>
	    public int systemsMaxRange;
	    public int systemsMinRange;
	    public float scale = 100.0f;
	    /// <summary>
	    /// fixMargins overwrites this default with 400 on each side.
	    /// </summary>
	    public Vector2 margin = new Vector2(960f, 960f);

	    public Core.GameState.State state;
	    public StarSystem mainHub;
	    public StarSystem startingSystem;
	    public StarNetworkCheck starNetworkCheck;
	    public NetworkManager networkManager;

	    public StarMap(Core.GameState.State newState)
		{
	        state = newState;
	        // The NetworkManager gets this map and the same state, so it must be created after
	        // state is assigned.
	        networkManager = new NetworkManager(this, state);
	    }

	    public Data.StarmapData getData() {
	        Data.StarmapData getStarmapData = new Data.StarmapData();

	        getStarmapData.displayName = name;
	        // Exported maps are always tagged Preset, so feeding the result back through generate
	        // takes the createFromData branch rather than regenerating.
	        getStarmapData.starmapType = StarmapType.Preset;

	        getStarmapData.starSystems = new List<Data.StarmapData.StarSystemData>();
	        for (int i = 0; i < starSystems.Count; ++i) {
	            getStarmapData.starSystems.Add(starSystems[i].getData());
	        }

	        return getStarmapData;
	    }

	    public StateData.StarFleetStateData getStarFleetData() {
	        StateData.StarFleetStateData getStarFleetStateData = new StateData.StarFleetStateData();

	        for (int i = 0; i < starSystems.Count; ++i) {
	            // Fleets from every system are flattened into one list in starSystems order.
	            List<StarFleet> fleets = starSystems[i].getFleets(null, true, true);
	            for (int j = 0; j < fleets.Count; ++j) {

                    getStarFleetStateData.starFleetData.Add(fleets[j].getGameData());
	            }
	        }

	        return getStarFleetStateData;
	    }

	    /// <summary>
	    /// Linear scan returning the first system whose refName matches, or null; the populate
	    /// methods pass that null straight on as a ship location when a refName is unknown.
	    /// </summary>
	    public StarSystem findByRefName(string refName) {
	        for (int i = 0; i < starSystems.Count; ++i) {
	            if (starSystems[i].refName == refName) {
	                return starSystems[i];
	            }
	        }

	        return null;
	    }

	    ///<summary>
        ///Checks all star systems against the sensor coverage of the specified faction.
	    ///</summary>
	    public List<StarSystem> updateSensorCoverage(JALNERO.Data.Faction f) {
	        // Collects only the systems for which the per-system updateSensorCoverage call
	        // returned true, in map order; the calls run for every system regardless.
	        List<StarSystem> revealed = new List<StarSystem>();
	        for (int i = 0; i < starSystems.Count; ++i) {
	            if (starSystems[i].updateSensorCoverage(f)) {
	                revealed.Add(starSystems[i]);
	            }
	        }
	        return revealed;
	    }

	    public void setExplored() {
	        for (int i = 0; i < starSystems.Count; ++i) {
	            // Only systems currently visible on the starmap are marked explored, and always
	            // for the local player's faction.
	            if (starSystems[i].isVisibleOnStarmap) {
	                starSystems[i].setExplored(state.factionStates.localPlayerFaction, true);
	            }
	        }
	    }

	    public void generate(NameGenerator hubNames)
	    {
	        mapSize = new Vector2(state.gameOptions.mapSizeX, state.gameOptions.mapSizeY);
		    systemsCount = state.gameOptions.hubCount;
		    // These ranges are fixed here regardless of game options.
		    systemsMaxRange = 400;
		    systemsMinRange = 200;

            switch(state.campaignPackage.starmapData.starmapType) {
                case StarmapType.Preset:
                    createFromData(state.campaignPackage.starmapData);
                    break;
                case StarmapType.Sector:
                    StarSystem initsys = new StarSystem(this);
                    initsys.setName(hubNames);
                    initsys.setCoords(mapSize.x / 2, mapSize.y / 2);

                    // Counts the centre system; each createNeighbours call adds its spawn count,
                    // which includes attempts that only linked to an existing system, so this
                    // tracks attempts rather than new stars.
                    int systemsCreated = 1;
                    StarSystem neighbourless = null;

                    do {
                        // Expands breadth-first-like from the first system whose neighboursCreated
                        // is still 0, stopping when none remain or the count target is reached;
                        // since each step adds 2 the target can be passed by one.
                        neighbourless = getNeighbourless();
                        if (neighbourless != null) {
                            systemsCreated += createNeighbours(neighbourless, hubNames);
                        }

                    } while (neighbourless != null && systemsCreated < systemsCount);

                    fixMargins();
                    break;
                case StarmapType.Hub:
                    StarSystem initHub = new StarSystem(this);
                    initHub.setName(hubNames);
                    initHub.setCoords(mapSize.x / 2, mapSize.y / 2);
                    initHub.usedAsHub = true;
                    mainHub = initHub;

                    // Points are requested around the hub at radius 200, and the loop stops one
                    // short of the returned count, so one system is created per point except the
                    // last, each linked only to the hub.
                    List<Vector2> hubSurrounds = FlatCircle.getCoords2d(initHub.coords, 200, Vector3.zero, systemsCount - 1);
                    for (int i = 0; i < hubSurrounds.Count - 1; i++) {
                        StarSystem newSys = new StarSystem(this);
                        newSys.setName(hubNames);
                        newSys.setCoords(hubSurrounds[i].x, hubSurrounds[i].y);
                        newSys.addLink(initHub);
                    }

                    break;
            }
	    }

	    public StarSystem addStarSystem(float x, float y) {
	        StarSystem newStarSystem = new StarSystem(this);
	        newStarSystem.setCoords(x, y);

	        return newStarSystem;
	    }

	    /// <summary>
	    /// The system is destroyed before it leaves the list, so destroy still runs while the
	    /// system is part of the map.
	    /// </summary>
	    public void removeStarSystem(StarSystem starSystem) {
	        starSystem.destroy();
	        starSystems.Remove(starSystem);
	    }

	    public void createFromData(Data.StarmapData starmapData) {
	        name = starmapData.displayName;

            List<Data.StarmapData.StarSystemData> starSystemData = starmapData.starSystems;
	        Dictionary<string, StarSystem> starSystemQuery = new Dictionary<string, StarSystem>();

            // First pass builds every system keyed by refName, because links in the second pass
            // may refer to systems appearing later in the data; a duplicate refName makes
            // Dictionary.Add throw, and if several entries are start locations the last one wins.
            for (int i = 0; i < starSystemData.Count; i++) {
                StarSystem sys = new StarSystem(this, starSystemData[i]);
                starSystemQuery.Add(starSystemData[i].refName, sys);

                if (starSystemData[i].isStartLocation) {
                    startingSystem = sys;
                }
            }

            for (int i = 0; i < starSystemData.Count; i++) {
                for (int j = 0; j < starSystemData[i].links.Count; j++) {
                    // An unknown refName in links makes the dictionary indexer throw
                    // KeyNotFoundException.
                    starSystemQuery[starSystemData[i].refName].addLink(starSystemQuery[starSystemData[i].links[j]]);
                }
            }

            for (int i = 0; i < starSystemData.Count; i++) {
                // Only entries with a non-empty mission reference get a mission looked up from the
                // campaign package.
                if (starSystemData[i].missionData != "") {
                    starSystemQuery[starSystemData[i].refName].missionData = state.campaignPackage.findMission(starSystemData[i].missionData);
                }
            }

	        fixMargins();
	    }

        public void populateShipsFromData(StarmapData starmapData) {
            List<StarmapData.StarSystemData> starSystemData = starmapData.starSystems;
	        Dictionary<string, ShipStock> ssQuery = new Dictionary<string, ShipStock>();

            // Ships are all constructed before any is hydrated, so hydrate receives the complete
            // refName-to-ship map; a ship refName repeated anywhere in the data makes Add throw.
            for (int i = 0; i < starSystemData.Count; ++i) {
	            StarSystem sys = findByRefName(starSystemData[i].refName);

                for (int j = 0; j < starSystemData[i].ships.Count; ++j) {
                    ssQuery.Add(starSystemData[i].ships[j].refName, populateShipFromState(starSystemData[i].ships[j], sys));
                }
            }

            foreach (KeyValuePair<string, ShipStock> pair in ssQuery) {
                pair.Value.hydrate(ssQuery);
            }

            updateSensorCoverage(state.factionStates.localPlayerFaction);
        }

        public void populateMissions(StateData saveGame = null) {
	        for (int i = 0; i < starSystems.Count; ++i) {
	            // Iterates by this map's count but reads through state.starMap, so it relies on
	            // state.starMap being this map.
	            if (state.starMap.starSystems[i].missionData != null) {
	                // A mission is built only when the system has none, so calling this again does
	                // not replace existing missions.
	                if (state.starMap.starSystems[i].mission == null) {
	                    state.starMap.starSystems[i].setMission(new Mission(state.starMap.starSystems[i].missionData,
                                                                        state.starMap.starSystems[i],
                                                                        state));

                        //search for saved generator data
                        if (state.starMap.starSystems[i].loadedShipGeneratorData != null) {
                            state.starMap.starSystems[i].shipGenerator = new ShipGenerator(state.starMap.starSystems[i].loadedShipGeneratorData, state.starMap.starSystems[i]);
                            // Saved generator data is consumed once and then cleared so a later
                            // call cannot rebuild the generator from it.
                            state.starMap.starSystems[i].loadedShipGeneratorData = null;
                        }
	                }
	            }
            }
        }

        public void populateStartingShips(StarmapData starmapData) {
            List<StarmapData.StarSystemData> starSystemData = starmapData.starSystems;

            for (int i = 0; i < starSystemData.Count; ++i) {
	            StarSystem sys = findByRefName(starSystemData[i].refName);

                for (int j = 0; j < starSystemData[i].populateItems.Count; ++j) {
                    // All preset ships in a system share that system's single populateItemsOwnerId
                    // as their faction id.
                    populateShipFromPreset(starSystemData[i].populateItems[j], starSystemData[i].populateItemsOwnerId, sys);
                }
            }

            updateSensorCoverage(state.factionStates.localPlayerFaction);
        }

	    public ShipStock populateShipFromState(Data.GameState.ShipStateData ship, StarSystem location) {
	        ShipStock newShip = new ShipStock(ship, state.campaignPackage.factionData.getById(ship.factionId), location, state, "", false);
	        // Each placed ship marks its location explored for the ship's own faction.
	        location.setExplored(newShip.getFaction(), true);
	        return newShip;
	    }

        public void populateShipFromPreset(ShipPresetData ship, int factionId, StarSystem location) {
            ShipStock newShip = null;
            TurretStock newTurret = null;
            ModuleStock newModule = null;

            newShip = new ShipStock(ship.shipPrefabName, state.campaignPackage.factionData.getById(factionId), location, state, "", false);
            // Preset ships start Active with any build order cleared, then get turrets and modules
            // attached at the ports named in the preset.
            newShip.setStatus(Core.GameState.Stock.StockItemStatus.Active);
            newShip.shipyard.setBuildOrderNull();

            for (int i = 0; i < ship.turrets.Count; ++i) {
                newTurret = new TurretStock(ship.turrets[i].turretPrefabName, newShip.getFaction(), state);
                newShip.attachItem(newTurret, ship.turrets[i].port);
            }

            for (int i = 0; i < ship.modules.Count; ++i) {
                newModule = new ModuleStock(ship.modules[i].modulePrefabName, newShip.getFaction(), state);
                newShip.attachItem(newModule, ship.modules[i].port);
                Debug.Log("Attaching module..." + ship.modules[i].displayName);
            }

            location.setExplored(newShip.getFaction(), true);
        }

	    public StarSystem getHub() {
	        for (int i = 0; i < starSystems.Count; ++i) {
				if (starSystems[i].usedAsHub) {
				    return starSystems[i];
				}
			}

	        return null;
	    }

		public StarSystem getRandomSystem()
		{
	        // Unity's integer Random.Range excludes the upper bound, so any index is valid, but an
	        // empty list yields index 0 and the lookup throws.
	        return starSystems[Random.Range(0, starSystems.Count)];
	    }

		public StarSystem getNeighbourless()
		{
			foreach (StarSystem s in starSystems)
			{
				// Returns the first system, in list order, that has not yet spawned neighbours, or
				// null when every system has.
				if (s.neighboursCreated == 0) {
				    return s;
				}
			}
			return null;
		}

		public int createNeighbours(StarSystem sourceStar, NameGenerator hubNames)
		{
			// Integer Random.Range excludes the maximum, so this always yields 2.
			int neighboursToSpawn = Random.Range(2, 3);
			for (int i = 0; i < neighboursToSpawn; i++) {

				int tries = 0;

                StarSystem checkMinProx = null;

				Vector2 coords = Vector2.zero;

				//sample position until satisfied
				do {
					float theta = 2.0f * Mathf.PI * Random.Range(0f, 1f);
					// The product of two values in 0 to 1 is itself in 0 to 1, so the else branch
					// supplies the radius.
					float r = Random.Range(0f, 1f) * Random.Range(0f, 1f);

					//split circe into two doughnut bands
					float radius;
					if (r > 1.0f) {
					    //generate value between 1 and dist + 1
					    radius = r - 2;
                    } else {
					    //generate value between 0 and 1
					    radius = r;
                    }


					// get our cartesian coordinates
					coords = new Vector2(radius * Mathf.Cos(theta) , radius * Mathf.Sin(theta));
					// After the random stretch the next line rescales the offset to length
					// systemsMinRange, so the candidate lands exactly 200 units from the source in
					// direction theta.
					coords *= Random.Range(systemsMinRange, systemsMaxRange);
					//clamp the cartesian coordinates to be within the minimum range, the amt of offset is equal to (minimumStarProximity / tetherMagnitude)
					coords *= systemsMinRange / coords.magnitude;

					//offset by the source's position
					coords.x = sourceStar.coords.x + coords.x;
					// Up to 10 positions are sampled; a candidate is accepted only when no
					// existing system lies closer than systemsMinRange.
					coords.y = sourceStar.coords.y + coords.y;

					tries += 1;


					checkMinProx = checkMinimumProximity(coords);
				} while (checkMinProx != null && tries < 10);

				// On success a new star linked to the source is created; after 10 failures the
				// source links to the last system found too close instead, unless that system is
				// the source itself.
				if (checkMinProx == null ) {
					StarSystem newStar = new StarSystem(this);
					newStar.setName(hubNames);
					newStar.setCoords(coords.x, coords.y);
					newStar.addLink(sourceStar);
				} else {
				    if (checkMinProx != sourceStar) {
					    sourceStar.addLink(checkMinProx);
					}
				}
			}
			// Recording the count marks the source as expanded so getNeighbourless moves on to
			// other systems.
			sourceStar.neighboursCreated = neighboursToSpawn;

			return neighboursToSpawn;
		}

		//should check for a system who has the minimum proximity of another system
		public StarSystem checkMinimumProximity(Vector2 coords)
		{
			foreach (StarSystem s in starSystems)
			{
				// Returns the first system in list order closer than systemsMinRange, not
				// necessarily the nearest.
				if (Vector2.Distance(coords, s.coords) < systemsMinRange)
				{
					return s;
				}
			}

			return null;
		}

		//gets the lowest star map coordinates e.g. if we need to reposition our star map, we need to reposition everything equally, we need to know how far off the map we are
	    public Vector2 getLowestStars() {
			Vector2 lowestStars = Vector2.zero;
			// Seeding from the first star keeps the minimum correct for negative coordinates; an
			// empty map returns zero.
			bool isFirstTime = true;
			foreach(StarSystem s in starSystems) {
				if (isFirstTime) {
				    lowestStars = s.coords;
				    isFirstTime = false;
				}

				if (s.coords.x < lowestStars.x) {
				    lowestStars.x = s.coords.x;
				}

				if (s.coords.y < lowestStars.y) {
				    lowestStars.y = s.coords.y;
				}
			}

			return lowestStars;
		}

		public Vector2 getHighestStars() {
			// Starts at zero, so on an axis where every star is negative this reports 0 rather
			// than the true maximum.
			Vector2 highestStars = Vector2.zero;
			foreach(StarSystem s in starSystems) {
				if (s.coords.x > highestStars.x) {
				    highestStars.x = s.coords.x;
				}

				if (s.coords.y > highestStars.y) {
				    highestStars.y = s.coords.y;
				}
			}

			return highestStars;
		}

		//returns the total bounding box size of the star map e.g. where displacement values are for equal spacing
		public Vector2 getStarmapBoundingBoxSize()
		{
			// Width and height spanned by the stars, e.g. stars from (100, 50) to (900, 650) give
			// (800, 600).
			return getHighestStars() - getLowestStars();
		}

		//gets the system furthest away
		public StarSystem getMostDistantSystemFrom(StarSystem startPoint)
		{
			//used for comparing to see if a new furthest away system has been found
			float tempDistanceCheck;
			// A strict comparison keeps the first system on ties, and the start point itself is a
			// candidate, so a single-system map returns the start point; an empty map returns
			// null.
			float furthestDistance = 0f;
			StarSystem furthestSystemFrom = null;
			foreach (StarSystem s in starSystems)
			{
				//assign tempDist to dist from the two two systems
				tempDistanceCheck = Vector2.Distance(startPoint.coords, s.coords);
				//if new furthest system is found..
				if (furthestSystemFrom == null || furthestDistance < tempDistanceCheck )
				{
					//assign new values
					furthestSystemFrom = s;
					furthestDistance = tempDistanceCheck;
				}
			}

			return furthestSystemFrom;
		}


		//make sure that all necessary star systems are within the displayable bounds. That is within the mapSize varable which is set to the size of the map panel field e.g. 600 by 600
		//adjust accordingly if they are not
		public void fixMargins () {
			//set the margin to a constant
			margin = new Vector2(400f, 400f);
			//get lowest and highest stars, should be opposite sides of the star map.y
			Vector2 lowestStars = getLowestStars();
			Vector2 highestStars = getHighestStars();
			//work out starmap size wit relation to displayable size
			mapSize = highestStars - lowestStars + margin * 2;
			//shift starmap position by amount to put displayable offset to zero
			Vector2 shiftAmount = new Vector2 (0f, 0f);
			// Both branches pairs reduce to a shift of margin minus lowest on each axis: a lowest
			// x of 150 shifts by +250 and a lowest x of 1000 shifts by -600, each landing the
			// leftmost star at 400.
			if (lowestStars.x < margin.x) {
			    shiftAmount.x = Mathf.Abs (margin.x - lowestStars.x);
			}

			if (lowestStars.y < margin.y) {
			    shiftAmount.y = Mathf.Abs (margin.y - lowestStars.y);
			}

			if (lowestStars.x > margin.x) {
			    shiftAmount.x = 0.0f - (lowestStars.x - margin.x);
			}

			if (lowestStars.y > margin.y) {
			    shiftAmount.y = 0.0f - (lowestStars.y - margin.y);
			}
			//shift the whole starmap relating by the vector--base system's coordinates
			shiftStars(shiftAmount);
		}

	    public void shiftStars(Vector2 shiftAmount) {
	        foreach (StarSystem s in starSystems) {
	            s.coords += shiftAmount;
	        }
	    }

	    public Path getPathTo(StarSystem start, StarSystem goal, Data.Faction forFaction) {
	        Path path = null;

	        // Path.createPath does the work for the given faction; this method only forwards its
	        // result.
	        path = Path.createPath(start, goal, forFaction);

	        return path;
	    }


	    public StarSystem getRandomSystemWithStation(List<Data.Faction> belongingToFaction = null, bool createIfNone = false) {
	        //get a list of static station ships
	        List<StarSystem> systemsWithStations = getSystemsWithStations(belongingToFaction);

	        // An empty result logs a warning and returns null instead of picking.
	        if (systemsWithStations.Count == 0) {
	            Debug.LogWarning("WARNING: No systems with stations for the specified faction were found");
	            return null;
	        }

	        return systemsWithStations[Random.Range(0, systemsWithStations.Count)];
	    }

	    public List<StarSystem> getSystemsWithStations(List<Data.Faction> belongingToFaction) {
	        // Searches active ship stock of the given factions across all systems, then keeps only
	        // station weight-class ships.
	        IList<ShipStock> stations = ShipStock.getStock(new ShipStockSearch(belongingToFaction, starSystems, StockItemStatus.Active));
	        List<StarSystem> systemsWithStations = new List<StarSystem>();

	        for (int i = 0; i < stations.Count; ++i) {
	            if (stations[i].getGameData<ShipData>().weightClass == WeightClass.Station) {
	                // Contains prevents a system with several stations from being listed more than
	                // once, so each system has equal odds in getRandomSystemWithStation.
	                if (!systemsWithStations.Contains(stations[i].getLocation())) {
	                    systemsWithStations.Add(stations[i].getLocation());
	                }
	            }
	        }

	        return systemsWithStations;
	    }
	}
}
