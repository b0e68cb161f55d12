/*
 * Keeps one faction's ships together at a star system and moves them along a path of star systems,
 * with its persisted settings held in a StarFleetData record. Each constructor runs
 * constructorCommon, which registers the fleet with its system through setLocation and stores the
 * faction. update runs every frame: it counts down the distance to the next node, fires arrive and
 * leave events, and waits at each intermediate node until unlockNextPathNode is set. add and
 * remove keep each ship's fleet back-reference in step with the ships list, and a fleet whose last
 * ship is removed disbands itself, leaving its system and firing a disbanded event.
 */
using System;
using JALNERO.Data;
using JALNERO.Core.Supervisor;
using System.Collections.Generic;
using UnityEngine;
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Events;

namespace JALNERO.Core.Starmap
{

    //USED TO HOLD A STOCK OF SHIPS AND AN ORDER FOR MOVING THEM AROUND. STARFLEETS MAY NEVER BE NULL! If the list empties, remove it

    public class StarFleet
    {
        public static string defaultNewFleetName = "New fleet";
        /// <summary>
        /// Backing record for name, refName, faction id, locations, path and AI flags; every setter
        /// writes straight into it, and getGameData serialises it.
        /// </summary>
        StarFleetData starFleetData;
        
        
        public Faction faction;
        public List<ShipStock> ships = new List<ShipStock>();

        public StarSystem location;
        /// <summary>
        /// Remaining distance to the current destination node; it counts down while positive, and
        /// zero means the fleet is standing at a node.
        /// </summary>
        public float distanceToNextNode;
        /// <summary>
        /// Units per second, so a 300-unit leg takes 2 seconds of frame time to cover.
        /// </summary>
        public float travelSpeed = 150f;

        
        /// <summary>
        /// While travelling, nodes[0] is the system the fleet is at or heading to, and later nodes
        /// follow in order; null means no journey.
        /// </summary>
        Path path;
        public StarSystem previousLocation;

        GameEvents events;
        /// <summary>
        /// Set from outside to let the fleet leave the node it waits at; startNextNode clears it
        /// again.
        /// </summary>
        public bool unlockNextPathNode;

        /// <summary>
        /// The fleet is registered at the location before getRefName, which gives it a new GUID
        /// reference name.
        /// </summary>
        public StarFleet(StarSystem location, Faction f)
        {
            starFleetData = new StarFleetData();
            starFleetData.name = defaultNewFleetName;
            constructorCommon(location, f);
            getRefName();

            Debug.Log("Created fleet: " + starFleetData.refName);
        }
        /// <summary>
        /// Uses the supplied reference name instead of generating one; setRefName assigns it only
        /// while no refName is set yet.
        /// </summary>
        public StarFleet(string withRefName, StarSystem location, Faction f)
        {
            starFleetData = new StarFleetData();
            starFleetData.name = defaultNewFleetName;
            constructorCommon(location, f);
            setRefName(withRefName);
        }
        public StarFleet(StarFleetData starFleetData, State state)
        {
            this.starFleetData = starFleetData;
            // Restored before constructorCommon because setLocation runs there with updateLast
            // false and so leaves previousLocation alone.
            this.previousLocation = state.starMap.findByRefName(starFleetData.previousLocation);


            Debug.Log("PREV:" + this.previousLocation + " -- " + starFleetData.previousLocation);
            constructorCommon(state.starMap.findByRefName(starFleetData.location), state.campaignPackage.factionData.getById(starFleetData.factionId));

            // Rebuilds the path by looking up each saved node refName on the star map. At load the
            // ships list is still empty, so setJourney here only stores the path.
            // distanceToNextNode is not read from the save and stays zero.
            if (starFleetData.pathData.pathNodeIdentifiers.Count > 0)
            {


                List<IPathNode> loaded = new List<IPathNode>();
                    for (int i=0;i< starFleetData.pathData.pathNodeIdentifiers.Count;i++)
                    {
                        loaded.Add(state.starMap.findByRefName(starFleetData.pathData.pathNodeIdentifiers[i]));
                    }

                Debug.Log("PREV:" + this.previousLocation + "");
                Debug.Log("CURR:" + this.location + "");
                setJourney(new Path(loaded, state.campaignPackage.factionData.getById(starFleetData.pathData.factionId)));
                
            }
            
        }

