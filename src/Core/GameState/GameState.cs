/*
 * Holds the game's options and the mutable per-faction and loadout state, plus the export/import
 * pairs that save and restore that state. GameOptions is filled from a game type by setDefault and
 * from campaign data by getCampaignSettings; FactionStates reads its AI build modifiers.
 * FactionStates keeps one FactionStateData per faction id, fires GameEvents on changes unless told
 * to stay silent, and computes income and upkeep from the faction's ShipStock and every star
 * system. Each produced amount is scaled by a percent buff read from a per-faction location-effect
 * cache, which is rebuilt whole on any lookup miss and after import. LoadoutManager seeds its
 * loadouts and per-ship defaults from ShipData.list and keeps the defaults map pointing at objects
 * in its loadout list.
 */
namespace JALNERO.Core.GameState
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using JALNERO.Core;
    using JALNERO.Core.Attributes;
    using JALNERO.Core.Events;
    using JALNERO.Core.Starmap;
    using JALNERO.Data;
    using static JALNERO.Data.GameState.StateData;
    using UnityEngine;

    [JSONOutputSkip("tradeCost", "displayName")]
    public class GameOptions : GameData
    {
        public float difficulty = 1.0f;
        public float xpRateGainModifier = 1.0f;
        public bool useTurnControls = true;
        public int starmapMovesPerTurn = 2;
        public GameType gameType;
        public int turnTime = 10;
        public VictoryConditionInfo.VictoryCondition objectiveType;
        public bool instantBuild;
        /// <summary>
        /// These two starting values keep their defaults unless getCampaignSettings receives
        /// non-null campaign data.
        /// </summary>
        public int enemyStartingValue = 160000;
        public int playerStartingValue = 5000;
        public int mapSizeX = 900;
        public int mapSizeY = 700;
        public int hubCount = 10;
        public float enemyMoveModifier = 1.0f;
        /// <summary>
        /// enemyBuildModifier and enemyStationBuildModifier multiply the stored AI chances in
        /// getAiShipBuildChance and getAiStationBuildChance, so 2.0 doubles the chance those
        /// getters report.
        /// </summary>
        public float enemyBuildModifier = 1.0f;
        public float enemyStationBuildModifier = 1.0f;
        /// <summary>
        /// Starts at 0 and is only set by getCampaignSettings.
        /// </summary>
        public float stationCoverage;
        public float resourcesPerLocation = 25000;

        /// <summary>
        /// Both colours come from the campaign faction with id 0, copied from its areas and line1
        /// colours.
        /// </summary>
        public Color playerColor;
        public Color playerStripeColor;

        /// <summary>
        /// Every member has an explicit number, so reordering the members does not change the
        /// integer each one maps to.
        /// </summary>
        public enum StartLocation
        {
            WithAlliedStation=0,
            WithFacilityStation=1,
            Anywhere=2,
            NextToAlliedStation=3,
            StarmapDefined=4,
            CampaignDefined=5,
            MapHub=6
        }

        /// <summary>
        /// Only Skirmish turns on instantBuild and turns off turn controls. objectiveType is set
        /// only for Skirmish, UnitTestHub and TitleScreen; the other types keep whatever objective
        /// was there before. An unlisted type changes nothing but gameType.
        /// </summary>
        public void setDefault(GameType gameType=GameType.Campaign)
        {
            this.gameType = gameType;
            switch (gameType)
            {
                case GameType.Campaign:
                    {
                        instantBuild = false;
                        useTurnControls = true;
                        break;
                    }
                case GameType.Skirmish:
                    {
                        instantBuild = true;
                        objectiveType = VictoryConditionInfo.VictoryCondition.StationCapture;
                        useTurnControls = false;
                        break;
                    }
                case GameType.UnitTestHub:
                    {
                        instantBuild = false;
                        objectiveType = VictoryConditionInfo.VictoryCondition.StationCapture;
                        useTurnControls = true;
                        break;
                    }
                case GameType.ScenarioTest:
                    {
                        instantBuild = false;
                        useTurnControls = true;
                        break;
                    }
                case GameType.TitleScreen:
                    {
                        objectiveType = VictoryConditionInfo.VictoryCondition.ZoneControl;
                        instantBuild = false;
                        useTurnControls = true;
                        break;
                    }
                case GameType.UnitTestRandomMap:
                    {
                        instantBuild = false;
                        useTurnControls = true;
                        break;
                    }
                default: break;
            }
        }

        /// <summary>
        /// A null argument leaves every option unchanged. Otherwise the map size, hub count,
        /// station coverage and both starting values are overwritten from the campaign data, and
        /// the player colours are read from faction id 0 of its campaign package.
        /// </summary>
        internal void getCampaignSettings(CampaignData newCampaignData)
        {
            if (newCampaignData != null)
            {
                enemyStartingValue = newCampaignData.enemyStartingValue;
                playerStartingValue = newCampaignData.playerStartingValue;
                mapSizeX = newCampaignData.mapSizeX;
                mapSizeY = newCampaignData.mapSizeY;
                hubCount = newCampaignData.hubCount;
                stationCoverage = newCampaignData.stationCoverage;

                playerColor = newCampaignData.getCampaignPackage().factionData.getById(0).areas;
                playerStripeColor = newCampaignData.getCampaignPackage().factionData.getById(0).line1;
            }
        }
    }

    /// <summary>
    /// Per-category resource totals. getIncomingResources fills all four fields and sets total as
    /// their sum. getUpkeepResourceCost leaves locations at 0 and adds to total as it goes.
    /// </summary>
    public class ResourceInfo
    {
        public int ships;
        public int stations;
        public int locations;
        public int total;
    }

    public class FactionStates : IGameState<FactionStateDataCollection>
    {
        public State state;
        /// <summary>
        /// Keyed by factionId. Every getter and setter below indexes this directly, so an id with
        /// no entry throws KeyNotFoundException.
        /// </summary>
        private Dictionary<int, FactionStateData> factionStates = new Dictionary<int, FactionStateData>();
        public FactionData factionDataCollection;
        public Faction localPlayerFaction;
        public Faction worldFaction;
        public Faction defaultEnemyFaction;

        /// <summary>
        /// Maps factionId to star system to the StrategicEffect built up for that faction there.
        /// updateLocationEffectsCache clears and rebuilds the whole cache in one pass.
        /// </summary>
        public Dictionary<int, Dictionary<StarSystem, StrategicEffect>> factionEffectCache = new Dictionary<int, Dictionary<StarSystem, StrategicEffect>>();

        /// <summary>
        /// Creates one FactionStateData per faction in the campaign package, with only factionId
        /// set. Two factions with the same id would make Dictionary.Add throw. The shortcut fields
        /// are filled after the dictionary is built.
        /// </summary>
        public FactionStates(State state)
        {
            this.state = state;
            factionDataCollection = state.campaignPackage.factionData;
            for (int i = 0; i < factionDataCollection.factions.Count; i++)
            {
                factionStates.Add(factionDataCollection.factions[i].factionId, new FactionStateData()
                {
                    factionId = factionDataCollection.factions[i].factionId
                });
            }
            setShortCuts();
        }

        /// <summary>
        /// Scans every faction. If more than one faction is of Player type, the last one scanned
        /// wins. defaultEnemyFaction is the first entry returned by getEnemies for that player.
        /// When the player has no enemies, it keeps its earlier value.
        /// </summary>
        public void setShortCuts()
        {
            for (int i = 0; i < factionDataCollection.factions.Count; i++)
            {
                if (factionDataCollection.factions[i].uniqueType == FactionUniqueType.Player)
                {
                    localPlayerFaction = factionDataCollection.factions[i];
                    if (factionDataCollection.getEnemies(factionDataCollection.factions[i]).Count > 0)
                    {
                        defaultEnemyFaction = factionDataCollection.getEnemies(factionDataCollection.factions[i]).First();
                    }
                }
                if (factionDataCollection.factions[i].uniqueType == FactionUniqueType.WorldFaction)
                {
                    worldFaction = factionDataCollection.factions[i];
                }
            }
        }

        public int getFunds(int factionId)
        {
            return factionStates[factionId].funds;
        }

        /// <summary>
        /// Writes the value as given, with no floor at zero, unlike addToFunds.
        /// </summary>
        public void setFunds(int factionId, int newFunds, bool silent = false)
        {
            factionStates[factionId].funds = newFunds;
            if (!silent)
            {
                Service<GameEvents>.GetInstance().FireFundsChange(factionDataCollection.getById(factionId));
            }
        }

        /// <summary>
        /// The result is floored at zero. For example, funds of 100 with a change of -250 end at 0,
        /// not -150. Pass silent to skip the FundsChange event, for example during bulk updates.
        /// </summary>
        public void addToFunds(int factionId, int change, bool silent = false)
        {
            factionStates[factionId].funds+=change;
            if (factionStates[factionId].funds < 0)
            {
                factionStates[factionId].funds = 0;
            }

            if (!silent)
            {
                Service<GameEvents>.GetInstance().FireFundsChange(factionDataCollection.getById(factionId));
            }
        }

        public int getResearch(int factionId)
        {
            return factionStates[factionId].research;
        }

        public void setResearch(int factionId, int newResearch, bool silent = false)
        {
            factionStates[factionId].research = newResearch;

            if (!silent)
            {
                Service<GameEvents>.GetInstance().FireResearchChange(factionDataCollection.getById(factionId));
            }
        }

        /// <summary>
        /// No floor is applied here, so research can go negative.
        /// </summary>
        public void addToResearch(int factionId, int change, bool silent = false)
        {
            factionStates[factionId].research += change;

            if (!silent)
            {
                Service<GameEvents>.GetInstance().FireResearchChange(factionDataCollection.getById(factionId));
            }
        }

        public int getProtomatter(int factionId)
        {
            return factionStates[factionId].protomatter;
        }

        /// <summary>
        /// newCrew is the value stored as protomatter.
        /// </summary>
        public void setProtomatter(int factionId, int newCrew, bool silent = false)
        {
            factionStates[factionId].protomatter = newCrew;

            if (!silent)
            {
                Service<GameEvents>.GetInstance().FireProtomatterChange(factionDataCollection.getById(factionId));
            }
        }

        public float getAiMovementChance(int factionId)
        {
            return factionStates[factionId].aiMovementChance;
        }

        /// <summary>
        /// With relative set, newChance is added to the stored chance; otherwise it replaces it.
        /// Either way the result is clamped to 0..1, so a stored 0.8 plus 0.5 gives 1.0.
        /// </summary>
        public void setAiMovementChance(int factionId, float newChance, bool relative)
        {
            if (!relative)
            {
                factionStates[factionId].aiMovementChance = Mathf.Clamp01(newChance);
            }
            else
            {
                factionStates[factionId].aiMovementChance = Mathf.Clamp01(factionStates[factionId].aiMovementChance + newChance);
            }
        }

        /// <summary>
        /// Only the stored value is clamped. With the modifier the result can pass 1: a stored 0.6
        /// with a modifier of 2 returns 1.2. Pass includeModifier false to get the raw stored
        /// chance.
        /// </summary>
        public float getAiStationBuildChance(int factionId, bool includeModifier = true)
        {
            if (includeModifier)
            {
                return factionStates[factionId].aiStationBuildChance * state.gameOptions.enemyStationBuildModifier;
            }
            else
            {
                return factionStates[factionId].aiStationBuildChance;
            }
        }

        public void setAiStationBuildChance(int factionId, float newChance, bool relative)
        {
            if (!relative)
            {
                factionStates[factionId].aiStationBuildChance = Mathf.Clamp01(newChance);
            }
            else
            {
                factionStates[factionId].aiStationBuildChance = Mathf.Clamp01(factionStates[factionId].aiStationBuildChance + newChance);
            }
        }

        /// <summary>
        /// Same scheme as the station chance, but the multiplier is enemyBuildModifier.
        /// </summary>
        public float getAiShipBuildChance(int factionId, bool includeModifier = true)
        {
            if (includeModifier)
            {
                return factionStates[factionId].aiShipBuildChance * state.gameOptions.enemyBuildModifier;
            }
            else
            {
                return factionStates[factionId].aiShipBuildChance;
            }
        }

        public void setAiShipBuildChance(int factionId, float newChance, bool relative)
        {
            if (!relative)
            {
                factionStates[factionId].aiShipBuildChance = Mathf.Clamp01(newChance);
            }
            else
            {
                factionStates[factionId].aiShipBuildChance = Mathf.Clamp01(factionStates[factionId].aiShipBuildChance + newChance);
            }
        }

        /// <summary>
        /// Unlike addToFunds, there is no floor at zero.
        /// </summary>
        public void addToProtomatter(int factionId, int change, bool silent = false)
        {
            factionStates[factionId].protomatter += change;
            if (!silent)
            {
                Service<GameEvents>.GetInstance().FireProtomatterChange(factionDataCollection.getById(factionId));
            }
        }

        /// <summary>
        /// Adds each stock's upkeepResourceCost into the stations or ships bucket, depending on
        /// ShipData.isStation, and also into total. Unlike the income methods, it does not recheck
        /// getFaction() against f, and it applies no location buff.
        /// </summary>
        public ResourceInfo getUpkeepResourceCost(Faction f)
        {
            ResourceInfo retVal = new ResourceInfo();

            Stock.ShipStockSearch shipStocks = new Stock.ShipStockSearch();
            shipStocks.setFaction(new List<Faction>() { f });
            shipStocks.setStatus(new List<Stock.StockItemStatus> { });

            IList<Stock.ShipStock> ss = Stock.ShipStock.getStock(shipStocks);
            int upkeepCost = 0;
            for (int i = 0; i < ss.Count; i++)
            {
                // Assigned rather than accumulated. It holds only this stock's upkeep, and the
                // buckets below do the summing.
                upkeepCost = ss[i].getGameData<ShipData>().upkeepResourceCost;

                if (ss[i].getGameData<ShipData>().isStation)
                {
                    retVal.stations += upkeepCost;
                }
                else
                {
                    retVal.ships += upkeepCost;
                }
                retVal.total += upkeepCost;
            }
            return retVal;
        }

        /// <summary>
        /// Removes resources from locations in two passes. The first pass covers each stock owned
        /// by f, extracting at the stock's location. The second covers every star system,
        /// extracting its location-effect resourceExtract. Both amounts are scaled by that
        /// location's resourceProductionBuff, read as a percent, and floored.
        /// </summary>
        public void ExtractResources(Faction f)
        {
            Stock.ShipStockSearch shipStocks = new Stock.ShipStockSearch();
            shipStocks.setFaction(new List<Faction>() { f });
            shipStocks.setStatus(new List<Stock.StockItemStatus> { });

            IList<Stock.ShipStock> ss = Stock.ShipStock.getStock(shipStocks);
            int addedResources = 0;
            for (int i = 0; i < ss.Count; i++)
            {
                if (ss[i].getFaction() == f)
                {
                    if (ss[i].getLocation() == null)
                    {
                        Debug.LogError("Null location for ship/station: " + ss[i].getFaction().name + " " + ss[i].getGameData<ShipData>().getDisplayName());
                    }

                    // The buff is a percent: an extraction of 40 with a buff of 25 gives floor(40
                    // * 1.25) = 50.
                    addedResources = Mathf.FloorToInt(ss[i].getResourceExtraction() * (1 + getLocationEffect(f, ss[i].getLocation()).resourceProductionBuff * 0.01f));
                    ss[i].getLocation().ExtractResources(addedResources);
                }
            }

            //Also extract at all non-contested locations
            for (int i = 0; i < state.starMap.starSystems.Count; i++)
            {
                // Runs over every star system, not only those where f has a station. Where f has
                // no station, the cache holds a fresh StrategicEffect with nothing added to it.
                addedResources = Mathf.FloorToInt(getLocationEffect(f, state.starMap.starSystems[i]).resourceExtract * (1 + getLocationEffect(f, state.starMap.starSystems[i]).resourceProductionBuff * 0.01f));
                state.starMap.starSystems[i].ExtractResources(addedResources);
            }
        }

        /// <summary>
        /// Fills ships and stations from f's stocks, using bonus plus extraction scaled by the
        /// local resource buff, and fills locations from every star system's cached effect. total
        /// is computed only at the end, as the sum of the three.
        /// </summary>
        public ResourceInfo getIncomingResources(Faction f)
        {
            ResourceInfo retVal = new ResourceInfo();

            Stock.ShipStockSearch shipStocks = new Stock.ShipStockSearch();
            shipStocks.setFaction(new List<Faction>() { f });
            shipStocks.setStatus(new List<Stock.StockItemStatus> { });

            IList<Stock.ShipStock> ss = Stock.ShipStock.getStock(shipStocks);
            int addResources = 0;
            for (int i = 0; i < ss.Count; i++)
            {
                if (ss[i].getFaction() == f)
                {
                    if (ss[i].getLocation() == null)
                    {
                        Debug.LogError("Null location for ship/station: " + ss[i].getFaction().name + " " + ss[i].getGameData<ShipData>().getDisplayName());
                    }
                    
                    // Example: a bonus of 10 and an extraction of 30 with a 50 percent buff give
                    // floor(40 * 1.5) = 60.
                    addResources = Mathf.FloorToInt((ss[i].getResourceBonus() + ss[i].getResourceExtraction()) * (1+getLocationEffect(f, ss[i].getLocation()).resourceProductionBuff*0.01f));
                    if (ss[i].getGameData<ShipData>().isStation)
                    {
                        retVal.stations += addResources;
                    }
                    else
                    {
                        retVal.ships += addResources;
                    }
                }
            }
            //Also incoming from all non-contested locations
            for (int i = 0; i < state.starMap.starSystems.Count; i++)
            {
                // Flooring happens per system before summing, so fractions never carry between
                // systems.
                retVal.locations += Mathf.FloorToInt((getLocationEffect(f, state.starMap.starSystems[i]).resourceBonus + getLocationEffect(f, state.starMap.starSystems[i]).resourceExtract) * (1 + getLocationEffect(f, state.starMap.starSystems[i]).resourceProductionBuff * 0.01f));
            }

            retVal.total = retVal.ships + retVal.stations + retVal.locations;
            return retVal;
        }

        /// <summary>
        /// researchCost is the incoming research. It is the sum of each owned stock's research
        /// bonus and each system's researchBonus, each scaled by that location's
        /// researchProductionBuff percent and floored on its own.
        /// </summary>
        public int getIncomingResearch(Faction f)
        {
            int researchCost = 0;

            Stock.ShipStockSearch shipStocks = new Stock.ShipStockSearch();
            shipStocks.setFaction(new List<Faction>() { f });
            shipStocks.setStatus(new List<Stock.StockItemStatus> { });

            IList<Stock.ShipStock> ss = Stock.ShipStock.getStock(shipStocks);

            for (int i = 0; i < ss.Count; i++)
            {
                if (ss[i].getFaction() == f)
                {
                    if (ss[i].getLocation() == null)
                    {
                        Debug.LogError("Null location for ship/station: " + ss[i].getFaction().name + " " + ss[i].getGameData<ShipData>().getDisplayName());
                    }

                    researchCost += Mathf.FloorToInt(ss[i].getResearchBonus() * (1 + getLocationEffect(f, ss[i].getLocation()).researchProductionBuff * 0.01f));
                }
            }

            //Also incoming from all non-contested locations
            for (int i = 0; i < state.starMap.starSystems.Count; i++)
            {
                researchCost += Mathf.FloorToInt(getLocationEffect(f, state.starMap.starSystems[i]).researchBonus * (1 + getLocationEffect(f, state.starMap.starSystems[i]).researchProductionBuff * 0.01f));
            }

            return researchCost;
        }

        /// <summary>
        /// A plain sum of upkeepProtomatterCost over the stocks the search returns. No faction
        /// recheck and no location buff apply here.
        /// </summary>
        public int getUpkeepProtomatterCost(Faction f)
        {
            Stock.ShipStockSearch shipStocks = new Stock.ShipStockSearch();
            shipStocks.setFaction(new List<Faction>() { f });
            shipStocks.setStatus(new List<Stock.StockItemStatus> { });

            IList<Stock.ShipStock> ss = Stock.ShipStock.getStock(shipStocks);
            int protomatterCost = 0;

            for (int i = 0; i < ss.Count; i++)
            {
                protomatterCost += ss[i].getGameData<ShipData>().upkeepProtomatterCost;
            }
            return protomatterCost;
        }

        /// <summary>
        /// Same two-pass pattern as getIncomingResearch, using protomatter bonuses and
        /// protomatterProductionBuff.
        /// </summary>
        public int getIncomingProtomatter(Faction f)
        {
            int protomatterCost = 0;

            Stock.ShipStockSearch shipStocks = new Stock.ShipStockSearch();
            shipStocks.setFaction(new List<Faction>() { f });
            shipStocks.setStatus(new List<Stock.StockItemStatus> { });

            IList<Stock.ShipStock> ss = Stock.ShipStock.getStock(shipStocks);
            for (int i = 0; i < ss.Count; i++)
            {
                if (ss[i].getFaction() == f)
                {
                    if (ss[i].getLocation() == null)
                    {
                        Debug.LogError("Null location for ship/station: " + ss[i].getFaction().name + " " + ss[i].getGameData<ShipData>().getDisplayName());
                    }

                    protomatterCost += Mathf.FloorToInt(ss[i].getProtomatterBonus() * (1 + getLocationEffect(f, ss[i].getLocation()).protomatterProductionBuff * 0.01f));
                }
            }

            //Also incoming from all non-contested locations
            for (int i = 0; i < state.starMap.starSystems.Count; i++)
            {
                protomatterCost += Mathf.FloorToInt(getLocationEffect(f, state.starMap.starSystems[i]).protomatterBonus * (1 + getLocationEffect(f, state.starMap.starSystems[i]).protomatterProductionBuff * 0.01f));
            }

            return protomatterCost;
        }

        /// <summary>
        /// Each exported entry is a new FactionStateData, filled by parsing the live entry's JSON
        /// form, so the returned objects are separate instances from those held in factionStates.
        /// </summary>
        public FactionStateDataCollection exportStateData()
        {
            FactionStateDataCollection retVal = new FactionStateDataCollection();
            retVal.factionStateData = new List<FactionStateData>();

            FactionStateData newFactionStateData;
            foreach (KeyValuePair<int, FactionStateData> kvp in factionStates)
            {
                newFactionStateData = new FactionStateData();
                newFactionStateData.parse(kvp.Value.getJSONObject(false)[0][0]);
                retVal.factionStateData.Add(newFactionStateData);
            }
            return retVal;
        }

        /// <summary>
        /// Replaces all faction state with the given objects, storing them as they are rather than
        /// copying them. A repeated factionId makes Add throw. The location-effect cache is rebuilt
        /// afterwards, but the shortcut fields set by setShortCuts are not recomputed.
        /// </summary>
        public void importStateData(FactionStateDataCollection data)
        {
            factionStates.Clear();
            for (int i = 0; i < data.factionStateData.Count; i++)
            {
                Debug.Log("NFI: "+ data.factionStateData[i].factionId.ToString());
                factionStates.Add(data.factionStateData[i].factionId, data.factionStateData[i]);
            }
            updateLocationEffectsCache();
        }

        /// <summary>
        /// On a miss for either the faction or the system, the whole cache is rebuilt, not only the
        /// missing entry. A system that is not in state.starMap.starSystems is still missing after
        /// the rebuild, so the final index throws KeyNotFoundException.
        /// </summary>
        public StrategicEffect getLocationEffect(Faction f, StarSystem location)
        {
            if (!factionEffectCache.ContainsKey(f.factionId) || !factionEffectCache[f.factionId].ContainsKey(location))
            {
                updateLocationEffectsCache();
            }

            return factionEffectCache[f.factionId][location];
        }

        /// <summary>
        /// For each faction and each star system, it starts a fresh StrategicEffect. If the faction
        /// has a station there, it adds every location effect whose requiredStations list is empty
        /// or names that station's prefabName. Work grows with factions × systems × effects per
        /// system, and each lookup miss in getLocationEffect pays this full cost.
        /// </summary>
        public void updateLocationEffectsCache()
        {
            factionEffectCache.Clear();

            for (int j = 0; j < factionDataCollection.factions.Count; j++)
            {
                Dictionary<StarSystem, StrategicEffect> thisFactionCache = new Dictionary<StarSystem, StrategicEffect>();
                Stock.ShipStock station;
                for (int i = 0; i < state.starMap.starSystems.Count; i++)
                {
                    
                    station = state.starMap.starSystems[i].getStation(factionDataCollection.factions[j], false);

                    // The entry is added even when the faction has no station, so lookups for any
                    // listed system succeed, yielding an effect with nothing added.
                    thisFactionCache.Add(state.starMap.starSystems[i], new StrategicEffect());
                    if (station != null)
                    {
                        for (int k = 0; k < state.starMap.starSystems[i].locationEffects.Count; k++)
                        {
                            //If required stations is empty, add it
                            //Or, if theres some - check fi the station the faction has here is anywhere in that list
                            if (state.starMap.starSystems[i].locationEffects[k].requiredStations.Count == 0 || state.starMap.starSystems[i].locationEffects[k].requiredStations.Contains(station.getGameData<ShipData>().prefabName))
                            {
                                // Several matching effects at one system are merged into the same
                                // StrategicEffect through Add.
                                thisFactionCache[state.starMap.starSystems[i]].Add(state.starMap.starSystems[i].locationEffects[k].strategicEffect);
                            }
                        }
                    }
                }

                // Two factions with the same id would make this Add throw.
                factionEffectCache.Add(factionDataCollection.factions[j].factionId, thisFactionCache);
            }
        }
    }

    public class LoadoutManager : IGameState<LoadoutStateData>
    {
        /// <summary>
        /// loadouts holds every loadout. defaults maps a ship prefab name to one chosen loadout.
        /// The constructor and importStateData only store objects that are also in loadouts.
        /// </summary>
        private List<LoadoutData> loadouts;
        private Dictionary<string, LoadoutData> defaults;

        /// <summary>
        /// For each ship in ShipData.list, the cloned built-in loadout goes into both defaults and
        /// loadouts, so each ship starts with exactly one loadout.
        /// </summary>
        public LoadoutManager()
        {
            loadouts = new List<LoadoutData>();
            defaults = new Dictionary<string, LoadoutData>();
            //To start with, we get the built in loadouts as the default ones we should use
            foreach (KeyValuePair<string, ShipData> kvp in ShipData.list)
            {
                defaults.Add(kvp.Key, kvp.Value.defaultLoadout.Clone());
                loadouts.Add(defaults[kvp.Key]);

                // defaults and loadouts hold the same object, so stamping the prefab name here
                // also lets getLoadouts and getAnyLoadout match the list entry.
                defaults[kvp.Key].shipPresetData.shipPrefabName = kvp.Key;
            }
        }

        /// <summary>
        /// Being a default here means only that the loadout is not deleteable. It does not depend
        /// on the defaults map, so a loadout chosen through setDefault is not reported as default
        /// by this check.
        /// </summary>
        public bool isDefault(LoadoutData loadoutData)
        {
            return !loadoutData.deleteable;
        }

        /// <summary>
        /// Returns the ship's display name for a null or non-deleteable loadout, then the loadout's
        /// own displayName if that is non-empty. Otherwise it returns "Loadout for " plus the ship
        /// name, so an unnamed custom loadout for a ship displayed as X reads "Loadout for X".
        /// </summary>
        public String getName(LoadoutData loadoutData, ShipData shipData)
        {
            if (loadoutData == null)
            {
                return shipData.getDisplayName();
            }
            else
            {
                if(isDefault(loadoutData))
                {
                    return shipData.getDisplayName();
                }

                if (loadoutData.displayName != "")
                {
                    return loadoutData.displayName;
                }
            }

            return "Loadout for "+shipData.getDisplayName();
        }

        /// <summary>
        /// Linear search that returns the first loadout whose refName matches, or null when none
        /// does.
        /// </summary>
        public LoadoutData get(string refName)
        {
            for(int i=0;i< loadouts.Count; i++)
            {
                if (loadouts[i].refName == refName)
                {
                    return loadouts[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike Create, this adds the new loadout to the managed list. With a null shipData, the
        /// preset's prefab name keeps whatever LoadoutData starts with.
        /// </summary>
        public LoadoutData addLoadout(ShipData shipData)
        {
            LoadoutData loadout = new LoadoutData();
            loadout.displayName = "New loadout";
            if(shipData!=null)
            {
                loadout.shipPresetData.shipPrefabName = shipData.prefabName;
            }
            loadouts.Add(loadout);
            return loadout;
        }

        /// <summary>
        /// Returns a loadout that wraps the given preset but is not added to loadouts, so get,
        /// getLoadouts and export do not see it until it is stored elsewhere.
        /// </summary>
        public LoadoutData Create(ShipPresetData shipPresetData)
        {
            return new LoadoutData()
            {
                displayName = "New loadout",
                shipPresetData = shipPresetData,
            };
        }

        /// <summary>
        /// Returns null when the ship has no entry in defaults.
        /// </summary>
        public LoadoutData getDefaultLoadout(string ship)
        {
            LoadoutData val;
            if (defaults.TryGetValue(ship, out val))
            {
                return val;
            }
            return null;
        }

        /// <summary>
        /// Keyed by the loadout's own prefab name, replacing any earlier default for that ship. It
        /// does not add the loadout to the loadouts list.
        /// </summary>
        public void setDefault(LoadoutData loadoutData)
        {
            defaults[loadoutData.shipPresetData.shipPrefabName] = loadoutData;
        }

        /// <summary>
        /// Builds a new list on each call, in the order the loadouts are stored.
        /// </summary>
        public List<LoadoutData> getLoadouts(string shipPrefabName)
        {
            List<LoadoutData> lds = new List<LoadoutData>();
            for(int i=0;i<loadouts.Count; i++)
            {
                if(loadouts[i].shipPresetData.shipPrefabName== shipPrefabName)
                {
                    lds.Add(loadouts[i]);
                }
            }
            return lds;
        }

        /// <summary>
        /// Refuses to delete, and returns false, when this is the only loadout for its ship.
        /// Otherwise it removes the loadout. If the loadout was that ship's default, the default
        /// moves to the first remaining loadout with the same prefab name. Reading defaults here
        /// throws if the ship has no default entry.
        /// </summary>
        public bool deleteLoadout(LoadoutData loadoutData)
        {
            if (!isLastLoadoutForShip(loadoutData))
            {
                loadouts.Remove(loadoutData);
                if (defaults[loadoutData.shipPresetData.shipPrefabName] == loadoutData)
                {
                    defaults[loadoutData.shipPresetData.shipPrefabName] = getAnyLoadout(loadoutData.shipPresetData.shipPrefabName);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the first stored loadout for the prefab name, or null if there is none.
        /// </summary>
        public LoadoutData getAnyLoadout(string shipPrefabName)
        {
            for (int i = 0; i < loadouts.Count; i++)
            {
                if (loadouts[i].shipPresetData.shipPrefabName == shipPrefabName)
                {
                    return loadouts[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Counts the stored loadouts that share this loadout's prefab name. That count includes
        /// the loadout itself when it is stored. The result is true for a count of 0 or 1, so a
        /// ship with loadouts A and B gives false, and after deleting A, B gives true.
        /// </summary>
        public bool isLastLoadoutForShip( LoadoutData loadoutData)
        {
            int sc = 0;
            for (int i = 0; i < loadouts.Count; i++)
            {
                if (loadouts[i].shipPresetData.shipPrefabName == loadoutData.shipPresetData.shipPrefabName)
                {
                    sc++;
                }
            }
            if(sc>1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Loadouts are exported by reference. Defaults are written as prefab-name to refName
        /// pairs, which importStateData resolves back to objects.
        /// </summary>
        public LoadoutStateData exportStateData()
        {
            LoadoutStateData loadoutStateData = new LoadoutStateData();
            for(int i=0;i< loadouts.Count; i++)
            {
                loadoutStateData.loadoutData.Add(loadouts[i]);
            }

            foreach(KeyValuePair<string,LoadoutData> kvp in defaults)
            {
                LoadoutDefaultData loadoutDefaultData = new LoadoutDefaultData();
                loadoutDefaultData.shipPrefabName = kvp.Key;
                loadoutDefaultData.loadoutRefName = kvp.Value.refName;
                loadoutStateData.loadoutDefaultData.Add(loadoutDefaultData);
            }

            return loadoutStateData;
        }

        /// <summary>
        /// Restores the list, then rebuilds defaults by matching each saved refName against the
        /// restored loadouts. A saved default with no matching refName is dropped. If two loadouts
        /// share that refName, the second Add for the same prefab name throws. Ships absent from
        /// the saved data are not re-seeded from ShipData.list.
        /// </summary>
        public void importStateData(LoadoutStateData data)
        {
            loadouts = new List<LoadoutData>(data.loadoutData);
            defaults = new Dictionary<string, LoadoutData>();

            for (int i=0;i< data.loadoutDefaultData.Count;i++)
            {
                for(int j=0;j<loadouts.Count;j++)
                {
                    if (loadouts[j].refName == data.loadoutDefaultData[i].loadoutRefName)
                    {
                        defaults.Add(data.loadoutDefaultData[i].shipPrefabName, loadouts[j]);
                    }
                }
            }
            
        }

        /// <summary>
        /// Sums the tradeCost of each module, each turret, each fighter with a non-empty prefab
        /// name, and the hull. For example, two modules at 100, one turret at 250 and a hull at 800
        /// cost 1250. Only fighter entries are checked for an empty name.
        /// </summary>
        public int getPresetCost(ShipPresetData preset)
        {
            int presetCost = 0;
            for (int k = 0; k < preset.modules.Count; k++)
            {
                presetCost += GameDataGlobal.find<ModuleData>(preset.modules[k].modulePrefabName).tradeCost;
            }
            for (int k = 0; k < preset.turrets.Count; k++)
            {
                presetCost += GameDataGlobal.find<TurretData>(preset.turrets[k].turretPrefabName).tradeCost;
            }
            for (int k = 0; k < preset.fighters.Count; k++)
            {
                if (preset.fighters[k].fighterPrefabName != "")
                {
                    presetCost += GameDataGlobal.find<ShipData>(preset.fighters[k].fighterPrefabName).tradeCost;
                }
            }
            presetCost += GameDataGlobal.find<ShipData>(preset.shipPrefabName).tradeCost;

            return presetCost;
        }

        /// <summary>
        /// Positive when the current ship costs more: a current ship at 1200 against a loadout at
        /// 900 returns 300.
        /// </summary>
        public int getCostDifference(ShipPresetData currentShip, LoadoutData loadout2)
        {
            int loadout2Cost = getPresetCost(loadout2.shipPresetData);

            int currentShipCost = getPresetCost(currentShip);

            return currentShipCost - loadout2Cost;
        }

        /// <summary>
        /// Matches turrets and modules by both port and prefab name. Fighters and the hull prefab
        /// are not compared. Each entry of preset1 only needs some match in preset2, plus equal
        /// counts, so turrets [A, A] against [A, B] on the same port compare as equal.
        /// </summary>
        public bool compare(ShipPresetData preset1, ShipPresetData preset2)
        {
            for (int i=0; i<preset1.turrets.Count;i++)
            {
                bool hasTurret=false;
                for(int j=0;j<preset2.turrets.Count;j++)
                {
                    if(preset1.turrets[i].port == preset2.turrets[j].port && preset1.turrets[i].turretPrefabName== preset2.turrets[j].turretPrefabName)
                    {
                        hasTurret = true;
                    }
                }
                if(!hasTurret)
                {
                    return false;
                }
            }
            // The count check runs after the containment loop. Together they make every preset1
            // turret found in preset2 with the same number of entries on both sides.
            if(preset1.turrets.Count != preset2.turrets.Count)
            {
                return false;
            }
            for (int i = 0; i < preset1.modules.Count; i++)
            {
                bool hasModule = false;
                for (int j = 0; j < preset2.modules.Count; j++)
                {
                    if (preset1.modules[i].port == preset2.modules[j].port && preset1.modules[i].modulePrefabName == preset2.modules[j].modulePrefabName)
                    {
                        hasModule = true;
                    }
                }
                if (!hasModule)
                {
                    return false;
                }
            }
            if (preset1.modules.Count != preset2.modules.Count)
            {
                return false;
            }
            return true;
        }
    }

    public class MiscGameStateData : GameData
    {
        public float mapViewX;
        public float mapViewY;
    }
}
