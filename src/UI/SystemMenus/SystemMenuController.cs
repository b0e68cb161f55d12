/*
 * Runs a small state machine that decides which menu panel is visible. setState closes the panel
 * of the current state, opens the panel of the new one, and then records the new state. The
 * operating mode decides whether Top means the home screen menu or the pause menu. Outside the
 * home screen the interrupt key pauses or unpauses the match; on the home screen, Update reveals
 * the menu after mouse movement or a key press. Awake hooks the pause menu to guided mode changes
 * and Start hooks the interrupt key; OnDestroy removes both.
 */
using JALNERO.Core;
using JALNERO.Core.Events.Args;
using JALNERO.Core.GameState;
using JALNERO.Core.Supervisor;
using JALNERO.Sys;
using JALNERO.UI.Utility;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.SceneManagement;

namespace JALNERO.UI.SystemMenus
{
    public class SystemMenuController : MonoBehaviour
    {
        
        public OperatingMode operatingMode;

        /// <summary>
        /// Once true, Update stops polling input. revealHomeScreenButtons sets it.
        /// </summary>
        public bool homeScreenButtonsRevealed;
       
        public HomeScreenMenuController homeScreenMenuController;
        public PauseMenuController pauseMenuController;
        public OptionsController optionsController;

        public SkirmishSetupController skirmishSetupController;
        public SectorAssaultSetupController sectorAssaultSetupController;

        public GameSaveController gameSaveController;
        public GameObject newGameScreen;

        public GameObject lobby;

        public GameObject demoSplash;

        public PositionMove homeScreenLogoPositionMover;

        /// <summary>
        /// Mouse position from the previous frame, used for the per-frame movement delta.
        /// </summary>
        private Vector3 mousePosition = Vector3.zero;

        /// <summary>
        /// Starts as None, the first enum value. setState reads it to know which panel to close.
        /// </summary>
        private States state;

        public LocalizedStringTable menuStrings;

        private Match match;

        void Awake()
        {
            // Subscribed in Awake so the pause menu receives guided mode events even while its
            // object is inactive.
            Service<SupervisorService>.GetInstance().events.TutorialSetGuidedMode += pauseMenuController.guidedModeChange;
        }

        /// <summary>
        /// Time.time at Start. Update requires Time.time to be strictly greater, so mouse movement
        /// in the starting frame does not reveal the menu, though a key press does.
        /// </summary>
        private float startedAt;
        void Start()
        {
            match = Service<SupervisorService>.GetInstance().match;
            if (operatingMode == OperatingMode.HomeScreen)
            {
                // The state is None here, so this closes and opens nothing. The home menu is then
                // hidden explicitly until it is revealed.
                setState(States.None);
                homeScreenMenuController.gameObject.SetActive(false);

                // The splash is shown once per flag. The flag is cleared here, and the pause menu
                // sets it again when quitting to the menu in a demo build.
                if (Service<SystemService>.GetInstance().runAsDemo() && Service<SupervisorService>.GetInstance().showDemoSplashOnMainMenu)
                {
                    demoSplash.SetActive(true);
                    Service<SupervisorService>.GetInstance().showDemoSplashOnMainMenu = false;
                }
            }
            else
            {
                // If the match is already paused when the scene starts, the state stays None and
                // no panel is opened.
                if (!match.isPaused())
                {
                    this.endPause();
                }
            }

            mousePosition = Input.mousePosition;
            startedAt = Time.time;
            Service<SupervisorService>.GetInstance().events.InterruptKeyPress += toggleMenu;
        }

        void OnDestroy()
        {
            Service<SupervisorService>.GetInstance().events.InterruptKeyPress -= toggleMenu;
            Service<SupervisorService>.GetInstance().events.TutorialSetGuidedMode -= pauseMenuController.guidedModeChange;
        }

        /// <summary>
        /// From any state other than Top, an unpaused match is paused and shows Top, while a paused
        /// match just returns to Top, for example going back from Options to the pause menu. From
        /// Top, a paused match is unpaused. The home screen ignores the key.
        /// </summary>
        private void toggleMenu(object sender, GameEventArgs args)
        {
            Debug.Log(state);
            if (operatingMode != OperatingMode.HomeScreen)
            {
                if (state != States.Top)
                {
                    if (!match.isPaused())
                    {
                        activatePause();
                    }
                   else
                    {
                        setState(SystemMenuController.States.Top);
                    }
                } else
                {
                    if (match.isPaused())
                    {
                        this.endPause();
                    } else
                    {
                        activatePause();
                    }
                }                
            }            
        }
        

