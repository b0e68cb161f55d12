/*
 * Groups each faction's stations into power networks and decides which station modules stay
 * powered. UpdateCaches rebuilds all caches from the map: one NetworkItem per owned or allied
 * station, with power summed from its modules' powerNetwork values. It then flood-fills linked
 * station systems into separate Networks and measures each consumer's path distance to the nearest
 * supplier. UpdateNetwork rebuilds those caches and then works per network. It either powers every
 * consumer module when supply covers usage, or hands the supply out greedily, nearest consumers
 * first. GetLocationNetwork reads cachedNetworks, so one of those two calls must have run for the
 * faction first.
 */
using System.Collections.Generic;
using System.Linq;
using JALNERO.Core.GameState.Stock;
using JALNERO.Data;
using JALNERO.Core.GameState;
using UnityEngine;

namespace JALNERO.Core.Starmap
{
    public class NetworkManager
    {
        StarMap starmap;
        State state;

        /// <summary>
        /// Per faction, maps each station system to its NetworkItem. It holds every station,
        /// including those whose modules neither supply nor use power.
        /// </summary>
        Dictionary<Faction, Dictionary<StarSystem, NetworkItem>> cachedItemsByFaction = new Dictionary<Faction, Dictionary<StarSystem, NetworkItem>>();
        /// <summary>
        /// Stations with at least one module of positive powerNetwork. A station can be in this
        /// list and in cachedUsingPower at once.
        /// </summary>
        Dictionary<Faction, List<NetworkItem>> cachedSupplyingPower = new Dictionary<Faction, List<NetworkItem>>();
        Dictionary<Faction, List<NetworkItem>> cachedUsingPower= new Dictionary<Faction, List<NetworkItem>>();
        /// <summary>
        /// Replaced wholesale by each UpdateCaches, so Network objects and their powered-up and
        /// powered-down flags only describe the latest update.
        /// </summary>
        public Dictionary<Faction, List<Network>> cachedNetworks = new Dictionary<Faction, List<Network>>();

        public NetworkManager(StarMap starmap, State state)
        {
            this.starmap = starmap;
            this.state = state;
        }

        /// <summary>
        /// Linear search over the faction's networks. It returns the first one with a station at
        /// the location, or null. A faction missing from cachedNetworks makes the dictionary
        /// indexer throw.
        /// </summary>
        public Network GetLocationNetwork(Faction f, StarSystem location)
        {
            List<Network> networks = cachedNetworks[f];
            for (int i = 0; i < networks.Count; i++)
            {
                for (int j = 0; j < networks[i].allItems.Count; j++)
                {
                    if (networks[i].allItems[j].location == location)
                    {
                        return networks[i];
                    }
                }
            }

            return null;
        }

