/*
 * Shows the turn-processing modal while a turn runs. The modal closes only once turn processing
 * has finished and the starmap reports no fleet in transit. Both the processing-complete event and
 * a fleet arrival recheck these conditions, so whichever comes last fires turn-complete, switches
 * to no modal and starts an autosave unless tutorial guided mode is on. init and deinit must be
 * called in pairs so that no handlers stay registered.
 */
using JALNERO.Core.Supervisor;
using JALNERO.Sys;
using UnityEngine;

using JALNERO.Core.Events.Args;
using JALNERO.Core.Starmap;

using JALNERO.UI.CampaignManager.Starmap;

namespace JALNERO.UI.CampaignManager.Modals
{
    public class TurnProcessingController : MonoBehaviour
    {
        public ModalManager modalManager;
        public StarmapUI starmapUI;
        public Core.CampaignManager.AutosaveController autosaveController;

        public StrategicUIAudio strategicUIAudio;
        
        /// <summary>
        /// True from the Turn event until TurnProcessingComplete arrives.
        /// </summary>
        private bool turnProcessingInProgress = false;
        
        private Paths paths;
        /// <summary>
        /// Follows the tutorial guided-mode event; while it is true, the autosave is skipped.
        /// </summary>
        private bool guidedModeEnabled = false;

        public void init()
        {
            paths = new Paths();
            SupervisorService supervisorService = Service<SupervisorService>.GetInstance();
            supervisorService.events.Turn += turnHandler;
            supervisorService.events.TurnProcessingComplete += turnIncrementHandler;
            supervisorService.events.StarmapArrive += starmapArriveHandler;
            supervisorService.events.TutorialSetGuidedMode += guidedModeChange;
        }

        public void deinit()
        {
            SupervisorService supervisorService = Service<SupervisorService>.GetInstance();
            supervisorService.events.Turn -= turnHandler;
            supervisorService.events.TurnProcessingComplete -= turnIncrementHandler;
            supervisorService.events.StarmapArrive -= starmapArriveHandler;
            supervisorService.events.TutorialSetGuidedMode -= guidedModeChange;
        }
        
        private void turnHandler(object sender, GameEventArgs e)
        {
            Service<SupervisorService>.GetInstance().events.FireCampaignModalChange(ModalManager.ModalTypes.TurnProcessing, null);
            strategicUIAudio.playTurnInitiate();
            turnProcessingInProgress = true;
        }
        
        private void turnIncrementHandler(object sender, GameEventArgs e)
        {
            turnProcessingInProgress = false;
            proceeedIfAllTasksAreComplete();
        }

        public void guidedModeChange(object sender, GameEventArgsBool e)
        {
            guidedModeEnabled = e.setting;
        }

        private void starmapArriveHandler(object sender, GameEventStarmapTravelArgs e)
        {
            proceeedIfAllTasksAreComplete();
        }

        private void proceeedIfAllTasksAreComplete()
        {
            // Also requires this object to be active. If it is inactive when the last condition
            // clears, turn-complete is not fired from here.
            if (!starmapUI.hasFleetInTransit() && !turnProcessingInProgress && gameObject.activeSelf)
            {
                Service<SupervisorService>.GetInstance().events.FireTurnComplete();
                Service<SupervisorService>.GetInstance().events.FireCampaignModalChange(ModalManager.ModalTypes.None, null);

                if (!guidedModeEnabled)
                {
                    autosaveController.startAutoSave();
                }
            }
        }
    }
}
