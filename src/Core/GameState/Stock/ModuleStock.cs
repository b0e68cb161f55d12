/*
 * Represents one faction-owned module item, with its ModuleData, cost and ability timing fields,
 * and registers itself in a static cache when created and removes itself on erase.
 */
using System.Collections.Generic;
using System.Linq;

using JALNERO.Data;

using UnityEngine;

namespace JALNERO.Core.GameState.Stock
{
	public class ModuleStock : StockItemAttachable, IStock<ModuleStock>
	{
        public static Cache<ModuleStock> cache = new Cache<ModuleStock>();

        private State state;

        public bool activating = false;
        public float activateTime = 0;
        public float chargeStartTime = 0;
        public bool isPowered = true;

        public ModuleStock(string newPrefabName, Faction faction, State state)
        {
            this.state = state;

            _prefabName = newPrefabName;
            setFaction(faction);
            
            gameData = GameDataGlobal.find<ModuleData>(newPrefabName);
            setCost(gameData.tradeCost);
            
            cache.list.Add(this);
            cache.purge();
        }

        public void resetAbilityTimer()
        {
            activating = false;
            activateTime = 0;
            chargeStartTime = 0;
        }

        public void setToCharged()
        {
            // Moves the charge start to -10000, far before the 0 that resetAbilityTimer sets.
            chargeStartTime = -10000;
        }

        /// <summary>
        /// Overrides the base method without calling it, so a module neither spawns an object nor
        /// is marked Active here.
        /// </summary>
        public override GameObject addToScene(SceneAddMethod method = SceneAddMethod.AtPosition)
        {
            return null;
        }

        /// <summary>
        /// Scans the ship's attached modules and returns the one linked to this ship on the given
        /// port, or null when none matches both.
        /// </summary>
        public static ModuleStock getAttachment(ShipStock ship, int moduleNumber)
        {
            List<ModuleStock> al = ship.getAllAttached<ModuleStock>().Values.ToList();
            for (int i = 0; i < al.Count; i++)
            {
                if (al[i].getAttachedShip() == ship && al[i].getAttachedShipPort() == moduleNumber) return al[i];
            }
            return null;
        }

        public override void erase()
        {
            cache.list.Remove(this);
            cache.purge();
        }
	}
}
