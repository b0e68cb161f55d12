/*
 * Models one node of the campaign starmap: its links to other systems, the fleets parked at or
 * travelling into it, its mission and shipyard state, and per-faction exploration and sensor
 * flags. Both constructors go through commonInit, which registers the system with its StarMap,
 * creates the shipyard and builds the ShipStockSearch indexes that later queries such as
 * getFactionsActive, getAttackers and updateStationClaim read from. Ownership is worked out on
 * demand by getOwners from ships in fleets that have reached this node, and isContested,
 * processArrival, suitableForStationBuilding and canUseLinkFromHereTo all build on it. unpack must
 * run before createWormhole, because each wormhole is turned to face the hub object that unpack
 * creates. getData and the StarSystemData constructor convert to and from the saved form.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JALNERO;
using JALNERO.Core;
using JALNERO.Core.DFScript.Missions;
using JALNERO.Core.Campaign.Notifications;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.GameState.Stock.Interfaces;
using JALNERO.Core.GameState.Stock.Shipyards;
using JALNERO.Data;
using static JALNERO.Data.StarmapData;
using JALNERO.Utility;
using JALNERO.UI.CampaignManager;
using System.Linq;
namespace JALNERO.Core.Starmap{
    public class StarSystem : IPathNode {
        /// <summary>
        /// Stable identifier used for saved links, wormhole stock ids and getIdentifier; the random
        /// constructor fills it with a new GUID.
        /// </summary>
        public string refName = "";
        public string name;
        /// <summary>
        /// Position on the starmap; link distances, scan coverage and wormhole placement are all
        /// computed from these values.
        /// </summary>
        public Vector2 coords;
        public List<StarSystem> links = new List<StarSystem>();
        /// <summary>
        /// Local scale applied to every wormhole instance that createWormhole spawns.
        /// </summary>
        public Vector3 wormholeScale = new Vector3(4, 4, 4);
        public StarMap starMap;
        public SpaceData spaceData;
        public Texture2D img;
        public bool isVisibleOnStarmap = true;
        public bool isUsable = true;
        public static float jumpMaxOffset = 1000f;
        /// <summary>
        /// Multiplier from starmap units to scene units when wormholes are placed; it is saved and
        /// restored with the system.
        /// </summary>
        public float mapSize = 25f;
        public float size;
        public int stationCount;
        /// <summary>
        /// Shared by every system; 0 means it has not been computed yet (see getMaxScanRange).
        /// </summary>
        public static float maxScanRange = 0f;
        public bool usedAsHub;
        public bool canBuildStationHere = true;
        public int neighboursCreated;
        public GameObject localWormhole;
        public OperationsControl localWormholeOps;
        public GameObject hub;
		/// <summary>
		/// Prebuilt searches over ship stock at this location, replaced by createIndexes whenever
		/// the name changes.
		/// </summary>
		public ShipStockSearch activePlayerShips;
		public ShipStockSearch activeEnemyShips;
		public ShipStockSearch hyperspacePlayerShips;
		public ShipStockSearch hyperspaceEnemyShips;
		public ShipStockSearch activeShips;
		public ShipStockSearch hyperspaceShips;
		public ShipStockSearch fittablePlayerShips;
		public ShipStockSearch anyShips;
        public IShipyard shipyard;
        /// <summary>
        /// A faction with no key here reads as false in isExplored and hasSensorCoverage.
        /// </summary>
        public Dictionary<Faction, bool> exploredByFaction;
        public Dictionary<Faction, bool> hasSensorCoverageByFaction;
        /// <summary>
        /// Every fleet registered here, both parked and still travelling in (distanceToNextNode
        /// &gt; 0); most queries below filter this list.
        /// </summary>
        public List<StarFleet> fleets;
        public VictoryConditionInfo.VictoryCondition victoryCondition;
        public List<ShipPresetData> populateItems = new List<ShipPresetData>();
        public List<LocationEffect> locationEffects = new List<LocationEffect>();
        public MissionData missionData;
        public Mission mission;
        /// <summary>
        /// Kill-all mission that getPlayableMission creates when the system is contested and no
        /// active mission exists.
        /// </summary>
        public Mission contestedMission;
        /// <summary>
        /// Generator state restored from a save; it is kept only when the saved data was marked
        /// initialised.
        /// </summary>
        public StarSystemData.ShipGeneratorData loadedShipGeneratorData;
        public ShipGenerator shipGenerator;
        public bool shipsCanSpawnHere;
        public int populateItemsOwnerId;
        int _networkPowerReceived;
        List<Faction> suitableForStationBuildingOwners;
        /// <summary>
        /// Filled by systemsInRange the first time it is called.
        /// </summary>
        Dictionary<StarSystem, float> _cachedSystemsInRange = null;
        /// <summary>
        /// Scratch list reused by getOwners to hold the parked ships it filters.
        /// </summary>
        List<ShipStock> getOwnersShips;
        /// <summary>
        /// Creates a randomly generated system. The integer Random.Range excludes its upper bound,
        /// so the SpaceData index stays within 0..Count-1, and SpaceData.list must not be empty.
        /// The size is drawn between 0.25 and 0.45, and the name is X- followed by a number from 0
        /// to 999999.
        /// </summary>
        public StarSystem(StarMap nStarMap) {
            commonInit(nStarMap);
            List<SpaceData> possData = SpaceData.list.Values.ToList();
            this.spaceData = possData[UnityEngine.Random.Range(0, SpaceData.list.Count)];
            this.size = UnityEngine.Random.Range(0.25f, 0.45f);
            setName("X-" + UnityEngine.Random.Range(0, 1000000).ToString());
            this.refName = Guid.NewGuid().ToString();
        }
        /// <summary>
        /// Rebuilds a system from saved StarSystemData. commonInit runs first because it registers
        /// the system and creates the shipyard that the last step configures.
        /// </summary>
        public StarSystem(StarMap nStarMap, StarSystemData starSystemData) {
            commonInit(nStarMap);
            setCoords(starSystemData.x, starSystemData.y);
            setName(starSystemData.displayName);
            refName = starSystemData.refName;
            isUsable = starSystemData.isUsable;
            isVisibleOnStarmap = starSystemData.isVisibleOnStarmap;
            mapSize = starSystemData.mapSize;
            // getData writes generator data only when a shipGenerator exists, so an uninitialised
            // block here means no generator was saved.
            if(starSystemData.shipGeneratorData.initialised) {
                loadedShipGeneratorData = starSystemData.shipGeneratorData;
            }
            shipsCanSpawnHere = starSystemData.shipsCanSpawnHere;
            canBuildStationHere = starSystemData.canBuildStationHere;
            // An empty name means no space setting was saved, so spaceData keeps its default of
            // null.
            if (starSystemData.spaceData != "") {
                spaceData = GameDataGlobal.find<SpaceData>(starSystemData.spaceData);
            }
            populateItems = starSystemData.populateItems;
            populateItemsOwnerId = starSystemData.populateItemsOwnerId;
            locationEffects = new List<LocationEffect>();
            // Effects are saved by prefabName (see getData) and are resolved back through
            // LocationEffect.list here.
            for (int i = 0; i < starSystemData.locationEffects.Count; i++) {
                locationEffects.Add(LocationEffect.list[starSystemData.locationEffects[i]]);
            }
            shipyard.configureFromState(starSystemData.shipyardStateData);
        }
		/// <summary>
		/// Shared setup for both constructors. Because the system is added to starMap.starSystems
		/// here, setLinks, systemsInRange and other map-wide scans can see it as soon as it is
		/// constructed. The indexes are built last because they read starMap.state.
		/// </summary>
		void commonInit(StarMap nStarMap) {
			exploredByFaction = new Dictionary<Faction, bool>();
			hasSensorCoverageByFaction = new Dictionary<Faction, bool>();
			fleets = new List<StarFleet>();
			starMap = nStarMap;
			starMap.starSystems.Add(this);
            shipyard = new LocationShipyard(this, starMap.state);
            createIndexes();
        }
		/// <summary>
		/// Changing the name rebuilds every ShipStockSearch through createIndexes.
		/// </summary>
		public void setName(string newName) {
			name = newName;
            createIndexes();
        }
        /// <summary>
        /// Draws the name from a NameGenerator and then rebuilds the indexes, as the other overload
        /// does.
        /// </summary>
        public void setName(NameGenerator hubNames) {
			name = hubNames.generate();
            createIndexes();
        }
        /// <summary>
        /// Replaces all eight searches with fresh ones. Each search gets its faction, location and
        /// status filters and is then finalised with make(). activeShips, hyperspaceShips and
        /// anyShips set no faction filter, while the enemy searches use the enemies of the local
        /// player faction.
        /// </summary>
        public void createIndexes() {
			activePlayerShips = new ShipStockSearch();
			activePlayerShips.setFaction(starMap.state.factionStates.localPlayerFaction);
			activePlayerShips.setLocation(this);
			activePlayerShips.setStatus(StockItemStatus.Active);
			activePlayerShips.make();
			activeEnemyShips = new ShipStockSearch();
			activeEnemyShips.setFaction(starMap.state.factionStates.factionDataCollection.getEnemies(starMap.state.factionStates.localPlayerFaction));
			activeEnemyShips.setLocation(this);
			activeEnemyShips.setStatus(StockItemStatus.Active);
			activeEnemyShips.make();
			hyperspacePlayerShips = new ShipStockSearch();
			hyperspacePlayerShips.setFaction(starMap.state.factionStates.localPlayerFaction);
			hyperspacePlayerShips.setLocation(this);
			hyperspacePlayerShips.setStatus(StockItemStatus.Hyperspace);
			hyperspacePlayerShips.make();
			hyperspaceEnemyShips = new ShipStockSearch();
			hyperspaceEnemyShips.setFaction(starMap.state.factionStates.factionDataCollection.getEnemies(starMap.state.factionStates.localPlayerFaction));
			hyperspaceEnemyShips.setLocation(this);
			hyperspaceEnemyShips.setStatus(new List<StockItemStatus> {
				StockItemStatus.Hyperspace
			});
			hyperspaceEnemyShips.make();
			activeShips = new ShipStockSearch();
			activeShips.setLocation(this);
			activeShips.setStatus(StockItemStatus.Active);
			activeShips.make();
			hyperspaceShips = new ShipStockSearch();
			hyperspaceShips.setLocation(this);
			hyperspaceShips.setStatus(StockItemStatus.Hyperspace);
			hyperspaceShips.make();
			// fittablePlayerShips and anyShips accept ships that are either in hyperspace or
			// active.
			fittablePlayerShips = new ShipStockSearch();
			fittablePlayerShips.setFaction(starMap.state.factionStates.localPlayerFaction);
			fittablePlayerShips.setLocation(this);
			fittablePlayerShips.setStatus(new List<StockItemStatus> {
				StockItemStatus.Hyperspace,
				StockItemStatus.Active
			});
			fittablePlayerShips.make();
			anyShips = new ShipStockSearch();
			anyShips.setLocation(this);
			anyShips.setStatus(new List<StockItemStatus> {
				StockItemStatus.Hyperspace,
				StockItemStatus.Active
			});
			anyShips.make();
        }
		/// <summary>
		/// Returns the first parked ship whose ShipData marks it as a station: for faction f, or
		/// for any faction when f is null. Only ships in fleets that have arrived
		/// (distanceToNextNode &lt;= 0) are looked at.
		/// </summary>
		public ShipStock getStation(Faction f = null, bool allowAllies = false) {
			List<ShipStock> stations = getNonTravellingShips(f);
			for (int i = 0; i < stations.Count; i++) {
				if (stations[i].getFaction() == f || f == null) {
					if (stations[i].getGameData<ShipData>().isStation) {
								return stations[i];
					}
				}
			}
			// The ally fallback runs only with allowAllies and a non-null f. It returns the first
			// station, in parked-ship order, owned by any ally of f.
			if (allowAllies) {
				if (f != null) {
					stations = getNonTravellingShips(null);
					List<Faction> allies = starMap.state.factionStates.factionDataCollection.getAllies(f);
					for (int i = 0; i < stations.Count; i++) {
						if (allies.Contains(stations[i].getFaction())) {
							if (stations[i].getGameData<ShipData>().isStation) {
										return stations[i];
							}
						}
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Works like getStation but tests ShipData.hasFitting instead of isStation, and has no
		/// ally fallback.
		/// </summary>
		public ShipStock getOutfittingStation(Faction f = null) {
			List<ShipStock> stations = getNonTravellingShips(f);
			for (int i = 0; i < stations.Count; i++) {
				if (stations[i].getFaction() == f || f == null) {
					if (stations[i].getGameData<ShipData>().hasFitting) {
								return stations[i];
					}
				}
			}
			return null;
		}
		public void setCoords(float x, float y) {
			coords.x = x;
			coords.y = y;
		}
		/// <summary>
		/// Replaces links with every system within range map units. The coords inequality excludes
		/// this system and any system sharing its exact position. Only this side's list changes,
		/// unlike addLink.
		/// </summary>
		public void setLinks(StarMap starMap, int range) {
			links = new List<StarSystem>();
			foreach (StarSystem potentialLink in starMap.starSystems) {
				bool closeEnough = (Vector2.Distance(potentialLink.coords, coords) <= range);
				bool notSame = (potentialLink.coords != coords);
				if (closeEnough && notSame) {
					links.Add(potentialLink);
				}
			}
		}
		/// <summary>
		/// Keeps links symmetric by updating both sides, and the Contains checks stop duplicate
		/// entries when the same pair is linked twice.
		/// </summary>
		public void addLink(StarSystem otherSystem) {
			if (!links.Contains(otherSystem)) {
				links.Add(otherSystem);
			}
			if (!otherSystem.links.Contains(this)) {
				otherSystem.links.Add(this);
			}
		}
		/// <summary>
		/// Symmetric inverse of addLink; removing a link that is absent does nothing.
		/// </summary>
		public void removeLink(StarSystem otherSystem) {
			if (links.Contains(otherSystem)) {
				links.Remove(otherSystem);
			}
			if (otherSystem.links.Contains(this)) {
				otherSystem.links.Remove(this);
			}
		}
		public void setRandomShips () {

		}
		/// <summary>
		/// Creates the hub GameObject and then one wormhole per link, each named after its
		/// destination and returned in link order. The hub must exist before createWormhole runs,
		/// because each wormhole is turned to face it.
		/// </summary>
		public List<GameObject> unpack () {
			hub = new GameObject();
			hub.name = "Hub: " + name;
			List<GameObject> wormholes = new List<GameObject>();
			for (int i = 0; i < links.Count; i++) {
				GameObject wormhole = createWormhole(links[i]);
				wormhole.name = links[i].name;
				wormholes.Add(wormhole);
			}
			return wormholes;
		}
		/// <summary>
		/// Returns the scene distance from the hub to the nearest wormhole, or -1 when there are no
		/// links; -1 also marks "nothing found yet" inside the loop.
		/// </summary>
		public float smallestWormholeDistance () {
			float distance = -1;
			for (int i = 0; i < links.Count; i++) {
				float thisDistance = getWormholeCoords(links[i]).magnitude;
				if (distance == -1 || thisDistance < distance) {
					distance = thisDistance;
				}
			}
			return distance;
		}
		/// <summary>
		/// Wormhole position relative to the hub: the starmap offset to the destination, scaled by
		/// this system's mapSize and laid on the XZ plane. Example: coords (1,2), destination (3,1)
		/// and mapSize 25 give an offset of (2,-1) and a position of (50, 0, -25).
		/// </summary>
		public Vector3 getWormholeCoords(StarSystem destination) {
			Vector2 dist = (destination.coords - coords);
			Vector3 wormholeCoords = new Vector3(dist.x * this.mapSize, 0, dist.y * this.mapSize);
			return wormholeCoords;
		}
		/// <summary>
		/// Spawns a wormhole owned by the world faction, with the stock id
		/// refName-&gt;destination.refName. The position is set before the wormhole is added to the
		/// scene. The instance is then turned toward the hub, and that rotation is written back so
		/// the stock and the scene object agree.
		/// </summary>
		public GameObject createWormhole(StarSystem destination) {
			Vector3 wormholeCoords = getWormholeCoords(destination);
			ShipStock wormhole = new ShipStock("Prefabs/Units/Wormhole", starMap.state.factionStates.worldFaction, this, starMap.state, refName + "->" + destination.refName);
			wormhole.setPosition(wormholeCoords, Quaternion.identity);
			GameObject instance = wormhole.addToScene(SceneAddMethod.AtPosition);
			instance.transform.LookAt(hub.transform.position);
			wormhole.setPosition(wormholeCoords, instance.transform.rotation);
			instance.transform.localScale = wormholeScale;
			// Traffic is wired only in play mode with a running match. The destination records
			// this instance as its localWormhole and records its OperationsControl as
			// localWormholeOps.
			if (Application.isPlaying && Service<SupervisorService>.GetInstance().match != null) {
				OperationsControl wormholeOps = wormhole.ops;
				wormholeOps.jumpsTo = destination;
				destination.localWormhole = instance;
				destination.localWormholeOps = wormholeOps;
				wormholeOps.wormholeTraffic.init();
			}
			return instance;
		}
		/// <summary>
		/// True when the local player has a non-retreating fleet here and at least one
		/// non-retreating fleet here belongs to a faction it is hostile to; retreating fleets are
		/// ignored on both sides.
		/// </summary>
		public bool isContested() {
			List<Faction> factions = getFactionsAny(false);
			if (factions.Contains(starMap.state.factionStates.localPlayerFaction)) {
				for (int i = 0; i < factions.Count; i++) {
					if (starMap.state.factionStates.localPlayerFaction.hasEnemy(factions[i].factionId)) {
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Only the first station found for any faction is checked, because getStation is called
		/// without a faction.
		/// </summary>
		public bool hasLowPower() {
			ShipStock station = getStation();
			return  (station != null && !station.hasEnoughPower());
		}
		/// <summary>
		/// Any parked ship with ownership priority counts as a station here, whatever its faction.
		/// </summary>
		public bool hasStation() {
			List<ShipStock> stock = getNonTravellingShips(null);
			for (int i = 0; i < stock.Count; i++) {
				if (stock[i].getGameData<ShipData>().hasOwnershipPriority && stock[i].fleet.distanceToNextNode == 0) {
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Returns true when there are no owners, since no owner can be an enemy.
		/// </summary>
		public bool isFriendlyOrNeutral (Faction forFaction) {
			List<Faction> factions = getOwners();
			for (int i = 0; i < factions.Count; i++) {
				if (forFaction.hasEnemy(factions[i].factionId)) {
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// True if forFaction is itself an owner or any owner lists it as an ally.
		/// </summary>
		public bool isOwnedOrAllied (Faction forFaction) {
			List<Faction> factions = getOwners();
			if (factions.Contains(forFaction)) {
				return true;
			}
			for (int i = 0; i < factions.Count; i++) {
				if (factions[i].hasAlly(forFaction.factionId)) {
					return true;
				}
			}
			return false;
		}

        /// <summary>
        /// Works out owners from parked ships in fleets that are not retreating, keeping the
        /// distinct factions whose countForControl is set. Ships with ownership priority decide
        /// first: if any qualify, only their factions count. Example: a priority ship of faction B
        /// and an ordinary ship of faction A give just [B]; without B's ship the result is [A].
        /// </summary>
        public List<Faction> getOwners() {
            getOwnersShips = getNonTravellingShips(null);
            List<Faction> factions = getOwnersShips.Where( ship => {
                    if (((ship.fleet != null && !ship.fleet.isRetreating()) || ship.fleet == null))
                    {
                        return (ship.getGameData<ShipData>().hasOwnershipPriority && ship.fleet.distanceToNextNode == 0 && ship.getFaction().countForControl);
                    }
                    return false;
                }).Select(ship => { return ship.getFaction(); }).Distinct().ToList();
            // Fallback when no priority ship qualifies: every qualifying parked ship's faction
            // counts.
            if (factions.Count == 0) {
                factions = getOwnersShips.Where( ship => {
                    if (((ship.fleet != null && !ship.fleet.isRetreating()) || ship.fleet == null))
                    {
                        return ( ship.fleet.distanceToNextNode == 0 && ship.getFaction().countForControl);
                    }
                    return false;
                }).Select(ship => { return ship.getFaction(); }).Distinct().ToList();
            }
            return factions.ToList();
		}
		/// <summary>
		/// Returns the first link, in link order, that f owns, or null if there is none.
		/// </summary>
		public StarSystem getLinkWithOwner (Faction f) {
			for (int i = 0; i < links.Count; i++) {
				List<Faction> factions = links[i].getOwners();
				if (factions.Contains(f)) {
					return links[i];
				}
			}
			return null;
		}
		/// <summary>
		/// Factions with at least one Active ship here, read from the activeShips index.
		/// </summary>
		public List<Faction> getFactionsActive() {
            return StockItem.getFactions(ShipStock.getStock(activeShips).Cast<StockItem>().ToList());
		}
		/// <summary>
		/// Reads factions from fleets, so fleets still travelling in are included.
		/// </summary>
		public List<Faction> getFactionsAny(bool includeRetreating = true) {
			if (includeRetreating) {
                return fleets.Select(x => { return x.getFaction(); }).Distinct().ToList();
			} else {
                return fleets.Where(x => { return !x.isRetreating(); }).Select(x => { return x.getFaction(); }).Distinct().ToList();
			}
		}
		/// <summary>
		/// Collects factions with ships in hyperspace here that any current owner is hostile to;
		/// with no owners the result is empty.
		/// </summary>
		public List<Faction> getAttackers() {
			IList<ShipStock> hyperSpaceShips = ShipStock.getStock(hyperspaceShips);
			List<Faction> attackers = new List<Faction>();
			List<Faction> attackingFactions = StockItem.getFactions(hyperSpaceShips.Cast<StockItem>().ToList());
			List<Faction> owners = getOwners();
			for (int a = 0; a < attackingFactions.Count; a++) {
				for (int o = 0; o < owners.Count; o++) {
					if (owners[o].hasEnemy(attackingFactions[a].factionId)) {
						attackers.Add(attackingFactions[a]);
					}
				}
			}
			return attackers;
		}
		/// <summary>
		/// Sorts ships here, in hyperspace or active, into "friendly" (the local player's ships)
		/// and "enemy" (ships of factions hostile to the local player). Enemies are gathered only
		/// while looping over a local player ship, so with no local player ship both lists are
		/// empty. Contains prevents duplicate enemy entries.
		/// </summary>
		public Dictionary<string, List<ShipStock>> getFriendlyAndEnemyShips() {
			IList<ShipStock> hereShips = ShipStock.getStock(anyShips);
			Dictionary<string, List<ShipStock>> shipDict = new Dictionary<string, List<ShipStock>>();
			shipDict.Add("friendly", new List<ShipStock>());
			shipDict.Add("enemy", new List<ShipStock>());
			for (int h = 0; h < hereShips.Count; h++) {
				if (hereShips[h].getFaction() == starMap.state.factionStates.localPlayerFaction) {
					for (int e = 0; e < hereShips.Count; e++) {
						if (hereShips[h].getFaction().hasEnemy(hereShips[e].getFaction().factionId) && !shipDict["enemy"].Contains(hereShips[e])) {
							shipDict["enemy"].Add(hereShips[e]);
						}
					}
					shipDict["friendly"].Add(hereShips[h]);
				}
			}
			return shipDict;
		}
		/// <summary>
		/// Picks one notification for a fleet arriving here. If the system is contested, the type
		/// is Attack when the local player arrives, otherwise Defend sent to the local player. If
		/// it is uncontested, the type is MissionArrival when a mission exists and the local player
		/// arrives. Any other arrival first hands stations to the arriving faction through
		/// updateStationClaim and then raises UncontestedArrival.
		/// </summary>
		public void processArrival (StarFleet fleet, bool notify = true) {
			NotificationController.NotificationType notificationType = NotificationController.NotificationType.None;
			Faction notificationFaction = fleet.faction;
			if (isContested()) {
				if (fleet.faction == starMap.state.factionStates.localPlayerFaction) {
					notificationType = NotificationController.NotificationType.Attack;
				} else {
					notificationType = NotificationController.NotificationType.Defend;
					notificationFaction = starMap.state.factionStates.localPlayerFaction;
				}
			} else if (mission != null && fleet.faction == starMap.state.factionStates.localPlayerFaction) {
				notificationType = NotificationController.NotificationType.MissionArrival;
			} else {
				updateStationClaim(fleet.faction, notify);
				notificationType = NotificationController.NotificationType.UncontestedArrival;
			}
			if (notificationType != NotificationController.NotificationType.None) {
				new Notification(notificationFaction, fleet.location, notificationType, starMap.state);
			}
		}
		/// <summary>
		/// Reassigns each active ship with ownership priority. Given arrivedFaction, those ships
		/// switch to it; given null, they switch to the first entry of getOwners when there is one.
		/// A StationJoin notice goes to the local player when a switch happens and notify is set.
		/// In the arrivedFaction case the notice also requires the local player to be the faction
		/// arriving.
		/// </summary>
		public void updateStationClaim(Faction arrivedFaction = null, bool notify = true) {
			IList<ShipStock> sStock = ShipStock.getStock(activeShips);
			for (int i = 0; i < sStock.Count; i++) {
				if (sStock[i].getGameData<ShipData>().hasOwnershipPriority) {
					if (arrivedFaction != null) {
						if (sStock[i].getFaction() != arrivedFaction) {
							sStock[i].setFaction(arrivedFaction);
							if (arrivedFaction == starMap.state.factionStates.localPlayerFaction & notify) {
								new Notification(Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction, this, NotificationController.NotificationType.StationJoin, starMap.state);
							}
						}
					} else {
						List<Faction> owners = getOwners();
						if (owners.Count > 0) {
							if (owners[0] != sStock[i].getFaction()) {
								sStock[i].setFaction(owners[0]);
								if (notify) {
									new Notification(Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction, this, NotificationController.NotificationType.StationJoin, starMap.state);
								}
							}
						}
					}
					// Fires for every priority ship checked, whether or not its faction changed.
					Service<SupervisorService>.GetInstance().events.FireStarmapHubChange(this);
				}
			}
		}
		/// <summary>
		/// Always returns a new list, so callers can change it without touching fleets. When
		/// includeHidden is false, only fleets whose getShowInList is true are kept.
		/// </summary>
		public List<StarFleet> getFleets(Faction f = null, bool includeHidden = true, bool includeAggressive = true) {
			if (includeHidden && f == null) {
				return new List<StarFleet>(fleets);
			}
			List<StarFleet> theseFleets = new List<StarFleet>();
			for (int i = 0; i < fleets.Count; i++) {
				if (fleets[i].getShowInList() || includeHidden) {
					if (fleets[i].faction == f || f == null) {
						if (includeAggressive || !fleets[i].isAggressive()) {
							theseFleets.Add(fleets[i]);
						}
					}
				}
			}
			return new List<StarFleet>(theseFleets);
		}
		/// <summary>
		/// Narrows getFleets down to the fleets that report isAggressive.
		/// </summary>
		public List<StarFleet> getAggressiveFleets(Faction f = null, bool includeHidden = true) {
			List<StarFleet> fleets = getFleets(f, includeHidden);
			List<StarFleet> theseFleets = new List<StarFleet>();
			for (int i = 0; i < fleets.Count; i++) {
				if (fleets[i].isAggressive()) {
					theseFleets.Add(fleets[i]);
				}
			}
			return theseFleets;
		}
		/// <summary>
		/// Returns the first fleet flagged as a main station fleet, of any faction. Only when none
		/// exists is a new one created for the given faction.
		/// </summary>
		public StarFleet getMainStationFleet(Faction createForFactionIfNotExist) {
			for (int i = 0; i < fleets.Count; i++) {
				if (fleets[i].isMainStationFleet()) {
					return fleets[i];
				}
			}
			return createMainStationFleet(createForFactionIfNotExist);
		}
		public StarFleet createMainStationFleet(Faction forFaction) {
			StarFleet fleet = new StarFleet(this, forFaction);
			fleet.setAsStationFleet();
			return fleet;
		}
		/// <summary>
		/// Groups fleets by each status they report, so a fleet reporting several statuses appears
		/// under several keys. A key is created for every status seen even when f filters that
		/// fleet out, so a list can be empty.
		/// </summary>
		public Dictionary<StockItemStatus, List<StarFleet>> getFleetStatusByLocation(Faction f) {
			Dictionary<StockItemStatus, List<StarFleet>> fleetsByStatus = new Dictionary<StockItemStatus, List<StarFleet>>();
			for (int l = 0; l < fleets.Count; l++) {
				List<StockItemStatus> fleetStatus = fleets[l].getStatus();
				for (int s = 0; s < fleetStatus.Count; s++) {
					if (!fleetsByStatus.ContainsKey(fleetStatus[s])) {
						fleetsByStatus.Add(fleetStatus[s], new List<StarFleet>());
					}
					if (f == null || fleets[l].faction == f) {
						fleetsByStatus[fleetStatus[s]].Add(fleets[l]);
					}
				}
			}
			return fleetsByStatus;
		}
		/// <summary>
		/// For each status, keeps the first fleet and after that only fleets still travelling
		/// (distanceToNextNode &gt; 0). Example: parked P1 and P2 and travelling T, in that order,
		/// give [P1, T]; the order T, P1, P2 gives [T]. When includeStations is false, main station
		/// fleets are skipped.
		/// </summary>
		public Dictionary<StockItemStatus, List<StarFleet>> getSingleStatusByLocation(Faction f, bool includeStations = true) {
			Dictionary<StockItemStatus, List<StarFleet>> fleetsByStatus = getFleetStatusByLocation(f);
			Dictionary<StockItemStatus, List<StarFleet>> singleStatusByFaction = new Dictionary<StockItemStatus, List<StarFleet>>();
			foreach (KeyValuePair<StockItemStatus, List<StarFleet>> measure in fleetsByStatus) {
				for (int i = 0; i < measure.Value.Count; i++) {
					if (includeStations || !includeStations && !measure.Value[i].isMainStationFleet()) {
						if (!singleStatusByFaction.ContainsKey(measure.Key)) {
							singleStatusByFaction.Add(measure.Key, new List<StarFleet>());
						}
						if (singleStatusByFaction[measure.Key].Count == 0 || measure.Value[i].distanceToNextNode > 0) {
							singleStatusByFaction[measure.Key].Add(measure.Value[i]);
						}
					}
				}
			}
			return singleStatusByFaction;
		}
		/// <summary>
		/// Ships of every fleet selected by getAllFleets, whether travelling or parked.
		/// </summary>
		public List<ShipStock> getAllShips(Faction f, bool include = true) {
            return getAllFleets(f, include).SelectMany(x => { return x.ships; }).ToList();
		}
		/// <summary>
		/// Ships in parked fleets whose own status is Hyperspace; the next method does the same for
		/// Active.
		/// </summary>
		public List<ShipStock> getAllArrivedShipsInHyperspace(Faction f) {
            return getNonTravellingFleets(f).SelectMany(x => { return x.ships; }).Where(x => { return x.getStatus() == StockItemStatus.Hyperspace; }).ToList();
		}
		public List<ShipStock> getAllActiveShips(Faction f) {
            return getNonTravellingFleets(f).SelectMany(x => { return x.ships; }).Where(x => { return x.getStatus() == StockItemStatus.Active; }).ToList();
		}
		public List<ShipStock> getNonTravellingShips(Faction f) {
            return getNonTravellingFleets(f).SelectMany(x => { return x.ships; }).ToList();
		}
		/// <summary>
		/// A fleet counts as arrived when distanceToNextNode &lt;= 0.
		/// </summary>
		public int getNonTravellingFleetsCount(Faction f, bool includeStations = true) {
			if (f != null) {
                return fleets.Where(x => { return x.getFaction() == f && x.distanceToNextNode <= 0 && (includeStations || !x.isMainStationFleet()); }).Count();
			} else {
                return fleets.Where(x => { return x.distanceToNextNode <= 0; }).Count();
			}
		}
		public List<StarFleet> getNonTravellingFleets(Faction f) {
			if (f != null) {
                return fleets.Where(x => { return x.getFaction() == f && x.distanceToNextNode <= 0; }).ToList();
			} else {
                return fleets.Where(x => { return x.distanceToNextNode <= 0; }).ToList();
			}
		}
		/// <summary>
		/// When include is false, selects travelling fleets that are not of faction f. With f null,
		/// both modes return every travelling fleet.
		/// </summary>
		public List<StarFleet> getTravellingFleets(Faction f, bool include = true) {
			if (include) {
                return fleets.Where(x => { return (x.getFaction() == f || f == null) && x.distanceToNextNode > 0; }).ToList();
			} else {
                return fleets.Where(x => { return (x.getFaction() != f || f == null) && x.distanceToNextNode > 0; }).ToList();
			}
		}
		/// <summary>
		/// Same selection as getTravellingFleets, but without the travelling condition.
		/// </summary>
		public List<StarFleet> getAllFleets(Faction f, bool include = true) {
			if (include) {
                return fleets.Where(x => { return x.getFaction() == f || f == null; }).ToList();
			} else {
                return fleets.Where(x => { return x.getFaction() != f || f == null; }).ToList();
			}
		}
        public void removeFleet(StarFleet fleet) {
			fleets.Remove(fleet);
        }
        public void addFleet(StarFleet fleet) {
			fleets.Add(fleet);
        }
		public int NetworkPowerReceived() {
			return _networkPowerReceived;
		}
		/// <summary>
		/// A move from this system to target is allowed when no faction is given or there is no
		/// playable mission here. Otherwise forFaction may only go back toward systems its fleets
		/// arrived from. target must also be usable. Calling getPlayableMission can create the
		/// contested kill-all mission as a side effect.
		/// </summary>
		public bool canUseLinkFromHereTo (StarSystem target, Faction forFaction) {
			return ((forFaction == null || getPlayableMission() == null) || fleetsArrivedFrom(forFaction).Contains(target)) && target.isUsable;
		}
		/// <summary>
		/// Distinct previousLocation values of f's fleets here; getFleets is called with
		/// includeHidden false, so only listed fleets count.
		/// </summary>
		public List<StarSystem> fleetsArrivedFrom (Faction f) {
			List<StarFleet> fleets = getFleets(f, false); 
			List<StarSystem> systems = new List<StarSystem>();
			for (int i = 0; i < fleets.Count; i++) {
				if (!systems.Contains(fleets[i].previousLocation)) {
					systems.Add(fleets[i].previousLocation);
				}
			}
			return systems;
		}
		/// <summary>
		/// Writes the system in the form the StarSystemData constructor reads back. Links are
		/// stored by refName, and space data and effects by prefabName. An absent mission or space
		/// setting is stored as an empty string.
		/// </summary>
		public StarSystemData getData() {
			StarSystemData data = new StarSystemData();
			data.displayName = name;
			data.refName = refName;
			data.x = coords.x;
			data.y = coords.y;
			data.isStartLocation = (this == starMap.startingSystem);
			data.links = new List<string>();
			for (int i = 0; i < links.Count; i++) {
				data.links.Add(links[i].refName);
			}
			if (spaceData != null) {
				data.spaceData = spaceData.prefabName;
			} else {
				data.spaceData = "";
			}
			if (missionData != null) {
				data.missionData = missionData.refName;
			} else {
				data.missionData = "";
			}
			if (shipGenerator != null) {
				data.shipGeneratorData = shipGenerator.getData();
			}
			data.isUsable = isUsable;
			data.isVisibleOnStarmap = isVisibleOnStarmap;
			data.shipsCanSpawnHere = shipsCanSpawnHere;
			data.canBuildStationHere = canBuildStationHere;
			data.mapSize = mapSize;
			// Ships are written in creationIndex order, and jump gates are left out.
			List<ShipStock> ships = getAllShips(null).OrderBy(x => x.creationIndex).ToList();
			for (int i = 0; i < ships.Count; i++) {
				if (!ships[i].getGameData<ShipData>().isJumpGate) {
					data.ships.Add(ships[i].getData());
				}
			}
			data.populateItemsOwnerId = populateItemsOwnerId;
			data.populateItems = populateItems;
			data.locationEffects = new List<string>();
			for (int i = 0; i < locationEffects.Count; i++) {
				data.locationEffects.Add(locationEffects[i].prefabName);
			}
			data.shipyardStateData = shipyard.getData();
			return data;
		}
		/// <summary>
		/// When the system is uncontested, or the assigned mission is active, returns mission
		/// (possibly null) and drops any contested mission. Otherwise builds a kill-all mission
		/// from the campaign package once and reuses it until it is cleared.
		/// </summary>
		public Mission getPlayableMission() {
			if (!isContested() || mission != null && mission.active) {
				contestedMission = null;
				return mission;
			}
			if (contestedMission == null) {
				contestedMission = new Mission(CampaignPackage.getKillAllMission(starMap.state.campaignPackage), this, starMap.state);
			}
			return contestedMission;
		}
		/// <summary>
		/// Sums getOre over the world-faction stock that a fresh search at this location finds; the
		/// search's status is set to null.
		/// </summary>
		public float getUnminedValue() {
			ShipStockSearch worldStockSearch = new ShipStockSearch();
			worldStockSearch.setFaction(starMap.state.factionStates.worldFaction);
			worldStockSearch.setLocation(this);
			worldStockSearch.setStatus(null);
			worldStockSearch.make();
			IList<ShipStock> unminedStock = ShipStock.getStock(worldStockSearch);
			float value = 0.0f;
			for (int i = 0; i < unminedStock.Count; i++) {
				value += unminedStock[i].getOre();
			}
			return value;
		}
		/// <summary>
		/// Checks run in this order: building is allowed here, no station exists yet, there is
		/// exactly one owner and it is f, there is no mission unless allowMissionOverride is set,
		/// and the shipyard has no pending build order.
		/// </summary>
		public bool suitableForStationBuilding (Faction f, bool allowMissionOverride = false) {
			if (!canBuildStationHere) {
				return false;
			}
			if (hasStation()) {
				return false;
			}
			suitableForStationBuildingOwners = getOwners();
			if (suitableForStationBuildingOwners.Count != 1) {
				return false;
			}
			if (suitableForStationBuildingOwners[0] != f) {
				return false;
			}
			if (mission != null && !allowMissionOverride) {
				return false;
			}
			if (shipyard.getBuildOrder() != null) {
				return false;
			}
			return true;
		}
		/// <summary>
		/// Credits f with the ore total rounded up (for example, 12.2 becomes 13), then sets the
		/// ore to zero on each world-faction stock item here.
		/// </summary>
		public void takeUnminedValue (Faction f) {
			starMap.state.factionStates.addToFunds(f.factionId, Mathf.CeilToInt(getUnminedValue()));
			ShipStockSearch worldStockSearch = new ShipStockSearch();
			worldStockSearch.setFaction(starMap.state.factionStates.worldFaction);
			worldStockSearch.setLocation(this);
			worldStockSearch.setStatus(null);
			worldStockSearch.make();
			IList<ShipStock> unminedStock = ShipStock.getStock(worldStockSearch);
			for (int i = 0; i < unminedStock.Count; i++) {
				unminedStock[i].setOre(0);
			}
		}
		/// <summary>
		/// Decides whether f can see this system. Hidden systems lose coverage and systems where f
		/// has a fleet gain it, and neither case is reported as a change. Otherwise, any system
		/// within the largest possible scan range whose own sensor range for f reaches this far
		/// grants coverage. Gaining coverage also marks the system explored, and true is returned
		/// only when the stored value flips in this last branch.
		/// </summary>
		public bool updateSensorCoverage (Faction f) {
			bool changed = false;
			if (!isVisibleOnStarmap) {
				setSensorCoverage(f, false);
			} else if (StarFleet.sortByFaction(fleets).ContainsKey(f)) {
				setSensorCoverage(f, true);
			} else {
				float maxRange = getMaxScanRange();
				Dictionary<StarSystem, float> inRange = systemsInRange(maxRange);
				bool foundSensorCoverage = false;
				foreach (KeyValuePair<StarSystem, float> kvp in inRange) {
					float distance = kvp.Value;
					// Example: a system 3 units away covers this one if f's ships there have a
					// scan range of 3 or more.
					if (kvp.Key.getSensorRange(f) >= distance) {
						foundSensorCoverage = true;
					}
				}
				if (hasSensorCoverage(f) != foundSensorCoverage) {
					setSensorCoverage(f, foundSensorCoverage);
					if (foundSensorCoverage) {
						if (!isExplored(f)) {
							setExplored(f, true);
						}
					}
					changed = true;
				}
			}
			return changed;
		}
		/// <summary>
		/// Largest scan range among f's ships here, taken from hull data or from any powered
		/// module; 0 when f has no ships here.
		/// </summary>
		public float getSensorRange (Faction f) {
			float maxRange = 0;
			List<ShipStock> ships = getAllShips(f);
			for (int i = 0; i < ships.Count; i++) {
				if (ships[i].getGameData<ShipData>().starmapScanRange > maxRange) {
					maxRange = ships[i].getGameData<ShipData>().starmapScanRange;
				}
				foreach (KeyValuePair<int, ModuleStock> module in ships[i].getAllAttached<ModuleStock>()) {
					if (module.Value.isPowered && module.Value.getGameData<ModuleData>().ability.strategicEffect.starmapScanRange > maxRange) {
						maxRange = module.Value.getGameData<ModuleData>().ability.strategicEffect.starmapScanRange;
					}
				}
			}
			return maxRange;
		}
		/// <summary>
		/// Collects neighbours by hop count: key 1 holds the direct links, key 2 their links, and
		/// so on up to maxDepthCount. Only the system just come from is skipped. So in a triangle
		/// A-B-C started at A, depth 2 lists C and B, and depth 3 can list A again.
		/// </summary>
		public Dictionary<int, List<StarSystem>> recursiveLinkFind (int maxDepthCount, Dictionary<int, List<StarSystem>> foundSystems = null, StarSystem fromSystem = null, int depthCount = 1) {
			if (foundSystems == null) {
				foundSystems = new Dictionary<int, List<StarSystem>>();
			}
			if (!foundSystems.ContainsKey(depthCount)) {
				foundSystems.Add(depthCount, new List<StarSystem>());
			}
			for (int l = 0; l < links.Count; l++) {
				if (links[l] != fromSystem) {
					if (!foundSystems[depthCount].Contains(links[l])) {
						foundSystems[depthCount].Add(links[l]);
					}
				}
			}
			// Recursion stops once the next depth would pass maxDepthCount; a maxDepthCount of 1
			// returns the direct links only.
			if (depthCount + 1 <= maxDepthCount) {
				for (int l = 0; l < links.Count; l++) {
					if (links[l] != fromSystem) {
						links[l].recursiveLinkFind(maxDepthCount, foundSystems, this, depthCount + 1);
					}
				}
			}
			return foundSystems;
		}
		/// <summary>
		/// Maps each other system within range to its straight-line starmap distance.
		/// </summary>
		public Dictionary<StarSystem, float> systemsInRange (float range) {
			if (_cachedSystemsInRange == null) {
				_cachedSystemsInRange = new Dictionary<StarSystem, float>();
				{
					float distance;
					for (int i = 0; i < starMap.starSystems.Count; i++) {
						distance = Vector2.Distance(coords, starMap.starSystems[i].coords);
						if (starMap.starSystems[i] != this) {
							if (distance <= range) {
								_cachedSystemsInRange.Add(starMap.starSystems[i], distance);
							}
						}
					}
				}
			}
			return _cachedSystemsInRange;
		}
		/// <summary>
		/// Largest starmapScanRange over every ModuleData and ShipData entry, which is the furthest
		/// any system could be seen from. It is stored in the static field shared by all systems
		/// and is computed only while that field is 0.
		/// </summary>
		public float getMaxScanRange() {
			if (maxScanRange == 0) {
				foreach (KeyValuePair<string, ModuleData> measure in ModuleData.list) {
					if (measure.Value.ability.strategicEffect.starmapScanRange > maxScanRange) {
						maxScanRange = measure.Value.ability.strategicEffect.starmapScanRange;
					}
				}
				foreach (KeyValuePair<string, ShipData> measure in ShipData.list) {
					if (measure.Value.starmapScanRange > maxScanRange) {
						maxScanRange = measure.Value.starmapScanRange;
					}
				}
			}
			return maxScanRange;
		}
		/// <summary>
		/// Builds edges for pathfinding, with the starmap distance as the cost. The check runs on
		/// the neighbour with this system as the target. So the usability test applies to this
		/// system, and the mission restriction applies to the neighbour.
		/// </summary>
		public Dictionary<IPathNode, float> getLinkedNodesAndCosts (Faction forFaction = null) {
			Dictionary<IPathNode, float> linkedNodes = new Dictionary<IPathNode, float>();
			for (int l = 0; l < links.Count; l++) {
				if (links[l].canUseLinkFromHereTo(this, forFaction)) {
					linkedNodes.Add(links[l], Vector2.Distance(coords, links[l].coords));
				}
			}
			if (linkedNodes.Count == 0 && Application.isEditor) {
				Debug.LogWarning("Linked nodes not found");
			}
			return linkedNodes;
		}
		/// <summary>
		/// Finds a listed, non-station fleet of faction f; when a status is given, the fleet must
		/// report exactly that one status. If none matches, a new StarFleet for f at this system is
		/// constructed and returned.
		/// </summary>
		public StarFleet getFleet(Faction f, StockItemStatus status = StockItemStatus.Null) {
			List<StarFleet> theseFleets = getFleets(null, false);
			if (status == StockItemStatus.Null) {
				for (int i = 0; i < theseFleets.Count; i++) {
					if (theseFleets[i].faction == f) {
						if (!theseFleets[i].isMainStationFleet()) {
							return theseFleets[i];
						}
					}
				}
			} else {
				for (int i = 0; i < theseFleets.Count; i++) {
					List<StockItemStatus> fleetStatus = theseFleets[i].getStatus();
					if (fleetStatus.Count == 1 && fleetStatus.Contains(status)) {
						if (theseFleets[i].faction == f) {
							if (!theseFleets[i].isMainStationFleet()) {
								return theseFleets[i];
							}
						}
					}
				}
			}
			return new StarFleet(this, f);
		}
		public void rerollVictoryCondition (bool safe = false) {
			victoryCondition = VictoryConditionInfo.getRandomVictoryCondition(safe);
		}
		public void chooseMission (bool isMainMission) {
			missionData = null;
		}
		/// <summary>
		/// Assigning a mission also creates a ShipGenerator when its data asks for active ship
		/// generation; otherwise any existing generator is left as it is.
		/// </summary>
		public void setMission(Mission mission) {
			this.mission = mission;
			if (missionData != mission.missionData) {
				missionData = mission.missionData;
			}
			if (mission.missionData.generateShipsActive) {
				shipGenerator = new ShipGenerator(mission.missionData, this);
			}
		}
		/// <summary>
		/// Same as the overload above, but builds the Mission from its data first.
		/// </summary>
		public void setMission(MissionData missionData) {
			this.mission = new Mission(missionData, this, starMap.state);
			if (this.missionData != missionData) {
				this.missionData = missionData;
			}
			if (mission.missionData.generateShipsActive) {
				shipGenerator = new ShipGenerator(mission.missionData, this);
			}
		}
		/// <summary>
		/// Missions are matched by missionData, so any Mission built from the same data clears the
		/// slot. Clearing the main mission also drops its data and generator.
		/// </summary>
		public void clearMission (Mission missionToClear) {
			if (mission != null && missionToClear.missionData == mission.missionData) {
				mission = null;
				missionData = null;
				shipGenerator = null;
			}
			if (contestedMission != null && missionToClear.missionData == contestedMission.missionData) {
				contestedMission = null;
			}
		}
		public void SetAccessible (bool usable) {
			isUsable = usable;
		}
		public void SetVisible (bool visible) {
			isVisibleOnStarmap = visible;
		}
		public void setExplored (Faction f, bool newExplored) {
			if (!exploredByFaction.ContainsKey(f)) {
				exploredByFaction.Add(f, newExplored);
			} else {
				exploredByFaction[f] = newExplored;
			}
		}
		public bool isExplored (Faction f) {
			if (!exploredByFaction.ContainsKey(f)) {
				return false;
			}
			return exploredByFaction[f];
		}
		/// <summary>
		/// A system hidden on the starmap stays hidden even with the mapReveal cheat; otherwise the
		/// cheat or exploration reveals it.
		/// </summary>
		public bool isVisible (Faction f) {
			if (!isVisibleOnStarmap) {
				return false;
			}
			if (Core.Common.Cheats.mapReveal) {
				return true;
			}
			if (isExplored(f)) {
				return true;
			}
			return false;
		}
		public void setSensorCoverage (Faction f, bool sensorCoverage) {
			if (!hasSensorCoverageByFaction.ContainsKey(f)) {
				hasSensorCoverageByFaction.Add(f, sensorCoverage);
			} else {
				hasSensorCoverageByFaction[f] = sensorCoverage;
			}
		}
		/// <summary>
		/// Unlike isVisible, this checks the mapReveal cheat before anything else, so it holds even
		/// for hidden systems.
		/// </summary>
		public bool hasSensorCoverage (Faction f) {
			if (Core.Common.Cheats.mapReveal) {
				return true;
			}
			if (!hasSensorCoverageByFaction.ContainsKey(f)) {
				return false;
			}
			return hasSensorCoverageByFaction[f];
		}
		public override string ToString() {
			return name + " (" + coords.x + " , " + coords.y + ")";
		}
		/// <summary>
		/// Loops over a copy because removeLink changes links during the loop.
		/// </summary>
		public void destroy() {
			List<StarSystem> myLinks = new List<StarSystem>(links);
			for (int i = 0; i < myLinks.Count; i++) {
				removeLink(myLinks[i]);
			}
		}
		public string getIdentifier () {
			return refName;
		}
		/// <summary>
		/// Returns 0 when there are no links.
		/// </summary>
		public float getBiggestDistanceToNeighbour () {
			float distance = 0;
			float newDistance = 0;
			for (int i = 0; i < links.Count; i++) {
				newDistance = Vector2.Distance(coords, links[i].coords);
				if (newDistance > distance) {
					distance = newDistance;
				}
			}
			return distance;
		}
        /// <summary>
        /// Takes value units of ore from minable world-faction ships here that still hold ore. The
        /// ships are sorted by their current ore minus their ShipData ore, lowest first. Example:
        /// value 50 with ships holding 30 and 40 empties the first ship (value 20) and leaves 20 on
        /// the second. Any value left after the last ship is dropped.
        /// </summary>
        public void ExtractResources(int value) {
            List<ShipStock> minedShips = getAllActiveShips(starMap.state.factionStates.worldFaction).Where(x => x.getGameData<JALNERO.Data.ShipData>().canBeMined && x.getOre() > 0).OrderBy(x => x.getOre() - x.getGameData<JALNERO.Data.ShipData>().ore ).ToList();
            for (int m = 0; m < minedShips.Count; m++) {
                if (value > 0) {
                    if (minedShips[m].getOre() < value) {
                        value -= Mathf.RoundToInt(minedShips[m].getOre());
                        minedShips[m].setOre(0);
                    } else {
                        minedShips[m].setOre(minedShips[m].getOre() - value);
                        value = 0;
                    }
                }
            }
        }
	}
}
