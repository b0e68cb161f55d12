/*
 * Holds a named list of ships as a selection group. The index constructor marks a group
 * assignable, while the name-only constructor leaves it unassignable at index 0.
 */
using JALNERO.Core.GameState;
using JALNERO.Core.Tactical.Ship;
using UnityEngine;
using UnityEngine.Localization.Settings;
using System.Collections.Generic;
using static JALNERO.Core.Tactical.Ship.OperationsControl;

namespace JALNERO.Core.Tactical
{
    public class SelectionGroup
    {
        public bool isAssignable = false;
        public int index = 0;
        public string name;
        public List<OperationsControl> ships;
        public SelectionGroup(string name) {
            this.name = name;
            this.ships = new List<OperationsControl>();
        }
        public SelectionGroup(string name, int newIndex) {
            this.isAssignable = true;
            this.index = newIndex;
            this.name = name;
            this.ships = new List<OperationsControl>();
        }

        /// <summary>
        /// Sets the ship's back-reference and appends it. The ship is not removed from any previous
        /// group's list, and assigning the same ship twice lists it twice.
        /// </summary>
        public void assignToGroup(OperationsControl ops) {
            ops.selectionGroup = this;
            this.ships.Add(ops);
        }
    }
}
