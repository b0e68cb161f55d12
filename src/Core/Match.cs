/*
 * Builds and runs one game session, owning the shared State, the strategic AI manager and the
 * pause and speed controls. A new game runs the main constructor and then setupNew. setupNew
 * generates the star map, activates and starts the campaign, and applies starting funds and
 * colours. It then unlocks tech and fills the map with stations, fleets, missions, relay stations
 * and asteroids. A saved game instead runs resetTo, which rebuilds State from saved data, then
 * setupLoaded. Every population method reads and writes state, so state must be set first, and
 * pausing and game speed both drive Unity's Time.timeScale through the shared paused flag.
 */
using JALNERO.Core;
using JALNERO.Core.Campaign;
using JALNERO.Core.Campaign.AI;
using JALNERO.Core.DFScript.Campaigns;
using JALNERO.Core.DFScript.Missions;
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.GameState.Stock.Shipyards;
using JALNERO.Core.Starmap;
using JALNERO.Core.Supervisor;
using JALNERO.Data;
using JALNERO.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Localization.Settings;

namespace JALNERO.Core
{
    public class Match
    {
        /// <summary>
        /// Index into gameSpeedSteps that resetGameSpeed returns to; 2 selects 1.0, normal speed.
        /// </summary>
        private int gameSpeedDefaultSetting = 2;
        /// <summary>
        /// Current index into gameSpeedSteps. setGameSpeed keeps it within 0 to 5, but
        /// setGameSpeedAbsolute stores whatever value it is given.
        /// </summary>
        private int gameSpeedSetting = 2;

        public State state;
        public StarSystem initialSystem;
        public StrategicAIManager strategicAI;
        /// <summary>
        /// Time scale for each speed setting: six steps from quarter speed to eight times speed, at
        /// indices 0 to 5.
        /// </summary>
        float[] gameSpeedSteps = new float[] { 0.25f, 0.5f, 1.0f, 2.0f, 4.0f, 8.0f };

        // various things
        private bool paused;
        /// <summary>
        /// Lets ordersEnabled report true while paused. setPaused forces it back to true whenever
        /// it unpauses.
        /// </summary>
        private bool pauseOrdersAllowed;

        /// <summary>
        /// Builds a fresh session for a new game; setupNew is expected to follow to generate and
        /// populate the map.
        /// </summary>
        public Match(GameType gameType, CampaignData campaignData = null, GameOptions gameOptions = null)
          {
            if (campaignData == null)
            {
                // With no campaign given, the campaign package registered for the game type
                // supplies one.
                campaignData = CampaignPackage.getCampaignFromGameType(gameType).campaignData;
            }

            state = new State(campaignData.getCampaignPackage());
            // The AI manager is given this match after state has been assigned, so it can already
            // reach the new State.
            strategicAI = new StrategicAIManager(this);
            state.campaign = new DFScript.Campaigns.Campaign(state.campaignPackage.campaignData, state);
            // Defaults are applied to the options object that the new State created, before any
            // caller-supplied options are considered.
            setDefault(gameType, campaignData);

            if (gameOptions != null)
            {
                // Caller options replace the defaulted object wholesale, so the values setDefault
                // wrote to options are discarded. Tech unlocked for skirmish stays, because it
                // lives in state.tech.
                state.gameOptions = gameOptions;
            }
        }

        /// <summary>
        /// Leaves state and strategicAI null; resetTo must run before any member that reads state.
        /// </summary>
        public Match()
        {

        }

        /// <summary>
        /// Rebuilds the session from saved data: a new State for the campaign named by the saved
        /// id, filled by importStateData, a fresh AI manager and the option defaults for the saved
        /// game type. setupLoaded is expected to follow to finish the load.
        /// </summary>
        public void resetTo(Data.GameState.StateData cachedGame)
        {
            state = new State( CampaignPackage.getCampaign(cachedGame.campaignId) );
            state.importStateData(cachedGame);
            strategicAI = new StrategicAIManager(this);
            setDefault(cachedGame);
        }

        /// <summary>
        /// Resets options to the game type's defaults, then reads campaign settings from
        /// newCampaignData, which is null when the parameter defaults are used.
        /// </summary>
        public void setDefault(GameType gameType = GameType.Campaign, CampaignData newCampaignData = null)
        {
            state.gameOptions.setDefault(gameType);
            state.gameOptions.getCampaignSettings(newCampaignData);

            if (gameType == GameType.Skirmish)
            {
                // Only factions reported active get the full unlock; inactive factions keep
                // whatever tech state they already had.
                List<Data.Faction> factions = state.factionStates.factionDataCollection.getActiveFactions();

                //all techs are unlocked for all factions by default in skirmish
                for (int i = 0; i < factions.Count; i++)
                {
                    state.tech.unlockAllFactionTech(factions[i]);
                }
            }
        }

        /// <summary>
        /// Unlike the other overload, this reads no campaign settings and unlocks no tech; it only
        /// resets options for the saved game type.
        /// </summary>
        public void setDefault(Data.GameState.StateData stateData)
        {
            state.gameOptions.setDefault(stateData.gameType);
        }

        //sets up a new game.
        public void setupNew()
        {
            
            // A new StarMap replaces any previous one; it is empty until generate runs below.
            state.starMap = new StarMap(state);

            NameGenerator ng;

            // use our hex code convention for mainhub for chinese!
            if (LocalizationSettings.SelectedLocale.Identifier.Code == "zh-Hans")
            {
                ng = new NameGenerator( NameGenerator.Mode.HubCode );
            }
            else
            {
                ng = new NameGenerator( NameGenerator.Mode.Hub );
            }
                
            // The steps run in a fixed order: generation, campaign activation, new-game options,
            // campaign start, starter tech, then population. populateNewMap walks
            // starMap.starSystems, which generate fills.
            state.starMap.generate(ng);
            state.campaign.activateCampaign();
            applyNewGameOptions();
            state.campaign.startCampaign();
            unlockStarterTech();
            populateNewMap();
        }

