/*
 * One row of the fighter build list showing a ship's image, localized name, description and cost.
 * init reads the cost for the slot from the carrier's hangar assignment and shows the base cost as
 * well when the two differ; a click forwards the ship to the list controller.
 */
using JALNERO.Core.GameState.Stock;
using JALNERO.Database.Localization;
using TMPro;

namespace JALNERO.UI.Common.FighterBuildList {
    using JALNERO.Data;
    using UnityEngine;
    using UnityEngine.UI;

    public class FighterBuildListItem : MonoBehaviour {
        public Image shipImage;
        public TextMeshProUGUI shipName;
        public TextMeshProUGUI shipDescription;
        public TextMeshProUGUI shipCost;
        public GameObject shipOldCostContainer;
        public TextMeshProUGUI shipOldCost;

        public Button buildButton;
        
        /// <summary>
        /// The hangar slot this row builds into, passed to getCost.
        /// </summary>
        public int slotId;

        /// <summary>
        /// Compared with the faction's funds by the list controller to enable or disable
        /// buildButton.
        /// </summary>
        public int buildCostInt;
        public int buildCostIntBase;
        
        private JALNERO.Data.ShipData shipData;

        private FighterBuildListController fighterBuildListController;
        
        /// <summary>
        /// The carrier is reached through the list controller's build controller, so that
        /// controller must already have been given to the list by its init. With showCostWithRefund
        /// true, buildCostInt is getCost with its third argument true and buildCostIntBase with it
        /// false; otherwise both use false and true, so they match.
        /// </summary>
        public void init(ShipData shipData, FighterBuildListController newFighterBuildListController, int slotId, bool showCostWithRefund = true) {
            HangarAssignment a = newFighterBuildListController.hangarItemBuildController.getCarrier().hangarAssignment;            
            
            this.slotId = slotId;
            this.shipData = shipData;
            shipImage.sprite = shipData.renderedSprite;
            shipName.text = Localize.GetText(shipData.getTranslationKey("displayName"), shipData.displayName);
            shipDescription.text = Localize.GetText(shipData.getTranslationKey("description"), shipData.displayName);
            fighterBuildListController = newFighterBuildListController;
            if (showCostWithRefund) {
                buildCostInt = a.getCost(slotId, shipData, true, false);
                buildCostIntBase = a.getCost(slotId, shipData, false, false);
            } else {
                buildCostInt = a.getCost(slotId, shipData, false, true);
                buildCostIntBase = a.getCost(slotId, shipData, false, true);
            }

            shipOldCost.text = buildCostIntBase.ToString();
            shipCost.text = buildCostInt.ToString();

            // The base cost is shown only when it differs from the cost paid: 300 against 400
            // shows both, while equal costs hide the old one.
            if (buildCostInt != buildCostIntBase) {
                shipOldCostContainer.SetActive(true);
            } else {
                shipOldCostContainer.SetActive(false);
            }
        }

        /// <summary>
        /// Forwards the ship stored by init; the list controller then hides itself.
        /// </summary>
        public void itemClickHandler() {
            fighterBuildListController.build(shipData);
        }
    }
}
