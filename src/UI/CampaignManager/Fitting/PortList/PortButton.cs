/*
 * Drives one entry in the fitting port list. init must run first: it stores the selection
 * controller, fills the attached PortContentsDisplay for the port on the fitting controller's
 * selected ship, and remembers the turret or module mounted there. Hover previews that item in the
 * equipment area and sets the hover port, while a click selects the port. Highlighting reads the
 * shared selection held by FittingUIService, so the list manager calls updateHighlightState on
 * each button after a click.
 */
using JALNERO.Core;
using JALNERO.Core.Events;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Data;
using JALNERO.Database.Localization;
using JALNERO.UI.Interfaces;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace JALNERO.UI.CampaignManager.Fitting.PortList
{
    public class PortButton : MonoBehaviour, IPointerClickHandler, ISelectable, IPointerEnterHandler, IPointerExitHandler
    {
        public ShipStock ss;

        public ReplaceMe fittingPort;
        public PortList listManager;
        public EquipmentArea equipmentAreaController;

        public Image selectedImage;
        public GameObject go;

        public Hull h;

        /// <summary>
        /// The turret or module mounted in this port. It is only assigned when init finds one, so
        /// an empty port leaves it null on a fresh button and hover previews that value.
        /// </summary>
        private StockItemAttachable stockItem;
        
        private IFittingShipSelectionController shipSelectController;
        
        public PortContentsDisplay portContentsDisplay;


        public void init(ReplaceMe rm,  IFittingShipSelectionController ssc)
        {
            shipSelectController = ssc;

            Debug.Log(portContentsDisplay);
            Debug.Log(listManager);
            Debug.Log(listManager.getFittingController());
            portContentsDisplay.init(rm, listManager.getFittingController().getSelectedShip());
            
            
            // The lookup depends on the port kind: turrets use the ship's generic getAttachment,
            // modules use ModuleStock's static helper, and any other kind leaves stockItem
            // untouched.
            if (rm.subsystemType == SubsystemTypes.Turret)
            {
                TurretStock ts = listManager.getFittingController().getSelectedShip().getAttachment<TurretStock>(rm.portNumber);
                if (ts != null)
                {
                    stockItem = ts;
                }
            }
            else if (rm.subsystemType == SubsystemTypes.Module)
            {
                ModuleStock ms = ModuleStock.getAttachment(listManager.getFittingController().getSelectedShip(), rm.portNumber);
                if (ms != null)
                {
                    stockItem = ms;
                }
            }

            fittingPort = rm;
        }

        public void OnPointerClick(PointerEventData data)
        {
            // The controller records the port first, so updateSelectedStates then lets each button
            // compare against the new selection.
            shipSelectController.setSelectedPort(fittingPort);
            listManager.updateSelectedStates();
        }

        public void OnPointerEnter(PointerEventData data)
        {
            equipmentAreaController.hardpointPreview(stockItem);
            shipSelectController.setHoverPort(fittingPort);
        }
        
        public void OnPointerExit(PointerEventData data)
        {
            equipmentAreaController.hardpointPreviewReset();
            shipSelectController.setHoverPort(null);
        }

        public void updateHighlightState()
        {
            // Compares by reference, so only the same ReplaceMe instance counts as selected.
            bool selected = FittingUIService.selectedFittingPort == fittingPort;

            // Module ports and other ports both show selectedImage exactly when selected.
            if (fittingPort.subsystemType == SubsystemTypes.Module)
            {
                if (selected)
                {
                    selectedImage.gameObject.SetActive(true);
                }
                else
                {
                    selectedImage.gameObject.SetActive(false);
                }
            }
            else
            {
                if (selected)
                {
                    selectedImage.gameObject.SetActive(true);
                }
                else
                {
                    selectedImage.gameObject.SetActive(false);
                }
            }
        }
    }
}
