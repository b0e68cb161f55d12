/*
 * Runs the equipment panel for the selected fitting port. One info view shows the item attached to
 * that port, a second shows the candidate chosen to replace it, and an equipment list sits
 * alongside. It reacts to the supervisor's fitting events, reading the shared selection in
 * FittingUIService and the ship from LoadoutEditorController. Hover previews overwrite either info
 * view for the moment, and the matching reset methods rebuild it from that shared state.
 */
using JALNERO.Core;
using JALNERO.Core.Events.Args;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical.Ship;
using JALNERO.UI.CampaignManager.LoadoutEditor;
using JALNERO.UI.CampaignManager.Fitting.Equipment;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.CampaignManager.Fitting
{
    public class EquipmentArea : MonoBehaviour
    {
        public LoadoutEditorController loadoutEditorController;
        public GameObject equipmentAreaUI;
        public EquipmentList equipmentList;
        public EquipmentInfo currentEquipmentInfo;
        public EquipmentInfo newEquipmentInfo;

        void Start()
        {
            // Handlers are attached in Start and removed in OnDestroy, so the supervisor's events
            // stop calling this component once it is destroyed.
            Service<SupervisorService>.GetInstance().events.FittingShipSelectionChange += tidyEquipmentArea;
            Service<SupervisorService>.GetInstance().events.FittingPortSelectionChange += updateFromPortSelection;
            Service<SupervisorService>.GetInstance().events.FittingTurretSelectionChange += updateFromEquipmentSelection;
            Service<SupervisorService>.GetInstance().events.PortFitting += updateFromPortFitting;
        }

        void OnDestroy()
        {
            Service<SupervisorService>.GetInstance().events.FittingShipSelectionChange -= tidyEquipmentArea;
            Service<SupervisorService>.GetInstance().events.FittingPortSelectionChange -= updateFromPortSelection;
            Service<SupervisorService>.GetInstance().events.FittingTurretSelectionChange -= updateFromEquipmentSelection;
            Service<SupervisorService>.GetInstance().events.PortFitting -= updateFromPortFitting;
        }

        /// <summary>
        /// Public so LoadoutEditorController can call it directly with null arguments when it is
        /// enabled; it also runs on every fitting ship selection change, hiding the panel until a
        /// port is picked.
        /// </summary>
        public void tidyEquipmentArea(object sender, GameEventArgs e)
        {
            //Tidy up the 'select a port' list
            equipmentAreaUI.SetActive(false);
            currentEquipmentInfo.otherSideContainer.SetActive(false);
        }


        private void updateFromPortSelection(object sender, GameEventArgs e)
        {
            if (FittingUIService.selectedFittingPort != null)
            {
                equipmentAreaUI.SetActive(true);
                // Selecting a port resets the candidate item to whatever is already fitted there,
                // so both info views start out showing the same item.
                FittingUIService.selectedEquipment = loadoutEditorController.getSelectedShip().getAttachment<StockItemAttachable>(FittingUIService.selectedFittingPort.portNumber);
                updateCurrentEquipmentArea();
                updateNewEquipmentArea();
            }
        }

        private void updateFromEquipmentSelection(object sender, GameEventArgs e)
        {
            updateNewEquipmentArea();
        }

        /// <summary>
        /// Reads the port number from FittingUIService.selectedFittingPort, so it may run only
        /// while a port is selected; each caller checks for null first.
        /// </summary>
        private void updateCurrentEquipmentArea()
        {
            StockItemAttachable attachedEquipment = loadoutEditorController.getSelectedShip().getAttachment<StockItemAttachable>(FittingUIService.selectedFittingPort.portNumber);
            currentEquipmentInfo.updateSelf(attachedEquipment);
            equipmentList.updateList();
        }

        private void updateNewEquipmentArea()
        {
            newEquipmentInfo.updateSelf(FittingUIService.selectedEquipment);
            equipmentList.updateList();
        }

        public void close()
        {
            equipmentAreaUI.SetActive(false);
        }

        /// <summary>
        /// After a fitting, the list highlights and the change button are refreshed first, and the
        /// current-item view is reloaded only if a port is still selected.
        /// </summary>
        private void updateFromPortFitting(object sender, GameEventArgs e)
        {
            Debug.Log("!!!");
            Debug.Log(FittingUIService.selectedFittingPort);
            // Update highlights
            equipmentList.updateList();
            Debug.Log("!!!");
            Debug.Log(FittingUIService.selectedFittingPort);
            currentEquipmentInfo.closeChangeButton();
            Debug.Log("!!!");
            Debug.Log(FittingUIService.selectedFittingPort);

            if (FittingUIService.selectedFittingPort != null)
            {
                updateCurrentEquipmentArea();
            }
        }

        /// <summary>
        /// Shows an item in the candidate view without touching the shared selection;
        /// newItemPreviewReset restores the view from FittingUIService.selectedEquipment.
        /// </summary>
        public void newItemPreview(StockItemAttachable stockItem)
        {
            newEquipmentInfo.updateSelf(stockItem);
        }

        public void newItemPreviewReset()
        {
            updateNewEquipmentArea();
        }

        public void hardpointPreview(StockItemAttachable stockItem)
        {
            currentEquipmentInfo.updateSelf(stockItem);
        }

        /// <summary>
        /// Restores the current-item view from the ship after hardpointPreview, and does nothing
        /// when no port is selected.
        /// </summary>
        public void hardpointPreviewReset()
        {
            if (FittingUIService.selectedFittingPort != null)
            {
                updateCurrentEquipmentArea();
            }
        }
    }
}
