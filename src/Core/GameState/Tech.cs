/*
 * Keeps per-faction research state: a level and an unlock flag for each game data item, plus
 * cached lists of tech tree items and allowed loot award types. add is the way levels grow: the
 * first add for an item sets level 1 and unlocks it, and later adds raise the level up to
 * maxTechLevel. Lookups treat a missing entry as level 1 and, for lootable items, as locked.
 * Export writes only the levels, grouped by faction id, and import replays add once per saved
 * level, so both levels and unlocks are rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using JALNERO.Data;
using JALNERO.Data.GameState;
using JALNERO.Core.Common.DropAwards;

using UnityEngine;

namespace JALNERO.Core.GameState
{
	public class Tech : IGameState<StateData.TechStateData>
	{
        /// <summary>
        /// Upper bound at which add stops raising a level.
        /// </summary>
        private int maxTechLevel = 1000;
        /// <summary>
        /// Level per item per faction; add is the only method here that writes to it.
        /// </summary>
        private Dictionary<Faction, Dictionary<GameDataGlobal, int>> itemLevels;
        /// <summary>
        /// Entries are only ever added with true, so within this class an item stays unlocked until
        /// init clears the dictionaries.
        /// </summary>
        private Dictionary<Faction, Dictionary<GameDataGlobal, bool>> itemUnlocks;
        private List<TechTreeItemData> allTechTreeItems;
        public State state;

        private List<AwardFactory.AwardType> allowedAwardTypes;

		public Tech(State state)
		{
            this.state = state;
            init();
        }

        /// <summary>
        /// Built on first call by concatenating the items of every tech tree in the campaign
        /// package, then cached until init clears it; callers get a read-only view.
        /// </summary>
        public IList<TechTreeItemData> getAllTechTreeItems()
		{
            if (allTechTreeItems == null)
			{
                allTechTreeItems = new List<TechTreeItemData>();
                for (int i = 0; i < state.campaignPackage.techTreeData.Count; i ++)
				{
                    allTechTreeItems.AddRange(state.campaignPackage.techTreeData[i].techTreeItems);
                }
			}

            return allTechTreeItems.AsReadOnly();
        }

        /// <summary>
        /// Built once and cached, so the campaign's loot flags are read only at the first call.
        /// Resource awards are added when the campaign allows them. Hull, turret and module
        /// blueprint awards are added when allowed and GameDataLootable.lootCount for that data
        /// type is above 0. Ship, research, protomatter and Random awards are never added.
        /// </summary>
        public List<AwardFactory.AwardType> getAllowedDropTypes()
		{
            if (allowedAwardTypes == null)
            {
                allowedAwardTypes = new List<AwardFactory.AwardType>();
                Array values = Enum.GetValues(typeof(AwardFactory.AwardType));
                for (int i = 0; i < values.Length; i++)
                {
                    AwardFactory.AwardType type = (AwardFactory.AwardType)values.GetValue(i);
                    switch (type)
                    {
                        case AwardFactory.AwardType.ShipAward:
                            break;
                        case AwardFactory.AwardType.ResearchAward:
                            break;
                        case AwardFactory.AwardType.ProtomatterAward:
                            break;
                        case AwardFactory.AwardType.ResourceAward:
                            if (state.campaignPackage.campaignData.lootDropResources)
                                allowedAwardTypes.Add(type);
                            break;
                        case AwardFactory.AwardType.HullBlueprintAward:
                            if (state.campaignPackage.campaignData.lootDropHulls && GameDataLootable.lootCount<ShipData>()>0)
                                allowedAwardTypes.Add(type);
                            break;
                        case AwardFactory.AwardType.TurretBlueprintAward:
                            if (state.campaignPackage.campaignData.lootDropTurrets && GameDataLootable.lootCount<TurretData>()>0)
                                allowedAwardTypes.Add(type);
                            break;
                        case AwardFactory.AwardType.ModuleBlueprintAward:
                            if (state.campaignPackage.campaignData.lootDropModules && GameDataLootable.lootCount<ModuleData>()>0)
                                allowedAwardTypes.Add(type);
                            break;
                        case AwardFactory.AwardType.Random:
                            break;
                        default:
                            break;
                    }

                }
            }

            return allowedAwardTypes;
        }

		private void init()
        {
            itemLevels = new Dictionary<Faction, Dictionary<GameDataGlobal, int>>();
            itemUnlocks = new Dictionary<Faction, Dictionary<GameDataGlobal, bool>>();
            allTechTreeItems = null;
        }

        public int getMaxTechLevel()
        {
            return maxTechLevel;
        }
        
        /// <summary>
        /// Returns the level after the change. Example: three calls on a new item give 1 with an
        /// unlock, then 2, then 3; once the level reaches 1000, further calls leave it at 1000.
        /// </summary>
        public int add(Faction f, GameDataGlobal item)
        {
            addLevelSlot(f);
            
            if (!itemLevels[f].ContainsKey(item))
            {
                itemLevels[f].Add(item, 1);
                unlock(f, item);
            }
            else
            {
                if (itemLevels[f][item] < maxTechLevel)
                {
                    itemLevels[f][item]++;
                }
            }

            return itemLevels[f][item];
        }
        
        /// <summary>
        /// Returns 1 both at level 1 and for items the faction never added, so a result of 1 does
        /// not show whether the item was researched.
        /// </summary>
        public int getLevel(Faction f, GameDataGlobal item)
        {
            int levelToFind = 1;

            if (itemLevels.ContainsKey(f) && itemLevels[f].TryGetValue(item, out levelToFind))
            {
                return levelToFind;
            }

            return 1;
        }

        private void addUnlockSlot(Faction f)
        {
            if (!itemUnlocks.ContainsKey(f))
            {
                itemUnlocks.Add(f, new Dictionary<GameDataGlobal, bool>());
            }
        }
        
        private void addLevelSlot(Faction f)
        {
            if (!itemLevels.ContainsKey(f))
            {
                itemLevels.Add(f, new Dictionary<GameDataGlobal, int>());
            }
        }

        private void unlock(Faction f, GameDataGlobal item)
        {
            addUnlockSlot(f);

            if (!itemUnlocks[f].ContainsKey(item))
            {
                itemUnlocks[f].Add(item, true);
            }
        }

        /// <summary>
        /// Data that is not GameDataLootable counts as unlocked for every faction; lootable data
        /// only after add has been called for it with that faction.
        /// </summary>
        public bool isUnlocked(Faction f, GameDataGlobal item)
        {
            if (!(item is GameDataLootable))
            {
                return true;
            }
            
            if (itemUnlocks.ContainsKey(f) && itemUnlocks[f].ContainsKey(item))
            {
                return itemUnlocks[f][item];
            }
            
            return false;
        }

        /// <summary>
        /// Adds one level to every unlockable turret, ship and module for the local player faction;
        /// calling it again raises those levels further.
        /// </summary>
        public void unlockall()
        {
            List<TurretData> t = TurretData.list.Values.ToList();
            List<ShipData> s = ShipData.list.Values.ToList();
            List<ModuleData> m = ModuleData.list.Values.ToList();

            for (int i = 0; i < t.Count; i++)
            {
                if (t[i] != null && t[i].canBeUnlocked) add(state.factionStates.localPlayerFaction, t[i]);
            }

            for (int i = 0; i < s.Count; i++)
            {
                if (s[i] != null && s[i].canBeUnlocked) add(state.factionStates.localPlayerFaction, s[i]);
            }

            for (int i = 0; i < m.Count; i++)
            {
                if (m[i] != null && m[i].canBeUnlocked) add(state.factionStates.localPlayerFaction, m[i]);
            }
        }

        /// <summary>
        /// Adds a level to every unlockable turret, but to a ship only when it appears in the
        /// faction's preferred ships (queried with true) or preferred stations; modules are not
        /// touched.
        /// </summary>
        public void unlockAllFactionTech(Faction f)
        {
            List<TurretData> t = TurretData.list.Values.ToList();
            List<ShipData> s = ShipData.list.Values.ToList();
            for (int i = 0; i < t.Count; i++)
            {
                if (t[i] != null && t[i].canBeUnlocked) add(f, t[i]);
            }
            
            List<ShipData> ships = f.getPreferredShips(true);
            ships.AddRange(f.getPreferredStations());

            for (int i = 0; i < s.Count; i++)
            {
                if (s[i] != null && s[i].canBeUnlocked && ships.Contains(s[i])) add(f, s[i]);
            }
        }

        /// <summary>
        /// Lists every unlockable turret, ship and module, regardless of faction or unlock state.
        /// </summary>
        public List<GameDataGlobal> getAllTech()
        {
            List<TurretData> t = TurretData.list.Values.ToList();
            List<ShipData> s = ShipData.list.Values.ToList();
            List<ModuleData> m = ModuleData.list.Values.ToList();
            List<GameDataGlobal> all = new List<GameDataGlobal>();

            for (int i = 0; i < t.Count; i++)
            {
                if (t[i] != null && t[i].canBeUnlocked) all.Add(t[i]);
            }

            for (int i = 0; i < s.Count; i++)
            {
                if (s[i] != null && s[i].canBeUnlocked) all.Add(s[i]);
            }

            for (int i = 0; i < m.Count; i++)
            {
                if (m[i] != null && m[i].canBeUnlocked) all.Add(m[i]);
            }

            return all;
        }

        /// <summary>
        /// Uses the same isUnlocked test as getAllUnlockedShips, so the count matches that list's
        /// length.
        /// </summary>
        public int getAllUnlockedShipsCount(Faction f)
        {
            return ShipData.list.Values.ToList().Where(x => isUnlocked(f, x)).ToList().Count;
        }

        public List<ShipData> getAllUnlockedShips(Faction f)
        {
            List<ShipData> list = new List<ShipData>();
            List<ShipData> allShips = ShipData.list.Values.ToList();
            for (int i = 0; i < allShips.Count; i++)
            {
                if (isUnlocked(f, allShips[i]))
                {
                    list.Add(allShips[i]);
                }
            }
            
            return list;
        }
        
        public List<ModuleData> getAllUnlockedModules(Faction f)
        {
            List<ModuleData> list = new List<ModuleData>();
            List<ModuleData> allModules = ModuleData.list.Values.ToList();
            for (int i = 0; i < allModules.Count; i++)
            {
                if (isUnlocked(f, allModules[i]))
                {
                    list.Add(allModules[i]);
                }
            }
            
            return list;
        }

        /// <summary>
        /// Unlock flags are not written, because add re-creates them on import; keying by factionId
        /// merges factions that share an id into one entry.
        /// </summary>
        public StateData.TechStateData exportStateData()
        {
            Dictionary<int, StateData.TechFactionData> elements = new Dictionary<int, StateData.TechFactionData>();

            foreach (KeyValuePair<Faction, Dictionary<GameDataGlobal, int>> f in itemLevels)
            {
                if (!elements.ContainsKey(f.Key.factionId))
                {
                    elements.Add(f.Key.factionId, new StateData.TechFactionData());
                    elements[f.Key.factionId].factionId = f.Key.factionId;
                }
                
                foreach(KeyValuePair<GameDataGlobal, int> i in f.Value)
                {
                    StateData.TechLevelData td = new StateData.TechLevelData();
                    td.techPrefabName = i.Key.prefabName;
                    td.level = i.Value;
                    elements[f.Key.factionId].levelData.Add(td);
                }
            }

            StateData.TechStateData d = new StateData.TechStateData();

            foreach(KeyValuePair<int, StateData.TechFactionData> tfd in elements) {
                d.techFactionData.Add(tfd.Value);
            }
            
            return d;
        }
        
        /// <summary>
        /// init clears levels, unlocks and the tech tree cache before the replay; the cached
        /// allowed award types are kept.
        /// </summary>
        public void importStateData(StateData.TechStateData data)
        {
            init();
            unlockFromList(data.techFactionData);
        }

        /// <summary>
        /// Resolves each faction by id from the campaign package and each item by prefab name
        /// through findTech, then calls add level times. A saved level of 3 is rebuilt as 1, 2, 3,
        /// with the unlock on the first call; a level of 0 adds nothing.
        /// </summary>
        public void unlockFromList(List<StateData.TechFactionData> ltfd)
        {
            for (int i = 0; i < ltfd.Count; i++)
            {
                StateData.TechFactionData tfd = ltfd[i];
                Faction f = state.campaignPackage.factionData.getById(tfd.factionId);
                
                for (int j = 0; j < tfd.levelData.Count; j++)
                {
                    GameDataGlobal gdg = GameDataGlobal.findTech(tfd.levelData[j].techPrefabName);
                    
                    for (int k = 0; k < tfd.levelData[j].level; k++)
                    {
                        add(f, gdg);
                    }
                }
            }
        }
    }
}
