/*
 * Switches input into a temporary module-shortcut mode for either the ship module panel or the
 * station module panel. Entering disables the "Main" category set, enables "ModuleShortcuts" and
 * highlights the panel. Every change goes through configureForMode, and entering falls back to
 * None when the panel's assignShortcuts returns false. Update returns to None once Time.time
 * passes the start time plus shortcutActiveTime, and OnDestroy restores default input.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using JALNERO.Core.GBInput;
using JALNERO.Core.Supervisor;

namespace JALNERO.Core.Tactical.UI {
    public class ShortcutController : MonoBehaviour {

        public enum ShortcutsMode { None, ShipModules, StationModules };

        public ShortcutsMode shortcutsMode;

        public List<GBInput.GBInput> moduleBindings = new List<GBInput.GBInput>();

        public JALNERO.UI.Tactical.Modules.ModulePanelController modulePanelController;
        public JALNERO.UI.Tactical.StationManager.StationListManager stationModulePanelController;

        public void Awake() {

            // Collects every binding whose inputType starts with "ModuleShortcut", read once in
            // Awake.
            moduleBindings = GBInputManager.getBindings().Values.ToList().Where(x => x.inputType.StartsWith("ModuleShortcut")).ToList();

        }

        float shortcutActiveTime = 5f;
        /// <summary>
        /// Set only when a mode is still active at the end of configureForMode, so the 5-second
        /// window restarts on each successful entry.
        /// </summary>
        float shortcutStartedAt;

        private void Update() {
            if (shortcutsMode != ShortcutsMode.None) {
                // exit if not active after 5 seconds
                if (Time.time > shortcutStartedAt + shortcutActiveTime) {
                    configureForMode(ShortcutsMode.None);
                }
            }
        }

        public void toggleModuleShortcutsMode() {
            // Entering ship mode needs at least one selected ship; if ship mode is already active
            // or nothing is selected, the call leaves shortcut mode.
            if (shortcutsMode != ShortcutsMode.ShipModules && ShipSelection.selectedShips.Count > 0) {
                // Resets the previous mode first, removing the other panel's shortcuts and
                // restoring default input before the new ones are assigned.
                clearIfActive();
                configureForMode(ShortcutsMode.ShipModules);
            } else {
                configureForMode(ShortcutsMode.None);
            }
        }
        public void toggleStationModuleShortcutsMode() {
            // Unlike ship mode, this needs no selection.
            if (shortcutsMode != ShortcutsMode.StationModules) {
                clearIfActive();
                configureForMode(ShortcutsMode.StationModules);
            } else {
                configureForMode(ShortcutsMode.None);
            }
        }

        private void clearIfActive() {
            if(shortcutsMode != ShortcutsMode.None) {
                configureForMode(ShortcutsMode.None);
            }
        }

        public void exitModuleShortcutsMode(object obj) {
            configureForMode(ShortcutsMode.None);
        }

        public void configureForMode(ShortcutsMode newShortcutsMode) {
            shortcutsMode = newShortcutsMode;

            switch (shortcutsMode) {
                case ShortcutsMode.ShipModules:
                    if (modulePanelController.assignShortcuts()) {
                        GBInputManager.setCategorySetEnabled("Main", false);
                        GBInputManager.setCategorySetEnabled("ModuleShortcuts", true);

                        Service<SupervisorService>.GetInstance().events.FireInputCategoryEnableChange("Main");
                        Service<SupervisorService>.GetInstance().events.FireUIEffect(modulePanelController.gameObject, Events.Args.GameEventArgsHighlightElement.HighlightType.Attention, true);
                    } else {
                        // On failure the mode drops to None without running resetModuleShortcuts,
                        // so the input categories stay as they were.
                        shortcutsMode = ShortcutsMode.None;
                    }
                    break;
                case ShortcutsMode.StationModules:
                    if (stationModulePanelController.assignShortcuts()) {
                        GBInputManager.setCategorySetEnabled("Main", false);
                        GBInputManager.setCategorySetEnabled("ModuleShortcuts", true);

                        Service<SupervisorService>.GetInstance().events.FireInputCategoryEnableChange("Main");
                        Service<SupervisorService>.GetInstance().events.FireUIEffect(stationModulePanelController.gameObject, Events.Args.GameEventArgsHighlightElement.HighlightType.Attention, true);
                    } else {
                        shortcutsMode = ShortcutsMode.None;
                    }
                    break;
                default:
                    // None removes shortcuts from both panels and clears both highlights,
                    // whichever mode was active.
                    resetModuleShortcuts();
                    break;
            }
            if (shortcutsMode != ShortcutsMode.None) {
                shortcutStartedAt = Time.time;
            }
        }

        private void resetModuleShortcuts() {

            GBInputManager.enableDefaultCategorySet();

            modulePanelController.removeShortcuts();
            stationModulePanelController.removeShortcuts();

            Service<SupervisorService>.GetInstance().events.FireInputCategoryEnableChange("Main");
            Service<SupervisorService>.GetInstance().events.FireUIEffect(modulePanelController.gameObject, Events.Args.GameEventArgsHighlightElement.HighlightType.Attention, false);
            Service<SupervisorService>.GetInstance().events.FireUIEffect(stationModulePanelController.gameObject, Events.Args.GameEventArgsHighlightElement.HighlightType.Attention, false);
        }

        /// <summary>
        /// Restores default input if the object is destroyed while a mode is active.
        /// </summary>
        public void OnDestroy() {
            resetModuleShortcuts();
        }
    }
}