        //sets up a loaded game from save.
        public void setupLoaded(Data.GameState.StateData saveGame)
        {
            // Assumes resetTo has already rebuilt state, including starMap. Missions are restored
            // from the save before the campaign activates. Funds and AI chances are left as saved,
            // and only the colours are reapplied.
            populateMapLoaded(saveGame);
            state.campaign.activateCampaign();
            applyLoadedGameOptions();
        }

        private void populateMapLoaded(Data.GameState.StateData saveGame)
        {
            state.starMap.populateMissions(saveGame);
        }

        private void applyCommonOptions()
        {
            // Faction 0 receives the player's colours. mapColor is reworked only when the chosen
            // colour differs from the stored areas colour. Dark colours, with every channel under
            // 0.2, are lifted by 0.2 each, so (0.1, 0.05, 0.15) becomes (0.3, 0.25, 0.35). Any
            // other colour is scaled by 0.7, so (1, 0.5, 0) becomes (0.7, 0.35, 0).
            if (state.campaignPackage.factionData.getById(0).areas != state.gameOptions.playerColor)
            {
                state.campaignPackage.factionData.getById(0).mapColor = state.gameOptions.playerColor;

                if (state.campaignPackage.factionData.getById(0).mapColor.r < 0.2f
                    && state.campaignPackage.factionData.getById(0).mapColor.g < 0.2f
                    && state.campaignPackage.factionData.getById(0).mapColor.b < 0.2f)
                {
                    state.campaignPackage.factionData.getById(0).mapColor = new Color(
                        state.campaignPackage.factionData.getById(0).mapColor.r + 0.2f,
                        state.campaignPackage.factionData.getById(0).mapColor.g + 0.2f,
                    state.campaignPackage.factionData.getById(0).mapColor.b + 0.2f);
                }
                else
                {
                    state.campaignPackage.factionData.getById(0).mapColor = new Color(
                        state.campaignPackage.factionData.getById(0).mapColor.r * 0.7f,
                        state.campaignPackage.factionData.getById(0).mapColor.g * 0.7f,
                    state.campaignPackage.factionData.getById(0).mapColor.b * 0.7f);
                }
            }

            // areas and line1 are always overwritten, so once they match the options a later call
            // skips the mapColor rework above.
            state.campaignPackage.factionData.getById(0).areas = state.gameOptions.playerColor;
            state.campaignPackage.factionData.getById(0).line1 = state.gameOptions.playerStripeColor;
        }

        private void applyNewGameOptions()
        {
            // The local player gets playerStartingValue. Each faction in the player's enemies list
            // then gets enemyStartingValue; factions outside that list keep their funds.
            state.factionStates.setFunds(state.factionStates.localPlayerFaction.factionId, state.gameOptions.playerStartingValue, false);

            for (int i = 0; i < state.factionStates.localPlayerFaction.enemies.Count; i++)
            {
                state.factionStates.setFunds(state.factionStates.localPlayerFaction.enemies[i].factionId, state.gameOptions.enemyStartingValue, false);
            }

            // Copies the AI movement, station-build and ship-build chances from each faction's
            // data into the live faction states. This covers every faction in the collection, not
            // only active ones.
            for (int i = 0; i < state.factionStates.factionDataCollection.factions.Count; i++)
            {
                Data.Faction f = state.factionStates.factionDataCollection.factions[i];

                state.factionStates.setAiMovementChance(f.factionId, f.aiMovementChance, false);
                state.factionStates.setAiStationBuildChance(f.factionId, f.aiStationBuildChance, false);
                state.factionStates.setAiShipBuildChance(f.factionId, f.aiShipBuildChance, false);
            }

            //player colour options etc
            applyCommonOptions();
        }

        private void applyLoadedGameOptions()
        {
            applyCommonOptions();
        }