        public void CancelJourney()
        {
            path = null;
        }

        //Retreat explicitly given to player. Has no impact on AI's with player structure/colony protection.
        public bool isRetreating()
        {
            return starFleetData.retreating;
        }
        public void setRetreating(bool newValue)
        {
            starFleetData.retreating = newValue;
        }

        //Aggression bundles combat and guard effects into one assignment
        public bool isAggressive()
        {
            return starFleetData.ai_aggressive;
        }
        public void setAggressive(bool newValue)
        {
            starFleetData.ai_aggressive = newValue;
        }

        public bool isStationGuard()
        {
            return starFleetData.ai_stationGuard;
        }
        public void setStationGuard(bool newValue)
        {
            starFleetData.ai_stationGuard = newValue;
        }

        /// <summary>
        /// The events service is fetched only once. A null location skips registration, and f must
        /// be non-null because setFaction reads its factionId.
        /// </summary>
        void constructorCommon(StarSystem location, Faction f)
        {
            if (events == null)
            {
                events = Service<GameEvents>.GetInstance();
            }

            if (location != null)
            {
                setLocation(location, false);
            }
            setFaction(f);
        }

        /// <summary>
        /// Flags this fleet as the station fleet, hidden from fleet lists.
        /// </summary>
        public void setAsStationFleet()
        {
            starFleetData.name = "Station fleet";
            starFleetData.showInList = false;
            starFleetData.isStationFleet = true;
        }

        /// <summary>
        /// Ships are cleared first, then the fleet leaves its system's list; the disbanded event
        /// still receives the last location.
        /// </summary>
        public void disband()
        {

            ships.Clear();
            Debug.Log("Disbanding fleet " + getRefName() + " at " + location);
            if (location != null)
            {
                location.removeFleet(this);
            }
            Service<SupervisorService>.GetInstance().events.FireStarFleetDisbanded(this, location);
        }

        public StarFleetData getGameData()
        {
            //The following is necessary because path will sit on the main robject and get converted to list of ints,
            //but would ALSO sit in the StarFleet class's subclass, and be output as star system node objects in the output, hence making the object too big for the database, messing things up
            //So for the sake of safety with the database, do copying instead.

            if (path != null)
            {
                // Path nodes are stored as data from path.getData(); with no journey an empty
                // PathData replaces any earlier one.
                starFleetData.pathData = path.getData();
                
            }
            else
            {
                starFleetData.pathData = new PathData();
            }

            StarFleetData copyData = new StarFleetData();
            // Round-trips the record through its JSON form, so the caller gets a separate object
            // and changes to it do not reach this fleet.
            copyData.parse(starFleetData.getJSONObject()[0][0]);
            
            return copyData;

    
        }

        public Path getPath()
        {
            return path;
        }

        /// <summary>
        /// A station fleet takes the faction of its first ship, so it needs at least one ship.
        /// Otherwise the ships are grouped by faction.
        /// </summary>
        public void checkFactions()
        {
            if (isMainStationFleet())
            {
                setFaction(ships[0].getFaction());
                return;
            }

            Dictionary<Faction, List<ShipStock>> org = ShipStock.organiseByFaction(ships, true);
            // For example, a faction A fleet holding ships A, A and B gives two groups, and the B
            // ship moves into the location's B fleet. Moving ships out through add can empty this
            // fleet and disband it.
            if (org.Count != 1 || org.ContainsKey(getFaction()) == false)
            {
                foreach (KeyValuePair<Faction, List<ShipStock>> sorted in org)
                {
                    if (sorted.Key != getFaction())
                    {
                        location.getFleet(sorted.Key).add(sorted.Value);
                    }
                }
            }
        }

