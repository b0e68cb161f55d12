/*
 * Holds the panels of a tab set, keyed by the tabName of its direct-child TabGroupTab components,
 * and shows one at a time. activateTab first hides every other active panel and then shows the
 * named one; deactivateAllTabs hides them all. Start builds the map only if it is still empty, so
 * an earlier init call is kept.
 */
using JALNERO;
using JALNERO.Console;
using JALNERO.UI.Widgets.Tabs;
using Defective.JSON;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.Widgets.Tabs {
    public class TabGroup : MonoBehaviour {
        public Dictionary<string, TabGroupTab> tabPanels = new Dictionary<string, TabGroupTab>();

        void Start() {
            if ( this.tabPanels.Count == 0 ) {
                this.init();
            }
        }

        /// <summary>
        /// Rebuilds the map from scratch; two direct-child panels sharing a tabName make Add throw.
        /// </summary>
        public void init() {
            tabPanels = new Dictionary<string, TabGroupTab>();
            TabGroupTab[] panelObjects = base.gameObject.GetComponentsInChildren<TabGroupTab>(true);
            foreach (TabGroupTab panelObject in panelObjects) {
                if (panelObject.transform.parent == base.gameObject.transform) {
                    tabPanels.Add(panelObject.tabName, panelObject);
                }
            }
        }
 
        /// <summary>
        /// An unknown name hides every panel and shows none.
        /// </summary>
        public void activateTab(string name) {
            foreach ( KeyValuePair<string,TabGroupTab> tabPanel in this.tabPanels ) {
                // Only panels whose active state would actually change are toggled.
                if ( tabPanel.Value.tabName != name && tabPanel.Value.gameObject.activeSelf == true ) {
                    tabPanel.Value.gameObject.SetActive(false);
                }
            }
            foreach ( KeyValuePair<string,TabGroupTab> tabPanel in this.tabPanels ) {
                if ( tabPanel.Value.tabName == name && tabPanel.Value.gameObject.activeSelf == false ) {
                    tabPanel.Value.gameObject.SetActive(true);
                }
            }
        }

        public void deactivateAllTabs() {
            foreach ( KeyValuePair<string,TabGroupTab> tabPanel in this.tabPanels ) {
                if ( tabPanel.Value.gameObject.activeSelf == true ) {
                    tabPanel.Value.gameObject.SetActive(false);
                }
            }
        }
    }
}