        public void populateNewMap()
        {
            // Station count is rounded up from the coverage fraction; for example, 30 systems at
            // 0.25 coverage gives ceil(7.5) = 8 stations.
            populateStations(Mathf.CeilToInt(state.starMap.starSystems.Count * state.gameOptions.stationCoverage));

            // setup prior to specific locations for fleet population 
            initialSystem = setPlayerStartConditions();

            // Keeps a starting system set by the map or by the skirmish station placement. Only
            // when none is set does the chosen player start take its place.
            if (state.starMap.startingSystem == null)
            {
                state.starMap.startingSystem = initialSystem;
            }

            // applies effects
            if (state.campaignPackage.campaignData.populateLocationEffects)
            {
                LocationEffectPopulator loEffPop = new LocationEffectPopulator();
                loEffPop.populateRandomly(state.starMap);
            }

            // The fleet's arrival point comes from the named reference system when the campaign
            // gives one. Otherwise it is the start's first link, or null when there is no start
            // system or it has no links.
            string dataStr = state.campaignPackage.campaignData.startingFleetArrivedFrom;

            // default start fleet
            StarSystem initialWormhole;
            if (dataStr != "")
            {
                initialWormhole = state.starMap.findByRefName( dataStr );
            }
            else if (initialSystem != null)
            {
                if (initialSystem.links.Count > 0 )
                {
                    initialWormhole = initialSystem.links[0];
                }
                else
                {
                    initialWormhole = null;
                }
                    
            }
            else
            {
                initialWormhole = null;
            }
            
            // startWithDefaultFleet ignores the campaign's startingFleet list; otherwise only that
            // list is used.
            if (state.campaignPackage.campaignData.startWithDefaultFleet)
            {
                populateDefaultFleet(initialSystem, initialWormhole);
            }
            else
            { // given data fleet
                populateStartFleet(initialSystem, initialWormhole, state.campaignPackage.campaignData.startingFleet);
            }

            // enemy adjustments
            if (state.campaignPackage.campaignData.populateEnemies)
            {
                // The enemy populator receives the player's start system.
                FleetPopulator fleetPopulator = new FleetPopulator(state, initialSystem);
                fleetPopulator.populateEnemies();
            }

            // A null save populates missions without saved data. The loop below may then give a
            // random mission to systems that are still without one.
            state.starMap.populateMissions(null);

            if (state.campaignPackage.campaignData.populateRandomMissions)
            {
                for (int i = 0; i < state.starMap.starSystems.Count; i++)
                {
                    if (state.starMap.starSystems[i].missionData == null)
                    {
                        // chooseMission may leave missionData null, in which case no Mission
                        // object is attached.
                        state.starMap.starSystems[i].chooseMission(false);

                        if (state.starMap.starSystems[i].missionData != null)
                        {
                            state.starMap.starSystems[i].setMission(new Mission(state.starMap.starSystems[i].missionData, state.starMap.starSystems[i], state));
                        }
                    }
                }
            }

            // already existing ships present at starting locations
            state.starMap.populateStartingShips(state.campaignPackage.starmapData);

            // relay satellites for zone control locations
            populateRelayStations();

            // Asteroid value is also scaled by map size; for example, 20 systems at 2.5 per
            // location gives ceil(50) = 50 total ore value.
            populateAsteroids(Mathf.CeilToInt( state.starMap.starSystems.Count * state.gameOptions.resourcesPerLocation));

            // Runs after every station, fleet and asteroid has been placed. Each shipyard is cast
            // to LocationShipyard, so a system holding another shipyard type throws
            // InvalidCastException here.
            for (int i = 0; i < state.starMap.starSystems.Count; i++)
            {
                ((LocationShipyard)state.starMap.starSystems[i].shipyard).updateFaction();
            }
        }
        
        /// <summary>
        /// Picks the player's start system from the campaign's startLocation rule, optionally
        /// claims its station, and sets the tactical system. A rule with no matching branch, or a
        /// lookup that finds nothing, leaves the result null.
        /// </summary>
        public StarSystem setPlayerStartConditions()
        {
            StarSystem chosen = null;


            if (state.campaignPackage.campaignData.startLocation == GameOptions.StartLocation.WithFacilityStation)
            {
                // Draws a random system holding a station of any faction allied to the player.
                chosen = state.starMap.getRandomSystemWithStation(state.factionStates.factionDataCollection.getAllies(state.factionStates.localPlayerFaction), false);
            }
            else if (state.campaignPackage.campaignData.startLocation == GameOptions.StartLocation.WithAlliedStation)
            {
                chosen = state.starMap.getRandomSystemWithStation( new List<Faction>() {state.factionStates.localPlayerFaction}, false);
            }
            else if (state.campaignPackage.campaignData.startLocation == GameOptions.StartLocation.NextToAlliedStation)
            {
                // Uses the first link of a random system holding a player station, so that system
                // must have at least one link.
                chosen = state.starMap.getRandomSystemWithStation(new List<Faction>() { state.factionStates.localPlayerFaction }, false).links[0];
            }
            else if (state.campaignPackage.campaignData.startLocation == GameOptions.StartLocation.Anywhere)
            {
                chosen = state.starMap.getRandomSystem();
            }
            else if (state.campaignPackage.campaignData.startLocation == GameOptions.StartLocation.StarmapDefined)
            {
                chosen = state.starMap.startingSystem;
            }
            else if (state.campaignPackage.campaignData.startLocation == GameOptions.StartLocation.CampaignDefined)
            {
                chosen = state.starMap.findByRefName(state.campaignPackage.campaignData.startLocationSystem);
            }
            else if (state.campaignPackage.campaignData.startLocation == GameOptions.StartLocation.MapHub)
            {
                chosen = state.starMap.mainHub;
            }

            // Claiming hands the start's outfitting station to the player; see
            // setSystemStationFaction.
            if (state.campaignPackage.campaignData.claimStation)
            {
                setSystemStationFaction(chosen, state.factionStates.localPlayerFaction);
            }


            //set gamestate to TACTICAL (starting a battle mode)
            if (state.campaignPackage.campaignData.startInTacticalMode)
            {
                // With tactical mode on, the game opens in battle mode at the start system;
                // otherwise the tactical system is cleared.
                state.setTacticalSystem(chosen);
                Debug.Log("Starting at " + chosen);
            }
            else
            {
                state.setTacticalSystem(null);
            }

            return chosen;
        }

