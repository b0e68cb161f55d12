/*
 * Builds one station row for each star system linked to the battle system in which the local
 * player's faction has a station. It also registers each station's build manager with the build
 * queues panel. Every row's ability buttons are gathered into one flat list, so module shortcut
 * keys can be bound in order and later cleared. Build manager state can be exported for saving and
 * imported by matching shipyard names. init creates the lists that all the other methods use, so
 * it must run first. doUpdate forwards the per-frame update to every row.
 */
using System.Collections.Generic;
using JALNERO.Core;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Starmap;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical;
using JALNERO.Core.Tactical.UI;
using JALNERO.Data.GameState;
using JALNERO.Tactical.UI.Modals;
using UnityEngine;
using BuildManagerStateData = JALNERO.Data.GameState.StateData.TacticalStateData.BuildManagerStateData;

namespace JALNERO.UI.Tactical.StationManager
{
    public class StationListManager : MonoBehaviour
    {
        public StationListItem stationItemTemplate;
        public BuildQueuesUI buildQueuesUi;
        public GameObject stationListContainer;
        public GameObject emptyMessage; 
        private List<StarSystem> neighbouringSystems;
        private List<StationListItem> stationItems;
        private List<AbilityButton> allStationButtons;
        public ShortcutController shortcutController;
        private int abilitiesFound;
        public bool hideIfNoModules = false;

        public void init(Match match, StarSystem battleSystem, StateData stateToRestore = null)
        {
            stationItemTemplate.gameObject.SetActive(false);
            if (buildQueuesUi != null)
            {
                buildQueuesUi.gameObject.SetActive(false);
            }
            
            allStationButtons = new List<AbilityButton>();
            // A copy of the battle system's links, in link order.
            neighbouringSystems = new List<StarSystem>(battleSystem.links);
            stationItems = new List<StationListItem>();
            ShipStock station = null;
            
            
            for (int i = 0; i < neighbouringSystems.Count; i++)
            {
                // A null result means the local faction has no station in that system, and the
                // system is skipped.
                station = neighbouringSystems[i].getStation(match.state.factionStates.localPlayerFaction);

                if (station != null)
                {
                    StationListItem newStationItem = UIController.createFromTemplate<StationListItem>(stationItemTemplate.gameObject, true, true);
                    newStationItem.init(station);
                    stationItems.Add(newStationItem);

                    // A running total of ability buttons across all stations, checked by
                    // assignShortcuts and the visibility logic.
                    abilitiesFound += newStationItem.abilityButtons.Count;
                    // Buttons are flattened in station order, which sets the order in which
                    // shortcut keys are assigned.
                    allStationButtons.AddRange(newStationItem.abilityButtons);
                    
                    if (buildQueuesUi != null)
                    {
                        // The build manager passed here is null when the station had no build
                        // data.
                        buildQueuesUi.addBuildUi(station, newStationItem.buildManager);
                    }
                }
            }

            // sort out visibility
            if (stationItems.Count == 0)
            {
                // With no stations, the list container is hidden.
                stationListContainer.SetActive(false);
                if (emptyMessage != null)
                {
                    emptyMessage.SetActive(false);
                }
            }
            // no modules, maybe don't show this at all if that is the case
            else if (abilitiesFound == 0 && hideIfNoModules)
            {
                // With stations but no abilities and hideIfNoModules set, the empty message
                // replaces the list.
                emptyMessage.SetActive(true);
                stationListContainer.SetActive(false);
            }

            // if we have state to restore, set up the build managers
            if (stateToRestore != null && stateToRestore.tacticalStateData.buildManagerStateData != null)
            {
                // Rows and build managers must exist before saved state can be applied, so this
                // runs last.
                importBuildManagerData(stateToRestore.tacticalStateData.buildManagerStateData);
            }
        }

        public void doUpdate()
        {
            for (int i = 0; i < stationItems.Count; i++)
            {
                stationItems[i].doUpdate();
            }
        }

        public bool assignShortcuts()
        {
            if (stationItems.Count > 0 && abilitiesFound > 0)
            {
                // Bindings and buttons are paired by index up to the shorter list. For example, 4
                // bindings and 6 buttons bind only the first 4 buttons.
                for (int i = 0; i < Mathf.Min(shortcutController.moduleBindings.Count, allStationButtons.Count); i++)
                {
                    allStationButtons[i].configurableButton.setKeyShortcut(shortcutController.moduleBindings[i].inputType);
                    // Pressing a bound button leaves shortcut mode.
                    allStationButtons[i].configurableButton.setCallbackAction(exitShortcutsMode);
                }

                // Returns true only when there are stations with at least one ability, and false
                // when there was nothing to bind.
                return true;
            }

            return false;
        }

        public void removeShortcuts()
        {
            // This walks each row's own button list, which holds the same buttons that
            // assignShortcuts bound.
            for (int i = 0; i < stationItems.Count; i++)
            {
                for (int j = 0; j < stationItems[i].abilityButtons.Count; j++)
                {
                    // The empty key and null callback clear what assignShortcuts set.
                    stationItems[i].abilityButtons[j].configurableButton.setKeyShortcut("");
                    stationItems[i].abilityButtons[j].configurableButton.setCallbackAction(null);
                }
            }
        }

        public void exitShortcutsMode(object obj)
        {
            // The argument is ignored, and shortcut mode is always exited.
            shortcutController.exitModuleShortcutsMode(null);
        }

        public List<BuildManagerStateData> exportBuildManagerData()
        {
            List<BuildManagerStateData> data = new List<BuildManagerStateData>();
            for (int i = 0; i < stationItems.Count; i++)
            {
                // Rows without a build manager are skipped, so the list can be shorter than
                // stationItems.
                if (stationItems[i].buildManager != null)
                {
                    data.Add(stationItems[i].buildManager.exportStateData());
                }
            }

            return data;
        }

        public List<BuildManagerStateData> importBuildManagerData(List<BuildManagerStateData> buildManagerStateData)
        {
            List<BuildManagerStateData> data = new List<BuildManagerStateData>();

            Debug.Log("Importing build managers...");
            
            for (int i = 0; i < stationItems.Count; i++)
            {
                for (int j = 0; j < buildManagerStateData.Count; j++)
                {
                    // Saved entries are matched to rows by shipyard refName. Each matching entry
                    // is imported in list order, and entries with no matching row are ignored.
                    if (stationItems[i].buildManager != null &&
                        buildManagerStateData[j].shipyard == stationItems[i].buildManager.shipyard.refName)
                    {
                        stationItems[i].buildManager.importStateData(buildManagerStateData[j]);
                    }
                }
            }
            
            return data;
        }
    }
}
