/*
 * Runs the home screen's buttons. Each launch action fades the screen out and does its work in a
 * matching AfterFade callback, so scene loads and match setup happen behind a dark screen.
 * Campaign launches look up campaign data, start in Tactical mode when startInTacticalMode is set
 * and in Manager mode otherwise, and hand it to the supervisor's jumpMatchInit. Any exception
 * there is logged and the screen faded back in. Awake hides the demo promo screen and shows its
 * button only in demo runs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using JALNERO;
using TMPro;
using UnityEngine.UI;
using JALNERO.Data;
using JALNERO.Console;
using JALNERO.Core;
using JALNERO.Menu;
using JALNERO.Sys;
using JALNERO.Core.Supervisor;
using JALNERO.UI.SystemMenus.CustomCampaigns;

namespace JALNERO.UI.SystemMenus {
    public class HomeScreenMenuController : MonoBehaviour  {
        public CustomCampaignListController customCampaignListController;

        public GameObject demoPromoButton;
        public GameObject demoPromoScreen;
        public Fader fader;
        /// <summary>
        /// Set by launchCustomCampaignGame just before the fade and read in its callback, since the
        /// fade callbacks take no arguments.
        /// </summary>
        string selectedCustomCampaign;

        public void Awake() {
            this.demoPromoScreen.SetActive(false);
            // The promo button is visible only when the system service reports a demo run; the
            // promo screen starts hidden either way.
            if (Service<SystemService>.GetInstance().runAsDemo())  {
                this.demoPromoButton.SetActive(true);
            }
            else {
                this.demoPromoButton.SetActive(false);
            }
        }
        public void openCustomMenu() {
            this.customCampaignListController.gameObject.SetActive(true);
        }

        public void launchStoryCampaignGame() {
            fader.fadeOut(launchStoryCampaignAfterFade);
        }
        void launchStoryCampaignAfterFade() {
            try {
                // A failed lookup or a failure inside match setup lands in the catch below.
                CampaignData campaignData = CampaignPackage.stockCampaigns["campaign/story"].campaignData;
                // Manager is the default start mode; Tactical only when the campaign asks for it.
                var gameMode = SupervisorService.GameMode.Manager;
                if (campaignData.startInTacticalMode) {
                    gameMode = SupervisorService.GameMode.Tactical;
                }
                Service<SupervisorService>.GetInstance().jumpMatchInit(startingMode: gameMode, gameType: GameType.Campaign, gameOptions: null, campaignData: campaignData);
            }
            catch (System.Exception e) {
                Service<ConsoleController>.GetInstance().logException("Error initialising game state: \n" + e.Message,e);
                // Brings the home screen back into view so the player can try again after a
                // failure.
                fader.fadeIn();
            }
        }

        public void launchPreludeCampaignGame() {
            fader.fadeOut(launchPreludeCampaignGameAfterFade);
        }
        public void launchPreludeCampaignGameAfterFade() {
            try {
                // Same flow as the story launch, for the prelude campaign key.
                CampaignData campaignData = CampaignPackage.stockCampaigns["official/prelude"].campaignData;
                var gameMode = SupervisorService.GameMode.Manager;
                if (campaignData.startInTacticalMode) {
                    gameMode = SupervisorService.GameMode.Tactical;
                }
                Service<SupervisorService>.GetInstance().jumpMatchInit(startingMode: gameMode, gameType: GameType.Campaign, gameOptions: null, campaignData: campaignData);
            }
            catch (System.Exception e) {
                Service<ConsoleController>.GetInstance().logException("Error initialising game state: \n" + e.Message,e);
                fader.fadeIn();
            }
        }

        /// <summary>
        /// The name is stored before fading out because the callback reads it afterwards.
        /// </summary>
        public void launchCustomCampaignGame(string campaignPrefabName) {
            this.selectedCustomCampaign = campaignPrefabName;
            fader.fadeOut(launchCustomCampaignGameAfterFade);
        }
        public void launchCustomCampaignGameAfterFade() {
            try {
                // Custom campaigns are looked up by name through getCampaign rather than the stock
                // table.
                CampaignData campaignData = CampaignPackage.getCampaign(this.selectedCustomCampaign).campaignData;
                var gameMode = SupervisorService.GameMode.Manager;
                if (campaignData.startInTacticalMode) {
                    gameMode = SupervisorService.GameMode.Tactical;
                }
                Service<SupervisorService>.GetInstance().jumpMatchInit(startingMode: gameMode, gameType: GameType.Campaign, gameOptions: null, campaignData: campaignData);
            }
            catch (System.Exception e) {
                Service<ConsoleController>.GetInstance().logException("Error initialising game state: \n" + e.Message,e);
                fader.fadeIn();
            }
        }

        public void launchPerformanceTest() {
            fader.fadeOut(launchPerformanceTestAfterFade);
        }
        public void launchPerformanceTestAfterFade() {
            // Clears the supervisor's initialised flag and loads the test scene directly, without
            // going through jumpMatchInit.
            Service<SupervisorService>.GetInstance().matchInitialised = false;
            SceneManager.LoadScene("Scenes/battleTest2");
        }
        public void launchCredits() {
            fader.fadeOut(launchCreditsAfterFade);
        }
        public void launchCreditsAfterFade() {
            SceneManager.LoadScene("Scenes/credits");
        }
        
        public void quitGame() {
            fader.fadeOut( quitGameAfterFade );
        }
        public void quitGameAfterFade() {
            // Application.Quit has no effect when running inside the Unity editor.
            Application.Quit();
        }
    }
}