        //Adds stations scattered around the map for each of the active factions.
        public void populateStations(int totalStations = 10)
        {
            // Behaviour depends on game type, and totalStations is read only by the Campaign and
            // UnitTestRandomMap branch. Game types with no case here add no stations.
            switch (state.gameOptions.gameType)
            {
                case GameType.Campaign:
                case GameType.UnitTestRandomMap:
                    // A copy is taken so that drawn systems can be removed without changing the
                    // star map's own list.
                    List<StarSystem> systems = new List<StarSystem>(state.starMap.starSystems);
                    List<Faction> validFactions = state.factionStates.factionDataCollection.factions.Where(x => x.includeInStationPrepopulate).ToList();

                    // no valid faction, then continue with no prestations pre-populated
                    if (validFactions.Count <= 0)
                    {
                        return;
                    }

                    // Each iteration places one station in a random system not yet drawn, so no
                    // system gets two. Once systems run out, the remaining iterations do nothing;
                    // for example, 8 stations on a 5-system map yields 5.
                    for (int i = 0; i < totalStations; i++)
                    {
                        if (systems.Count > 0)
                        {
                            int systemChoice = UnityEngine.Random.Range(0, systems.Count);
                            Faction faction = validFactions[UnityEngine.Random.Range(0, validFactions.Count)];
                            // The station type is a random entry from the faction's preferred
                            // stations, built from its default loadout.
                            ShipStock station = new ShipStock(state.loadoutManager.getDefaultLoadout(faction.getPreferredStations()[UnityEngine.Random.Range(0, faction.getPreferredStations().Count)].getPrefabName()),
                                faction, systems[systemChoice], state);

                            station.setStatus(StockItemStatus.Active);


                            systems[systemChoice].getMainStationFleet(faction).add(station);
                            systems[systemChoice].stationCount++;
                            // Removing the drawn system makes the draw without replacement.
                            systems.Remove(systems[systemChoice]);
                        }

                    }

                break;
                


                case GameType.Skirmish:
                case GameType.UnitTestHub:
                    // pos walks through activeFactions in order, giving each active faction one
                    // staging station.
                    int pos = 0;
                    List<Faction> activeFactions = state.campaignPackage.factionData.getActiveFactions();

                    for (int i = 0; i < state.starMap.starSystems.Count; i++)
                    {
                        // Non-hub systems take staging stations until every active faction has
                        // one. Later non-hub systems are left unchanged.
                        if (!state.starMap.starSystems[i].usedAsHub && pos < activeFactions.Count)
                        {
                            ShipStock stagingStation = new ShipStock("Prefabs/Units/Ships/bigStation", activeFactions[pos++], state.starMap.starSystems[i], state);
                            state.starMap.starSystems[i].getMainStationFleet(stagingStation.getFaction()).add(stagingStation);
                            state.starMap.starSystems[i].name = "Staging area";
                            // Overwritten for each staging system, so the last one placed becomes
                            // the starting system.
                            state.starMap.startingSystem = state.starMap.starSystems[i];
                        }
                        else if (state.starMap.starSystems[i].usedAsHub)
                        {
                            state.starMap.starSystems[i].name = "Battle area";
                            // Hub systems become battle areas that use the objective type chosen
                            // in the options.
                            state.starMap.starSystems[i].victoryCondition = state.gameOptions.objectiveType;
                        }

                    }

                    break;

                // The fixed test layout needs system 0 to have at least one link. A second station
                // is added only when a second link exists.
                case GameType.ScenarioTest:

                    Debug.Log("adding station to " + state.starMap.starSystems[0].links[0].name);
                    ShipStock testStationSpot = new ShipStock("Prefabs/Units/Ships/bigStation", state.factionStates.localPlayerFaction, state.starMap.starSystems[0].links[0], state);
                    state.starMap.starSystems[0].links[0].getMainStationFleet(state.factionStates.localPlayerFaction).add(testStationSpot);

                    Debug.Log("adding cruiser factory to " + state.starMap.starSystems[0].links[0].name);
                    ModuleStock cruiserYard = new ModuleStock("Modules/cruiserShipyard", state.factionStates.localPlayerFaction, state);
                    // The shipyard goes on port 8 and the marine squad on port 9 of the station.
                    testStationSpot.attachItem(cruiserYard, 8);

                    Debug.Log("adding bomber strike to " + state.starMap.starSystems[0].links[0].name);
                    ModuleStock bomberTest = new ModuleStock("Modules/marineSquad", state.factionStates.localPlayerFaction, state);
                    testStationSpot.attachItem(bomberTest, 9);

                    

                    if (state.starMap.starSystems[0].links.Count > 1)
                    {
                        Debug.Log("adding station to " + state.starMap.starSystems[0].links[1].name);
                        ShipStock testStationSpot2 = new ShipStock("Prefabs/Units/Ships/bigStation", state.factionStates.localPlayerFaction, state.starMap.starSystems[0].links[1], state);
                        state.starMap.starSystems[0].links[1].getMainStationFleet(state.factionStates.localPlayerFaction).add(testStationSpot2);

                        Debug.Log("adding cruiser factory to " + state.starMap.starSystems[0].links[1].name);
                        ModuleStock cruiserYard2 = new ModuleStock("Modules/carrierShipyard", state.factionStates.localPlayerFaction, state);
                        testStationSpot2.attachItem(cruiserYard2, 8);
                        
                        Debug.Log("adding bomber strike to " + state.starMap.starSystems[0].links[1].name);
                        ModuleStock bomberTest2 = new ModuleStock("Modules/marineSquad", state.factionStates.localPlayerFaction, state);
                        testStationSpot2.attachItem(bomberTest2, 9);
                    }

                    break;
            }

            
        }

