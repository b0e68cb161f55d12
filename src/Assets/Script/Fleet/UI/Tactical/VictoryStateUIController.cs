/*
 * Shows the end-of-mission overlay when a mission's state changes to Complete or Failed, and
 * handles the overlay's return and restart buttons. The mission-state event feeds setState, which
 * hides the gameplay UI, turns off tutorial guided mode and chooses which buttons to show. Return
 * and restart each fade out first and do their work in the fade callback. Whether the game runs
 * from the campaign editor decides which buttons a defeat offers and where returning leads.
 */
using JALNERO;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical;
using JALNERO.Menu;
using JALNERO.Sys;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets.Script.Fleet.UI.Tactical
{
    class VictoryStateUIController : MonoBehaviour
    {
        public GameObject victoryText;
        public GameObject defeatText;
        public GameObject background;
        public GameObject buttonsContainer;

        public GameObject continueButton;
        public GameObject loadButton;
        public GameObject restartButton;

        public Fader fader;

        /// <summary>
        /// Set on any win or loss and not cleared in this class.
        /// </summary>
        public bool gameOverTriggered;

        void Awake()
        {
            Service<SupervisorService>.GetInstance().events.MissionStateChange += missionStateChangeHandler;
        }

        void OnDestroy()
        {
            Service<SupervisorService>.GetInstance().events.MissionStateChange -= missionStateChangeHandler;
        }

        void missionStateChangeHandler(object sender, JALNERO.Core.Events.Args.MissionArgs args)
        {
            switch (args.mission.missionState)
            {
                case JALNERO.Core.DFScript.ConditionCompletionState.Complete: setState(JALNERO.Core.DFScript.ConditionCompletionState.Complete, args.mission); break;
                case JALNERO.Core.DFScript.ConditionCompletionState.Failed: setState(JALNERO.Core.DFScript.ConditionCompletionState.Failed, args.mission); break;
                // Other mission states leave the overlay untouched.
                default: break;
            }
        }



        private void setState(JALNERO.Core.DFScript.ConditionCompletionState state, JALNERO.Core.DFScript.Missions.Mission mission)
        {
            gameOverTriggered = true;


            MapController.hideGameplayUI();
            background.SetActive(true);
            buttonsContainer.SetActive(true);
            Service<SupervisorService>.GetInstance().events.FireTutorialSetGuidedMode(false);
            switch (state)
            {
                case JALNERO.Core.DFScript.ConditionCompletionState.Complete:
                    victoryText.SetActive(true);
                    continueButton.SetActive(true);
                    loadButton.SetActive(false);
                    restartButton.SetActive(false);
                    break;
                case JALNERO.Core.DFScript.ConditionCompletionState.Failed:
                    defeatText.SetActive(true);

                    //Loss of a campaign mission ends the campaign, unless running from editor
                    if (Service<SupervisorService>.GetInstance().match.state.campaign.isCampaignObjectiveMission(mission) && !Service<SupervisorService>.GetInstance().match.state.campaign.campaignData.getRunningFromEditor())
                    {
                        continueButton.SetActive(false);
                    }
                    else
                    {
                        continueButton.SetActive(true);
                    }

                    // Load and restart are shown only outside the editor; when running from the
                    // editor they keep whatever active state they already had.
                    if (!Service<SupervisorService>.GetInstance().match.state.campaign.campaignData.getRunningFromEditor())
                    {
                        loadButton.SetActive(true);
                        restartButton.SetActive(true);
                    }
                    break;
            }
        }

        public void returnToManager()
        {
            // The return runs in the fade callback, so it happens only after the fade-out ends.
            fader.fadeOut(returnToManagerAfterFade);
        }

        public void returnToManagerAfterFade()
        {
            //Note: this presumes that the user has lost 
            if (Service<SupervisorService>.GetInstance().match.state.campaign.campaignData.getRunningFromEditor())
            {
                // The campaign path and the mission path (campaign path, a backslash, then the
                // mission's refName) go into static fields, which keep their values through the
                // scene load below.
                SupervisorService.recoverToCampaign = Service<SupervisorService>.GetInstance().match.state.campaignPackage.path;
                SupervisorService.recoverToMission = Service<SupervisorService>.GetInstance().match.state.campaignPackage.path + "\\" + FindObjectOfType<MapController>().currentMission.missionData.refName;

                Service<SupervisorService>.GetInstance().setGameMode(SupervisorService.GameMode.OutOfGame, (string)null);

                // Loads the editor scene by name, which requires that scene to be in the build's
                // scene list.
                SceneManager.LoadScene("scenes/editor");
            }
            else
            {
                // Outside the editor, returning goes to manager mode with no payload, whether the
                // mission was won or lost.
                Service<SupervisorService>.GetInstance().setGameMode(SupervisorService.GameMode.Manager, (ManagerPayload)null);
            }
        }

        public void restartMission()
        {
            // Restart also waits for the fade before asking the supervisor to restart the mission.
            fader.fadeOut(restartMissionAfterFade);
        }

        public void restartMissionAfterFade()
        {
            Service<SupervisorService>.GetInstance().restartMission();
        }
    }
}