        /// <summary>
        /// For reading data from a save. Must be called before any ships are transferred to the fleet.
        /// </summary>
        /// <param name="newRefName"></param>
        public string setRefName(string newRefName)
        {
            if (starFleetData.refName == "")
            {
                starFleetData.refName = newRefName;
            }
            else
            {
                Debug.LogError("Attempt to set initial refName of fleet more than once: " + starFleetData.refName + " -> " + newRefName);
            }
            return starFleetData.refName;
        }

        /// <summary>
        /// Creates the GUID on first request, so any call, including a findByRefName search, can
        /// assign a reference name.
        /// </summary>
        public string getRefName()
        {
            if (starFleetData.refName == "")
            {
                starFleetData.refName = Guid.NewGuid().ToString();
            }
            return starFleetData.refName;
        }

        /// <summary>
        /// Built through the location constructor, so the copy gets its own refName and registers
        /// at the same system. No ships or AI flags are copied, and the Path object is shared, so
        /// node removal in either fleet affects both.
        /// </summary>
        public StarFleet copy(Faction newFaction = null)
        {
            
            StarFleet dup;
            if (newFaction != null)
            {
                dup = new StarFleet(this.location, newFaction);
            }
            else
            {
                dup = new StarFleet(this.location, this.getFaction());
            }
            dup.starFleetData.name = this.starFleetData.name;
            dup.distanceToNextNode = this.distanceToNextNode;

            dup.path = this.path;
            dup.previousLocation = this.previousLocation;

            return dup;
        }

        public void update()
        {
            // Distance falls only while positive, and a jump fires only when it drops strictly
            // below zero or the unlock flag is set. A fleet resting at zero therefore stays put
            // until it is unlocked.
            if (path != null)
            {
                if (distanceToNextNode > 0f)
                {
                    distanceToNextNode -= travelSpeed * Time.deltaTime;
                }

                if (distanceToNextNode < 0f || unlockNextPathNode == true)
                {
                    // With more than one node left, an unlocked fleet starts its next leg.
                    // Otherwise it has just reached an intermediate node: distance is clamped to
                    // zero, arrive fires and the fleet waits there.
                    if (path.nodes.Count > 1)
                    {
                        if (unlockNextPathNode == true)
                        {
                            startNextNode();
                            // setLocation inside startNextNode has already moved the old location
                            // into previousLocation, so the leave event gets the departure and
                            // destination systems.
                            events.FireStarmapLeave(this, previousLocation, location);
                            starFleetData.retreating = false;
                        }
                        else
                        {
                            distanceToNextNode = 0f;
                            events.FireStarmapArrive(this, previousLocation, location);
                            starFleetData.retreating = false;
                        }
                    }
                    else
                    {
                        // On the last node the journey ends, so later frames skip movement until
                        // setJourney is called again.
                        path = null;
                        distanceToNextNode = 0f;
                        events.FireStarmapArrive(this, previousLocation, location);
                        starFleetData.retreating = false;

                        
                    }
                }
            }
        }

        /// <summary>
        /// Every ship currently in the fleet is marked Hyperspace; ships added later get a status
        /// through add.
        /// </summary>
        public void setJourney(Path p)
        {
            path = p;
            for (int i = 0; i < ships.Count; i++)
            {
                ships[i].setStatus(StockItemStatus.Hyperspace);
            }
        }

        public bool isInTransit()
        {
            // A fleet waiting at an intermediate node has distance zero and so counts as not in
            // transit.
            if (path == null || distanceToNextNode == 0f)
            {
                return false;
            }
            return true;
        }

        void finishFirstNode()
        {
            path.nodes.RemoveAt(0);
            distanceToNextNode = 0f;
            
        }

        void startNextNode()
        {
            finishFirstNode();
            // The leg length is measured from the current location to the new first node before
            // setLocation changes the location; the other order would give zero.
            distanceToNextNode = Vector2.Distance(location.coords, ((StarSystem)path.nodes[0]).coords);
            setLocation((StarSystem)path.nodes[0]);

            unlockNextPathNode = false;
        }

        /// <summary>
        /// Statuses are distinct and in ship order, so the first entry is the status of ships[0].
        /// </summary>
        public List<StockItemStatus> getStatus()
        {
            List<StockItemStatus> statuses = new List<StockItemStatus>();
            for (int i = 0; i < ships.Count; i++)
            {
                if (statuses.Contains(ships[i].getStatus()) == false)
                {
                    statuses.Add(ships[i].getStatus());
                }
            }

            return statuses;
        }