        //Adds asteroids scattered around the map, in groups to allow mining.
        public void populateAsteroids(float totalValue)
        {
            List<StarSystem> systems;
            // Every game type starts from a copy of all star systems. The Skirmish, UnitTestHub
            // and TitleScreen branch then appends the hub systems again.
            switch (state.gameOptions.gameType)
            {


                case GameType.Campaign:
                case GameType.UnitTestRandomMap:
                    systems = new List<StarSystem>(state.starMap.starSystems);
                    break;

                case GameType.Skirmish:
                case GameType.UnitTestHub:
                case GameType.TitleScreen:

                    systems = new List<StarSystem>(state.starMap.starSystems);

                    for (int i = 0; i < state.starMap.starSystems.Count; i++)
                    {
                        if (state.starMap.starSystems[i].usedAsHub)
                        {
                            systems.Add(state.starMap.starSystems[i]);
                        }
                    }

                    break;

                case GameType.ScenarioTest:
                    systems = new List<StarSystem>(state.starMap.starSystems);
                    break;

                default:
                    systems = new List<StarSystem>(state.starMap.starSystems);
                    break;
            }

            
            

            // The budget is split by the map's system count, not by the size of the systems list.
            float amountForStarSystem = totalValue / state.starMap.starSystems.Count;

            List<ShipData> allItems = getMineableItems();
            List<ShipData> chosenItems = new List<ShipData>();
            for (int i = 0; i < systems.Count; i++)
            {
                // Each system receives its share plus a further 0.7 to 1.5 times that share, so
                // 1.7 to 2.5 times in all. For example, a share of 5 gives between 8.5 and 12.5
                // ore.
                float amount = (amountForStarSystem + ((amountForStarSystem) * UnityEngine.Random.Range(0.7f, 1.5f))) ;
                chosenItems.Clear();

                // A fresh copy is needed per system because stripItemsOverOreValue removes entries
                // from the list it is given.
                List<ShipData> availableItems = new List<ShipData>(allItems);

                float amountLeft = amount;

                // Repeatedly drops items worth more than the ore left, then picks one at random
                // and subtracts its ore. The loop ends once the budget is spent or no remaining
                // item fits, so the total never exceeds the system's budget.
                while (amountLeft > 0 && availableItems.Count > 0)
                {
                    availableItems = stripItemsOverOreValue(availableItems, amountLeft);

                    if (availableItems.Count > 0)
                    {
                        int itemChoice = UnityEngine.Random.Range(0, availableItems.Count);
                        chosenItems.Add(availableItems[itemChoice]);
                        amountLeft -= availableItems[itemChoice].ore;
                    }
                }

                
                // Systems whose budget fit no item get an empty list, and no fleets are created
                // for them.
                placeAsteroidsInSystem(chosenItems, systems[i]);
            }
        }

        public void placeAsteroidsInSystem(List<ShipData> items, StarSystem starSystem)
        {
            

            
            // Splits the items into groups of at most seven, each becoming its own hidden fleet;
            // for example, 16 items give groups of 7, 7 and 2.
            List<List<ShipData>> splitData = new List<List<ShipData>>();

            const int maxPerFleet = 7;
            int count = 0;
            while(count < items.Count)
            {
                splitData.Add(items.GetRange(count, Math.Min(maxPerFleet, items.Count - count)));
                count += maxPerFleet;
            }
            

            int numFleets = splitData.Count;
            // The division is integer: 3 fleets give 120 degrees and 7 give 51. Zero fleets skip
            // the loop below entirely.
            float fleetAngleSlice = numFleets > 0 ? 360 / numFleets : 0;
            for (int i = 0; i < splitData.Count; i++)
            {
                // Asteroid fleets belong to the world faction and are kept out of the fleet list.
                StarFleet fleet = new StarFleet(starSystem, state.factionStates.worldFaction);
                fleet.setName("Asteroids");
                fleet.setShowInList(false);

                // setup where the fleet center is first
           

                float sysDist = starSystem.smallestWormholeDistance() * UnityEngine.Random.Range(.4f, .8f);

                // The centre lies at 0.4 to 0.8 of the system's smallest wormhole distance, tilted
                // up to 25 degrees. Its yaw falls within one degree of its slice start, so group i
                // sits near angle slice times i.
                Vector3 fleetCenter = (Quaternion.Euler(UnityEngine.Random.Range(-25f, 25f), UnityEngine.Random.Range(fleetAngleSlice * i, fleetAngleSlice * i + 1), 0) * Vector3.forward).normalized * sysDist;

                // add ships to fleet in same way as stations
                for (int j = 0; j < splitData[i].Count; j++)
                {
                    ShipStock newStationStock = new ShipStock(splitData[i][j].prefabName,
                    state.factionStates.worldFaction,
                    starSystem,
                    state);


                    


                    // create a random location around the center
                    int tries = 0;
                    // Placement is checked against the entries getList returns for this fleet.
                    var fleetList = fleet.getList();
                    bool isFree = true;
                    Vector3 newPosition = Vector3.zero;
                    const float fleetItemMinDistance = 100;
                    float distFromCenter = fleetItemMinDistance;
                    // Tries up to 100 directions, starting 100 units from the centre and moving
                    // out by 25 to 100 units after each try. If every try overlaps, the last
                    // candidate is used anyway.
                    do
                    {
                        isFree = true;
                        newPosition = (Quaternion.Euler(UnityEngine.Random.Range(-60f, 60f), UnityEngine.Random.Range(-180f, 180f), 0) * Vector3.forward).normalized * distFromCenter;

                        for (int k = 0; k < fleetList.Count; k++)
                        {
                            // A spot is rejected when it lies closer to any existing member than
                            // the two radii plus a 60-unit gap.
                            if (Vector3.Distance(fleetList[k].position, fleetCenter + newPosition) < fleetList[k].getGameData<ShipData>().radius + (newStationStock.getGameData<ShipData>().radius + 60))
                            {
                                isFree = false;
                            }
                        }

                        tries++;

                        distFromCenter += UnityEngine.Random.Range(fleetItemMinDistance * 0.25f, fleetItemMinDistance);
                    } while (!isFree && tries < 100);




                    // set the position to fleet center + random position
                    newStationStock.position = fleetCenter + newPosition;
                    // Rotation is random, using the same pitch and yaw ranges as the placement
                    // direction.
                    newStationStock.rotation = Quaternion.Euler(UnityEngine.Random.Range(-60f, 60f), UnityEngine.Random.Range(-180f, 180f), 0);


                    // add to the fleet
                    fleet.add(newStationStock);

                }
            }
        }



