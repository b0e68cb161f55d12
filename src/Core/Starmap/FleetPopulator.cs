/*
 * Seeds the star map with enemy fleets when a game starts. populateEnemies goes through the enemy
 * factions of the local player in turn. For each faction it asks getUsableLocations for candidate
 * systems under the current game type and rolls once per candidate. Both the chance and the
 * fleet's strength budget rise with distance from the starting system. Each fleet is filled with
 * random affordable non-mining ships until its budget runs out, named by strength through
 * getTranslatedText, and made to arrive once its faction's pass ends. The returned array lists the
 * systems that received a fleet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JALNERO.Data;
using JALNERO.Core.GameState;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using JALNERO.Core.GameState.Stock;
using JALNERO.Database.Localization;

namespace JALNERO.Core.Starmap
{
    public class FleetPopulator
    {
        State state;
        /// <summary>
        /// May be null. It only keeps Campaign fleets out of that one system; distances are
        /// measured from state.starMap.startingSystem instead.
        /// </summary>
        StarSystem playerStart;
        public FleetPopulator(State state, StarSystem playerStart = null)
        {
            this.state = state;
            this.playerStart = playerStart;
        }

        /// <summary>
        /// Returns the systems that received a fleet, in dictionary key order. It returns an empty
        /// array when the starting value is zero or below, or when no roll succeeds.
        /// </summary>
        public StarSystem[] populateEnemies()
        {
            // Shared across all factions, so a system already used by an earlier faction is skipped.
            // Each fleet arrives once, in the pass of its own faction.
            Dictionary<StarSystem, StarFleet> fleetsByLocation = new Dictionary<StarSystem, StarFleet>();

            // A zero or negative enemyStartingValue skips all placement, so no fleets are created.
            if (state.gameOptions.enemyStartingValue > 0)
            {
                List<Faction> factions = state.factionStates.factionDataCollection.getEnemies(state.factionStates.localPlayerFaction);
                StarSystem playerStartSystem = state.starMap.startingSystem;

                for (int i = 0; i < factions.Count; i++)
                {
                    // Mining ships are dropped so fleets are built only from ships with canMine
                    // false.
                    List<ShipData> allowedShips = factions[i].getPreferredShips();
                    allowedShips.RemoveAll(item => item.canMine);
                    
                    // Recomputed for each faction, so in Skirmish every faction gets its own
                    // random station system.
                    List<StarSystem> usableLocations = getUsableLocations();
                    List<StarSystem> placedThisPass = new List<StarSystem>();
                    // An empty candidate list, as in ScenarioTest or the test and title game
                    // types, places nothing for that faction.
                    if (usableLocations.Count > 0)
                    {
                        // Maps the system's distance fraction to a spawn chance, passing through
                        // each key. Systems within 0.05 of the start get chance 0, and the
                        // farthest system gets 1. At fraction 0.2 the chance is 0.4.
                        AnimationCurve percentageChanceFunction = new AnimationCurve();
                        percentageChanceFunction.AddKey(new Keyframe(0, 0));
                        percentageChanceFunction.AddKey(new Keyframe(0.05f, 0f));
                        percentageChanceFunction.AddKey(new Keyframe(0.2f, 0.4f)); //Add some more randomness at the front-end
                        percentageChanceFunction.AddKey(new Keyframe(0.5f, 0.7f)); //But cluster things closer to the playerStart
                        percentageChanceFunction.AddKey(new Keyframe(1, 1));
                        
                        // Maps the same distance fraction to a share of the faction's budget,
                        // through each key. At fraction 0.2 it gives 0.05, and at 0.7 it gives
                        // 0.8.
                        AnimationCurve percentStrengthFunction = new AnimationCurve();
                        percentStrengthFunction.AddKey(new Keyframe(0, 0));
                        percentStrengthFunction.AddKey(new Keyframe(0.2f, 0.05f));
                        percentStrengthFunction.AddKey(new Keyframe(0.7f, 0.8f));
                        percentStrengthFunction.AddKey(new Keyframe(1, 1));
                        // The starting value is split evenly across enemy factions and scaled by
                        // difficulty. For example, 1200 over 3 factions at difficulty 2 gives 800
                        // per faction. Every placed fleet of the faction draws its budget from
                        // this same figure; it is not shared out between them.
                        int strengthPerFaction = Mathf.RoundToInt((float)state.gameOptions.enemyStartingValue / factions.Count * state.gameOptions.difficulty);
                        // The distance to the farthest system is the denominator that puts every
                        // candidate's distance fraction in the range 0 to 1.
                        float maxDistance = Vector2.Distance(playerStartSystem.coords, state.starMap.getMostDistantSystemFrom(playerStartSystem).coords);
                        for (int j = 0; j < usableLocations.Count; j++) //point = System.coords / MaxDistance //The further from center the higher the value
                        {
                            float percentDistanceFromCenter = Vector2.Distance(usableLocations[j].coords, playerStartSystem.coords) / maxDistance;
                            float percentageChance = percentageChanceFunction.Evaluate(percentDistanceFromCenter); //The further from centre the more chance
                            float percentStrength = percentStrengthFunction.Evaluate(percentDistanceFromCenter);
                            
                            // For the example above, a system at fraction 0.2 gets round(0.05 ×
                            // 800) = 40 strength to spend on ships.
                            int averageStrength = Mathf.RoundToInt(percentStrength * strengthPerFaction);
                            // A chance of 0 can never beat a roll from Random.Range(0f, 1f), so
                            // systems close to the start are never chosen.
                            if (!fleetsByLocation.ContainsKey(usableLocations[j]) && UnityEngine.Random.Range(0f, 1f) < percentageChance)
                            {
                                StarFleet newFleet = new StarFleet(usableLocations[j], factions[i]);
                                // The name tier comes from the strength fraction, not from the
                                // ship budget. Below 0.1 is a scout fleet, below 0.3 a patrol,
                                // below 0.6 a strike fleet, below 0.8 a sector defence fleet, and
                                // anything else a fleet of the line.
                                if (percentStrength < 0.1)
                                {
                                    newFleet.setName(getTranslatedText("fleetScout", "Scout fleet"));
                                }
                                else if (percentStrength < 0.3)
                                {
                                    newFleet.setName(getTranslatedText("fleetPatrol", "PAtrol fleet"));
                                }
                                else if (percentStrength < 0.6)
                                {
                                    newFleet.setName(getTranslatedText("fleetStrike", "Strike fleet"));
                                } else if(percentStrength < 0.8)
                                {
                                    newFleet.setName(getTranslatedText("fleetSectorDefence", "Sector defence fleet"));
                                    // Only the two strongest tiers are marked as station guards.
                                    newFleet.setStationGuard(true);
                                }
                                else {
                                    newFleet.setName(getTranslatedText("fleetOfTheLine", "Fleet of the line"));
                                    newFleet.setStationGuard(true);
                                }

                                int shipsStrengthRemaining = averageStrength;
                                // A fresh copy for each fleet, so pruning unaffordable ships here
                                // does not shrink the faction's list for later systems.
                                List<ShipData> factionShips = new List<ShipData>(allowedShips);
                                // Ends when the budget is spent or nothing affordable is left. For
                                // example, with 40 to spend and ships costing 15 and 30, picking
                                // the 30 leaves 10. The next round then prunes both ships and
                                // stops with one ship.
                                while (shipsStrengthRemaining > 0 && factionShips.Count > 0)
                                {
                                    // Collected first and removed afterwards so the list is not
                                    // changed while it is being indexed. Because the remaining
                                    // budget only falls, a ship pruned here never becomes
                                    // affordable again for this fleet.
                                    List<ShipData> shipsThatAreTooExpensive = new List<ShipData>();
                                    for (int shipLookup = 0; shipLookup < factionShips.Count; shipLookup++)
                                    {
                                        if (factionShips[shipLookup].tradeCost > shipsStrengthRemaining)
                                        {
                                            shipsThatAreTooExpensive.Add(factionShips[shipLookup]);
                                        }
                                    }

                                    for (int s = 0; s < shipsThatAreTooExpensive.Count; s++)
                                    {
                                        factionShips.Remove(shipsThatAreTooExpensive[s]);
                                    }
                                    
                                    if (factionShips.Count > 0)
                                    {
                                        // Picks uniformly among the ships that still fit the
                                        // remaining budget and builds each from its prefab's
                                        // default loadout.
                                        ShipStock newShipForFleet = new ShipStock(state.loadoutManager.getDefaultLoadout(factionShips[UnityEngine.Random.Range(0, factionShips.Count)].getPrefabName()), factions[i], usableLocations[j], state, "", false);
                                        newFleet.add(newShipForFleet, true);
                                        // The cost is read from the created ship's own data, so
                                        // the amount subtracted is whatever that stock reports.
                                        shipsStrengthRemaining = shipsStrengthRemaining - newShipForFleet.getGameData<ShipData>().tradeCost;
                                    }
                                    else
                                    {
                                        // No affordable ship is left, so zero stops the loop even
                                        // though some budget is unspent.
                                        shipsStrengthRemaining = 0;
                                    }
                                }

                                // A fleet that got no ships, for example when the budget rounded
                                // to 0, is disbanded and its system is not recorded. A later
                                // faction may then still use that system.
                                if (newFleet.shipCount() > 0)
                                {
                                    fleetsByLocation.Add(usableLocations[j], newFleet);
                                    placedThisPass.Add(usableLocations[j]);
                                }
                                else
                                {
                                    newFleet.disband();
                                }
                            }
                        }

                        // This runs inside the faction loop, for the fleets placed in this pass only.
                        foreach (StarSystem placedLocation in placedThisPass)
                        {
                            // Arrival is handled only after every candidate of the faction has
                            // been rolled, so the location pass itself never sees these fleets in
                            // their systems.
                            placedLocation.processArrival(fleetsByLocation[placedLocation], false);
                        }
                    }
                }
            }
            // Only systems whose fleet got at least one ship are keys, one per system, whichever
            // faction placed it.
            return fleetsByLocation.Keys.ToArray();
        }
        /// <summary>
        /// Builds the candidate systems for one faction pass according to the game type; only
        /// Campaign and Skirmish can return anything.
        /// </summary>
        List<StarSystem> getUsableLocations()
        {
            List<StarSystem> usableLocations = new List<StarSystem>();

            switch (state.gameOptions.gameType)
            {
                case GameType.Campaign:
                    usableLocations = new List<StarSystem>(state.starMap.starSystems);
                    // The constructor's playerStart is excluded here; when it was left null,
                    // nothing is removed by this step.
                    if (usableLocations.Contains(playerStart))
                    {
                        usableLocations.Remove(playerStart);
                    }

                    //Remove mission locations and occupied locations
                    List<StarSystem> locationsToRemove = new List<StarSystem>();
                    for (int i = 0; i < usableLocations.Count; i++)
                    {
                        if (usableLocations[i].missionData != null)
                        {
                            locationsToRemove.Add(usableLocations[i]);
                        }
                        else if (usableLocations[i].getAllShips(state.factionStates.worldFaction).Count > 0)
                        {
                            locationsToRemove.Add(usableLocations[i]);
                        }
                    }

                    for (int j = 0; j < locationsToRemove.Count; j++)
                    {
                        usableLocations.Remove(locationsToRemove[j]);
                    }
                    break;
                case GameType.Skirmish:
                    usableLocations = new List<StarSystem>();
                    // Skirmish offers exactly one system, chosen by the star map among systems
                    // with a station for the enemy factions.
                    usableLocations.Add(state.starMap.getRandomSystemWithStation(state.factionStates.factionDataCollection.getEnemies(state.factionStates.localPlayerFaction)));
                    break;
                case GameType.ScenarioTest:
                    usableLocations = new List<StarSystem>();
                    break;
                // These game types also get no candidates, so populateEnemies places no fleets in
                // them.
                case GameType.UnitTestRandomMap:
                case GameType.UnitTestHub:
                case GameType.TitleScreen:
                    usableLocations = new List<StarSystem>();
                    break;
            }

            // A game type not listed in the switch falls through with the empty list created at
            // the start.
            return usableLocations;
        }

        /// <summary>
        /// Static, so one table handle is shared by all FleetPopulator instances and created only
        /// on the first lookup after localization is ready.
        /// </summary>
        static UnityEngine.Localization.LocalizedStringTable strategicStrings;
        /// <summary>
        /// Looks up a fleet name in the "Strategic" string table, passing ifUnavailable to
        /// Localize.GetTranslatedText.
        /// </summary>
        public string getTranslatedText(string key, string ifUnavailable)
        {
            if (!LocalizationSettings.InitializationOperation.IsDone)
            {
                Debug.Log("Localization not initialized yet");
                // Before localization finishes initialising, the raw key is returned, not the
                // ifUnavailable text.
                return key;
            }
            if (strategicStrings == null)
            {
                strategicStrings = new UnityEngine.Localization.LocalizedStringTable("Strategic"); //I assume this can get quite expensive so we should reuse the existing one if possible
            }
            return Localize.GetTranslatedText(key, strategicStrings, ifUnavailable);
        }
    }
}
