/*
 * Drives the title screen. Awake boots the system service, shows the version with a -DEMO suffix
 * in demo mode, sets out-of-game mode and starts a title-screen match. It then initialises
 * IFFManager from that match's faction data. The public methods are hooks that switch between the
 * logo and the options screen, launch a campaign, or quit.
 */
using JALNERO.Core;
using JALNERO.Core.Supervisor;
using JALNERO.Sys;
using JALNERO.UI.SystemMenus;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace JALNERO.Menu {
    public class TitleMenu : MonoBehaviour {

        public GameObject logo;
        public GameObject logoText;
        public GameObject optionsScreen;
        public OptionsController optionsController;
        public Text versionNumber;

        private void Awake() {
            // boot does nothing after its first run, so returning to the title screen does not
            // repeat startup.
            SystemService.GetInstance().boot();
            versionNumber.text = Application.version + (SystemService.GetInstance().runAsDemo() ? "-DEMO" : "");
            SupervisorService.GetInstance().setGameMode(SupervisorService.GameMode.OutOfGame);
            SupervisorService.GetInstance().matchInit(GameType.TitleScreen, null);
            // Reads the supervisor's match, so this call stays after matchInit.
            IFFManager.init(SupervisorService.GetInstance().match.state.factionStates.factionDataCollection);
        }

        void Start() {
            OptionsService os = OptionsService.GetInstance();
            // systemOptions is created by SystemService.boot, which Awake has already called, so
            // Start can use it.
            os.systemOptions.updateVolumeMixer(os.getAudioMixer());
        }

        void Update() {
            GameInputs.update(false, true);
        }

        public void launchGame() {
            SupervisorService.GetInstance().jumpMatchInit(SupervisorService.GameMode.Manager, GameType.Campaign, null, true);
        }

        public void quitGame() {
            Application.Quit();
        }

        public void showMainMenu(bool animate = true) {
            logo.SetActive(true);
            logoText.SetActive(true);
        }

        public void showOptions() {
            logo.SetActive(false);
            logoText.SetActive(false);
            optionsScreen.SetActive(true);
        }

        public void applyOptions() {

        }

        public void cancelOptions() {

        }
    }
}