        void Update()
        {
            if (operatingMode == OperatingMode.HomeScreen)
            {
                if (!homeScreenButtonsRevealed)
                {
                    Vector3 mouseDifference = Input.mousePosition - mousePosition;
                    mousePosition = Input.mousePosition;

                    // Requires movement over 5 units in one frame. Example: a delta of (3,4) has
                    // magnitude 5 and does not reveal the menu, while (3,5) does.
                    if ((startedAt < Time.time && mouseDifference.magnitude > 5f) || Input.anyKeyDown)
                    {
                        revealHomeScreenButtons();
                    }
                }
            }
        }

        public void revealHomeScreenButtons()
        {
            // The splash's active state is saved before setState and the logo animation, then
            // restored, so revealing the buttons leaves the splash as it was.
            bool demoSplashWasActive = demoSplash.activeSelf;
            setState(States.Top);
            if (homeScreenLogoPositionMover != null)
            {
                homeScreenLogoPositionMover.animate();
            }
            homeScreenButtonsRevealed = true;
            demoSplash.SetActive(demoSplashWasActive);
        }
       

        public void activatePause()
        {
            // Pauses the match before showing Top, so the pause menu opens with the match already
            // paused.
            Service<SupervisorService>.GetInstance().match.setPaused(true);
            setState(States.Top);
        }

        public void endPause()
        {
            // Unpauses the match and closes whichever panel is open.
            Service<SupervisorService>.GetInstance().match.setPaused(false);
            setState(States.None);
        }

        public void goOptions()
        {
            setState(States.Options);
        }

        public void goSkirmishSetup()
        {
            setState(States.SkirmishSetup);
        }

        public void goSectorAssaultSetup()
        {
            setState(States.SectorAssaultSetup);
        }

        public void goNewGameScreen()
        {
            setState(States.NewGame);
        }

        public void goMultiplayerBrowser()
        {
            setState(States.MultiplayerBrowser);
        }

        public void goSave()
        {
            setState(States.Save);
        }

        public void goLoad()
        {
            setState(States.Load);
        }

        public void goTop()
        {
            setState(States.Top);
        }

        

      

        /// <summary>
        /// Leaving Save or Load calls gameSaveController.close instead of deactivating an object,
        /// and entering them passes goTop as the callback. States without a case here, such as None
        /// and the confirm states, close and open nothing. Re-entering the current state
        /// deactivates and reactivates its panel, which runs that panel's OnEnable again.
        /// </summary>
        public void setState(States newState)
        {
            switch (state)
            {
                case States.Top:
                    if (operatingMode == OperatingMode.HomeScreen)
                    {
                        homeScreenMenuController.gameObject.SetActive(false);
                    } else
                    {
                        pauseMenuController.gameObject.SetActive(false);
                    }                    
                    break;
                case States.Options:
                    optionsController.gameObject.SetActive(false);
                    break;
                case States.Save:
                    gameSaveController.close();
                    break;
                case States.Load:
                    gameSaveController.close();
                    break;
                case States.SkirmishSetup:
                    skirmishSetupController.gameObject.SetActive(false);
                    break;
                case States.SectorAssaultSetup:
                    sectorAssaultSetupController.gameObject.SetActive(false);
                    break;
                case States.MultiplayerBrowser:
                    lobby.SetActive(false);
                    break;
                case States.NewGame:
                    newGameScreen.SetActive(false);
                    break;                
            }
            switch (newState)
            {
                case States.Top:
                    if (operatingMode == OperatingMode.HomeScreen)
                    {
                        homeScreenMenuController.gameObject.SetActive(true);
                    } else
                    {
                        pauseMenuController.gameObject.SetActive(true);
                    }
                    break;
                case States.Options:
                    optionsController.gameObject.SetActive(true);
                    break;
                case States.Save:
                    gameSaveController.saveAsHandler(goTop);
                    break;
                case States.Load:
                    gameSaveController.loadHandler(goTop);
                    break;
                case States.SkirmishSetup:
                    skirmishSetupController.gameObject.SetActive(true);
                    break;
                case States.SectorAssaultSetup:
                    sectorAssaultSetupController.gameObject.SetActive(true);
                    break;
                case States.MultiplayerBrowser:
                    lobby.SetActive(true);
                    break;
                case States.NewGame:
                    newGameScreen.SetActive(true);
                    break;
                case States.None:
                default:
                    break;
            }

            // The state is updated last, so the first switch still sees the state being left.
            state = newState;
        }

        

        /// <summary>
        /// None comes first so that it is the default value of the private state field.
        /// </summary>
        public enum States
        {
            None,
            Top,
            Options,
            Save,
            Load,
            SkirmishSetup,
            SectorAssaultSetup,
            MultiplayerBrowser,
            ResignConfirm,
            QuitGameConfirm,
            QuitAppConfirm,
            NewGame
        }

        public enum OperatingMode
        {
            HomeScreen,
            CampaignManager,
            Tactical
        }

        
    }
}