        public void setStatus(StockItemStatus status)
        {
            for (int i = 0; i < ships.Count; i++)
            {
                ships[i].setStatus(status);
            }
        }

        /// <summary>
        /// Station fleets are left out when includeStationFleet is false, and fleets with a null
        /// faction are logged with their contents and left out.
        /// </summary>
        public static Dictionary<Faction, List<StarFleet>> sortByFaction(List<StarFleet> fleets, bool includeStationFleet = true)
        {
            Dictionary<Faction, List<StarFleet>> sortation = new Dictionary<Faction, List<StarFleet>>();
            for (int i = 0; i < fleets.Count; i++)
            {
                if (includeStationFleet == true || !fleets[i].isMainStationFleet())
                {
                    if (fleets[i].faction != null)
                    {
                        if (sortation.ContainsKey(fleets[i].faction) == false)
                        {
                            sortation.Add(fleets[i].faction, new List<StarFleet>());
                        }

                        sortation[fleets[i].faction].Add(fleets[i]);
                    }
                    else
                    {
                        Debug.Log("Null faction in fleet. Fleet contents: ");
                        for (int s=0;s< fleets[i].ships.Count;s++)
                        {
                            if (fleets[i].ships[s].getGameData<ShipData>() != null)
                            {
                                Debug.Log(s+": " +fleets[i].ships[s].getGameData<ShipData>().displayName);
                            } else
                            {
                                Debug.Log(s + ": Null shipdata");
                            }
                            
                        }
                    }
                }
            }

            return sortation;
        }

        public List<ShipStock> getByStatus(StockItemStatus status)
        {
            List<ShipStock> returns = new List<ShipStock>();
            for (int i = 0; i < ships.Count; i++)
            {
                if (ships[i].getStatus() == status)
                {
                    returns.Add(ships[i]);
                }
            }
            return returns;
        }

        /// <summary>
        /// Reassigning the same system only purges the ship cache. Otherwise the fleet moves from
        /// the old system's list to the new one, and both refNames are saved to the data.
        /// </summary>
        public void setLocation(StarSystem s, bool updateLast = true)
        {
            if (s != location)
            {
                if (location != null)
                {
                    location.removeFleet(this);
                }

                // Constructors pass false, so loading or first placement does not turn the fleet's
                // starting system into a previous location.
                if (updateLast == true)
                {
                    previousLocation = location;
                }

                location = s;
                if (location != null)
                {
                    starFleetData.location = location.refName;
                    if (previousLocation != null)
                    {
                        starFleetData.previousLocation = previousLocation.refName;
                    }
                    location.addFleet(this);
                }

                // Each ship then records where it came from.
                if (updateLast == true && previousLocation != null)
                {
                    for (int i = 0; i < ships.Count; i++)
                    {
                        ships[i].arrivedFrom = previousLocation;
                    }
                }
                
            }
            ShipStock.cache.purge();
        }

        public void add(List<ShipStock> newShips)
        {
            for (int i = 0; i < newShips.Count; i++)
            {
                add(newShips[i]);
            }
        }

