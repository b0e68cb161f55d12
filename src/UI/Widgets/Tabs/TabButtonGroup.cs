/*
 * Keeps a set of tab buttons, keyed by tabName, in step with the panels of a TabGroup. activateTab
 * turns off every other button, switches on the named one and asks the TabGroup to show the
 * matching panel; in toggleMode, activating a tab that is already on turns it off and hides all
 * panels. Enabling the object defers a restore to the next Update, which reapplies the first
 * button found on or, with resetToFirstTab, shows the first tab. lastSelectedByUser remembers the
 * last user click for the preferred-tab methods.
 */
using JALNERO;
using JALNERO.Console;
using JALNERO.UI.Widgets.Tabs;
using Defective.JSON;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace JALNERO.UI.Widgets.Tabs {
    public class TabButtonGroup : MonoBehaviour {
        /// <summary>
        /// Set by OnEnable and cleared by restart, so the restore runs once on the first Update
        /// after each enable.
        /// </summary>
        private bool justEnabled = false;
        public TabGroup tabGroup;
        public bool toggleMode = false;
        public bool resetToFirstTab = false;
        public TabButtonGroupButton lastSelectedByUser;
        /// <summary>
        /// Holds only direct-child buttons, which init also points back at this group.
        /// </summary>
        public Dictionary<string, TabButtonGroupButton> tabButtons = new Dictionary<string, TabButtonGroupButton>();

        public void init() {
            tabButtons = new Dictionary<string, TabButtonGroupButton>();
            TabButtonGroupButton[] buttonObjects = base.gameObject.GetComponentsInChildren<TabButtonGroupButton>(true);
            foreach (TabButtonGroupButton buttonObject in buttonObjects) {
                if (buttonObject.transform.parent == base.gameObject.transform) {
                    // Two direct-child buttons sharing a tabName make Add throw.
                    tabButtons.Add(buttonObject.tabName, buttonObject);
                    buttonObject.tabButtonGroup = this;
                }
            }
        }
        void Update() {
            if (this.justEnabled) {
                this.restart();
            }
        }
        private void OnEnable() {
            Debug.Log("Enabled");
            // The map is built only on the first enable; later enables reuse it.
            if ( this.tabButtons.Count == 0 ) {
                this.init();
            }
            this.justEnabled = true;
        }

        private void restart() {
            if (!this.resetToFirstTab) {
                string activeButton = "";
                foreach ( KeyValuePair<string,TabButtonGroupButton> tabButton in this.tabButtons ) {
                    // Remember which button is active and turn off all buttons
                    if ( tabButton.Value.state && activeButton == "" ) {
                        activeButton = tabButton.Value.tabName;
                    }
                    tabButton.Value.setState(false);
                }
                // If no button was on, all buttons stay off and the panels are left as they were.
                if ( activeButton != "" ) {
                    this.activateTab(activeButton);
                }
            }
            else {
                // Hide all tabs
                this.tabGroup.deactivateAllTabs();
                // Activate the first tab. This will also turn on the first button.
                activateTab(this.tabButtons.First().Key);
            }
            this.justEnabled = false;
        }

        /// <summary>
        /// True only when a user-chosen button exists and its own object is active.
        /// </summary>
        public bool preferredTabIsAvailable() {
            if ( this.lastSelectedByUser == null ) {
                return false;
            }
            if ( this.lastSelectedByUser.gameObject.activeSelf ) {
                return true;
            }
            return false;
        }

        public bool preferredTabIsSelected() {
            if ( this.lastSelectedByUser == null ) {
                return false;
            }
            if ( this.lastSelectedByUser.getState() ) {
                // Looks up the panel sharing that button's tabName; First throws if no panel has
                // that name.
                TabGroupTab tabObject = this.tabGroup.tabPanels.Where(x => x.Value.tabName == this.lastSelectedByUser.tabName).First().Value;
                if ( tabObject.gameObject.activeSelf ) {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Falls back to the first active button the loop finds when the user has never chosen a
        /// tab.
        /// </summary>
        public void selectPreferredTab() {
            this.tabGroup.deactivateAllTabs();
            if ( this.lastSelectedByUser != null ) {
                this.activateTab(this.lastSelectedByUser.tabName);
            }
            else {
                foreach ( KeyValuePair<string, TabButtonGroupButton> tabButton in this.tabButtons ) {
                    if ( tabButton.Value.gameObject.activeSelf ) {
                        this.activateTab(tabButton.Value.tabName);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Ignores the user's choice and picks the first button whose object is active; if none is,
        /// every panel stays hidden.
        /// </summary>
        public void selectFirstEnabledTab() {
            this.tabGroup.deactivateAllTabs();
            foreach ( KeyValuePair<string, TabButtonGroupButton> tabButton in this.tabButtons ) {
                if ( tabButton.Value.gameObject.activeSelf ) {
                    this.activateTab(tabButton.Value.tabName);
                    break;
                }
            }
        }
        public void activateTab(string name, bool chosenByUser = false) {
            bool alreadyActive = false;
            bool wasOn = false;
            bool found = false;
            // Turn off all tabs except the one clicked so they don't get stuck in "on" state 
            foreach ( KeyValuePair<string, TabButtonGroupButton> tabButton in this.tabButtons ) {
                if (tabButton.Value.tabName != name ) {
                    tabButton.Value.setState(false);
                }
                // A button that was already on is switched off here, and wasOn records that for
                // the toggle check below.
                if ( tabButton.Value.tabName == name && tabButton.Value.getState() ) {
                    wasOn = true;
                    tabButton.Value.setState(false);
                }
                if ( tabButton.Value.tabName == name) {
                    found = true;
                    // Only user clicks update lastSelectedByUser; forced and programmatic
                    // activations leave it alone.
                    if (chosenByUser) {
                        this.lastSelectedByUser = tabButton.Value;
                    }
                }
            }
            // For an unknown name every button has already been switched off, and the loop below
            // finds nothing to show, so the panels stay as they were.
            if (!found) {
                Debug.LogError($"Tab '{name}' not found.");
            }
            // Example: with toggleMode on and tab "A" on, activating "A" leaves it off and hides
            // all panels; with toggleMode off, "A" is switched off and back on and its panel shown
            // again.
            if ( wasOn && this.toggleMode ) {
                alreadyActive = true;
            }
            if (!alreadyActive) {
                // Activate the chosen tab
                foreach ( KeyValuePair<string, TabButtonGroupButton> tabButton in this.tabButtons ) {
                    if ( tabButton.Value.tabName == name) {
                        tabButton.Value.setState(true);
                        // TabGroup.activateTab also hides every other panel.
                        this.tabGroup.activateTab(tabButton.Value.tabName);
                    }
                }
            }
            else {
                this.tabGroup.deactivateAllTabs();
            }
        }
    }
}