        /// <summary>
        /// Removes, from the list passed in, every item whose ore exceeds maxOre, and returns that
        /// same list object. An item whose ore equals maxOre is kept.
        /// </summary>
        public List<ShipData> stripItemsOverOreValue(List<ShipData> items, float maxOre)
        {
            List<ShipData> removeList = new List<ShipData>();
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].ore > maxOre)
                {
                    removeList.Add(items[i]);
                }
            }

            for (int i = 0; i < removeList.Count; i++)
            {
                items.Remove(removeList[i]);
            }

            return items;
        }

        /// <summary>
        /// Collects every ShipData marked canBeMined, then adds the small asteroid five more times.
        /// This makes it the most likely pick during asteroid budgeting.
        /// </summary>
        public List<ShipData> getMineableItems()
        {
            List<ShipData> items = new List<ShipData>();
            foreach (KeyValuePair<string, ShipData> item in ShipData.list)
            {
                if (item.Value.canBeMined)
                {
                    items.Add(item.Value);
                }

            }

            items.Add(GameDataGlobal.find<ShipData>("Prefabs/Units/Asteroids/asteroidSmall"));
            items.Add(GameDataGlobal.find<ShipData>("Prefabs/Units/Asteroids/asteroidSmall"));
            items.Add(GameDataGlobal.find<ShipData>("Prefabs/Units/Asteroids/asteroidSmall"));
            items.Add(GameDataGlobal.find<ShipData>("Prefabs/Units/Asteroids/asteroidSmall"));
            items.Add(GameDataGlobal.find<ShipData>("Prefabs/Units/Asteroids/asteroidSmall"));

            return items;
        }
        /// <summary>
        /// In every zone-control system, places one relay station per wormhole. Each relay gets its
        /// own hidden world-faction fleet and is numbered from 1.
        /// </summary>
        public void populateRelayStations()
        {
            for (int i = 0; i < state.starMap.starSystems.Count; i++)
            {
                if (state.starMap.starSystems[i].victoryCondition == VictoryConditionInfo.VictoryCondition.ZoneControl)
                {
                    // area to add these
                    StarSystem systemToUse = state.starMap.starSystems[i];

                    // loop thorough wormholes - they need one for each wormhole but extreme case
                    for (int j = 0; j < systemToUse.links.Count; j++)
                    {
                        StarSystem otherPos;
                        // Relays sit between neighbouring wormholes in link order, with the first
                        // one paired with the last link to wrap around.
                        if (j == 0)
                        {
                            // first is the last if there is more than one, otherwise just the system itself (it's too far out otherwise)
                            if (systemToUse.links.Count > 1)
                            {
                                otherPos = systemToUse.links[systemToUse.links.Count - 1];
                            }
                            else
                            {
                                otherPos = systemToUse;
                            }
                        }
                        else
                        {
                            // it's whatever wormhole is previous to it
                            otherPos = systemToUse.links[j - 1];
                        }

                        Vector3 wormholeLoc = systemToUse.getWormholeCoords(systemToUse.links[j]);
                        Vector3 otherLoc = systemToUse.getWormholeCoords(otherPos);

                        StarFleet fleet = new StarFleet(systemToUse, state.factionStates.worldFaction);
                        fleet.setName("Relay station");
                        fleet.setShowInList(false);

                        ShipStock newStationStock = new ShipStock("Prefabs/Units/Ships/relayStation",
                            state.factionStates.worldFaction,
                            systemToUse,
                            state);
                        // The relay sits at 85% of the midpoint between the two wormhole
                        // positions, pulling it toward the system centre. For example, wormholes
                        // at (1000, 0, 0) and (0, 0, 1000) give (425, 0, 425).
                        newStationStock.setPosition(new Vector3((wormholeLoc.x + otherLoc.x) / 2 * 0.85f, (wormholeLoc.y + otherLoc.y) / 2 * 0.85f, (wormholeLoc.z + otherLoc.z) / 2 * 0.85f), Quaternion.identity);
                        newStationStock.setName("Relay Station " + (j + 1).ToString());
                        fleet.add(newStationStock);
                    }
                }
            }
        }

        /// <summary>
        /// With tech tree data, the player gets every tree item flagged unlocked, and AI factions
        /// get all their tech. If no tree item is flagged, or there is no tree data,
        /// unlockDefaultTech is used instead. The campaign's startingTech list is unlocked in every
        /// case.
        /// </summary>
        public void unlockStarterTech()
        {
            if (state.campaignPackage.techTreeData != null)
            {
                List<TechTreeItemData> startTech = new List<TechTreeItemData>();

                for (int i = 0; i < state.campaignPackage.techTreeData.Count; i++)
                {
                    startTech.AddRange
                        (state.campaignPackage.techTreeData[i].techTreeItems.Where(x => x.unlocked).ToList());
                }

                if (startTech.Count > 0)
                {
                    for (int i = 0; i < startTech.Count; i++)
                    {
                        // Each unlocked tree item is resolved to its game data by prefab name
                        // before being added for the player.
                        var data = GameDataGlobal.findTech(startTech[i].techReference.gameDataPrefabName);
                        state.tech.add(state.factionStates.localPlayerFaction, data);
                    }

                    // ai factions not using tech tree just unlock everything
                    List<Faction> activeFactions = state.factionStates.factionDataCollection.getActiveFactions();
                    for (int i = 0; i < activeFactions.Count; i++)
                    {
                        if (activeFactions[i].isAi)
                        {
                            state.tech.unlockAllFactionTech(activeFactions[i]);
                        }
                    }
                }
                else
                {
                    unlockDefaultTech();
                }

                // Runs after the tree or default unlocks, so startingTech adds to whichever of the
                // two applied.
                state.tech.unlockFromList( state.campaignPackage.campaignData.startingTech );
            }
            else
            {
                unlockDefaultTech();
                state.tech.unlockFromList( state.campaignPackage.campaignData.startingTech );
            }
        }

        /// <summary>
        /// Gives the player five fixed ship types and every active AI faction all of its tech. The
        /// log line always reports missing tech data, even when tree data exists but no item in it
        /// starts unlocked.
        /// </summary>
        private void unlockDefaultTech()
        {
            state.tech.add(state.factionStates.localPlayerFaction, GameDataGlobal.find<ShipData>("Prefabs/Units/Ships/Knight"));
            state.tech.add(state.factionStates.localPlayerFaction, GameDataGlobal.find<ShipData>("Prefabs/Units/Ships/utility"));
            state.tech.add(state.factionStates.localPlayerFaction, GameDataGlobal.find<ShipData>("Prefabs/Units/Ships/ggapc"));
            state.tech.add(state.factionStates.localPlayerFaction, GameDataGlobal.find<ShipData>("Prefabs/Units/Ships/bomber2"));
            state.tech.add(state.factionStates.localPlayerFaction, GameDataGlobal.find<ShipData>("Prefabs/Units/Ships/ggbomber"));

            // ai factions not using tech tree just unlock everything
            List<Faction> activeFactions = state.factionStates.factionDataCollection.getActiveFactions();
            for (int i = 0; i < activeFactions.Count; i++)
            {
                if (activeFactions[i].isAi)
                {
                    state.tech.unlockAllFactionTech(activeFactions[i]);
                }
            }

            UnityEngine.Debug.Log("Unlocking default tech as campaign has no tech data");
        }

        

        /// <summary>
        /// Spawns the campaign's preset ships for the player, with the turrets and modules listed
        /// for each port. An empty list does nothing and leaves initialPlayerFleet unset.
        /// startingSystem must be non-null, because its station is read before anything is spawned.
        /// </summary>
        public void populateStartFleet(StarSystem startingSystem, StarSystem startingWormhole, List<Data.ShipPresetData> startingPrefabs)
        {
            if (startingPrefabs.Count > 0)
            {
                Faction playerfaction = state.factionStates.localPlayerFaction;
                StarFleet startFleet = new StarFleet(startingSystem, playerfaction);
                ShipStock stock;
                TurretStock turretStock;
                ModuleStock modStock;


                ShipData sd;
                // When any preset is a station, the station already in the start system is
                // destroyed and erased so that the preset replaces it.
                var baseStation = startingSystem.getStation();
                if (baseStation != null)
                {
                    bool wasStationCreatedHere = false;
                    for( int i = 0; i < startingPrefabs.Count; i++ )
                    {
                        sd = GameDataGlobal.find<ShipData>(startingPrefabs[i].shipPrefabName);
                        if (sd != null && sd.isStation)
                        {
                            wasStationCreatedHere = true;
                        }
                    }


                    

                    if ( wasStationCreatedHere )
                    {
                        baseStation.destroy();
                        baseStation.erase();
                    }

                }

                
                

                // spawn ships at starting system
                for (int j = 0; j < startingPrefabs.Count; j++)
                {
                    stock = new ShipStock(startingPrefabs[j].shipPrefabName,
                        playerfaction,
                        startingSystem,
                        state);

                    // any turrets needed
                    for (int k = 0; k < startingPrefabs[j].turrets.Count; k++)
                    {
                        turretStock = new TurretStock(startingPrefabs[j].turrets[k].turretPrefabName,
                            playerfaction,
                            state);

                        stock.attachItem(turretStock, startingPrefabs[j].turrets[k].port);
                    }

                    // any modules needed
                    for (int k = 0; k < startingPrefabs[j].modules.Count; k++)
                    {
                        modStock = new ModuleStock(startingPrefabs[j].modules[k].modulePrefabName,
                            playerfaction,
                            state);

                        stock.attachItem(modStock, startingPrefabs[j].modules[k].port);
                    }

                    // Non-station ships arrive through hyperspace from startingWormhole and join
                    // the start fleet. Station presets become active in place and are not added to
                    // the fleet.
                    if (!stock.getGameData<ShipData>().isStation)
                    {
                        // needs to travel in from where they choose
                        stock.setStatus(StockItemStatus.Hyperspace);
                        stock.arrivedFrom = startingWormhole;
                        startFleet.add(stock);
                    }
                    else
                    { // can start active at the location
                        stock.setStatus(StockItemStatus.Active);
                    }
                    
                }

                // The fleet is recorded even when it holds no ships because every preset was a
                // station.
                state.initialPlayerFleet = startFleet;
            }
        }

        /// <summary>
        /// Builds a fixed starting force of 2 Knights, 2 recon frigates, 4 APCs and 1 carrier. All
        /// of them arrive through hyperspace from startingWormhole, and the fleet is stored as
        /// initialPlayerFleet.
        /// </summary>
        public void populateDefaultFleet(StarSystem startingSystem, StarSystem startingWormhole)
        {
            ShipStock stock;
            StarFleet startFleet = new StarFleet(startingSystem, state.factionStates.localPlayerFaction);

            // spawn 2 Knights
            for (int i = 0; i < 2; i++)
            {
                stock = new ShipStock(state.loadoutManager.getDefaultLoadout("Prefabs/Units/Ships/Knight"),
                    state.factionStates.localPlayerFaction,
                    startingSystem,
                    state);

                // needs to travel in from where they choose
                stock.setStatus(StockItemStatus.Hyperspace);
                stock.arrivedFrom = startingWormhole;
                // Random.Range over ints excludes its upper bound, so this draws 3, 4 or 5 and
                // picks the third, fourth or fifth rank from the top. For example, with 8 ranks
                // the index is 5, 4 or 3, so at least 5 veterancy ranks must exist.
                stock.setXp(VeterancyData.byXpAscending[VeterancyData.byXpAscending.Count - UnityEngine.Random.Range(3, 6)].xpRequired);
                startFleet.add(stock);
            }

            // 2 recon frigates
            for (int i = 0; i < 2; i++)
            {
                stock = new ShipStock(state.loadoutManager.getDefaultLoadout("Prefabs/Units/Ships/recon-frigate"),
                    state.factionStates.localPlayerFaction,
                    startingSystem,
                    state);

                stock.setStatus(StockItemStatus.Hyperspace);
                stock.arrivedFrom = startingWormhole;
                stock.setXp(VeterancyData.byXpAscending[VeterancyData.byXpAscending.Count - UnityEngine.Random.Range(3, 6)].xpRequired);
                startFleet.add(stock);
            }

            // 4 APCs
            for (int i = 0; i < 4; i++)
            {
                stock = new ShipStock(state.loadoutManager.getDefaultLoadout("Prefabs/Units/Ships/ggapc")
                    , state.factionStates.localPlayerFaction, startingSystem, state);

                stock.setStatus(StockItemStatus.Hyperspace);
                stock.arrivedFrom = startingWormhole;
                stock.setXp(VeterancyData.byXpAscending[VeterancyData.byXpAscending.Count - UnityEngine.Random.Range(3, 6)].xpRequired);
                startFleet.add(stock);
            }

            // carrier
            for (int i = 0; i < 1; i++)
            {
                stock = new ShipStock(state.loadoutManager.getDefaultLoadout("Prefabs/Units/Ships/odysseyCarrier"),
                    state.factionStates.localPlayerFaction,
                    startingSystem,
                    state);

                stock.setStatus(StockItemStatus.Hyperspace);
                stock.arrivedFrom = startingWormhole;
                // The carrier gets the top rank, but it arrives with no attachments and at 20%
                // hull.
                stock.setXp(VeterancyData.byXpAscending.Last().xpRequired);
                stock.removeAllAttachments();
                stock.setHullByFraction(0.2f);
                startFleet.add(stock);
            }

            state.initialPlayerFleet = startFleet;
        }

        /// <summary>
        /// Lists each distinct location of the stock returned for allPlayerShipsHyperspace, in
        /// first-seen order. The Contains check makes it quadratic in the number of ships.
        /// </summary>
        public List<StarSystem> getSystemsWithPlayerPresence()
        {
            var stockItems = ShipStock.getStock(StockManager.allPlayerShipsHyperspace);

            List<StarSystem> returnList = new List<StarSystem>();

            for (int i = 0; i < stockItems.Count; i++)
            {
                if (!returnList.Contains(stockItems[i].getLocation()))
                {
                    returnList.Add(stockItems[i].getLocation());
                }
            }

            return returnList;
        }

        /// <summary>
        /// Hands the system's outfitting station to the given faction. A system without one is left
        /// unchanged and nothing is logged.
        /// </summary>
        public void setSystemStationFaction(StarSystem starSystem, Faction to)
        {
            var stockitem = starSystem.getOutfittingStation();

            if (stockitem != null)
            {
                stockitem.setFaction(to);
                Debug.Log("Claimed starting station: " + starSystem.name);
            }
            
        }

        public bool isPaused()
        {
            return paused;
        }

        /// <summary>
        /// Pausing sets timeScale to 0. Unpausing restores the current speed step and forces
        /// pauseOrdersAllowed true, whatever ordersAllowed says. The change event fires on every
        /// call, even when the pause state does not change.
        /// </summary>
        public void setPaused(bool newPauseState, bool ordersAllowed = false )
        {
            paused = newPauseState;
            pauseOrdersAllowed = ordersAllowed;

            if (paused)
            {
                Time.timeScale = 0;
            }
            else
            {
                Time.timeScale = gameSpeedSteps[gameSpeedSetting];
                pauseOrdersAllowed = true;
            }

            Service<SupervisorService>.GetInstance().events.FirePauseStateChange(newPauseState);
        }
        /// <summary>
        /// Steps the speed index by change, clamped to 0 to 5; for example, setting 4 plus 3 gives
        /// 7, which clamps to 5 (8x).
        /// </summary>
        public void setGameSpeed(int change)
        {
            gameSpeedSetting += change;
            if (gameSpeedSetting > gameSpeedSteps.Length - 1)
            {
                gameSpeedSetting = gameSpeedSteps.Length - 1;
            }
            else if (gameSpeedSetting < 0)
            {
                gameSpeedSetting = 0;
            }

            applyGameSpeed();
        }

        /// <summary>
        /// value is stored unclamped and must be 0 to 5, or indexing gameSpeedSteps fails when the
        /// speed is applied or read.
        /// </summary>
        public void setGameSpeedAbsolute(int value)
        {
            gameSpeedSetting = value;
            applyGameSpeed();
        }

        public void resetGameSpeed()
        {
            gameSpeedSetting = gameSpeedDefaultSetting;
            applyGameSpeed();
        }

        /// <summary>
        /// While paused, only the setting changes; setPaused applies it to timeScale on unpause.
        /// </summary>
        private void applyGameSpeed()
        {
            if (!isPaused())
            {
                Time.timeScale = gameSpeedSteps[gameSpeedSetting];
            }
        }

        public float getGameSpeed()
        {
            return gameSpeedSteps[gameSpeedSetting];
        }

        /// <summary>
        /// Orders are allowed whenever the game runs, and while paused only if setPaused was given
        /// ordersAllowed.
        /// </summary>
        public bool ordersEnabled()
        {
            return !paused || pauseOrdersAllowed;
        }
    }
}
