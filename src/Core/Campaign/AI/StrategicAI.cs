/*
 * Runs one AI faction's strategic turn as a Unity coroutine. solve() first picks a priority by
 * comparing incomes, then runs these steps in order: fleet-task creation, station construction,
 * module and ship construction (skipped while a station is being saved for), fleet movement,
 * threat-based fleet spawning and task cleanup. The constructor sorts the faction's preferred
 * ships and every station module into resource, power and combat lists for the build steps to draw
 * from. fleetTasks and stationBuildRequests carry over between turns. Long loops yield a frame
 * once they pass maxFrameWait seconds.
 */
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.GameState.Stock.Interfaces;
using JALNERO.Core.Starmap;
using static JALNERO.Core.Starmap.NetworkManager;
using JALNERO.Data;
using JALNERO.Database.Localization;
using JALNERO.Database.Stock.Manager;
using JALNERO.Utility;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;



namespace JALNERO.Core.Campaign.AI
{
    public class StrategicAI
    {
        /// <summary>
        /// Transaction helper bound to the shared state. Module purchases in
        /// TryToBuildModuleOnStation go through it so the AI cost multiplier is applied there.
        /// </summary>
        Transactions transactions;
        /// <summary>
        /// Set at the start of every solve() and passed down to each build step. It is Resources
        /// when we trail enemy income and hold under 10000 funds, otherwise MilitaryBuild.
        /// </summary>
        StrategicAIManager.Priority priority;
        //Values we may want to make settable in the faction data
        float maxFrameWait = 0.014f;
        /// <summary>
        /// Maps the turn number to a base movement chance. It rises linearly from 0 at turn 0 to
        /// enemyMoveModifier at turn 200. With a modifier of 1, turn 50 evaluates to 0.25. Each
        /// movement roll multiplies this by the faction's AI movement chance.
        /// </summary>
        public AnimationCurve moveLikelihood;
        /// <summary>
        /// Ten percent margin on fleet value comparisons. With ourValue 1000 the limit is 1100:
        /// findLowerValueEnemy accepts an enemy system worth up to 1100, and isJourneySafe rejects
        /// any path node holding 1100 or more.
        /// </summary>
        float disparityThreshold = 0.1f;
        float miningShipRequiredProportion = 0.1f;
        int minimumFleetSizeBeforeBuildingMiningShip = 5000;
        /// <summary>
        /// Income ratio we aim to hold over the combined enemy income. solve() multiplies our
        /// income by it before comparing; for example, 100 income is treated as 120 against the
        /// enemy total.
        /// </summary>
        float targetResourceProductionVsEnemies = 1.2f;
        float resourceThresholdForShipbuilding = 10000f;

        //Values decided in init that we don't want to keep recreating every solve cycle
        List<ShipData> resourcingUnits = new List<ShipData>();
        List<ShipData> resourcingStations = new List<ShipData>();
        List<ModuleData> resourcingModules = new List<ModuleData>();
        /// <summary>
        /// Preferred stations carrying a Technology port. They are picked when a neighbouring
        /// network lacks power, and the full list becomes the build items of every fleet task
        /// CreateFleetTasks adds.
        /// </summary>
        List<ShipData> powerStations = new List<ShipData>();
        List<ShipData> powerUnits = new List<ShipData>();
        List<ModuleData> powerModules = new List<ModuleData>();
        /// <summary>
        /// Preferred stations that have a Shipyard slot. These are the fallback station choice when
        /// neither a task, a power need nor the Resources priority selects something else.
        /// </summary>
        List<ShipData> combatStations = new List<ShipData>();
        List<ShipData> combatUnits = new List<ShipData>();
        /// <summary>
        /// Station modules with build data that provide neither resource extraction or bonus nor
        /// power. The constructor's else-if chain keeps each module in at most one of the three
        /// module lists.
        /// </summary>
        List<ModuleData> combatModules = new List<ModuleData>();
        /// <summary>
        /// Faction this AI plays for. Several methods also take a Faction parameter named f, which
        /// hides this field inside them.
        /// </summary>
        Faction f;
        State state;

        //Lists to be updated each solve cycle
        List<StarFleet> stationBuildRequests = new List<StarFleet>();
        /// <summary>
        /// Persistent build jobs at the edges of underpowered networks. CreateFleetTasks adds them,
        /// solveShipMovement assigns idle fleets to them, solveStationConstruction reads them to
        /// force and choose a station build, and FleetTaskCleanup drops completed ones.
        /// </summary>
        List<FleetTask> fleetTasks = new List<FleetTask>();

        /// <summary>
        /// Static, so one table is shared by all AI instances. getTranslatedText creates it lazily
        /// once localization has finished initializing.
        /// </summary>
        static UnityEngine.Localization.LocalizedStringTable strategicStrings;

