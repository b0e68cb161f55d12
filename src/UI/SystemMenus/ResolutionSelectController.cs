/*
 * Builds a selectable list of screen resolutions and records the chosen width and height in the
 * OptionsService's tempOptions. Each time it is enabled, the old items are destroyed and one item
 * per resolution is made from a template. Each item holds its size as a two-element list that the
 * callback reads back. tempOptions must already exist, since both the label and the callback use
 * it.
 */
using JALNERO.Sys;
using JALNERO.UI.Widgets.Dropdown;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.SystemMenus {

    class ResolutionSelectController : MonoBehaviour {

        public GameObject resolutionList;
        public GameObject resolutionTemplate;
        public Text resolutionDropdownText;


        public List<GameObject> resolutionListItems = new List<GameObject>();

        private void OnEnable() {

            updateResolutionList();

        
        }

        /*
         * pass into the delegate of the menuitem, where the resolution will be held
         */
        public void resolutionSelected(object data) {
            var optionsService = Service<OptionsService>.GetInstance();
            // The data is the [width, height] list attached in updateResolutionList.
            List<int> outputData = (List<int>)data;

            optionsService.tempOptions.screenWidth = outputData[0];
            optionsService.tempOptions.screenHeight = outputData[1];
        }

        public void updateResolutionList() {
            
            OptionsService optionsService = Service<OptionsService>.GetInstance();

            // clear the items
            for ( int i = 0; i < resolutionListItems.Count; i++) {
                // Items are destroyed before the list is rebuilt, so repeated enables do not stack
                // duplicates.
                Destroy(resolutionListItems[i]);
            }
            resolutionListItems.Clear();

            MenuItem.DataDelegate callback = resolutionSelected;

            // Only exact refresh-rate matches are kept, and items are sorted by width only.
            Resolution[] resolutions = Screen.resolutions.Where(x => x.refreshRate == Screen.currentResolution.refreshRate).OrderByDescending(x => x.width).ToArray();
			
            for (int i = 0; i < resolutions.Length; i++) {
                GameObject resolutionUI = UIController.createFromTemplate(resolutionTemplate, true, true);
                MenuItem menuItem = resolutionUI.GetComponent<MenuItem>();
                menuItem.label.text = resolutions[i].width.ToString() + " x " + resolutions[i].height.ToString() + " x " + resolutions[i].refreshRate.ToString();
                // Width and height go with the item so the callback can read them back.
                menuItem.data = new List<int>() { resolutions[i].width, resolutions[i].height };
                menuItem.init(callback);

                resolutionListItems.Add(resolutionUI);

            }

            // Shows the size pending in tempOptions, not the size the screen currently uses.
            resolutionDropdownText.text = optionsService.tempOptions.screenWidth.ToString() + " x " + optionsService.tempOptions.screenHeight.ToString();

        }
    }
}
