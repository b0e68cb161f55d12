/*
 * Builds the module ability panel for the current ship selection. updateList groups the ability
 * trackers of all selected non-station ships by module prefab name, replaces every ability button
 * with one button per group, and returns the button count so the command palette can decide
 * visibility. When the shortcut controller is in ship-module mode, buttons get key bindings in
 * order, and that mode is left when there are no buttons, when the panel is disabled or when a
 * bound button is pressed.
 */
using JALNERO.Core;
using JALNERO.Core.Events.Args;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Tactical;
using JALNERO.Core.Tactical.UI;
using JALNERO.Data;
using System.Collections.Generic;
using UnityEngine;
using static JALNERO.Core.Tactical.UI.ShortcutController;

namespace JALNERO.UI.Tactical.Modules
{
    public class ModulePanelController : MonoBehaviour
    {
        public AbilityButton abilityButtonTemplate;
        public ShortcutController shortcutController;
        List<AbilityButton> abilityButtons = new List<AbilityButton>();
        Dictionary<string, List<AbilityTracker>> abilityTrackersByModuleName = new Dictionary<string, List<AbilityTracker>>();
        List<AbilityTracker> abilityTrackers = new List<AbilityTracker>();
        Dictionary<ModuleStock, AbilityTracker> recentAndCurrentAbilityTrackers = new Dictionary<ModuleStock, AbilityTracker>();
        List<ModuleStock> moduleKeysToRemove = new List<ModuleStock>();

        private void Start()
        {
            // The template stays hidden; buttons are created from it.
            abilityButtonTemplate.gameObject.SetActive(false);
        }

        private void OnDisable()
        {
            if (shortcutController != null && shortcutController.shortcutsMode == ShortcutsMode.ShipModules)
            {
                exitShortcutsMode(null);
            }
        }

        public void exitShortcutsMode(object obj)
        {
            shortcutController.exitModuleShortcutsMode(null);
        }

        /// <summary>
        /// Old buttons are destroyed and recreated on every call, so no button state carries over
        /// between selections.
        /// </summary>
        public int updateList(object sender, GameEventArgs e)
        {
            sortAbilities();

            // remove the old ones
            for (int i = 0; i < abilityButtons.Count; i++)
            {
                Destroy(abilityButtons[i].gameObject);
            }
            abilityButtons.Clear();

            // add new ones
            if (abilityTrackersByModuleName.Count > 0)
            {
                foreach (KeyValuePair<string, List<AbilityTracker>> kv in abilityTrackersByModuleName)
                {
                    AbilityButton button = UIController.createFromTemplate<AbilityButton>(abilityButtonTemplate.gameObject, true, true);
                    // Each button receives all trackers for one module name, e.g. three selected
                    // ships with the same module share one button holding three trackers.
                    button.init(kv.Value);
                    abilityButtons.Add(button);
                }
            }

            // re-assign button shortcuts if in module shortcuts mode
            if (shortcutController.shortcutsMode == ShortcutsMode.ShipModules)
            {
                if (abilityButtons.Count > 0)
                {
                    assignShortcuts();
                }
                else
                {
                    exitShortcutsMode(null);
                }
            }

            return abilityButtons.Count;
        }

        /// <summary>
        /// Both collections are rebuilt from scratch each call; stations are skipped, as are
        /// modules whose trigger is Unset.
        /// </summary>
        void sortAbilities()
        {
            abilityTrackersByModuleName.Clear();
            abilityTrackers.Clear();
            if (ShipSelection.selectedShipOps.Count > 0)
            {
                for (int i = 0; i < ShipSelection.selectedShipOps.Count; i++)
                {
                    if (!ShipSelection.selectedShipOps[i].databaseShip.shipStock.getGameData<ShipData>().isStation)
                    {
                        List<AbilityTracker> trackers = ShipSelection.selectedShipOps[i].abilityController.getTrackers();
                        for (int j = 0; j < trackers.Count; j++)
                        {
                            if (trackers[j].moduleStock.getGameData<ModuleData>().trigger != ModuleData.Trigger.Unset)
                            {
                                if (!abilityTrackersByModuleName.ContainsKey(trackers[j].moduleStock.getPrefabName()))
                                {
                                    abilityTrackersByModuleName.Add(trackers[j].moduleStock.getPrefabName(), new List<AbilityTracker>());
                                }
                                abilityTrackersByModuleName[trackers[j].moduleStock.getPrefabName()].Add(trackers[j]);
                                abilityTrackers.Add(trackers[j]);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pairs buttons and module bindings by index up to the shorter list: with five buttons and
        /// three bindings, only the first three get keys. Each bound button's callback leaves
        /// shortcut mode. Returns false when there are no buttons.
        /// </summary>
        public bool assignShortcuts()
        {
            if (abilityButtons.Count > 0)
            {
                for (int i = 0; i < Mathf.Min(shortcutController.moduleBindings.Count, abilityButtons.Count); i++)
                {
                    abilityButtons[i].configurableButton.setKeyShortcut(shortcutController.moduleBindings[i].inputType);
                    abilityButtons[i].configurableButton.setCallbackAction(exitShortcutsMode, null);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clears each button's shortcut and callback; the shortcut controller's mode is not
        /// changed.
        /// </summary>
        public void removeShortcuts()
        {
            for (int i = 0; i < abilityButtons.Count; i++)
            {
                abilityButtons[i].configurableButton.setKeyShortcut("");
                abilityButtons[i].configurableButton.setCallbackAction(null, null);
            }
        }
    }
}