        /// <summary>
        /// Sorts each preferred ship into role lists using independent ifs, so one ship can land in
        /// several lists. For example, a station with an Industrial non-shipyard slot and a
        /// Shipyard slot goes into both resourcingStations and combatStations. All station modules
        /// are then classified through an else-if chain.
        /// </summary>
        public StrategicAI(Faction f, State state)
        {
            this.f = f;
            this.state = state;
            transactions = new Transactions(state);

            // Two keys give a linear ramp. The value at turn 200 is enemyMoveModifier, and the
            // value at turn 0 is 0 whatever the modifier is.
            moveLikelihood = new AnimationCurve(new Keyframe(0, 0 * state.gameOptions.enemyMoveModifier), new Keyframe(200, 1f * state.gameOptions.enemyMoveModifier));
            foreach (ShipDataReference ps in f.preferredShipsAndStations)
            {
                // Looked up by prefab name. The checks below read d directly, so each preferred
                // entry is expected to resolve to existing ship data.
                ShipData d = JALNERO.Data.GameDataGlobal.find<ShipData>(ps.shipDataPrefabName);

                // A ship counts as resourcing if it extracts resources, can mine, or has an
                // Industrial slot that is not also a Shipyard slot. The exclusion keeps pure
                // shipyard slots tagged Industrial from qualifying.
                if (d.strategicEffect.resourceExtract > 0 || d.canMine || d.slots.Count(x => x.portModuleType.Contains(PortModuleTypes.Industrial) && !x.portModuleType.Contains(PortModuleTypes.Shipyard)) > 0)
                {
                    if (d.isStation)
                    {
                        resourcingStations.Add(d);
                    }
                    else
                    {
                        resourcingUnits.Add(d);
                    }
                }
                // Any Technology slot is what marks a power provider, whether station or mobile
                // unit.
                if (d.slots.Count(x => x.portModuleType.Contains(PortModuleTypes.Technology)) > 0)
                {
                    if (d.isStation)
                    {
                        powerStations.Add(d);
                    }
                    else
                    {
                        powerUnits.Add(d);
                    }
                }
                // Combat units are non-station ships with at least one Turret slot. Ships whose
                // default loadout can repair are left out, so support repair ships never enter the
                // military build list.
                if (d.slots.Count(x => x.subsystemType == SubsystemTypes.Turret) > 0 && !d.isStation && !d.defaultLoadout.canRepair())
                {
                    combatUnits.Add(d);
                }
                if (d.isStation)
                {
                    // Only stations with a Shipyard slot count as combat stations, since later
                    // steps need them to produce ships.
                    if (d.slots.Count(x => x.portModuleType.Contains(PortModuleTypes.Shipyard)) > 0)
                    {
                        combatStations.Add(d);
                    }
                }
            }
            // Scans the global module table. Only modules for stations are considered, and the
            // else-if order gives resource effects precedence over power, and power over a generic
            // buildable combat module.
            foreach (System.Collections.Generic.KeyValuePair<string, ModuleData> kv in ModuleData.list)
            {
                if (kv.Value.forStation())
                {
                    if (kv.Value.ability.strategicEffect.resourceExtract > 0 || kv.Value.ability.strategicEffect.resourceBonus > 0)
                    {
                        resourcingModules.Add(kv.Value);
                    }
                    else if (kv.Value.ability.strategicEffect.powerNetwork > 0)
                    {
                        powerModules.Add(kv.Value);
                    }
                    else if (kv.Value.BuildData.Count > 0)
                    {
                        combatModules.Add(kv.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Coroutine for a full AI turn. Each step is yielded as a nested IEnumerator, so it
        /// finishes before the next begins, and each step's elapsed time is logged.
        /// </summary>
        public IEnumerator solve()
        {

            // Example: our income 100; two enemies at 80 and 60 with aiCostMultiplier 1 give 140.
            // Since 100 × 1.2 = 120 < 140, Resources is chosen if our funds are below 10000. With
            // 12000 funds it stays MilitaryBuild.
            int myIncome = state.factionStates.getIncomingResources(this.f).total;
            int enemyIncome = 0;
            for (int i = 0; i < f.enemies.Count; i++)
            {
                enemyIncome += state.factionStates.getIncomingResources(state.factionStates.factionDataCollection.getById(f.enemies[i].factionId)).total;
            }
            // Enemy income is scaled by our own AI cost multiplier. A multiplier of 0.8 would
            // shrink 140 to 112, making the Resources priority less likely.
            enemyIncome = Mathf.RoundToInt(enemyIncome * f.aiCostMultiplier);
            if (myIncome * targetResourceProductionVsEnemies < enemyIncome && state.factionStates.getFunds(f.factionId) < 10000)
            {
                priority = StrategicAIManager.Priority.Resources;
            }
            else
            {
                priority = StrategicAIManager.Priority.MilitaryBuild;
            }

            //Put turn-based global rules into here so we can consider them per system
            TurnState factionTurnState = new TurnState();

            //Creating new tasks will generally be based on how much power a faction is producing
            float elapsedTime = Time.realtimeSinceStartup;
            // Tasks are created first so that station construction in the same turn can see them:
            // a task at a system forces a build roll there and supplies its station type.
            yield return CreateFleetTasks();
            Debug.Log("Create fleet tasks: " + (Time.realtimeSinceStartup - elapsedTime));
            elapsedTime = Time.realtimeSinceStartup;
            yield return solveStationConstruction(f, priority, factionTurnState);
            Debug.Log("Solve station construction: " + (Time.realtimeSinceStartup - elapsedTime));
            elapsedTime = Time.realtimeSinceStartup;
            // A pending station request means funds are being saved. Spending them on modules or
            // ships would keep the station order from ever becoming affordable.
            if (stationBuildRequests.Count == 0)
            {
                yield return solveStationModuleConstruction(f, priority, factionTurnState);
                Debug.Log("Solve station module construction: " + (Time.realtimeSinceStartup - elapsedTime));
                elapsedTime = Time.realtimeSinceStartup;
                yield return solveShipConstruction(f, priority, factionTurnState);
                Debug.Log("Solve ship construction: " + (Time.realtimeSinceStartup - elapsedTime));
                elapsedTime = Time.realtimeSinceStartup;
            }
            else
            {
                Debug.Log("Skipping build steps, saving up for a station");
            }

            // Movement runs after construction, so fleets just added to stationBuildRequests this
            // turn are already excluded from moving.
            yield return solveShipMovement(f, priority, factionTurnState);
            Debug.Log("Solve ship movement: " + (Time.realtimeSinceStartup - elapsedTime));
            elapsedTime = Time.realtimeSinceStartup;
            yield return solveShipSpawn(f, priority, factionTurnState);
            Debug.Log("Solve ship spawn: " + (Time.realtimeSinceStartup - elapsedTime));
            elapsedTime = Time.realtimeSinceStartup;
            // Runs last so tasks completed during this turn's movement are dropped before the next
            // turn.
            FleetTaskCleanup();
            Debug.Log("FleetTask cleanup: " + (Time.realtimeSinceStartup - elapsedTime));
            elapsedTime = Time.realtimeSinceStartup;
        }

        /// <summary>
        /// Completed tasks are gathered into a separate list first. Removing from fleetTasks while
        /// the Where query was still enumerating it would throw.
        /// </summary>
        void FleetTaskCleanup()
        {
            List<FleetTask> completedTasks = fleetTasks.Where(x => x.TaskComplete()).ToList();
            Debug.Log("Tasks removed:" + completedTasks.Count);
            for (int i = 0; i < completedTasks.Count; i++)
            {
                fleetTasks.Remove(completedTasks[i]);
            }

        }

        /// <summary>
        /// Threat-driven spawning of an aggressive fleet of our ships at the nearest unowned
        /// system. Example chance: threat 30 of max 100 at difficulty 2 gives 0.3 × 1.0 = 0.3 per
        /// turn.
        /// </summary>
        IEnumerator solveShipSpawn(Faction f, StrategicAIManager.Priority priority, TurnState factionTurnState)
        {
            if (state.campaign.campaignData.threatMeter)
            {
                float elapsedTime = Time.realtimeSinceStartup;
                int currentThreat_ = state.campaign.threatLevel;
                int maxThreat_ = state.campaign.campaignData.maxThreat;
                float chance_ = ((float)currentThreat_ / (float)maxThreat_) * (state.gameOptions.difficulty * 0.5f);
                if (Random.Range(0f, 1f) < chance_)
                {
                    // Candidate systems are unowned spawnable systems, ordered nearest first by
                    // path length from systems where enemies hold stations.
                    List<StarSystem> spawnPoints = getSpawnStarSystems(state.factionStates.factionDataCollection.getEnemies(f), f);
                    float aggroValue = getAggressiveFleetValue(f);
                    // Spawn budget is the total enemy fleet value times difficulty. For example,
                    // 5000 at difficulty 2 gives 10000, and spawning requires the enemies'
                    // aggressive fleet value to stay under 10000 × 4 = 40000.
                    float enemyCreditAverage = getEnemyCreditValue(f) * state.gameOptions.difficulty;
                    
                    if (spawnPoints.Count > 0 && aggroValue < (enemyCreditAverage * (state.gameOptions.difficulty * 2)))
                    {
                        // First means nearest, because getSpawnStarSystems returns its buckets in
                        // ascending path length.
                        StarSystem targetSystem = spawnPoints.First();
                        Debug.Log("Spawning fleet");
                        StarFleet newFleet = new StarFleet(targetSystem, f);
                        newFleet.setAggressive(true);
                        float remainingCredits = enemyCreditAverage;
                        // A copy is made so pruning never alters the faction's preferred list, and
                        // miners are removed so only combat-capable ships spawn.
                        List<ShipData> localShipSelection = new List<ShipData>(f.getPreferredShips(false));
                        localShipSelection.RemoveAll(x => x.canMine == true);
                        // Prunes ships costing more than the remaining budget, adds a random
                        // survivor and subtracts its cost. Example: budget 1000, costs
                        // 400/700/1200: 1200 is dropped, picking 700 leaves 300, then both others
                        // are dropped and the loop ends.
                        while (remainingCredits > 0 && localShipSelection.Count > 0)
                        {
                            List<ShipData> shipsToDelete = new List<ShipData>();
                            for (int i = 0; i < localShipSelection.Count; i++)
                            {
                                if (localShipSelection[i].tradeCost > remainingCredits)
                                {
                                    shipsToDelete.Add(localShipSelection[i]);
                                }
                            }
                            for (int i = 0; i < shipsToDelete.Count; i++)
                            {
                                localShipSelection.Remove(shipsToDelete[i]);
                            }
                            if (localShipSelection.Count > 0)
                            {
                                ShipStock tempStock = new ShipStock(state.loadoutManager.getDefaultLoadout(localShipSelection[Random.Range(0, localShipSelection.Count)].getPrefabName()), f, targetSystem, state, "", false);
                                // The stock starts as an active ship that arrived from its own
                                // system with no queued jump, so it joins the new fleet at the
                                // target system instead of travelling there.
                                tempStock.arrivedFrom = targetSystem;
                                tempStock.setStatus(StockItemStatus.Active);
                                tempStock.jumpQueued = false;
                                newFleet.add(tempStock, true);
                                // The cost is read back from the created stock's data, which is
                                // the same ship type chosen from the selection.
                                remainingCredits -= tempStock.getGameData<ShipData>().tradeCost;

                            }
                            else
                            {
                                remainingCredits = 0;
                            }

                            if (Time.realtimeSinceStartup > elapsedTime + maxFrameWait)
                            {
                                yield return null;
                                elapsedTime = Time.realtimeSinceStartup;
                            }
                        }
                    }
                }
            }

        }
        /// <summary>
        /// Groups reachable spawn points by the node count of a path from any system where
        /// closeToFactions hold a station. The groups are then concatenated from shortest to
        /// longest. A spawn point reached at different distances from several stations appears once
        /// in each distance group.
        /// </summary>
        List<StarSystem> getSpawnStarSystems(List<Faction> closeToFactions, Faction f)
        {
            List<StarSystem> ownedBy = getStarSystemsOwnedBy(closeToFactions);
            List<StarSystem> potentialSpawnPoints = new List<StarSystem>();
            List<StarSystem> candidateSpawnPoints = new List<StarSystem>();
            //Add any unowned systems
            for (int i = 0; i < state.starMap.starSystems.Count; i++)
            {
                // Only systems with no owners and spawning enabled are candidates, so spawned
                // fleets never appear inside held territory.
                if (state.starMap.starSystems[i].getOwners().Count == 0 && state.starMap.starSystems[i].shipsCanSpawnHere)
                {
                    potentialSpawnPoints.Add(state.starMap.starSystems[i]);
                }
            }
            Debug.Log("Candidate systems: " + potentialSpawnPoints.Count);
            Debug.Log("Target systems: " + ownedBy.Count);
            Dictionary<int, List<StarSystem>> systems_ = new Dictionary<int, List<StarSystem>>();
            int max_ = 0;
            for (int i = 0; i < ownedBy.Count; i++)
            {
                for (int j = 0; j < potentialSpawnPoints.Count; j++)
                {
                    // A spawn point that is itself a target system is skipped, since no path is
                    // needed to reach it.
                    if (ownedBy[i] != potentialSpawnPoints[j])
                    {
                        Path p = Path.createPath(ownedBy[i], potentialSpawnPoints[j], f);
                        if (p != null)
                        {
                            if (!systems_.ContainsKey(p.nodes.Count))
                            {
                                systems_.Add(p.nodes.Count, new List<StarSystem>());
                            }
                            if (!systems_[p.nodes.Count].Contains(potentialSpawnPoints[j]))
                            {
                                systems_[p.nodes.Count].Add(potentialSpawnPoints[j]);
                                Debug.Log("Adding target system with distance: " + p.nodes.Count);
                                if (max_ < p.nodes.Count)
                                {
                                    max_ = p.nodes.Count;
                                }
                            }
                        }
                    }
                }
            }
            // Walking keys 0..max_ in order yields candidates sorted by ascending path length.
            // Example: buckets {3: [A], 5: [B, C]} give [A, B, C].
            for (int i = 0; i <= max_; i++)
            {
                if (systems_.ContainsKey(i))
                {
                    candidateSpawnPoints.AddRange(systems_[i]);
                }
            }
            return candidateSpawnPoints;
        }
        /// <summary>
        /// Ownership here is judged only by the faction of the system's station. Systems without a
        /// station are never returned, even if a listed faction has ships there.
        /// </summary>
        List<StarSystem> getStarSystemsOwnedBy(List<Faction> factions)
        {
            List<StarSystem> valueSystems = new List<StarSystem>();

            List<Faction> systemOwners = new List<Faction>();
            ShipStock stationCheck = null;
            for (int i = 0; i < state.starMap.starSystems.Count; i++)
            {
                systemOwners = state.starMap.starSystems[i].getOwners();
                stationCheck = state.starMap.starSystems[i].getStation(null, false);
                if (stationCheck != null && factions.Contains(stationCheck.getFaction()) && !valueSystems.Contains(state.starMap.starSystems[i]))
                {
                    valueSystems.Add(state.starMap.starSystems[i]);
                }
            }
            return valueSystems;
        }
        /// <summary>
        /// Returns the enemy-station system nearest to the fleet, measured as path node count from
        /// that system back to the fleet's location. Returns null when no enemy station system is
        /// reachable.
        /// </summary>
        StarSystem findAggressiveFleetMoveTarget(StarFleet fleet)
        {
            List<StarSystem> valueSystems = getStarSystemsOwnedBy(state.factionStates.factionDataCollection.getEnemies(fleet.faction));

            Dictionary<int, List<StarSystem>> systems_ = new Dictionary<int, List<StarSystem>>();
            List<StarSystem> candidateSystems = new List<StarSystem>();
            int max_ = 0;
            for (int i = 0; i < valueSystems.Count; i++)
            {
                Path p = Path.createPath(valueSystems[i], fleet.location, fleet.faction);
                if (p != null)
                {
                    if (!systems_.ContainsKey(p.nodes.Count))
                    {
                        systems_.Add(p.nodes.Count, new List<StarSystem>());
                    }
                    if (!systems_[p.nodes.Count].Contains(valueSystems[i]))
                    {
                        systems_[p.nodes.Count].Add(valueSystems[i]);
                        Debug.Log("Adding target system with distance: " + p.nodes.Count);
                        if (max_ < p.nodes.Count)
                        {
                            max_ = p.nodes.Count;
                        }
                    }
                }
            }
            for (int i = 0; i <= max_; i++)
            {
                if (systems_.ContainsKey(i))
                {
                    candidateSystems.AddRange(systems_[i]);
                }
            }
            if (candidateSystems.Count > 0)
            {
                return candidateSystems.First();
            }
            return null;
        }
        /// <summary>
        /// Orders at most one ship per free shipyard. Yards whose current order lacks power are
        /// cancelled first so they count as free. Yards are then ranked by local friendly minus
        /// enemy value, with the most threatened first, so they get first claim on funds.
        /// </summary>
        IEnumerator solveShipConstruction(Faction f, StrategicAIManager.Priority priority, TurnState factionTurnState)
        {
            float elapsedTime = Time.realtimeSinceStartup;
            List<IShipyard> shipyards = state.factionStates.factionDataCollection.getShipyards(state.starMap.starSystems, f, false);
            Debug.Log("Shipyard count: F" + f.factionId + " " + shipyards.Count);
            for (int i = 0; i < shipyards.Count; i++)
            {
                if (shipyards[i].getBuildOrder() != null)
                {
                    if (!shipyards[i].hasEnoughPowerForBuild())
                    {
                        shipyards[i].cancelBuildOrder();
                    }
                }
            }
            Dictionary<IShipyard, float> shipyardsByValue = new Dictionary<IShipyard, float>();
            for (int i = 0; i < shipyards.Count; i++)
            {
                if (shipyardsByValue.ContainsKey(shipyards[i]))
                {
                    Debug.LogError("Shipyard being counted twice: [" + shipyards[i].getLocation().name + "]");
                }
                else
                {
                    // A yard seen twice is logged and keeps its first value. The dictionary key
                    // must stay unique for the ordering below.
                    shipyardsByValue.Add(shipyards[i], getConnectedEnemyCreditDifference(f, shipyards[i].getLocation()));
                }

                if (Time.realtimeSinceStartup > elapsedTime + maxFrameWait)
                {
                    yield return null;
                    elapsedTime = Time.realtimeSinceStartup;
                }
            }
            // Ascending order puts negative values first. A yard facing 5000 enemy value with 3000
            // friendly (−2000) is served before one at +1000.
            List<KeyValuePair<IShipyard, float>> shipyardsByLeastAlliedValue = shipyardsByValue.OrderBy(kv => kv.Value).ToList();
            for (int i = 0; i < shipyardsByLeastAlliedValue.Count; i++)
            {
                Debug.Log("CHANcE:" + state.factionStates.getAiShipBuildChance(f.factionId, true));
                // Each yard rolls independently against the faction's build chance, so a turn may
                // order ships at all, some or none of the free yards.
                if (Random.Range(0f, 1f) < state.factionStates.getAiShipBuildChance(f.factionId, true))
                {
                    if (shipyardsByLeastAlliedValue[i].Key.getBuildOrder() != null)
                    {
                        Debug.Log("Build order: " + shipyardsByLeastAlliedValue[i].Key.getBuildProgress());
                    }
                    if (shipyardsByLeastAlliedValue[i].Key.getBuildOrder() == null)
                    {
                        //Maybe we're here to provide power/mining or maybe we're here for fightey business, let's check.
                        List<ShipData> buildList;
                        if (priority == StrategicAIManager.Priority.MilitaryBuild)
                        {
                            // The military priority builds combat units. Resources builds
                            // resourcing units. Any other priority leaves the list empty.
                            buildList = getAffordableBuildableShips(shipyardsByLeastAlliedValue[i].Key, combatUnits);
                            Debug.Log("Combat units: " + combatUnits.Count);
                        }
                        else if (priority == StrategicAIManager.Priority.Resources)
                        {
                            buildList = getAffordableBuildableShips(shipyardsByLeastAlliedValue[i].Key, resourcingUnits);
                        }
                        else
                        {
                            buildList = new List<ShipData>();
                            Debug.Log("No buildable ships...");
                        }
                        var location = shipyardsByLeastAlliedValue[i].Key.getLocation();
                        if (buildList.Count > 0)
                        {
                            ShipData shipToBuild = buildList[Random.Range(0, buildList.Count)];
                            // Funds are deducted when the order is placed, scaled by the AI
                            // multiplier. A tradeCost of 500 at multiplier 0.8 costs 400.
                            state.factionStates.addToFunds(f.factionId, 0 - Mathf.RoundToInt(shipToBuild.tradeCost * f.aiCostMultiplier), false);
                            shipyardsByLeastAlliedValue[i].Key.setBuildOrder(shipToBuild.prefabName, state.loadoutManager.getDefaultLoadout(shipToBuild.prefabName), 1);
                        }
                        else
                        {
                            Debug.Log("No buildable ships...");
                        }

                    }
                }
                if (Time.realtimeSinceStartup > elapsedTime + maxFrameWait)
                {
                    yield return null;
                    elapsedTime = Time.realtimeSinceStartup;
                }
            }
            yield return null;
        }
        /// <summary>
        /// Four phases of movement. Mining fleets leave exhausted systems. Idle fleets take
        /// unassigned fleet tasks. Regular and station-guard fleets either move toward friendly
        /// stations or attack beatable enemy systems. Aggressive fleets head for the nearest enemy
        /// station. Later phases filter out fleets that already have a path.
        /// </summary>
        IEnumerator solveShipMovement(Faction f, StrategicAIManager.Priority priority, TurnState factionTurnState)
        {
            float elapsedTime = Time.realtimeSinceStartup;
            float pathingTime = 0f;
            // Passed to Path.truncate to limit how far each chosen journey reaches this turn.
            int maxMoves = 1;
            StarMap starmap = state.starMap;



            //Go through all systems with fleets. Is this our fleet? Are there miners in it? if so, add this to the miningFleets list.
            List<StarFleet> miningFleets = new List<StarFleet>();
            for (int i = 0; i < starmap.starSystems.Count; i++)
            {
                // Groups each system's stationary ships by faction, then wraps our miners in a
                // temporary fleet named through the localization table.
                Dictionary<Faction, List<ShipStock>> fleets = ShipStock.organiseByFaction(starmap.starSystems[i].getNonTravellingShips(f), true);
                if (fleets.ContainsKey(f))
                {
                    List<ShipStock> miningShips = fleets[f].Where(item => item.getGameData<ShipData>().canMine).ToList();
                    if (miningShips.Count > 0)
                    {

                        StarFleet newMiningFleet = new StarFleet(starmap.starSystems[i], f);
                        newMiningFleet.setName(getTranslatedText("fleetMiningFleet", "Mining fleet"));
                        newMiningFleet.add(miningShips);
                        miningFleets.Add(newMiningFleet);
                    }
                }

                if (Time.realtimeSinceStartup > elapsedTime + maxFrameWait)
                {
                    yield return null;
                    elapsedTime = Time.realtimeSinceStartup;
                }
            }
            //See if those fleets have a mining location to mine
            for (int i = 0; i < miningFleets.Count; i++)
            {
                // Only fleets whose current system has no unmined value left move on. Neighbours
                // are sorted richest first and empty ones filtered out, and the first safe
                // reachable one is taken.
                if (miningFleets[i].location.getUnminedValue() <= 0 && miningFleets[i].location.links.Count > 0)
                {
                    List<StarSystem> targetsForMining = miningFleets[i].location.links.OrderByDescending(x => x.getUnminedValue()).Where(x => x.getUnminedValue() > 0).ToList();
                    if (targetsForMining.Count > 0)
                    {
                        GetDestinationForAssignedFleet(miningFleets[i], targetsForMining);
                    }
                }
            }
            for (int i = 0; i < fleetTasks.Count; i++)
            {
                // One roll per task, weighted by turn progress and the faction's movement chance.
                // An unlucky roll leaves the task unassigned until the next turn.
                if (Random.Range(0f, 1f) < moveLikelihood.Evaluate(state.turn) * state.factionStates.getAiMovementChance(f.factionId))
                {
                    //Go through available fleetTasks, find and assign a fleet.
                    if (!fleetTasks[i].assigned)
                    {
                        // Declared outside the system loop, so once any fleet in any system takes
                        // this task, no other fleet is assigned to it.
                        bool assigned = false;
                        for (int j = 0; j < starmap.starSystems.Count; j++)
                        {

                            List<StarFleet> fleets = starmap.starSystems[j].getFleets(f, false, false).Where(x => x.getPath() == null).ToList();

                            if (fleets.Count > 0)
                            {
                                // A task needs both build items and candidate locations. Tasks
                                // created while powerStations is empty have no build items, so
                                // they are never assigned.
                                if (fleetTasks[i].taskBuildItem.Count > 0 && fleetTasks[i].candidateLocations.Count > 0)
                                {
                                    //If fleet ends up moving away/being attacked before it gets there, this will be wrong and will double-task a unit
                                    for (int k = 0; k < fleets.Count; k++)
                                    {
                                        if (!assigned)
                                        {
                                            GetDestinationForAssignedFleet(fleets[k], fleetTasks[i].candidateLocations);
                                            // Only idle fleets were listed, so a non-null path
                                            // here means GetDestinationForAssignedFleet just set a
                                            // journey. The task records the path's last node as
                                            // its destination.
                                            if (fleets[k].getPath() != null)
                                            {
                                                fleetTasks[i].AssignToFleet(fleets[k], (StarSystem)fleets[k].getPath().nodes.Last());
                                                Debug.Log("Task assigned to fleet at: " + fleets[k].location + " heading to " + fleetTasks[i].taskDestination);
                                                assigned = true;
                                            }
                                        }
                                    }

                                }
                            }
                        }
                    }
                }
            }
            for (int i = 0; i < starmap.starSystems.Count; i++)
            {
                // Each system rolls once per turn. On a failed roll none of our fleets there move
                // in this phase.
                if (Random.Range(0f, 1f) < moveLikelihood.Evaluate(state.turn) * state.factionStates.getAiMovementChance(f.factionId))
                {
                    List<StarFleet> fleets = starmap.starSystems[i].getFleets(f, false, false).Where(x => x.getPath() == null && !x.isStationGuard()).ToList();
                    List<StarFleet> guardFleets = starmap.starSystems[i].getFleets(f, false, false).Where(x => x.getPath() == null && x.isStationGuard()).ToList();
                    // Fleets waiting to build a station are removed from both lists so they stay
                    // where the station is planned.
                    for (int j = 0; j < stationBuildRequests.Count; j++)
                    {
                        if (fleets.Contains(stationBuildRequests[j]))
                        {
                            fleets.Remove(stationBuildRequests[j]);
                        }
                        if (guardFleets.Contains(stationBuildRequests[j]))
                        {
                            guardFleets.Remove(stationBuildRequests[j]);
                        }
                    }
                    // When station guards are present, the non-guard fleets here look for the
                    // first system holding one of our stations that is reachable and safe for
                    // their combined value.
                    if (guardFleets.Count > 0)
                    {
                        float ourCreditTotal = getFleetsValue(fleets);


                        List<StarSystem> targets = starmap.starSystems.Where(x => x.getStation(f, false) != null).ToList();
                        StarSystem selectedTarget = null;
                        Path selectedTargetPath = null;

                        for (int j = 0; j < targets.Count; j++)
                        {
                            if (selectedTarget == null)
                            {
                                float pathTime = Time.realtimeSinceStartup;
                                Path pathToTarget = starmap.getPathTo(starmap.starSystems[i], targets[j], f);
                                pathingTime += Time.realtimeSinceStartup - pathTime;
                                if (pathToTarget != null)
                                {
                                    if (isJourneySafe(f, ourCreditTotal, pathToTarget))
                                    {
                                        selectedTarget = targets[j];
                                        selectedTargetPath = pathToTarget;
                                    }
                                }
                            }
                            if (Time.realtimeSinceStartup > elapsedTime + maxFrameWait)
                            {
                                yield return null;
                                elapsedTime = Time.realtimeSinceStartup;
                            }
                        }
                        // A target equal to the current system would produce a journey nowhere, so
                        // the path is dropped.
                        if (selectedTarget == starmap.starSystems[i])
                        {
                            Debug.LogWarning("AI movement target is the same as current location. Cancelling journey.");
                            selectedTargetPath = null;
                        }
                        if (selectedTargetPath != null)
                        {
                            if (maxMoves > 0)
                            {
                                selectedTargetPath.truncate(maxMoves);
                            }
                            for (int j = 0; j < fleets.Count; j++)
                            {
                                if (fleets[j].canHyperspace())
                                {
                                    if (!miningFleets.Contains(fleets[j]))
                                    {
                                        fleets[j].setJourney(selectedTargetPath);
                                    }
                                }
                            }
                        }
                        selectedTarget = null;
                        selectedTargetPath = null;
                    }

                    // Attack branch. Candidate systems hold enemy value above 0 and within 110% of
                    // our local fleet value. The first reachable one whose path passes
                    // isJourneySafe is chosen.
                    if (fleets.Count > 0)
                    {
                        float ourCreditTotal = getFleetsValue(fleets);


                        List<StarSystem> targets = findLowerValueEnemy(f, ourCreditTotal);
                        StarSystem selectedTarget = null;
                        Path selectedTargetPath = null;

                        for (int j = 0; j < targets.Count; j++)
                        {
                            if (selectedTarget == null)
                            {
                                float pathTime = Time.realtimeSinceStartup;
                                Path pathToTarget = starmap.getPathTo(starmap.starSystems[i], targets[j], f);
                                pathingTime += Time.realtimeSinceStartup - pathTime;
                                if (pathToTarget != null)
                                {
                                    if (isJourneySafe(f, ourCreditTotal, pathToTarget))
                                    {
                                        selectedTarget = targets[j];
                                        selectedTargetPath = pathToTarget;
                                    }
                                }
                            }
                            if (Time.realtimeSinceStartup > elapsedTime + maxFrameWait)
                            {
                                yield return null;
                                elapsedTime = Time.realtimeSinceStartup;
                            }
                        }
                        if (selectedTarget == starmap.starSystems[i])
                        {
                            Debug.LogWarning("AI movement target is the same as current location. Cancelling journey.");
                            selectedTargetPath = null;
                        }
                        if (selectedTargetPath != null)
                        {
                            if (maxMoves > 0)
                            {
                                selectedTargetPath.truncate(maxMoves);
                            }
                            for (int j = 0; j < fleets.Count; j++)
                            {
                                if (fleets[j].canHyperspace())
                                {
                                    if (!miningFleets.Contains(fleets[j]))
                                    {
                                        fleets[j].setJourney(selectedTargetPath);
                                    }
                                }
                            }
                        }
                        if (selectedTarget == null)
                        {
                            //If there's nothing valuable to go after, station guards can go home again. They left us alone...
                            fleets.AddRange(guardFleets);
                        }
                        selectedTarget = null;
                        selectedTargetPath = null;
                    }
                }
                if (Time.realtimeSinceStartup > elapsedTime + maxFrameWait)
                {
                    yield return null;
                    elapsedTime = Time.realtimeSinceStartup;
                }
            }
            // Aggressive-fleet phase. Each idle aggressive fleet not assigned to a build task is
            // sent toward the nearest enemy station system.
            for (int i = 0; i < starmap.starSystems.Count; i++)
            {
                if (Random.Range(0f, 1f) < moveLikelihood.Evaluate(state.turn) * state.factionStates.getAiMovementChance(f.factionId))
                {
                    List<StarFleet> fleets = starmap.starSystems[i].getAggressiveFleets(f, false).Where(x => x.getPath() == null).ToList();
                    //Where aggro and the current job is the same.
                    for (int j = 0; j < fleetTasks.Count; j++)
                    {
                        // Fleets carrying a build task keep their task route instead of being
                        // pulled into an attack.
                        if (fleetTasks[j].taskType == FleetTask.TaskType.Build)
                        {
                            if (fleets.Contains(fleetTasks[j].assignedTo))
                            {
                                fleets.Remove(fleetTasks[j].assignedTo);
                            }
                        }
                    }
                    if (fleets.Count > 0)
                    {
                        float ourCreditTotal = getFleetsValue(fleets);
                        List<StarSystem> targets = findLowerValueEnemy(f, ourCreditTotal * 100);
                        StarSystem selectedTarget = null;
                        Debug.Log("Targets found: " + targets.Count);
                        for (int j = 0; j < fleets.Count; j++)
                        {
                            // The target is picked per fleet, but the path is computed from the
                            // current system, which is where every fleet in this list sits.
                            selectedTarget = findAggressiveFleetMoveTarget(fleets[j]);
                            if (selectedTarget == starmap.starSystems[i])
                            {
                                Debug.LogWarning("AI movement target is the same as current location. Cancelling journey.");
                                selectedTarget = null;
                            }
                            if (selectedTarget != null)
                            {
                                float pathTime = Time.realtimeSinceStartup;
                                Path p = starmap.getPathTo(starmap.starSystems[i], selectedTarget, f);
                                pathingTime += Time.realtimeSinceStartup - pathTime;
                                p.truncate(maxMoves);
                                if (fleets[j].canHyperspace())
                                {
                                    fleets[j].setJourney(p);
                                    // The node count includes the starting system, so a path of 2
                                    // nodes records 1 move.
                                    factionTurnState.movesMade += p.nodes.Count - 1;
                                }
                            }
                            if (Time.realtimeSinceStartup > elapsedTime + maxFrameWait)
                            {
                                yield return null;
                                elapsedTime = Time.realtimeSinceStartup;
                            }
                        }
                    }
                }
                if (Time.realtimeSinceStartup > elapsedTime + maxFrameWait)
                {
                    yield return null;
                    elapsedTime = Time.realtimeSinceStartup;
                }
            }


            Debug.Log("Time spend pathing: " + pathingTime);
        }
        /// <summary>
        /// Places at most one station order per eligible system. A system is eligible if it has
        /// idle fleets of ours, no shipyard order and no station of any faction. Choice cascade:
        /// the station type of a task at this system, then a power station if a neighbouring
        /// network is short, then a resourcing station under the Resources priority, then a
        /// shipyard station.
        /// </summary>
        IEnumerator solveStationConstruction(Faction f, StrategicAIManager.Priority priority, TurnState factionTurnState)
        {
            StarMap starmap = state.starMap;
            ShipData chosenStation = null;

            FleetTask task;
            float elapsedTime = Time.realtimeSinceStartup;
            for (int i = 0; i < starmap.starSystems.Count; i++)
            {
                List<StarFleet> fleets = starmap.starSystems[i].getFleets(f, true, true).Where(x => x.getPath() == null).ToList();
                Debug.Log("Fleets here: " + fleets.Count);

                //If the shipyard location doesn't have a build order, make one
                if (fleets.Count > 0 && starmap.starSystems[i].shipyard.getBuildOrder() == null && starmap.starSystems[i].getStation(null, false) == null)
                {
                    chosenStation = null;
                    Debug.Log("Station build AI chance: " + state.factionStates.getAiStationBuildChance(f.factionId, true));

                    // A fleet task targeting this system forces the attempt even when the random
                    // build-chance roll fails.
                    if (Random.Range(0f, 1f) < state.factionStates.getAiStationBuildChance(f.factionId, true) || fleetTasks.Count(x => x.taskDestination == starmap.starSystems[i]) > 0)
                    {
                        Debug.Log("So build!");
                        task = GetTaskForLocation(starmap.starSystems[i]);
                        Debug.Log("PS count:" + powerStations.Count);
                        Debug.Log("Is power needed? " + PowerRequiredAtNeighbouringSystems(starmap.starSystems[i]));
                        if (task != null)
                        {
                            Debug.Log("Fleet task found: " + task.taskBuildItem[0]);
                        }
                        if (task != null && task.taskType == FleetTask.TaskType.Build && task.taskBuildItem.Count > 0)
                        {
                            // Tasks list every power station type, so the build is a random pick
                            // among them.
                            chosenStation = task.taskBuildItem[Random.Range(0, task.taskBuildItem.Count)];
                        }
                        else if (PowerRequiredAtNeighbouringSystems(starmap.starSystems[i]) && powerStations.Count > 0)
                        {
                            Debug.Log("We need power");
                            chosenStation = powerStations[Random.Range(0, powerStations.Count)];
                        }
                        else if (priority == StrategicAIManager.Priority.Resources && resourcingStations.Count > 0)
                        {
                            chosenStation = resourcingStations[Random.Range(0, resourcingStations.Count)];
                        }
                        else if (combatStations.Count > 0)
                        {
                            chosenStation = combatStations[Random.Range(0, combatStations.Count)];
                        }
                        if (chosenStation != null)
                        {
                            // Funds are checked against the multiplied cost. If they fall short,
                            // the first fleet here is queued in stationBuildRequests, which makes
                            // solve() skip other spending next turn.
                            if (starmap.starSystems[i].suitableForStationBuilding(f, false))
                            {
                                if (state.factionStates.getFunds(f.factionId) >= Mathf.RoundToInt(chosenStation.tradeCost * f.aiCostMultiplier))
                                {
                                    Debug.Log(state.factionStates.getFunds(f.factionId) + " vs " + Mathf.RoundToInt(chosenStation.tradeCost * f.aiCostMultiplier));
                                    starmap.starSystems[i].shipyard.setBuildOrder(chosenStation.getPrefabName(), state.loadoutManager.getDefaultLoadout(chosenStation.getPrefabName()), 1);
                                    state.factionStates.addToFunds(f.factionId, 0 - Mathf.RoundToInt(chosenStation.tradeCost * f.aiCostMultiplier), false);

                                    // Once the order is placed, this system's fleets no longer
                                    // need to wait, so their requests are cleared and other
                                    // building resumes.
                                    for (int j = 0; j < fleets.Count; j++)
                                    {
                                        if (stationBuildRequests.Contains(fleets[j]))
                                        {
                                            stationBuildRequests.Remove(fleets[j]);
                                        }
                                    }
                                }
                                else
                                {
                                    // The fleet is added only once, so one Remove clears it when
                                    // the order is placed.
                                    if (!stationBuildRequests.Contains(fleets[0]))
                                    {
                                        stationBuildRequests.Add(fleets[0]);
                                    }

                                }

                            }
                        }
                        else
                        {
                            Debug.Log("Chosen station was null");
                        }

                        if (Time.realtimeSinceStartup > elapsedTime + maxFrameWait)
                        {
                            yield return null;
                            elapsedTime = Time.realtimeSinceStartup;
                        }
                    }
                }
            }

            // Requests whose fleet has no ships or no location are dropped. Otherwise a destroyed
            // fleet would keep solve() skipping module and ship builds indefinitely.
            List<StarFleet> deadFleetRequests = stationBuildRequests.Where(x => x.ships.Count == 0 || x.location == null).ToList();
            for (int i = 0; i < deadFleetRequests.Count; i++)
            {
                stationBuildRequests.Remove(deadFleetRequests[i]);
            }
            yield return null;
        }
        /// <summary>
        /// Tries to add at most one module to each of our stations per turn. It works through a
        /// priority list: power modules first when a neighbouring network runs a deficit, then
        /// priority-specific modules. The first affordable module with a free suitable port is
        /// bought.
        /// </summary>
        IEnumerator solveStationModuleConstruction(Faction f, StrategicAIManager.Priority priority, TurnState factionTurnState)
        {
            StarMap starmap = state.starMap;

            float elapsedTime = Time.realtimeSinceStartup;
            List<ShipStock> resourceCandidates = new List<ShipStock>();
            List<ShipStock> militaryCandidates = new List<ShipStock>();
            Dictionary<ModuleData, int> moduleBuildCount = new Dictionary<ModuleData, int>();
            foreach (System.Collections.Generic.KeyValuePair<string, ModuleData> kv in ModuleData.list)
            {
                if (kv.Value.BuildData.Count > 0)
                {
                    moduleBuildCount.Add(kv.Value, 0);
                }
            }

            bool moduleBuiltFlag = false;

            //For all systems
            for (int i = 0; i < starmap.starSystems.Count; i++)
            {
                ShipStock s = starmap.starSystems[i].getStation(f, false);

                //See if there's an appropriate module to build
                //If enough credit available, build it
                if (s != null)
                {
                    List<ModuleData> modulesToBuildPriorityFirst = new List<ModuleData>();
                    // Under a power deficit, modules with a production buff are listed first, then
                    // all power modules by network strength descending. A buff module can appear
                    // twice; that is harmless because the loop stops at the first success.
                    if (PowerRequiredAtNeighbouringSystems(s.getLocation()))
                    {
                        for (int j = 0; j < powerModules.Count; j++)
                        {
                            if (powerModules[j].ability.strategicEffect.resourceProductionBuff > 0)
                            {
                                modulesToBuildPriorityFirst.Add(powerModules[j]);
                            }
                        }
                        modulesToBuildPriorityFirst.AddRange(powerModules.OrderByDescending(x => x.ability.strategicEffect.powerNetwork));
                    }
                    switch (priority)
                    {
                        case StrategicAIManager.Priority.Resources:
                            // Below 1000 unmined value, bonus modules that raise yield come before
                            // extraction-only modules. Extraction-only modules (resourceBonus 0)
                            // are always appended.
                            if (s.getLocation().getUnminedValue() < 1000)
                            {
                                for (int j = 0; j < resourcingModules.Count; j++)
                                {
                                    if (resourcingModules[j].ability.strategicEffect.resourceBonus > 0)
                                    {
                                        modulesToBuildPriorityFirst.Add(resourcingModules[j]);
                                    }
                                }
                            }
                            for (int j = 0; j < resourcingModules.Count; j++)
                            {
                                if (resourcingModules[j].ability.strategicEffect.resourceBonus == 0)
                                {
                                    modulesToBuildPriorityFirst.Add(resourcingModules[j]);

                                }
                            }
                            break;
                        case StrategicAIManager.Priority.MilitaryBuild:
                            // A shuffled copy keeps the shared combatModules order fixed while
                            // varying which combat module each station tries first.
                            List<ModuleData> combatModulesShuffled = new List<ModuleData>(combatModules);
                            combatModulesShuffled.DoShuffle();
                            modulesToBuildPriorityFirst.AddRange(combatModulesShuffled);
                            break;
                    }
                    Debug.Log("Modules to build count:" + modulesToBuildPriorityFirst.Count);
                    moduleBuiltFlag = false;
                    // Once moduleBuiltFlag is set, later candidates are skipped. Affordability is
                    // tested per module with the AI multiplier, so a pricey first choice falls
                    // through to cheaper ones.
                    for (int j = 0; j < modulesToBuildPriorityFirst.Count; j++)
                    {
                        if (!moduleBuiltFlag)
                        {
                            if (s != null)
                            {
                                if (state.factionStates.getFunds(f.factionId) >= Mathf.RoundToInt(modulesToBuildPriorityFirst[j].tradeCost * f.aiCostMultiplier))
                                {
                                    moduleBuiltFlag = TryToBuildModuleOnStation(s, modulesToBuildPriorityFirst[j]);
                                }
                            }
                        }
                    }
                }
                if (Time.realtimeSinceStartup > elapsedTime + maxFrameWait)
                {
                    yield return null;
                    elapsedTime = Time.realtimeSinceStartup;
                }
            }
            yield return null;
        }

        /// <summary>
        /// Refuses a module the station already has, or one with no suitable port. Otherwise it
        /// buys the module into the first suitable port at the AI cost multiplier. Returns whether
        /// the purchase was attempted, which stops the caller's candidate loop.
        /// </summary>
        bool TryToBuildModuleOnStation(ShipStock station, ModuleData md)
        {
            bool candidateFlag = true;


            int candidatePort = -1;
            if (station.hasModule(md))
            {
                candidateFlag = false;
            }
            List<int> suitablePorts = station.getSuitablePorts(md, true);
            if (suitablePorts.Count > 0)
            {
                candidatePort = suitablePorts[0];
            }
            else
            {
                candidateFlag = false;
            }
            if (candidateFlag)
            {

                transactions.doAttachablePurchase(md, station, candidatePort, true, f.aiCostMultiplier);
                Debug.Log("AI: Module built: " + md.prefabName);

            }
            return candidateFlag;
        }
        /// <summary>
        /// Keeps ships whose raw tradeCost fits the yard owner's funds and whose weight class the
        /// yard can build. A yard offering only light classes filters out every heavy ship.
        /// </summary>
        List<ShipData> getAffordableBuildableShips(IShipyard shipyard, List<ShipData> shipsToChooseFrom)
        {
            List<ShipData> returnList = new List<ShipData>();
            List<BuildData> availableBuildData = shipyard.getBuildData(false);
            List<WeightClass> weightClassesAvailable = getWeightClasses(availableBuildData);
            int funds = state.factionStates.getFunds(shipyard.getFaction().factionId);
            for (int i = 0; i < shipsToChooseFrom.Count; i++)
            {
                if (shipsToChooseFrom[i].tradeCost <= funds && weightClassesAvailable.Contains(shipsToChooseFrom[i].weightClass))
                {
                    returnList.Add(shipsToChooseFrom[i]);
                }
            }
            return returnList;
        }

        /// <summary>
        /// Sums the non-miner ship value in the location and its direct links, then returns
        /// friendly minus enemy. Ships of factions that are neither ours nor enemies are ignored.
        /// Example: 3000 friendly, 5000 enemy gives −2000.
        /// </summary>
        float getConnectedEnemyCreditDifference(Faction f, StarSystem location)
        {
            List<ShipStock> friendlyShips = new List<ShipStock>();
            List<ShipStock> enemyShips = new List<ShipStock>();
            IList<ShipStock> nonTravellingShips = new List<ShipStock>();
            List<StarSystem> checkedSystems = new List<StarSystem>(location.links);
            checkedSystems.Add(location);
            float enemyValue = 0f;
            float friendlyValue = 0f;
            for (int i = 0; i < checkedSystems.Count; i++)
            {
                // The per-faction lists are cleared for each system, and their values are added to
                // the running totals before the next system refills them.
                nonTravellingShips = checkedSystems[i].getNonTravellingShips(null);
                enemyShips.Clear();
                friendlyShips.Clear();
                for (int j = 0; j < nonTravellingShips.Count; j++)
                {
                    if (!nonTravellingShips[j].getGameData<ShipData>().canMine)
                    {
                        if (f.hasEnemy(nonTravellingShips[j].getFaction().factionId))
                        {
                            enemyShips.Add(nonTravellingShips[j]);
                        }
                        if (nonTravellingShips[j].getFaction() == f)
                        {
                            friendlyShips.Add(nonTravellingShips[j]);
                        }
                    }
                }
                enemyValue += ShipStock.getCreditValue(enemyShips);
                friendlyValue += ShipStock.getCreditValue(friendlyShips);
            }
            return friendlyValue - enemyValue;
        }
        /// <summary>
        /// Distinct weight classes from the build data, in first-seen order.
        /// </summary>
        List<WeightClass> getWeightClasses(List<BuildData> bdList)
        {
            List<WeightClass> returnList = new List<WeightClass>();
            for (int i = 0; i < bdList.Count; i++)
            {
                if (!returnList.Contains(bdList[i].weightClass))
                {
                    returnList.Add(bdList[i].weightClass);
                }
            }
            return returnList;
        }

        /// <summary>
        /// Flattens all ships of the given fleets into one list so their credit value is computed
        /// in a single call.
        /// </summary>
        float getFleetsValue(List<StarFleet> fleets)
        {
            List<ShipStock> ships = new List<ShipStock>();
            for (int i = 0; i < fleets.Count; i++)
            {
                ships.AddRange(fleets[i].getList());
            }
            return ShipStock.getCreditValue(ships);
        }

        /// <summary>
        /// Adds up every enemy faction's fleets in the given systems, or across the whole map when
        /// inSystems is null.
        /// </summary>
        float getEnemyCreditValue(Faction f, List<StarSystem> inSystems = null)
        {
            StarMap starmap = state.starMap;

            float totalValue = 0f;
            List<StarSystem> systemsToBeChecked;
            if (inSystems != null)
            {
                systemsToBeChecked = inSystems;
            }
            else
            {
                systemsToBeChecked = starmap.starSystems;
            }
            for (int i = 0; i < systemsToBeChecked.Count; i++)
            {
                for (int j = 0; j < state.factionStates.factionDataCollection.getEnemies(f).Count; j++)
                {
                    List<StarFleet> eFleets = systemsToBeChecked[i].getFleets(state.factionStates.factionDataCollection.getEnemies(f)[j], false, true);
                    totalValue += getFleetsValue(eFleets);
                }
            }
            return totalValue;

        }

        /// <summary>
        /// Total value of the enemies' aggressive fleets across the map. solveShipSpawn compares it
        /// with the spawn budget.
        /// </summary>
        float getAggressiveFleetValue(Faction f)
        {
            StarMap starmap = state.starMap;

            float totalValue = 0f;
            List<Faction> enemyList = state.factionStates.factionDataCollection.getEnemies(f);
            for (int i = 0; i < starmap.starSystems.Count; i++)
            {
                for (int j = 0; j < enemyList.Count; j++)
                {
                    List<StarFleet> eFleets = starmap.starSystems[i].getAggressiveFleets(enemyList[j], false);
                    totalValue += getFleetsValue(eFleets);
                }
            }
            return totalValue;
        }

        /// <summary>
        /// Lists systems whose enemy value is above 0 and at most 110% of ourValue, in starmap
        /// order. Enemy value counts enemy fleets plus the station's fleet when an enemy owns it.
        /// Example with ourValue 2000: 2150 qualifies, 2300 and 0 do not. When ourValue is 0, the
        /// list is empty.
        /// </summary>
        List<StarSystem> findLowerValueEnemy(Faction f, float ourValue)
        {
            List<StarSystem> returnList = new List<StarSystem>();
            List<Faction> enemyList = state.factionStates.factionDataCollection.getEnemies(f);
            if (ourValue > 0)
            {
                StarMap starmap = state.starMap;
                ShipStock tempStation = null;
                float temp = 0f;
                for (int i = 0; i < starmap.starSystems.Count; i++)
                {
                    temp = 0f;
                    tempStation = starmap.starSystems[i].getStation(null, false);
                    for (int j = 0; j < enemyList.Count; j++)
                    {
                        List<StarFleet> eFleets = starmap.starSystems[i].getFleets(enemyList[j], false, true);

                        if (tempStation != null)
                        {
                            if (tempStation.getFaction() == enemyList[j])
                            {
                                eFleets.Add(tempStation.fleet);
                            }
                        }
                        temp += getFleetsValue(eFleets);
                    }
                    if (temp <= ourValue + (ourValue * disparityThreshold) && temp > 0)
                    {
                        returnList.Add(starmap.starSystems[i]);
                    }
                }
            }

            return returnList;
        }
        /// <summary>
        /// Walks every node of the path, including start and destination. Any single node whose
        /// enemy value reaches 110% of ourValue makes the journey unsafe. When ourValue is 0, a
        /// node with no enemy value already gives 0 &gt;= 0, so the check fails. A path with no
        /// nodes counts as safe.
        /// </summary>
        bool isJourneySafe(Faction f, float ourValue, Path pathToTarget)
        {
            List<Faction> enemyList = state.factionStates.factionDataCollection.getEnemies(f);
            float temp = 0f;
            for (int i = 0; i < pathToTarget.nodes.Count; i++)
            {
                StarSystem t = (StarSystem)pathToTarget.nodes[i];
                temp = 0f;
                for (int j = 0; j < enemyList.Count; j++)
                {
                    List<StarFleet> eFleets = t.getFleets(enemyList[j], false, true);
                    temp += getFleetsValue(eFleets);
                }
                if (temp >= ourValue + (ourValue * disparityThreshold))
                {
                    return false;
                }
            }


            return true;
        }

        /// <summary>
        /// Reports true when the network this faction holds at location uses more power than it
        /// supplies. The network lookup sits inside the link loop, so a system with no links
        /// returns false.
        /// </summary>
        bool PowerRequiredAtNeighbouringSystems(StarSystem location)
        {
            //find any nearby systems that are in our owned network
            for (int i = 0; i < location.links.Count; i++)
            {
                Network n = location.starMap.networkManager.GetLocationNetwork(f, location);
                if (n != null)
                {
                    if (n.GetTotalSupply() - n.GetTotalUsage() < 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// For each network in deficit, gathers neighbouring usable systems with no station and no
        /// shipyard order. It adds one build task covering every power station type and all those
        /// systems unless an existing task already matches. The match check is a triple loop over
        /// tasks, edge systems and power stations, with frame yields inside.
        /// </summary>
        public IEnumerator CreateFleetTasks()
        {
            float elapsedTime = Time.realtimeSinceStartup;
            List<Network> lpn = GetNetworksWithLowPower();
            bool taskAlreadyExists = false;
            for (int i = 0; i < lpn.Count; i++)
            {
                {
                    List<StarSystem> networkEdgeSystems = GetNetworkNeighbours(lpn[i]).Where(x => x.getStation(null, false) == null && x.shipyard.getBuildOrder() == null && x.isUsable == true).ToList();
                    if (networkEdgeSystems.Count > 0)
                    {

                        taskAlreadyExists = false;
                        for (int ftc = 0; ftc < fleetTasks.Count; ftc++)
                        {
                            for (int es = 0; es < networkEdgeSystems.Count; es++)
                            {
                                for (int power = 0; power < powerStations.Count; power++)
                                {
                                    if (fleetTasks[ftc].Matches(FleetTask.TaskType.Build, powerStations[power], networkEdgeSystems[es]))
                                    {
                                        taskAlreadyExists = true;
                                        // Logs the first edge system for reference; the match may
                                        // have been found at any of them.
                                        Debug.Log("Task already exists: " + networkEdgeSystems[0]);
                                    }
                                }
                                if (Time.realtimeSinceStartup > elapsedTime + maxFrameWait)
                                {
                                    yield return null;
                                    elapsedTime = Time.realtimeSinceStartup;
                                }
                            }
                        }
                        if (!taskAlreadyExists)
                        {
                            fleetTasks.Add(new FleetTask(FleetTask.TaskType.Build, powerStations, networkEdgeSystems));
                            Debug.Log("Created task at: " + networkEdgeSystems[0]);
                        }
                    }
                }
            }
        }

        public List<Network> GetNetworksWithLowPower()
        {
            // Reads the cached networks of this AI's own faction. A network is low when supply
            // minus usage is negative, for example supply 8 and usage 10 gives −2.
            return state.starMap.networkManager.cachedNetworks[f].Where(x => x.GetTotalSupply() - x.GetTotalUsage() < 0).ToList();
        }

        /// <summary>
        /// Collects systems linked to the network but outside it, each listed once. Example:
        /// network {A, B}, with A linked to B and C, and B linked to C and D, gives [C, D].
        /// </summary>
        public List<StarSystem> GetNetworkNeighbours(Network n)
        {
            List<StarSystem> networkLocations = n.allItems.Select(x => x.location).ToList(); //Could be just physical, not connections
            List<StarSystem> edgeLocations = new List<StarSystem>();
            //Get all the systems connected to our network
            for (int i = 0; i < networkLocations.Count; i++)
            {
                for (int j = 0; j < networkLocations[i].links.Count; j++)
                {
                    if (!networkLocations.Contains(networkLocations[i].links[j]))
                    {
                        if (!edgeLocations.Contains(networkLocations[i].links[j]))
                        {
                            edgeLocations.Add(networkLocations[i].links[j]);
                            Debug.Log("Low power edge: " + networkLocations[i].links[j]);
                        }
                    }
                }
            }
            return edgeLocations;
        }
        /// <summary>
        /// Returns true if any stored task matches the given one under FleetTask.Matches.
        /// </summary>
        bool TaskAlreadyExists(FleetTask newTask)
        {
            for (int i = 0; i < fleetTasks.Count; i++)
            {
                if (fleetTasks[i].Matches(newTask))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first task assigned to this fleet, or null.
        /// </summary>
        FleetTask GetTaskForFleet(StarFleet fleet)
        {
            for (int i = 0; i < fleetTasks.Count; i++)
            {
                if (fleetTasks[i].assignedTo == fleet)
                {
                    return fleetTasks[i];
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the first task whose destination is this system, or null.
        /// solveStationConstruction relies on this to choose the task's station type.
        /// </summary>
        FleetTask GetTaskForLocation(StarSystem location)
        {
            for (int i = 0; i < fleetTasks.Count; i++)
            {
                Debug.Log("Match check: Task: " + fleetTasks[i].taskDestination + " Us:" + location);
                if (fleetTasks[i].taskDestination == location)
                {
                    Debug.Log("So they match?");
                    return fleetTasks[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Sends the fleet along the first target path in list order that exists and is safe for
        /// this fleet's value alone. The path is not truncated, and a fleet that cannot hyperspace
        /// is left idle. Callers detect success by checking the fleet's path afterwards.
        /// </summary>
        void GetDestinationForAssignedFleet(StarFleet fleet, List<StarSystem> targets)
        {
            float elapsedTime = Time.realtimeSinceStartup;

            StarSystem selectedTarget = null;
            Path selectedTargetPath = null;
            Path pathToTarget;
            float ourCreditTotal = getFleetsValue(new List<StarFleet>() { fleet });
            for (int j = 0; j < targets.Count; j++)
            {
                if (selectedTarget == null)
                {
                    pathToTarget = state.starMap.getPathTo(fleet.location, targets[j], f);
                    if (pathToTarget == null)
                    {
                        Debug.Log("Journey was not possible");
                    }
                    else if (isJourneySafe(f, ourCreditTotal, pathToTarget))
                    {
                        selectedTarget = targets[j];
                        selectedTargetPath = pathToTarget;
                    }
                    else
                    {
                        Debug.Log("Journey is not safe");
                    }
                }
            }
            if (selectedTarget == fleet.location)
            {
                Debug.LogWarning("AI movement target is the same as current location. Cancelling journey.");
                selectedTargetPath = null;
            }
            if (selectedTargetPath != null)
            {
                if (fleet.canHyperspace())
                {
                    pathToTarget = selectedTargetPath;
                    fleet.setJourney(pathToTarget);
                }
            }
        }

        /// <summary>
        /// Returns the key itself, not the fallback, until localization has initialized; for
        /// example "fleetMiningFleet" would be shown as-is. After that, the shared Strategic table
        /// is created once and the lookup uses ifUnavailable when a key is missing.
        /// </summary>
        public string getTranslatedText(string key, string ifUnavailable)
        {
            if (!UnityEngine.Localization.Settings.LocalizationSettings.InitializationOperation.IsDone)
            {
                Debug.Log("Localization not initialized yet");
                return key;
            }
            if (strategicStrings == null)
            {
                strategicStrings = new UnityEngine.Localization.LocalizedStringTable("Strategic");
            }

            return Localize.GetTranslatedText(key, strategicStrings, ifUnavailable);
        }

    }
}
