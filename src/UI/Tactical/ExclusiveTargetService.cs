/*
 * Tracks which targets each faction's turrets of a given turret type have claimed, so another
 * turret of the same type and faction can see that a target is taken. init builds one empty list
 * per turret prefab name for each active faction. register and deRegister add and remove claims,
 * and isAvailable checks them. Before init or after deinit, every target reports as available and
 * register and deRegister change nothing.
 */
using System;
using System.Collections.Generic;
using JALNERO.Data;
using System.Linq;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Core;
using JALNERO.Core.Supervisor;
using JALNERO.Core.GameState;
using JALNERO.Utilities;
using JALNERO.Core.GameState.Stock;

namespace JALNERO.UI.Tactical
{

    public class ExclusiveTargetService : Singleton<ExclusiveTargetService>
    {
        /// <summary>
        /// Keyed by faction, then by turret prefab name, holding the claimed targets. Only factions
        /// that were active at init have entries.
        /// </summary>
        Dictionary<Faction, Dictionary<string, List<OperationsControl>>> lockedTargets;
        private bool isReady = false;


        public void init(State state)
        {
            lockedTargets = new Dictionary<Faction, Dictionary<string, List<OperationsControl>>>();
            for (int i = 0; i < state.factionStates.factionDataCollection.factions.Count; i++)
            {
                if (state.factionStates.factionDataCollection.factions[i].active == true)
                {
                    lockedTargets.Add(state.factionStates.factionDataCollection.factions[i], new Dictionary<string, List<OperationsControl>>());

                    //Add an entry for every turret type
                    foreach (KeyValuePair<string, TurretData> weaponPair in TurretData.list)
                    {
                        // Keys are the prefab names of TurretData.list values, and Add throws if
                        // two entries share a name.
                        lockedTargets[state.factionStates.factionDataCollection.factions[i]].Add(weaponPair.Value.prefabName, new List<OperationsControl>());
                    }
                }
            }
            isReady = true;
        }

        public void deinit()
        {
            isReady = false;
            lockedTargets.Clear();
        }



        public bool isAvailable(IShipWeaponController turret, OperationsControl target)
        {
            if (isReady == true)
            {
                Faction TurretFaction = turret.getOps().iff.faction;
                string TurretName = turret.getTurretData().prefabName;

                // The lookups need the turret's faction to have been active at init and its prefab
                // name to be in TurretData.list; otherwise the indexer throws.
                if (lockedTargets[TurretFaction][TurretName].Contains(target))
                {
                    return false;
                }
            }

            return true;
        }
        public void register(IShipWeaponController turret, OperationsControl target)
        {
            if (isReady == true)
            {
                Faction TurretFaction = turret.getOps().iff.faction;

                string TurretName = turret.getTurretData().prefabName;
                // A target is claimed at most once per faction and turret type.
                if (lockedTargets[TurretFaction][TurretName].Contains(target) == false)
                {
                    lockedTargets[TurretFaction][TurretName].Add(target);
                }
                // Each change also sweeps every list for null entries.
                cleanUp();
            }
        }

        public void deRegister(IShipWeaponController turret, OperationsControl target)
        {
            if (isReady == true)
            {
                Faction TurretFaction = turret.getOps().iff.faction;

                string TurretName = turret.getTurretData().prefabName;
                if (lockedTargets[TurretFaction][TurretName].Contains(target) == true)
                {
                    lockedTargets[TurretFaction][TurretName].Remove(target);
                }
                cleanUp();
            }
        }



        private void cleanUp()
        {
            foreach (KeyValuePair<Faction, Dictionary<string, List<OperationsControl>>> targetFaction in lockedTargets)
            {
                foreach (KeyValuePair<string, List<OperationsControl>> turret in targetFaction.Value)
                {
                    // Drops null targets from every list of every faction and turret type, so the
                    // cost grows with the total number of claims.
                    turret.Value.RemoveAll(item => item == null);
                }
            }
        }


    }

}
