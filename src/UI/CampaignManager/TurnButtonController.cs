/*
 * Drives the end-turn button through three looks: busy (spinner shown, disabled), unavailable
 * (disabled, no spinner) and ready. A turn starting or a fleet leaving a system forces busy
 * directly. Turn start also sets turnProcessingInProgress, which only TurnComplete clears.
 * Arrivals, starmap changes, completed turns and new post-mission reports call busyCheck, which
 * works out the state again from fleets in transit, the processing flag and blocking
 * notifications.
 */
using System;
using JALNERO.Core.Events;
using JALNERO.Core.Events.Args;
using JALNERO.Core.Supervisor;
using JALNERO.UI.CampaignManager.Notifications;
using JALNERO.UI.CampaignManager.Starmap;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.CampaignManager
{
    public class TurnButtonController : MonoBehaviour
    {
        public Button turnButton;
        public Image icon;
        public Image iconDisabled;
        public GameObject busySpinner;

        public Ticker ticker = new Ticker(1f);

        public StarmapUI starmapUI;
        public NotificationUIManager notificationUiManager;

        /// <summary>
        /// Set by the Turn event and cleared by TurnComplete. It keeps the button busy through turn
        /// processing even when no fleet is moving.
        /// </summary>
        private bool turnProcessingInProgress;

        /// <summary>
        /// Starts in the ready look without calling busyCheck; the next event that calls it sets
        /// the real state.
        /// </summary>
        private void Start() {
            this.busySpinner.SetActive(false);

            Service<SupervisorService>.GetInstance().events.StarmapLeave += this.starMapMoveStartHandler;
            Service<SupervisorService>.GetInstance().events.Turn += this.turnStartHandler;

            Service<SupervisorService>.GetInstance().events.StarmapArrive += this.busyCheckHandler;
            Service<SupervisorService>.GetInstance().events.StarmapChange += this.busyCheckHandler;
            Service<SupervisorService>.GetInstance().events.TurnComplete += this.turnProcessingCompleteHandler;
            Service<SupervisorService>.GetInstance().events.PostMissionReportAvailable += this.postMissionReportAvailableHandler;

            this.icon.gameObject.SetActive(true);
            this.iconDisabled.gameObject.SetActive(false);
        }

        private void OnDestroy() {
            Service<SupervisorService>.GetInstance().events.StarmapLeave -= this.starMapMoveStartHandler;
            Service<SupervisorService>.GetInstance().events.Turn -= this.turnStartHandler;

            Service<SupervisorService>.GetInstance().events.StarmapArrive -= this.busyCheckHandler;
            Service<SupervisorService>.GetInstance().events.StarmapChange -= this.busyCheckHandler;
            Service<SupervisorService>.GetInstance().events.TurnComplete -= this.turnProcessingCompleteHandler;
            Service<SupervisorService>.GetInstance().events.PostMissionReportAvailable -= this.postMissionReportAvailableHandler;
        }

        private void postMissionReportAvailableHandler(System.Object sender, PostMissionArgs e) {
            this.busyCheck();
        }

        /// <summary>
        /// Two overloads let one method name serve events whose argument types differ.
        /// StarmapArrive and StarmapChange each bind to the overload that matches their delegate
        /// type.
        /// </summary>
        private void busyCheckHandler(System.Object sender, GameEventStarmapTravelArgs e) {
            this.busyCheck();
        }

        private void busyCheckHandler(System.Object sender, GameEventStarmapArgs e) {
            this.busyCheck();
        }

        private void turnProcessingCompleteHandler(System.Object sender, GameEventArgs e) {
            this.turnProcessingInProgress = false;
            this.busyCheck();
        }

        /// <summary>
        /// Sets busy directly instead of asking busyCheck. The state is worked out again on the
        /// next arrival, starmap change, completed turn or report.
        /// </summary>
        private void starMapMoveStartHandler(System.Object sender, GameEventStarmapTravelArgs e) {
            this.setStateBusy();
        }

        private void turnStartHandler(System.Object sender, GameEventArgs e) {
            this.setStateBusy();
            this.turnProcessingInProgress = true;
        }

        /// <summary>
        /// Busy takes precedence over unavailable, which takes precedence over ready. A fleet in
        /// transit plus a blocking notification still shows the spinner.
        /// </summary>
        public void busyCheck() {
            if (this.isBusy()) {
                this.setStateBusy();
            }
            else if (!this.isUnavailable()) {
                this.setStateReady();
            }
            else {
                this.setStateUnavailable();
            }
        }

        private bool isBusy() {
            return this.starmapUI.hasFleetInTransit() || this.turnProcessingInProgress;
        }

        private bool isUnavailable() {
            return this.notificationUiManager.hasBlockingNotifications();
        }

        private void setStateBusy() {
            this.busySpinner.SetActive(true);
            this.turnButton.interactable = false;
            this.icon.gameObject.SetActive(false);
            this.iconDisabled.gameObject.SetActive(true);
        }

        /// <summary>
        /// Differs from the busy state only in hiding the spinner.
        /// </summary>
        private void setStateUnavailable() {
            this.busySpinner.SetActive(false);
            this.turnButton.interactable = false;
            this.icon.gameObject.SetActive(false);
            this.iconDisabled.gameObject.SetActive(true);
        }

        private void setStateReady() {
            this.busySpinner.SetActive(false);
            this.turnButton.interactable = true;
            this.icon.gameObject.SetActive(true);
            this.iconDisabled.gameObject.SetActive(false);
        }
    }
}
