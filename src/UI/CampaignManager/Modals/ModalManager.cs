/*
 * Shows one campaign modal at a time in response to CampaignModalChange events from the
 * supervisor. Each event carries a modal type and a data object. activateModal hides the current
 * modal, records the new type, then activates the matching controller, initialises it with the
 * data object cast to the type it expects, and sets which of two overlays is visible. close
 * requests the None modal through the same event, so every change goes through the handler. The
 * handler is subscribed in Awake and removed in OnDestroy, alongside the turn-processing
 * controller's init and deinit.
 */
using JALNERO.Core;
using JALNERO.Core.CampaignManager.UI.Modals;
using JALNERO.Core.Events.Args;
using JALNERO.Core.Supervisor;
using JALNERO.UI.CampaignManager.LoadoutEditor;
using JALNERO.UI.CampaignManager.Shipyard;
using JALNERO.UI.CampaignManager.Starmap.HubData;
using System;
using UnityEngine;

namespace JALNERO.UI.CampaignManager.Modals
{
    public class ModalManager : MonoBehaviour
    {
        /// <summary>
        /// None has no controller; it only turns both overlays off.
        /// </summary>
        public enum ModalTypes { None, BattleReport, Shipyard, MissionInfo, TechTree, Design, TurnProcessing, PopUpMessage }
        public BattleReportController battleReportController;
        public ShipyardController shipyardController;
        public MissionInfoController missionInfoController;
        public TechTreeController techTreeController;
        public LoadoutEditorController loadoutEditorController;
        public TurnProcessingController turnProcessingController;
        public PopUpMessageController popUpMessageController;
        public GameObject modalOverlay;
        public GameObject modalOverlayInvisible;
        /// <summary>
        /// The modal currently shown. It starts as None (the enum default), so the first activation
        /// hides nothing.
        /// </summary>
        private ModalTypes currentModal;

        /// <summary>
        /// Subscribing here and unsubscribing in OnDestroy keeps the supervisor's event from
        /// calling into a destroyed manager.
        /// </summary>
        void Awake()
        {
            Service<SupervisorService>.GetInstance().events.CampaignModalChange += this.modalEventHandler;
            this.turnProcessingController.init();
        }
        void OnDestroy()
        {
            Service<SupervisorService>.GetInstance().events.CampaignModalChange -= this.modalEventHandler;
            this.turnProcessingController.deinit();
        }

        /// <summary>
        /// Fires the event instead of calling activateModal directly, so any other listener of
        /// CampaignModalChange also sees the modal close.
        /// </summary>
        public void close()
        {
            Service<SupervisorService>.GetInstance().events.FireCampaignModalChange(ModalTypes.None, null);
        }

        private void modalEventHandler(object sender, GameEventModalArgs e)
        {
            this.activateModal(e.modalType, e.modalDataObject);
        }

        /// <summary>
        /// modalDataObject must match the modal: BattleReport, IShipyard, StarSystem, State or
        /// CampaignPopUpMessageArgs for the modals that use it. A wrong type throws
        /// InvalidCastException. Design and TurnProcessing ignore the object.
        /// </summary>
        public void activateModal(ModalTypes modalType, object modalDataObject)
        {
            //deactivate whatever is running currently
            switch (this.currentModal)
            {
                case ModalTypes.BattleReport:
                    this.battleReportController.gameObject.SetActive(false);
                    break;
                case ModalTypes.Shipyard:
                    this.shipyardController.gameObject.SetActive(false);
                    break;
                case ModalTypes.MissionInfo:
                    this.missionInfoController.gameObject.SetActive(false);
                    break;
                case ModalTypes.TechTree:
                    this.techTreeController.gameObject.SetActive(false);
                    break;
                case ModalTypes.Design:
                    this.loadoutEditorController.gameObject.SetActive(false);
                    break;
                case ModalTypes.TurnProcessing:
                    // Errors from hiding the turn-processing controller are logged together with
                    // this object's name and scene instead of being thrown, so the new modal is
                    // still activated.
                    try
                    {
                        this.turnProcessingController.gameObject.SetActive(false);
                    } catch(Exception e)
                    {
                        Debug.Log(e.Message);
                        Debug.Log(this.gameObject.name);
                        Debug.Log(this.gameObject.scene.ToString());
                    }
                    break;
                case ModalTypes.PopUpMessage:
                    this.popUpMessageController.gameObject.SetActive(false);
                    break;
            }
            //activate the new modal
            this.currentModal = modalType;
            switch (this.currentModal)
            {
                case ModalTypes.None:
                    this.modalOverlay.SetActive(false);
                    this.modalOverlayInvisible.SetActive(false);
                    break;
                case ModalTypes.BattleReport:
                    this.battleReportController.gameObject.SetActive(true);
                    // The controller is activated before init, so it is already active while it
                    // fills its pages.
                    this.battleReportController.init((BattleReport)modalDataObject);
                    this.modalOverlay.SetActive(true);
                    this.modalOverlayInvisible.SetActive(false);
                    break;
                case ModalTypes.Shipyard:
                    this.shipyardController.gameObject.SetActive(true);
                    this.shipyardController.shipyardListController.selectShipyard((Core.GameState.Stock.Interfaces.IShipyard)modalDataObject);
                    this.modalOverlay.SetActive(true);
                    this.modalOverlayInvisible.SetActive(false);
                    break;
                case ModalTypes.MissionInfo:
                    this.missionInfoController.gameObject.SetActive(true);
                    this.missionInfoController.init((Core.Starmap.StarSystem)modalDataObject);
                    this.modalOverlay.SetActive(true);
                    this.modalOverlayInvisible.SetActive(false);
                    break;
                case ModalTypes.TechTree:
                    this.techTreeController.gameObject.SetActive(true);
                    this.techTreeController.init((Core.GameState.State)modalDataObject);
                    this.modalOverlay.SetActive(true);
                    this.modalOverlayInvisible.SetActive(false);
                    break;
                case ModalTypes.Design:
                    this.loadoutEditorController.gameObject.SetActive(true);
                    this.modalOverlay.SetActive(true);
                    this.modalOverlayInvisible.SetActive(false);
                    break;
                case ModalTypes.TurnProcessing:
                    try
                    {
                        this.turnProcessingController.gameObject.SetActive(true);
                        // Turn processing shows the invisible overlay instead of the visible one.
                        // Every other modal except None shows the visible overlay.
                        this.modalOverlay.SetActive(false);
                        this.modalOverlayInvisible.SetActive(true);
                    } catch(Exception e)
                    {
                        Debug.Log(e.Message);
                        Debug.Log(this.gameObject.name);
                        Debug.Log(this.gameObject.scene.ToString());
                    }
                    break;
                case ModalTypes.PopUpMessage:
                    this.popUpMessageController.gameObject.SetActive(true);
                    this.popUpMessageController.init((CampaignPopUpMessageArgs)modalDataObject);
                    this.modalOverlay.SetActive(true);
                    this.modalOverlayInvisible.SetActive(false);
                    break;
            }
        }

        /// <summary>
        /// Returns the modal type last passed to activateModal.
        /// </summary>
        public ModalTypes GetCurrentModal()
        {
            return this.currentModal;
        }
    }
}
