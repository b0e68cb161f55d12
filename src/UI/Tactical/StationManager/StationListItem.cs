/*
 * One station's row, holding ability buttons for its triggerable modules and, when the shipyard
 * has build data, a BuildManager with its progress UI. init builds both parts, and a row whose
 * station lacks build data hides itself. doUpdate ticks each ability tracker and the build
 * manager, and OnDestroy disposes the build manager. modulesList and buildProgress turn each part
 * on or off, and doUpdate and updateAbilityButtons rely on init having run with the same flags.
 */
using System.Collections.Generic;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Tactical;
using JALNERO.Core.Tactical.ShipBuild;
using JALNERO.Core.Tactical.UI;
using JALNERO.Data;
using JALNERO.UI.Tactical.ShipBuild;
using TMPro;
using UnityEngine;

namespace JALNERO.UI.Tactical.StationManager
{
    public class StationListItem : MonoBehaviour
    {
        // ability
        [Header("Modules list")]
        public bool modulesList = true;
        /// <summary>
        /// Holds one tracker per module that has a trigger, keyed by that module.
        /// </summary>
        private Dictionary<ModuleStock, AbilityTracker> abilityTrackers; 
        /// <summary>
        /// Rebuilt by updateAbilityButtons. Other code reads it to count abilities and to bind
        /// shortcuts.
        /// </summary>
        public List<AbilityButton> abilityButtons;
        public AbilityButton abilityButtonTemplate;
        public GameObject abilitiesContainer;
        
        [Header("Build progress")]
        public bool buildProgress = true;
        public BuildManager buildManager;
        public BuildManagerUIController buildManagerUIController;
        public BuildProgressUIController buildProgressUIController;
        
        public TextMeshProUGUI locationName;
        
        public void init(ShipStock station)
        {
            if (modulesList)
            {
                abilityButtonTemplate.gameObject.SetActive(false);
                abilityTrackers = new Dictionary<ModuleStock, AbilityTracker>();
                abilityButtons = new List<AbilityButton>();                
                foreach(KeyValuePair<int, ModuleStock> stock in station.getAllAttached<ModuleStock>())
                {
                    // Only modules whose trigger is not Unset get a tracker.
                    if (stock.Value.getGameData<ModuleData>().trigger != ModuleData.Trigger.Unset)
                    {
                        Debug.Log("Adding ability tracker:" + stock.Value.getGameData<ModuleData>().displayName);
                        // Dictionary.Add throws if the same module is added twice.
                        abilityTrackers.Add(stock.Value, new AbilityTracker(stock.Value, station.getLocation()));
                    }
                }

                updateAbilityButtons();
            }

            if (buildProgress)
            {
                // stale passive stations at start may not have build data
                if (station.shipyard.getBuildData() != null)
                {
                    // buildManager stays null when there is no build data, and doUpdate checks for
                    // that.
                    buildManager = new BuildManager(station);
                    buildProgressUIController.init(station, buildManager);
                }
                else
                {
                    // A station without build data hides its whole row.
                    gameObject.SetActive(false);
                }
            }

            if (locationName != null)
            {
                locationName.text = station.getLocation().name.ToUpper();
            }
        }

        public void OnDestroy()
        {
            if (buildManager != null)
            {
                // Dispose is called on the manager this row created.
                buildManager.Dispose();
            }
        }

        public void doUpdate()
        {
            if (modulesList)
            {
                // abilityTrackers exists only if init ran with modulesList set.
                foreach(var pair in abilityTrackers) {
                    pair.Value.update();
                }
            }
            
            if (buildProgress && buildManager != null)
            {
                buildManager.update();
            }
        }
        
        public void updateAbilityButtons()
        {
            // The old buttons are destroyed before the list is rebuilt, with one button per
            // tracker. The container is hidden when there are no trackers.
            for(int i = 0; i < abilityButtons.Count; i++)
            {
                Destroy(abilityButtons[i].gameObject);
            }
            
            abilityButtons.Clear();

            if (abilityTrackers.Count > 0)
            {
                foreach(KeyValuePair<ModuleStock, AbilityTracker> pair in abilityTrackers)
                {
                    var btn = UIController.createFromTemplate<AbilityButton>(abilityButtonTemplate.gameObject, true, true);
                    btn.init(new List<AbilityTracker>() { pair.Value});
                    abilityButtons.Add(btn);
                }

                abilitiesContainer.SetActive(true);
            }
            else
            {
                abilitiesContainer.SetActive(false);
            }
        }
    }
}
