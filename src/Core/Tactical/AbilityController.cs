/*
 * Keeps one ability tracker per module attached to a ship, built from the ship's stock when the
 * controller is constructed. It forwards per-frame updates and external activation requests to
 * those trackers. Trackers added later through addAbilityTracker join the same list and are
 * updated and activated the same way.
 */
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Core.Tactical.Ship.AI;
using JALNERO.Core.Events.Args;
using JALNERO.Core.Supervisor;
using JALNERO.Data;
using System.Collections.Generic;
using UnityEngine;

namespace JALNERO.Core.Tactical {
    /// <summary>
    /// Holds the ability trackers for the modules attached to a ship.
    /// </summary>
    public class AbilityController
    {
        private OperationsControl ops;
        public List<AbilityTracker> trackers;
        public AbilityController(OperationsControl ops)
        {
            this.ops = ops;
            this.trackers = new List<AbilityTracker>();
            foreach(KeyValuePair<int, ModuleStock> pair in ops.databaseShip.shipStock.getAllAttached<ModuleStock>())
            {
                this.addAbilityTracker(pair.Value);
            }
        }

        /// <summary>
        /// Matches by reference and activates every tracker for that module with a null argument. A
        /// module with no tracker does nothing, and if the module has several trackers, all of them
        /// fire.
        /// </summary>
        public void externalActivate(ModuleStock module)
        {
            for (int i = 0; i < this.trackers.Count; ++i)
            {
                AbilityTracker at = this.trackers[i];
                if (at.moduleStock == module)
                {
                    at.activate(null);
                }
            }
        }

        public AbilityTracker addAbilityTracker(ModuleStock module)
        {
            // Each tracker receives the ship's location as it stands at the moment the tracker is
            // created.
            AbilityTracker at = new AbilityTracker(module, this.ops.databaseShip.shipStock.getLocation());
            this.trackers.Add(at);
            return at;
        }
        
        public void update()
        {
            for (int i = 0; i < this.trackers.Count; ++i)
            {
                this.trackers[i].update();
            }
        }

        /// <summary>
        /// Returns the live list rather than a copy, so a caller's changes alter what update and
        /// externalActivate iterate.
        /// </summary>
        public List<AbilityTracker> getTrackers()
        {
            return trackers;
        }
    }
}