        public Dictionary<Faction, List<NetworkItem>> UpdateNetwork()
        {
            Debug.Log("Updating network cache...");
            UpdateCaches();
            
            Debug.Log("Updating network supply...");
            
            //Address shortages here, ideally we want to power systems with low distancefrompower first
            //To signify increasing strain on power ONLY, not on actually going closer to power. 
            Dictionary<Faction, List<NetworkItem>> updatedNetworkItemsByFaction = new Dictionary<Faction, List<NetworkItem>>();
            // The returned map has an entry for every faction, empty when nothing changed state. A
            // station can be listed more than once if several of its modules changed.
            for (int i = 0; i < state.factionStates.factionDataCollection.factions.Count; i++)
            {
                Faction f = state.factionStates.factionDataCollection.factions[i];
                updatedNetworkItemsByFaction.Add(f, new List<NetworkItem>());
                for (int j = 0; j < cachedNetworks[f].Count; j++)
                {
                    Network n = cachedNetworks[f][j];
                    int availablePower = n.GetTotalSupply();

                    // Only a shortfall needs rationing; when supply covers usage the else branch
                    // simply powers everything.
                    if (availablePower < n.GetTotalUsage())
                    {
                        // Ascending distance, so stations that supply themselves (distance 0) are
                        // served first and unreachable ones (9999) last. Ties keep network order.
                        List<NetworkItem> orderedConsumers = n.GetConsumersByDistanceFromPower();
                        for (int k = 0; k < orderedConsumers.Count; k++)
                        {
                            // Sorted by powerNetwork descending. Suppliers and zero-draw modules
                            // come first, then consumers from cheapest to dearest. Once one
                            // consumer in a station fails, the rest of that station cannot fit
                            // either.
                            List<ModuleStock> consumingModules = orderedConsumers[k].station.getAllAttached<ModuleStock>().Values.OrderByDescending(x=> GameDataGlobal.find<ModuleData>(x.getPrefabName()).ability.strategicEffect.powerNetwork).ToList();
                            for (int l = 0; l < consumingModules.Count; l++)
                            {
                                // Turns a draw of -3 into a cost of 3. Positive or zero values
                                // give cost 0.
                                int moduleCost = Mathf.Max(0, -GameDataGlobal.find<ModuleData>(consumingModules[l].getPrefabName()).ability.strategicEffect.powerNetwork);
                                // Supplier modules cost nothing here and do not take from the
                                // available power.
                                if(moduleCost == 0 || availablePower >= moduleCost)
                                {
                                    if (!consumingModules[l].isPowered && moduleCost > 0)
                                    {
                                        n.itemsWerePoweredUp = true;
                                        updatedNetworkItemsByFaction[f].Add(orderedConsumers[k]);
                                    }
                                    consumingModules[l].isPowered = true;
                                    availablePower -= moduleCost;
                                }
                                else
                                {
                                    if (consumingModules[l].isPowered)
                                    {
                                        n.itemsWerePoweredDown = true;
                                        updatedNetworkItemsByFaction[f].Add(orderedConsumers[k]);
                                    }
                                    consumingModules[l].isPowered = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Only stations with at least one consuming module are walked here. Any
                        // module on them that was off, including ones that draw nothing, counts as
                        // a power-up.
                        for (int k = 0; k < n.powerConsumers.Count; k++)
                        {
                            List<ModuleStock> consumingModules =  n.powerConsumers[k].station.getAllAttached<ModuleStock>().Values.ToList();
                            for (int l = 0; l < consumingModules.Count; l++)
                            {
                                if (!consumingModules[l].isPowered)
                                {
                                    n.itemsWerePoweredUp = true;
                                    updatedNetworkItemsByFaction[f].Add(n.powerConsumers[k]);
                                }
                                consumingModules[l].isPowered = true;
                            }
                        }
                    }
                }
            }
            return updatedNetworkItemsByFaction;
        }

        /// <summary>
        /// Depth-first flood fill from starSystem over links, staying inside searchWithin. The same
        /// foundSystems list is passed down the recursion, so the start and every reached system
        /// are recorded once and not revisited.
        /// </summary>
        List<StarSystem> getConnectedSystemsWithAlliedStations(StarSystem starSystem, List<StarSystem> searchWithin, List<StarSystem> foundSystems = null)
        {
            if (foundSystems == null)
            {
                foundSystems = new List<StarSystem> {starSystem};
            }
            else
            {
                foundSystems.Add(starSystem);
            }
            for (int i = 0; i < starSystem.links.Count; i++)
            {
                if (!foundSystems.Contains(starSystem.links[i]) && searchWithin.Contains(starSystem.links[i]))
                {
                    getConnectedSystemsWithAlliedStations(starSystem.links[i], searchWithin, foundSystems);
                }
            }

            return foundSystems;
        }

        /// <summary>
        /// Clears all four caches before rebuilding, so any lookup between the clear and the end of
        /// the rebuild sees partial data.
        /// </summary>
        public void UpdateCaches()
        {
            cachedSupplyingPower.Clear();
            cachedUsingPower.Clear();
            cachedNetworks.Clear();
            cachedItemsByFaction.Clear();
            
            for (int i = 0; i < state.factionStates.factionDataCollection.factions.Count; i++)
            {
                Faction currentFaction = state.factionStates.factionDataCollection.factions[i];
                cachedSupplyingPower.Add(currentFaction, new List<NetworkItem>());
                cachedUsingPower.Add(currentFaction, new List<NetworkItem>());
                cachedItemsByFaction.Add(currentFaction, new Dictionary<StarSystem, NetworkItem>());
                // Systems that are owned or allied and have a station for the faction. At most one
                // station per system enters the network.
                List<ShipStock> stations = starmap.starSystems.Where(x=>x.isOwnedOrAllied(currentFaction) && x.getStation(currentFaction, false) != null).Select(x=>x.getStation(currentFaction)).ToList();
                for (int j = 0; j < stations.Count; j++)
                {
                    // A module is a supplier when its powerNetwork is positive and a consumer when
                    // it is negative. Modules at zero are in neither list.
                    List<ModuleStock> suppliers = stations[j].getAllAttached<ModuleStock>().Values.Where(x=> GameDataGlobal.find<ModuleData>(x.getPrefabName()).ability.strategicEffect.powerNetwork > 0).ToList();
                    List<ModuleStock> consumers = stations[j].getAllAttached<ModuleStock>().Values.Where(x=> GameDataGlobal.find<ModuleData>(x.getPrefabName()).ability.strategicEffect.powerNetwork < 0).ToList();
                    NetworkItem ni = new NetworkItem();
                    ni.location = stations[j].getLocation();
                    ni.station = stations[j];
                    ni.powerSupplied = suppliers.Sum(x=>GameDataGlobal.find<ModuleData>(x.getPrefabName()).ability.strategicEffect.powerNetwork);
                    // For example, modules of +4, -2 and -3 give powerSupplied 4 and powerUsed 5,
                    // and the station joins both lists.
                    ni.powerUsed = Mathf.Abs(consumers.Sum(x=>GameDataGlobal.find<ModuleData>(x.getPrefabName()).ability.strategicEffect.powerNetwork));
                    if(suppliers.Count > 0){
                        cachedSupplyingPower[currentFaction].Add(ni);
                    }
                    if(consumers.Count > 0){
                        cachedUsingPower[currentFaction].Add(ni);
                    }
                    // Every station is added here, even one with only zero-draw modules, so it
                    // still joins a network and links suppliers to consumers.
                    cachedItemsByFaction[currentFaction].Add(ni.location, ni);
                }

                List<StarSystem> allNetworkableSystems = cachedItemsByFaction[currentFaction].Select(x=>x.Value.location).ToList();
                // The list is built just for this call because OrganiseIntoNetworks empties the
                // list it is given.
                List<List<StarSystem>> networkLocations = OrganiseIntoNetworks(allNetworkableSystems);
                
                Debug.Log($"Networks found for {currentFaction.name}: {networkLocations.Count.ToString()}");
                
                cachedNetworks.Add(currentFaction, NetworkLocationsToObjects(networkLocations, cachedItemsByFaction[currentFaction], cachedUsingPower[currentFaction], cachedSupplyingPower[currentFaction]));
                
                Debug.Log($"Networks created for {currentFaction.name}: {cachedNetworks[currentFaction].Count.ToString()}");

                for (int j = 0; j < cachedNetworks[currentFaction].Count; j++)
                {
                    Network currentNetwork = cachedNetworks[currentFaction][j];
                    Debug.Log($"Network found for {currentFaction.name} - Size: {currentNetwork.allItems.Count.ToString()}");

                    List<Path> pathToEachSupplier = new List<Path>();
                    for (int k = 0; k < currentNetwork.powerConsumers.Count; k++)
                    {
                        // A consumer with any supply of its own gets distance 0. Otherwise it gets
                        // the node count of the shortest route to any supplier.
                        if (currentNetwork.powerConsumers[k].powerSupplied == 0)
                        {
                            pathToEachSupplier.Clear();
                            for (int l = 0; l < currentNetwork.powerSuppliers.Count; l++)
                            {
                                // Routes run from the consumer to each supplier and are found with
                                // the faction's links by Path.createPath; suppliers it cannot
                                // reach yield null and are skipped.
                                Path p = Path.createPath(currentNetwork.powerConsumers[k].location, currentNetwork.powerSuppliers[l].location, currentFaction);
                                if (p != null)
                                {
                                    pathToEachSupplier.Add(p);
                                }
                            }

                            // Node count includes both ends, so a supplier one link away gives 2.
                            // With no reachable supplier the value is 9999, which sorts last in
                            // GetConsumersByDistanceFromPower.
                            currentNetwork.powerConsumers[k].distanceFromPower =
                                pathToEachSupplier.Count > 0
                                    ? Path.ShortestPath(pathToEachSupplier).nodes.Count
                                    : 9999;
                        }
                        else
                        {
                            currentNetwork.powerConsumers[k].distanceFromPower = 0;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Splits the systems into connected groups of linked station systems and empties the
        /// passed list while doing so. For example, A linked to B with C isolated gives [[A, B],
        /// [C]]. Each round floods from the first remaining system and removes everything it
        /// reached.
        /// </summary>
        public List<List<StarSystem>> OrganiseIntoNetworks(List<StarSystem> unNetworkedFactionSystems) {
            List<List<StarSystem>> networks = new List<List<StarSystem>>();
            while (unNetworkedFactionSystems.Count > 0)
            {
                List<StarSystem> islandNetworkSystems = getConnectedSystemsWithAlliedStations(unNetworkedFactionSystems[0], unNetworkedFactionSystems);
                for (int i = 0; i < islandNetworkSystems.Count; i++)
                {
                    if (unNetworkedFactionSystems.Contains(islandNetworkSystems[i]))
                    {
                        unNetworkedFactionSystems.Remove(islandNetworkSystems[i]);
                    }
                }
                networks.Add(islandNetworkSystems);
            }

            return networks;
        }
        
        /// <summary>
        /// Wraps each location group in a Network. Every system in the groups must have an entry in
        /// networkItemsBySystem, or the indexer throws. List membership is tested by reference, and
        /// one item can be added as both a consumer and a supplier.
        /// </summary>
        public List<Network> NetworkLocationsToObjects(List<List<StarSystem>> networkLocations, Dictionary<StarSystem, NetworkItem> networkItemsBySystem, List<NetworkItem> powerConsumers, List<NetworkItem> powerSuppliers)
        {
            List<Network> networkObjects = new List<Network>();
            for (int i = 0; i < networkLocations.Count; i++)
            {
                Network n = new Network();
                for (int j = 0; j < networkLocations[i].Count; j++)
                {
                    NetworkItem item = networkItemsBySystem[networkLocations[i][j]];
                    n.allItems.Add(item);
                    if (powerConsumers.Contains(item))
                    {
                        n.powerConsumers.Add(item);
                    }

                    if (powerSuppliers.Contains(item))
                    {
                        n.powerSuppliers.Add(item);
                    }
                }

                networkObjects.Add(n);
            }

            return networkObjects;
        }

        //Passable class - no need for a mechanism to find which System it was in etc
        public class Network
        {
            public List<NetworkItem> allItems = new List<NetworkItem>();
            public bool itemsWerePoweredDown;
            public bool itemsWerePoweredUp;
            public List<NetworkItem> powerConsumers = new List<NetworkItem>();
            public List<NetworkItem> powerSuppliers = new List<NetworkItem>();
            
            /// <summary>
            /// OrderBy is stable, so consumers at equal distance keep their order in
            /// powerConsumers.
            /// </summary>
            public List<NetworkItem> GetConsumersByDistanceFromPower()
            {
                return powerConsumers.OrderBy(x => x.distanceFromPower).ToList();
            }

            /// <summary>
            /// A station that both supplies and consumes adds its full supply to the shared pool,
            /// not only to itself.
            /// </summary>
            public int GetTotalSupply()
            {
                return powerSuppliers.Sum(x => x.powerSupplied);
            }
            
            public int GetTotalUsage()
            {
                return powerConsumers.Sum(x => x.powerUsed);
            }
        }

        /// <summary>
        /// Per-station summary. powerSupplied and powerUsed are both non-negative, and
        /// distanceFromPower is set by UpdateCaches only for consumers.
        /// </summary>
        public class NetworkItem
        {
            public ShipStock station;
            public StarSystem location;
            public int powerSupplied;
            public int powerUsed;
            public int distanceFromPower;
        }
    }
}
