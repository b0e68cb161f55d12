/*
 * One row in the shipyard list. init fills in the location name and image, clones one icon per
 * shipyard module from a hidden template, and sets the selection and build display. A click asks
 * the list controller to select this shipyard. updateSelectedState shows the selected marker when
 * the controller's selected shipyard is this one, and shows the current build's ship sprite and
 * progress while a build order exists. init must run first, since the other methods use the stored
 * controller and shipyard.
 */
using System.Collections.Generic;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.GameState.Stock.Interfaces;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.CampaignManager.Shipyard.ShipyardList {
    public class ShipyardListItem : MonoBehaviour {
        public Text shipyardLocation;
        public Image shipyardImage;

        IShipyard shipyard;
        private ShipyardListController shipyardListController;
        public Image factoryModuleTemplate;
        public Image selectedIcon;

        public GameObject buildingContainer;
        public Image buildingIcon;
        public Image buildingProgress;

        public void init(ShipyardListController shipyardListController, IShipyard shipyard) {
            shipyardLocation.text = shipyard.getLocation().name;
            shipyardImage.sprite = shipyard.getImage();
            this.shipyard = shipyard;
            this.shipyardListController = shipyardListController;

            // The template is hidden, and each module gets an active clone showing its module
            // icon.
            factoryModuleTemplate.gameObject.SetActive(false);
            List<ModuleStock> factoryModules = shipyard.getShipyardModules();
            for (int i = 0; i < factoryModules.Count; i++) {
                Image img = UIController.createFromTemplate<Image>(factoryModuleTemplate.gameObject, true, true);
                img.sprite = factoryModules[i].getGameData<Data.ModuleData>().icon;
            }

            // The selected and building state is set once here; later changes need another call.
            updateSelectedState();
        }

        public void clickHandler() {
            shipyardListController.selectShipyard(shipyard);
        }

        public void updateSelectedState() {
            if (shipyardListController.selectedShipyard == shipyard) {
                selectedIcon.gameObject.SetActive(true);
            }
            else {
                selectedIcon.gameObject.SetActive(false);
            }

            // With no build order, the whole building section is hidden.
            if (shipyard.getBuildOrder() != null) {
                buildingContainer.SetActive(true);
                buildingIcon.sprite = shipyard.getBuildOrder().getBuildShipData().renderedSprite;
                // Build progress is used directly as the image's fill fraction.
                buildingProgress.fillAmount = shipyard.getBuildProgress();
            }
            else {
                buildingContainer.SetActive(false);
            }
        }
    }
}
