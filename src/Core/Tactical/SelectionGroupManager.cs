/*
 * Builds the selection groups for a map: one unassigned group plus assignable groups numbered 1 to
 * 10. Names come from the map controller's localized tactical string table. Every group goes into
 * selectionGroups, and assignable ones also go into assignableSelectionGroups, so both lists keep
 * creation order.
 */
using JALNERO.Core.GameState;
using JALNERO.Core.Tactical.Ship;
using UnityEngine;
using UnityEngine.Localization.Settings;
using System.Collections.Generic;
using static JALNERO.Core.Tactical.Ship.OperationsControl;

namespace JALNERO.Core.Tactical 
{
    public class SelectionGroupManager
    {
        public List<SelectionGroup> selectionGroups;
        public List<SelectionGroup> assignableSelectionGroups;
        public SelectionGroup unassignedGroup;
        MapController mapController;
        public SelectionGroupManager(MapController mapController) {
            this.selectionGroups = new List<SelectionGroup>();
            this.assignableSelectionGroups = new List<SelectionGroup>();
            this.mapController = mapController;
        }
        /// <summary>
        /// Intended to run once per map; each further call appends another full set of eleven
        /// groups.
        /// </summary>
        public void setUpForMap() {
            // Falls back to the raw key as the name when the table has no localized entry.
            this.unassignedGroup = new SelectionGroup(mapController.tacticalStringTable.GetTable().GetEntry("unassignedGroupName") != null ? mapController.tacticalStringTable.GetTable().GetEntry("unassignedGroupName").LocalizedValue : "unassignedGroupName");
            addToLists(unassignedGroup);
            //Create groups 1-10
            for (int i = 1; i < 11; i++) {
                // The localized entry is used as a format string with the group number. When the
                // entry is missing, the fallback "assignedGroupName {0}" gives, for example,
                // "assignedGroupName 3".
                addToLists(new SelectionGroup(string.Format(mapController.tacticalStringTable.GetTable().GetEntry("assignedGroupName") != null ? mapController.tacticalStringTable.GetTable().GetEntry("assignedGroupName").LocalizedValue : "assignedGroupName {0}", i), i));
            }
        }
        public void addToLists(SelectionGroup sg) {
            selectionGroups.Add(sg);
            if (sg.isAssignable) {
                assignableSelectionGroups.Add(sg);
            }
        }
    }
}
