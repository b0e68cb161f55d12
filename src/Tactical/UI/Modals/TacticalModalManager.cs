/*
 * Opens and closes tactical modal windows in response to the supervisor's TacticalModalChange
 * event or direct calls. activateModal first closes the UI of the currently open modal. It then
 * records the new type and sets the overlays: None hides both overlays, and BuildQueues shows the
 * build queue UI with the visible overlay. The handler is added in Start and removed in OnDestroy.
 */
using JALNERO.Core.Events.Args;
using JALNERO.Core.Supervisor;
using JALNERO.UI.Tactical.StationManager;
using UnityEngine;

namespace JALNERO.Tactical.UI.Modals {

    public class TacticalModalManager : MonoBehaviour {

        public BuildQueuesUI buildQueuesUi;
        public GameObject modalOverlay;
        public GameObject modalOverlayInvisible;
        private TacticalModalTypes currentModal;

        void Start() {
            SupervisorService.GetInstance().events.TacticalModalChange += modalEventHandler;
        }

        private void OnDestroy() {
            SupervisorService.GetInstance().events.TacticalModalChange -= modalEventHandler;
        }

        public void close() {
            activateModal(TacticalModalTypes.None, null);
        }

        private void modalEventHandler(object sender, GameEventTacticalModalArgs e) {
            activateModal(e.modalType, e.modalDataObject);
        }

        public void activateModal(TacticalModalTypes modalType, object modalDataObject) {
            // Closing happens before currentModal changes, so activating BuildQueues while it is
            // already open closes it and then reopens it.
            switch (currentModal) {
                case TacticalModalTypes.BuildQueues:
                    buildQueuesUi.closeModal();
                    break;
            }
            currentModal = modalType;
            switch (currentModal) {
                case TacticalModalTypes.None:
                    modalOverlay.SetActive(false);
                    modalOverlayInvisible.SetActive(false);
                    // With None, both overlays are hidden and nothing else is shown.
                    return;
                case TacticalModalTypes.BuildQueues:
                    buildQueuesUi.gameObject.SetActive(true);
                    modalOverlay.SetActive(true);
                    modalOverlayInvisible.SetActive(false);
                    break;
            }
        }

        public enum TacticalModalTypes {
            /// <summary>
            /// None is 0, the default value of currentModal, so no modal is open at start.
            /// </summary>
            None = 0,
            BuildQueues = 1,
        }
    }
}
