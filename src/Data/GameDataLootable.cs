/*
 * Adds a loot rarity and loot and unlock flags to global game data, and offers generic queries
 * over a type's static list dictionary. Each query reads T's public static field named list by
 * reflection, so T must declare one holding a Dictionary<string, T>, and every value in it must be
 * a GameDataLootable. getRandomWithRarity picks one matching loot entry at random; the two count
 * methods report how many entries are flagged as loot, in total or for one rarity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JALNERO.Core.Common.ItemDrops;
using JALNERO.Core.Common.ItemDrops;
using UnityEngine;

namespace JALNERO.Data
{
    public class GameDataLootable : GameDataGlobal
    {
        public ItemDropFactory.Rarity rarity;
        /// <summary>
        /// Defaults to false, so an entry stays out of all three queries below unless its data sets
        /// it.
        /// </summary>
        public bool canBeLoot = false;
        public bool canBeUnlocked = false;

        #region Global Database Functions
        
        public static T getRandomWithRarity<T>(ItemDropFactory.Rarity rarity, List<GameDataLootable> exclude = null)
        {
            // If T has no public static field named list, GetField returns null and this line
            // throws before any filtering happens.
            Dictionary<String, T> dictionary = (Dictionary<string, T>)typeof(T).GetField("list").GetValue(null);

            if (exclude == null)
            {
                exclude = new List<GameDataLootable>();
            }
            
            List<T> matches = new List<T>();
            
            foreach (KeyValuePair<string, T> gameData in dictionary)
            {
                var gd = ((object)gameData.Value) as GameDataLootable;
                // exclude.Contains compares entries with their Equals, so pass the very objects
                // taken from list to skip them.
                if (gd.rarity == rarity && gd.canBeLoot && !exclude.Contains(gd))
                {
                    matches.Add(gameData.Value);
                }
            }

            if (matches.Count > 0)
            {
                // The integer Range overload excludes its upper bound, so with 3 matches the index
                // is 0, 1 or 2.
                return matches[UnityEngine.Random.Range(0, matches.Count)];
            }
            UnityEngine.Debug.Log("None found "+rarity.ToString());
            // When nothing matches, the result is default(T), which is null for class types, so
            // callers must check it.
            return default(T);
        }
        
        public static int lootCountForRarity<T>(ItemDropFactory.Rarity rarity)
        { 
            Dictionary<String, T> dictionary = (Dictionary<string, T>)typeof(T).GetField("list").GetValue(null);

            
            List<T> matches = new List<T>();
            
            foreach (KeyValuePair<string, T> gameData in dictionary)
            {
                var gd = ((object)gameData.Value) as GameDataLootable;
                if (gd.rarity == rarity && gd.canBeLoot)
                {
                    matches.Add(gameData.Value);
                }
            }
            
            return matches.Count;
        }
        
        public static int lootCount<T>()
        { 
            Dictionary<String, T> dictionary = (Dictionary<string, T>)typeof(T).GetField("list").GetValue(null);

            
            List<T> matches = new List<T>();
            
            foreach (KeyValuePair<string, T> gameData in dictionary)
            {
                var gd = ((object)gameData.Value) as GameDataLootable;
                if (gd.canBeLoot)
                {
                    matches.Add(gameData.Value);
                }
            }
            
            return matches.Count;
        }
        
        #endregion
    }
}
