/*
 * Runs the in-game pause menu. It shows or hides the save, load, restart, quit and photo mode
 * controls according to the operating mode, demo state and whether the campaign runs from the
 * editor, and it sends each exit through a confirm panel and a fade. Save availability is
 * recomputed whenever the campaign modal changes or guided mode toggles. Awake subscribes to modal
 * changes and seeds the state from the current modal, and OnDestroy unsubscribes. Every after-fade
 * exit except quitting to desktop calls endPause on the SystemMenuController, which unpauses the
 * match and closes all panels.
 */
using JALNERO.Core.DFScript;
using JALNERO.Core.Events.Args;
using JALNERO.Core.GameState;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical;
using JALNERO.Core.Tactical.PhotoMode;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Menu;
using JALNERO.Sys;
using JALNERO.UI.CampaignManager.Modals;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace JALNERO.UI.SystemMenus
{
    public class PauseMenuController : MonoBehaviour
    {
        public SystemMenuController systemMenuController;

        public Button saveButton;
        public Button loadButton;
        public Button restartButton;
        public Button titleQuitButton;
        public Button editorQuitButton;
        public Button photoModeButton;
        public GameObject saveDisabledNotice;
        public GameObject saveAndPhotoModeDisabledNotice;

        public GameObject menu;
        public GameObject titleQuitConfirm;
        public GameObject desktopQuitConfirm;
        public GameObject restartMissionConfirm;
        public GameObject demoPromoButton;

        public PhotoModeController photoModeController;
        public MapController mapController;

        public Fader fader;

        /// <summary>
        /// Changed only through guidedModeChange, which SystemMenuController subscribes to the
        /// tutorial guided mode event. It is false until the first event arrives.
        /// </summary>
        private bool guidedModeEnabled;
        private bool eventsCreated;
        /// <summary>
        /// Last modal reported by CampaignModalChange, or read from ModalManager in Awake. It keeps
        /// the enum's default value if neither has happened.
        /// </summary>
        private ModalManager.ModalTypes lastModalType;
        

        public void Awake()
        {
            if (systemMenuController.operatingMode == SystemMenuController.OperatingMode.Tactical ||
                systemMenuController.operatingMode == SystemMenuController.OperatingMode.CampaignManager)
            {
                enableSaveLoadButtons();
            }
            else
            {
                disableSaveLoadButtons();
            }

            if (Service<SystemService>.GetInstance().runAsDemo())
            {
                this.demoPromoButton.SetActive(true);
            } else
            {
                this.demoPromoButton.SetActive(false);
            }

            // eventsCreated records that this subscription exists, so OnDestroy removes only a
            // handler that was actually added.
            Service<SupervisorService>.GetInstance().events.CampaignModalChange += modalEventHandler;
            eventsCreated = true;
            // Seeds the save state from a modal that is already open when the menu is created.
            // Awake runs before OnEnable has looked up mapController, so this check uses the
            // inspector-assigned MapController, or skips the mission test if there is none.
            ModalManager m = FindFirstObjectByType<ModalManager>();
            if (m != null)
            {
                GameEventModalArgs args = new GameEventModalArgs();
                args.modalType = m.GetCurrentModal();
                modalEventHandler(null, args);
            }
           
        }

        void OnDestroy()
        {
            if (eventsCreated)
            {
                Service<SupervisorService>.GetInstance().events.CampaignModalChange -= modalEventHandler;
            }
        }

        /// <summary>
        /// Stores the modal type before recomputing, because CanWeSaveNow reads lastModalType
        /// rather than the event args.
        /// </summary>
        void modalEventHandler(object sender, GameEventModalArgs e)
        {
            lastModalType = e.modalType;
            setSaveButtonState(this.CanWeSaveNow());
        }

        /// <summary>
        /// Records the flag first, because both CanWeSaveNow and setSaveButtonState read
        /// guidedModeEnabled.
        /// </summary>
        public void guidedModeChange(object sender, GameEventArgsBool e)
        {
            UnityEngine.Debug.Log("Guided mode change:" + e.setting.ToString());
            this.guidedModeEnabled = e.setting;
            setSaveButtonState(CanWeSaveNow());
        }


        // Some interactions/modals just don't allow saving for various reasons - this helper checks the current modal, guided mode, and the mission state if we have a map controller
        private bool CanWeSaveNow()
        {
            // Example: with lastModalType TurnProcessing the result is false regardless of the
            // rest. With no blocking modal, guided mode off and mapController null, the result is
            // true, because the mission-state test is skipped.
            return lastModalType != ModalManager.ModalTypes.BattleReport && lastModalType != ModalManager.ModalTypes.PopUpMessage && lastModalType != ModalManager.ModalTypes.TurnProcessing &&
                !guidedModeEnabled && (mapController == null || (mapController != null && mapController.currentMission.missionState == ConditionCompletionState.Incomplete));
        }

        /// <summary>
        /// The save button here follows guided mode alone. Later modal or guided mode events
        /// replace that with the full CanWeSaveNow result.
        /// </summary>
        public void enableSaveLoadButtons()
        {
            this.saveButton.interactable = true;
            this.saveButton.gameObject.SetActive(true);

            loadButton.interactable = true;
            loadButton.gameObject.SetActive(true);
            setSaveButtonState(!guidedModeEnabled);
        }

        public void disableSaveLoadButtons()
        {
            saveButton.interactable = false;
            saveButton.gameObject.SetActive(false);

            loadButton.interactable = false;
            loadButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// A disabled-notice shows only when guided mode is on and enabled is false. Example: in
        /// Tactical with guided mode on and enabled false, photo mode is disabled, the combined
        /// notice shows and saveDisabledNotice is hidden. In other modes the same inputs show
        /// saveDisabledNotice instead, and photo mode is left untouched.
        /// </summary>
        public void setSaveButtonState(bool enabled)
        {
            this.saveButton.interactable = enabled;
            if (systemMenuController.operatingMode == SystemMenuController.OperatingMode.Tactical)
            {
                photoModeButton.interactable = enabled;
                saveDisabledNotice.SetActive(false);
                if (guidedModeEnabled)
                {
                    saveAndPhotoModeDisabledNotice.SetActive(!enabled);
                }
                else
                {
                    saveAndPhotoModeDisabledNotice.SetActive(false);
                }
            }
            else
            {
                saveAndPhotoModeDisabledNotice.SetActive(false);
                if (guidedModeEnabled)
                {
                    saveDisabledNotice.SetActive(!enabled);
                }
                else
                {
                    saveDisabledNotice.SetActive(false);
                }
            }
        }

        public void handlePhotoModeButton()
        {
            // setState(None) only hides the panels and does not call setPaused, so the match stays
            // paused while photo mode starts. This looks up a MapController afresh rather than
            // using the mapController field.
            systemMenuController.setState(SystemMenuController.States.None);
            FindObjectOfType<MapController>().startPhotoMode();
        }

        public void OnEnable()
        {            
            // Runs each time setState activates the pause menu. It always returns to the root
            // panel and re-queries the scene, so the visibility choices reflect the current state.
            resetToRoot();
            if (systemMenuController.operatingMode == SystemMenuController.OperatingMode.Tactical)
            {
                restartButton.gameObject.SetActive(true);
            } else
            {
                restartButton.gameObject.SetActive(false);
            }

            // Exactly one of the two quit buttons is shown: quit-to-editor when the campaign data
            // says it runs from the editor, otherwise quit-to-title.
            if (Service<SupervisorService>.GetInstance().match.state.campaign.campaignData.getRunningFromEditor())
            {
                this.titleQuitButton.gameObject.SetActive(false);
                this.editorQuitButton.gameObject.SetActive(true);
            } else
            {
                this.titleQuitButton.gameObject.SetActive(true);
                this.editorQuitButton.gameObject.SetActive(false);
            }

            // The true argument makes the search include inactive objects, so a
            // PhotoModeController that is disabled still enables the button. mapController is
            // refreshed the same way below.
            photoModeController = FindObjectOfType<PhotoModeController>(true);
            if (photoModeController == null)
            {
                this.photoModeButton.gameObject.SetActive(false);
            } else
            {
                this.photoModeButton.gameObject.SetActive(true);
            }

            mapController = FindObjectOfType<MapController>(true);
        }

        public void resetToRoot()
        {
            this.menu.SetActive(true);
            this.titleQuitConfirm.SetActive(false);
            this.desktopQuitConfirm.SetActive(false);
            this.restartMissionConfirm.SetActive(false);
        }

        public void handleQuitToEditorButton()
        {
            // Each fade-out passes the matching AfterFade method to fader.fadeOut, and the scene
            // change or quit happens only in that callback.
            fader.fadeOut(handleQuitToEditorButtonAfterFade);
        }
        public void handleQuitToEditorButtonAfterFade()
        {
            systemMenuController.endPause();
            // The static fields persist across the scene load. Example: package path "pkg" and
            // mission refName "m1" give recoverToCampaign "pkg" and recoverToMission "pkg\m1".
            SupervisorService.recoverToCampaign = Service<SupervisorService>.GetInstance().match.state.campaignPackage.path;
            SupervisorService.recoverToMission = Service<SupervisorService>.GetInstance().match.state.campaignPackage.path + "\\" + FindObjectOfType<MapController>().currentMission.missionData.refName;
            Service<SupervisorService>.GetInstance().setGameMode(SupervisorService.GameMode.OutOfGame);
            SceneManager.LoadScene("scenes/editor");
        }
        

        public void handleQuitToMenuButton()
        {
            // Each panel handler leaves exactly one of menu and the three confirm panels active.
            // resetToRoot restores menu.
            this.menu.SetActive(false);
            this.titleQuitConfirm.SetActive(true);
            this.desktopQuitConfirm.SetActive(false);
            this.restartMissionConfirm.SetActive(false);
        }

        public void handleQuitToMenuButtonConfirm()
        {
            fader.fadeOut(handleQuitToMenuButtonConfirmAfterFade);            
        }
        public void handleQuitToMenuButtonConfirmAfterFade()
        {
            UnityEngine.Debug.Log("Loadscene");
            systemMenuController.endPause();
            // In demo builds this sets the flag that SystemMenuController.Start reads on the home
            // screen; Start shows the splash once and then clears the flag.
            if (Service<SystemService>.GetInstance().runAsDemo())
            {
                Service<SupervisorService>.GetInstance().showDemoSplashOnMainMenu = true;
            }
            SceneManager.LoadScene("scenes/mainMenu");
        }

        public void handleQuitToCredits()
        {
            fader.fadeOut(handleQuitToCreditsAfterFade);
        }
        public void handleQuitToCreditsAfterFade()
        {
            UnityEngine.Debug.Log("Loadscene");
            systemMenuController.endPause();
            SceneManager.LoadScene("scenes/credits");
        }

        public void quickResetToMenu()
        {
            fader.fadeOut(quickResetToMenuAfterFade);
        }
        public void quickResetToMenuAfterFade()
        {
            UnityEngine.Debug.Log("Loadscene");
            systemMenuController.endPause();
            // Clears the splash flag, so this path never shows the demo splash on the main menu,
            // even in a demo build.
            Service<SupervisorService>.GetInstance().showDemoSplashOnMainMenu = false;
            SceneManager.LoadScene("scenes/mainMenu");
        }

        public void handleQuitToDesktopButton()
        {
            this.menu.SetActive(false);
            this.titleQuitConfirm.SetActive(false);
            this.desktopQuitConfirm.SetActive(true);
            this.restartMissionConfirm.SetActive(false);
        }
        public void handleQuitToDesktopButtonConfirm()
        {         
            fader.fadeOut(handleQuitToDesktopButtonConfirmAfterFade);         
        }
        public void handleQuitToDesktopButtonConfirmAfterFade()
        {
            // This calls no endPause and loads no scene. Unity ignores Application.Quit inside the
            // editor player.
            Application.Quit();
        }

        public void handleRestartMissionButton()
        {
            this.menu.SetActive(false);
            this.titleQuitConfirm.SetActive(false);
            this.desktopQuitConfirm.SetActive(false);
            this.restartMissionConfirm.SetActive(true);
        }
        public void handleRestartMissionButtonConfirm()
        {            
            fader.fadeOut(handleRestartMissionButtonConfirmAfterFade);
        }
        public void handleRestartMissionButtonConfirmAfterFade()
        {
            // endPause runs first so the match is unpaused and all panels are closed. The menu is
            // then hidden before the supervisor restarts the mission.
            systemMenuController.endPause();
            menu.SetActive(false);            
            Service<SupervisorService>.GetInstance().restartMission();    
        }
    }
}
