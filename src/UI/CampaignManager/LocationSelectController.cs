/*
 * Lists the star systems where the local player's faction has stations as dropdown menu items and
 * records the chosen one in ManagerService. Each time the component is enabled, the old items are
 * destroyed and rebuilt from the current match state. Picking an item stores that system and then
 * fires the manager fitting system selection event. When exactly one system qualifies and a fixed
 * label is assigned, that system is selected automatically and the dropdown is replaced by the
 * label.
 */
using JALNERO.Core.Supervisor;
using JALNERO.UI.Widgets.Dropdown;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.CampaignManager {
    class LocationSelectController : MonoBehaviour {
        public GameObject starSystemList;
        public GameObject starSystemTemplate;

        public Text       starSystemDropdownText;

        public List<GameObject> starSystemListItems = new List<GameObject>();

        public GameObject locationList;
        public GameObject locationListFixed;
        public Text       locationListFixedText;

        void OnEnable() {
            updateStarSystemList();
        }

        /// <summary>
        /// The cast relies on every MenuItem built below holding a StarSystem as its data. The
        /// system is stored before the event fires, so listeners already see the new value.
        /// </summary>
        public void starSystemSelected(System.Object data) {
            Service<ManagerService>.GetInstance().setShipManageSystem((Core.Starmap.StarSystem)data);
            Service<SupervisorService>.GetInstance().events.FireManagerFittingSystemSelectionChange();
        }

        public void updateStarSystemList() {
            // Removes the items from an earlier build so that enabling the component again does
            // not duplicate entries.
            for (int starSystemIterator = 0; starSystemIterator < starSystemListItems.Count; starSystemIterator++) {
                Destroy(starSystemListItems[starSystemIterator]);
            }
            starSystemListItems.Clear();

            MenuItem.DataDelegate starSystemCallbackDelegate = new MenuItem.DataDelegate(starSystemSelected);

            // Only systems with stations of the local player's faction are listed.
            List<Core.Starmap.StarSystem> starSystemList = Service<SupervisorService>.GetInstance().match.state.starMap.getSystemsWithStations(new List<Data.Faction> { Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction });

            for (int starSystemIterator = 0; starSystemIterator < starSystemList.Count; starSystemIterator++) {
                GameObject starSystemObject = UIController.createFromTemplate(starSystemTemplate, true, true);
                MenuItem starSystemMenuItem = starSystemObject.GetComponent<MenuItem>();
                starSystemMenuItem.label.text = starSystemList[starSystemIterator].name;
                starSystemMenuItem.data = starSystemList[starSystemIterator];
				starSystemMenuItem.init(starSystemCallbackDelegate);
                starSystemListItems.Add(starSystemObject);
            }

            var serviceLocation = Service<ManagerService>.GetInstance();
            // The dropdown keeps showing the previously chosen system; if none has been set yet,
            // its text is left unchanged.
            if(serviceLocation.getShipManageSystem() != null) {
                starSystemDropdownText.text = serviceLocation.getShipManageSystem().name;
            }

            // If locationListFixed is unassigned, or the count is zero or more than one, the else
            // branch shows the dropdown instead.
            if(starSystemList.Count == 1 && locationListFixed != null) {
                starSystemSelected(starSystemList[0]);
                locationList.SetActive(false);
                locationListFixed.SetActive(true);
                locationListFixedText.text = starSystemList[0].name;
            } else {
                locationList.SetActive(true);
                if(locationListFixed != null) {
                    locationListFixed.SetActive(false);
                }
            }
        }

    

    }
}