        /// <summary>
        /// A ship already in the fleet is ignored, and a ship of a different faction is logged and
        /// not added.
        /// </summary>
        public void add(ShipStock newShip, bool matchStatus = true)
        {
            if (ships.Contains(newShip) == false)
            {
                if (newShip.getFaction() == faction)
                {
                    //Confirm removal from old fleet
                    StarFleet oldFleet = newShip.fleet;

                    // The ship is appended and its back-reference moved here before the old fleet
                    // removes it; the old fleet's remove then sees the reference no longer points
                    // at it and leaves it alone. That fleet may disband if it empties.
                    ships.Add(newShip);

                    newShip.fleet = this;

                    if (oldFleet != null)
                    {
                        oldFleet.remove(newShip);
                    }

                    // Docked, erased or destroyed ships keep their status, as do all ships when
                    // matchStatus is false or the game mode is OutOfGame.
                    if (newShip.getStatus() != StockItemStatus.Docked && newShip.getStatus() != StockItemStatus.Erased && newShip.getStatus() != StockItemStatus.Destroyed && matchStatus && Service<SupervisorService>.GetInstance().getGameMode() != SupervisorService.GameMode.OutOfGame)
                    {
                        List<StockItemStatus> statuses = getStatus();
                        // statuses[0] comes from ships[0], so a ship joining an empty fleet keeps
                        // its own status, and otherwise it copies the first existing ship.
                        if (statuses.Count > 0)
                        {
                            newShip.setStatus(statuses[0]);
                        }
                    }

                }
                else
                {
                    Debug.LogError("Faction of ship being added differs from Fleet faction: " + newShip.getPrefabName() + " " + newShip.getFaction().name + " vs " + getFaction().name);

                    for (int i = 0; i < ships.Count; i++)
                    {
                        Debug.Log("Ship in this fleet:" + ships[i].getGameData<ShipData>().displayName);
                    }

                    
                    
                }
            }
        }

        /// <summary>
        /// Collects up to count ships whose ShipData matches by reference, in list order; the
        /// fleet's own list is not changed. A count of zero returns an empty list.
        /// </summary>
        public List<ShipStock> getByType(int count, ShipData shipData)
        {
            List<ShipStock> returnShips = new List<ShipStock>();
            for (int ship = 0; ship < ships.Count; ship++)
            {
                if (ships[ship].getGameData<ShipData>() == shipData && count > 0)
                {
                    count -= 1;
                    returnShips.Add(ships[ship]);
                }
            }

            if (count > 0)
            {
                Debug.LogWarning("There were not enough ships of that type -- couldn't remove requested amount.");
            }

            return returnShips;
        }

        /// <summary>
        /// The back-reference is cleared only if it still points here, so a ship that add has
        /// already moved keeps its new fleet.
        /// </summary>
        public void remove(ShipStock newShip)
        {

            ships.Remove(newShip);

            if (newShip.fleet == this)
            {
                //Ship was either transferred already, or is being destroyed. Cleanup
                newShip.fleet = null;
            }

            // An emptied fleet always disbands.
            if (ships.Count == 0)
            {
                disband();
            }
        }

        public List<ShipStock> getList()
        {
            return new List<ShipStock>(ships);
        }

        public int shipCount()
        {
            return ships.Count;
        }

        /// <summary>
        /// Returns false if the fleet is still travelling or if any ships whatsoever are stations.
        /// </summary>
        /// <returns></returns>
        public bool canHyperspace()
        {
            // An empty fleet standing at a node can hyperspace.
            if (distanceToNextNode > 0f)
            {
                return false;
            }

            for (int ship = 0; ship < ships.Count; ship++)
            {
                if (ships[ship].getGameData<ShipData>().isStation == true)
                {
                    return false;
                }
            }

            return true;
        }

        public static StarFleet findByRefName(List<StarFleet> fleets, string refName)
        {
            for (int i = 0; i < fleets.Count; i++)
            {
                if (refName == fleets[i].getRefName())
                {
                    return fleets[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Keeps the live faction and the saved factionId in step.
        /// </summary>
        void setFaction(Faction f)
        {
            faction = f;
            starFleetData.factionId = f.factionId;
        }

        public void setShowInList(bool value)
        {
            starFleetData.showInList = value;
        }
        public bool getShowInList()
        {
            return starFleetData.showInList;
        }

        public bool isMainStationFleet()
        {
            return starFleetData.isStationFleet;
        }

        public Faction getFaction()
        {
            return faction;
        }

        //Name is the personalisation given by the player
        public string getName()
        {
            return starFleetData.name;
        }
        public void setName(string newName)
        {
            starFleetData.name = newName;
        }

        public bool hasDamagedShips()
        {
            for (int i = 0; i < ships.Count; i++)
            {
                if (ships[i].hasHullDamageOrIsMissingTurrets())
                {
                    return true;
                }
            }
            return false;
        }
    }
}
