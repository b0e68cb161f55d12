/*
 * Keeps a static registry of OperationsControl objects grouped by faction and answers which of
 * them are enemies or allies of a given faction. init must run first, because it empties the
 * registry and stores the FactionData that getEnemyFactionOps asks for enemy factions. register
 * and deRegister add and remove entries, and update purges entries that compare equal to null.
 * Both query methods build a new list on each call, so callers can change the result without
 * touching the registry.
 */
using System.Collections.Generic;
using UnityEngine;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Data;
using JALNERO.Data.DFScript;

namespace JALNERO.Core
{
    public class IFFManager
    {
        /// <summary>
        /// A list may hold the same object more than once, since register does not check for
        /// duplicates, and deRegister's List.Remove drops only the first match.
        /// </summary>
        public static Dictionary<Faction, List<OperationsControl>> opsFactions = new Dictionary<Faction, List<OperationsControl>>();

        static FactionData factionData = null;

        public static void init(FactionData newFactionData)
        {
            opsFactions.Clear();
            factionData = newFactionData;
        }

        public static void register(OperationsControl ops, Faction faction)
        {
            if(faction != null)
            {
                if (!opsFactions.ContainsKey(faction))
                {
                    opsFactions.Add(faction, new List<OperationsControl>());
                }
                opsFactions[faction].Add(ops);   
            }
        }

        public static void deRegister(OperationsControl ops, Faction faction)
        {
            if (faction != null && opsFactions.ContainsKey(faction))
            {
                opsFactions[faction].Remove(ops);
            }
        }

        public static void update()
        {
            // RemoveAll edits each list in place without adding or removing keys, so enumerating
            // the dictionary stays valid.
            foreach(KeyValuePair<Faction, List<OperationsControl>> fop in opsFactions)
            {
                fop.Value.RemoveAll(item => item == null);
            }
        }

        public static IList<OperationsControl> getEnemyFactionOps(Faction faction)
        {
            List<OperationsControl> enemyOps = new List<OperationsControl>();

            // An empty registry returns an empty list without reaching factionData, so this branch
            // works even before init.
            if(opsFactions.Count > 0 && faction != null)
            {
                List<Faction> enemyFactions = factionData.getEnemies(faction);
                for (int i = 0; i < enemyFactions.Count; i++)
                {
                    if (opsFactions.ContainsKey(enemyFactions[i]) && opsFactions[enemyFactions[i]].Count > 0)
                    {
                        enemyOps.AddRange(opsFactions[enemyFactions[i]]);
                    }
                }
            }

            return enemyOps;
        }

        public static IList<OperationsControl> getFactionOps(Faction faction, bool includeAllies = false)
        {
            List<OperationsControl> factionOps = new List<OperationsControl>();

            // Allied factions' entries are gathered first and the faction's own entries are
            // appended after them.
            if (includeAllies)
            {
                foreach(KeyValuePair<Faction, List<OperationsControl>> fop in opsFactions)
                {
                    if (faction.hasAlly(fop.Key.factionId) && opsFactions.ContainsKey(fop.Key))
                    {
                        factionOps.AddRange(fop.Value);
                    }
                }
            }

            if (opsFactions.ContainsKey(faction))
            {
                factionOps.AddRange(opsFactions[faction]);
            }

            return factionOps;
        }
    }
}
