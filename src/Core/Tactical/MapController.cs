/*
 * Drives the tactical scene. `Awake` makes sure a match exists, starting one itself when none was
 * initialised and choosing the mode from a mission test holder or `gameType`. It then wires
 * services and subscribes to supervisor events. `OnSceneLoaded` runs `runSetup` unless `Awake`
 * already did or the scene is not tactical. `Update` moves queued hyperspace ships into the scene
 * one at a time and ticks command points, input, AI, mission and UI. Static flags for UI
 * visibility and photo mode are changed through static methods and applied to the UI objects in
 * `Update`.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using JALNERO;
using UnityEngine.Localization;
using UnityEngine.SceneManagement;
using TMPro;
using JALNERO.Core.DFScript.Missions.Triggers;
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Starmap;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical.Map;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Core.Tactical.UI;
using JALNERO.Core.Tactical.Weapons;
using JALNERO.Data;
using JALNERO.Data.GameState;
using JALNERO.Database;
using JALNERO.Core.DFScript.Missions;
using JALNERO.Core.Events;
using JALNERO.Core.Events.Args;
using JALNERO.Core.Tactical.TacticalAI;
using JALNERO.Database.Localization;
using JALNERO.Editors.Unity.Mission;
using JALNERO.Sys;
using JALNERO.UI.Buttons;
using JALNERO.UI.Tactical;
using JALNERO.UI.Tactical.Notifications;
using JALNERO.UI.Tactical.TacticalNotifications;
using JALNERO.Console;
using UnityEngine.Localization.Tables;

namespace JALNERO.Core.Tactical
{
    public class MapController : MonoBehaviour
    {
        public GameType gameType;

        private SupervisorService supervisor;
        private Match match;
        /// <summary>
        /// Static, so it is shared by every `MapController`; it is reassigned and re-initialised
        /// with the match state in each `Awake`.
        /// </summary>
        private static CommandPointService commandPointService;

        public GameObject uiRoot;
        public GameUIReferences gameplayUiReferences;
        public CameraPosition cameraScript;
        public BattleReportService battleReportService;
        public List<TacticalAI.TacticalAI> tacticalAi;
        public Mission currentMission;

        public LocalizedStringTable tacticalStringTable;

        public HighlighterController highlighterController;
        public SelectionGroupManager selectionGroupManager;
        
        /// <summary>
        /// Uses unscaled time, so the two-second delay before the mission start caption is not
        /// stretched by pause or game speed.
        /// </summary>
        private float tacticalStartTime = 0;
        private bool startNotificationDone = false;
        private bool printStocks = false;
        private bool setupComplete = false;
        private bool wasSetupFromSavedGame = false;
        /// <summary>
        /// True when `Awake` has already run setup (mission test) or the scene is title screen or
        /// strategic map, which stops `OnSceneLoaded` from calling `runSetup`.
        /// </summary>
        private bool abortInit = false;
        private MapSetup mapSetup;

        /// <summary>
        /// Refreshed every `Update` from the hyperspace stock; `queuedInHyperspace` is rebuilt from
        /// it each frame with only the ships whose jump is queued.
        /// </summary>
        IList<ShipStock> shipsInHyperspace = new List<ShipStock>();
        List<ShipStock> queuedInHyperspace = new List<ShipStock>();

        private bool guidedModeEnabled = false;

        public Assets.Scripts.DF.Core.Tactical.MusicPlayer musicPlayer;

        /// <summary>
        /// Static flags that are only applied in `Update`, which touches `uiRoot` and the game
        /// controls only when their active state differs.
        /// </summary>
        private static bool UiActive = true;
        private static bool gameplayUiActive = true;
        private static bool photoModeActive = false;
       
        /// <summary>
        /// Holds the buttons `handlePause` disabled, so unpausing re-enables exactly those.
        /// </summary>
        private List<ConfigurableButton> buttonsDisabledDuringPause;

        void Awake()
        {
            supervisor = Service<SupervisorService>.GetInstance();

            // Photo mode starts hidden and is initialised with this controller before any other
            // setup.
            gameplayUiReferences.photoModeController.gameObject.SetActive(false);
            gameplayUiReferences.photoModeController.init(this);

            musicPlayer = GameObject.FindObjectOfType<Assets.Scripts.DF.Core.Tactical.MusicPlayer>();

            highlighterController = new HighlighterController();
            
            mapSetup = new MapSetup(this, supervisor);

            // When no match is initialised yet, the system service is booted and a match is
            // started here, with the mode picked by the branches below.
            if (supervisor.matchInitialised == false)
            {
                Service<SystemService>.GetInstance().boot();

				MissionDataHolder missionTestData = GameObject.FindObjectOfType<MissionDataHolder>();

				if (missionTestData != null)
				{
					// The mission test holder starts a tactical match in its configured system and
					// runs setup at once, so OnSceneLoaded does not run setup again.
					if(missionTestData.runMission)
					{
                        CampaignData campaignData = CampaignPackage.getCampaign(missionTestData.campaignData).campaignData;
						supervisor.jumpMatchInit(SupervisorService.GameMode.Tactical, gameType, null, false, SceneManager.GetActiveScene().name, campaignData);

                        // The mission test holder names the star system, which is looked up on the
                        // new match's star map and made the tactical system.
                        supervisor.match.state.setTacticalSystem(supervisor.match.state.starMap.findByRefName(missionTestData.starSystemData));
                        
                        battleReportService = Service<BattleReportService>.GetInstance();

						runSetup();
						// Setup has just run, so `OnSceneLoaded` must not run it a second time.
						abortInit = true;
					}					
				}
                else if(gameType == GameType.TitleScreen)
                {
                    // Non-tactical scenes set `abortInit` so no tactical setup runs on scene load.
                    supervisor.jumpMatchInit(SupervisorService.GameMode.OutOfGame, gameType, null, false, SceneManager.GetActiveScene().name);
                    abortInit = true;
                }
                else if (gameType == GameType.StrategicMap)
                {
                    supervisor.jumpMatchInit(SupervisorService.GameMode.Manager, gameType, null, true, SceneManager.GetActiveScene().name);
                    abortInit = true;
                }
                else //TACTICAL
                {
                    // Plain tactical start: `abortInit` stays false, so `OnSceneLoaded` performs
                    // `runSetup`.
                    supervisor.jumpMatchInit(SupervisorService.GameMode.Tactical, gameType, null, false, SceneManager.GetActiveScene().name);
                    battleReportService = Service<BattleReportService>.GetInstance();
                }
            }

            Service<ExclusiveTargetService>.GetInstance().init(supervisor.match.state);
            
            // The speed controller needs the match, so it is initialised after the block above has
            // started one.
            gameplayUiReferences.gameSpeedController.init(supervisor.match);

            selectionGroupManager = new SelectionGroupManager(this);
            selectionGroupManager.setUpForMap();

            if (gameplayUiReferences != null)
            {
                gameplayUiReferences.shipListUI.init(selectionGroupManager);
            }
            
            // Event handlers and `Update` use this field; it is assigned after match creation
            // above.
            match = supervisor.match;



            // Fetched unconditionally so it is also set when the match was initialised before this
            // scene.
            battleReportService = Service<BattleReportService>.GetInstance();
            commandPointService = Service<CommandPointService>.GetInstance();
            commandPointService.init(match.state);
            
            // Reset on each scene start, so gameplay controls hidden at the end of a previous
            // scene do not stay hidden.
            gameplayUiActive = true;

            // Every subscription here is undone in `OnDestroy`; adding one needs a matching
            // removal there.
            supervisor.events.DeployQueueAddRequest += handleDeployRequest;
            supervisor.events.SimpleCutsceneCommand += playSimpleCutscene;
            supervisor.events.CutsceneCommand += playCutscene;
            supervisor.events.CutsceneEnded += cutsceneEnded;
            supervisor.events.CutsceneSkip += cutsceneQuit;
            supervisor.events.TutorialSetGuidedMode += guidedModeChange;
            supervisor.events.PauseStateChange += handlePause;

            tacticalStartTime = Time.unscaledTime;



        }

        void Start()
        {
            // The starfield is parented to the main camera and moved 100 units along the camera's
            // local forward axis, so it follows the camera.
            GameObject starfield = Instantiate(UnityEngine.Resources.Load("Prefabs/MiscFX/Starfield"), Camera.main.transform.position, Camera.main.transform.rotation) as GameObject;
            starfield.transform.parent = Camera.main.transform;
            starfield.transform.Translate(new Vector3(0, 0, 100));
            Service<ConsoleController>.GetInstance().amVisible = false;
        }


        void OnDestroy()
        {
            supervisor.events.DeployQueueAddRequest -= handleDeployRequest;
            supervisor.events.SimpleCutsceneCommand -= playSimpleCutscene;
            supervisor.events.CutsceneCommand -= playCutscene;
            supervisor.events.CutsceneEnded -= cutsceneEnded;
            supervisor.events.CutsceneSkip -= cutsceneQuit;
            supervisor.events.TutorialSetGuidedMode -= guidedModeChange;
            supervisor.events.PauseStateChange -= handlePause;

            // Teardown order: event handlers are removed first, then services, AI and the mission
            // are shut down.
            Service<ExclusiveTargetService>.GetInstance().deinit();

            if (tacticalAi != null)
            {
                for (int i = 0; i < tacticalAi.Count; i++)
                {
                    tacticalAi[i].destroy();
                }
            }

            if(currentMission != null)
            {
                currentMission.endMission();
            }
        }

        private void handlePause(object sender, GameEventArgsBool e)
        {
            if (e.setting)
            {
                // Only when orders are disabled during pause are buttons locked. Those with a
                // keyboard shortcut that are currently interactable are collected, so buttons that
                // were already off stay off after unpausing.
                if (!match.ordersEnabled())
                {
                    buttonsDisabledDuringPause = gameplayUiReferences.gameObject.GetComponentsInChildren<ConfigurableButton>().Where(x => x.shortcut != "" && x.button.interactable == true).ToList();
                    for (int ido = 0; ido < buttonsDisabledDuringPause.Count; ido++)
                    {
                        buttonsDisabledDuringPause[ido].button.interactable = false;
                    }            
                }
            }
            // On unpause the collected buttons are re-enabled and the list cleared. If pause
            // collected nothing, the list is null or empty and nothing happens.
            if (!e.setting && buttonsDisabledDuringPause != null)
            {
                for (int ido = 0; ido < buttonsDisabledDuringPause.Count; ido++)
                {
                    buttonsDisabledDuringPause[ido].button.interactable = true;
                }
                buttonsDisabledDuringPause.Clear();
            }
        }

        public void guidedModeChange(object sender, GameEventArgsBool e)
        {
            guidedModeEnabled = e.setting;
        }

        void Update()
        {                
            // LeanTween is advanced here each frame.
            LeanTween.update();

            // The whole per-frame loop runs only while a tactical system is set.
            if (match.state.getTacticalSystem() != null)
            {
                shipsInHyperspace = ShipStock.getStock(StockManager.hyperspaceShips);

                gameplayUiReferences.deployButtonHighlighter.updateManual(shipsInHyperspace);


                queuedInHyperspace.Clear();

                for (int i = 0; i < shipsInHyperspace.Count; i++)
                {
                    if (shipsInHyperspace[i].jumpQueued)
                    {
                        queuedInHyperspace.Add(shipsInHyperspace[i]);
                    }
                }

                // Round-robin: one queued ship is tried per frame. With 3 queued ships and the
                // index at 3, the index wraps to 0, ship 0 is tried and the index becomes 1. The
                // wrap also handles the list shrinking between frames.
                if (queuedInHyperspace.Count > 0)
                {
                    if (lastJumpInQueueItemCheck >= queuedInHyperspace.Count)
                    {
                        lastJumpInQueueItemCheck = 0;
                    }

                    // The wormhole the ship arrives from decides through its traffic whether the
                    // ship may arrive now. On false nothing is added this frame, and the index
                    // still moves on to the next ship.
                    if (queuedInHyperspace[lastJumpInQueueItemCheck].arrivedFrom.localWormholeOps.wormholeTraffic.registerArrival(queuedInHyperspace[lastJumpInQueueItemCheck]))
                    {
                        queuedInHyperspace[lastJumpInQueueItemCheck].addToScene(SceneAddMethod.FromHyperspace);

                        // Ships spawned by abilities enter silently, and other arrivals raise a
                        // new-ship notification focused on the wormhole, without moving the
                        // camera.
                        if (queuedInHyperspace[lastJumpInQueueItemCheck].spawnReason != ShipStock.SpawnReason.Ability)
                        {
                            Service<GameEvents>.GetInstance().FireTacticalNotification(new TacticalNotificationData
                            {
                                notificationType = TacticalNotificationManager.TacticalNotificationType.NewShip,
                                notificationSubject = queuedInHyperspace[lastJumpInQueueItemCheck],
                                focusItem = queuedInHyperspace[lastJumpInQueueItemCheck].arrivedFrom.localWormhole,
                                useCamera = false
                            });
                        }                        
                    }
                    lastJumpInQueueItemCheck++;
                }
                
                GUICentral.update();
                IFFManager.update();
                // Ship selection updates only while orders are enabled; `GameInputs` gets that
                // flag and the cutscene state to gate input itself.
                if (match.ordersEnabled())
                {
                    ShipSelection.update();
                }
                GameInputs.update(cameraScript.isCutscenePlaying(), match.ordersEnabled());
                
                // Command points are added only on frames where the ticker reports a completed
                // tick.
                if (commandPointService.getTicker().tick(true) == true)
                {
                    commandPointService.addPointsFromTick();
                }
                
                if (uiRoot.activeSelf != UiActive)
                {
                    uiRoot.SetActive(UiActive);
                }

                // Gameplay controls show only when gameplay UI is on and photo mode is off.
                if (gameplayUiReferences.activeGameControls.activeSelf != (gameplayUiActive && !photoModeActive))
                {
                    gameplayUiReferences.activeGameControls.SetActive(gameplayUiActive && !photoModeActive);
                }

                for (int i = 0; i < tacticalAi.Count; i++)
                {
                    tacticalAi[i].update();
                }
                
                if (currentMission != null)
                {
                    currentMission.update();
                }

                gameplayUiReferences.stationBuildListManager.doUpdate();
                gameplayUiReferences.stationModuleListManager.doUpdate();

                // Checked once: `startNotificationDone` is set as soon as the delay has passed and
                // the system has a mission, even if no caption is shown, so the caption is never
                // retried.
                if (startNotificationDone == false && Time.unscaledTime > tacticalStartTime + 2.0f &&
                    match.state.getTacticalSystem().mission != null)
                {                 
                    startNotificationDone = true;
                    if (currentMission != null)
                    {
                        if (currentMission.missionData.showMissionStartCaption ||
                            currentMission.missionData.showMissionNameCaption ||
                            currentMission.missionData.showMissionDescriptionCaption)
                        {
                            // Games restored from a save skip the start caption.
                            if (!wasSetupFromSavedGame)
                            {
                                MissionData missionData = match.state.getTacticalSystem().mission.missionData;

                                // Falls back to a fixed English text when the table has no
                                // "missionStart" entry.
                                var missionStartEntry = tacticalStringTable.GetTable().GetEntry("missionStart");

                                var missionStartStr = missionStartEntry != null ? missionStartEntry.LocalizedValue : "Mission start";

                                // Each caption line is null when its flag is off.
                                gameplayUiReferences.notificationManager.add(new Notification(
                                    currentMission.missionData.showMissionStartCaption ? missionStartStr : null,
                                    currentMission.missionData.showMissionNameCaption
                                        ? Localize.GetText(missionData.getTranslationKey("displayName"),
                                            missionData.displayName)
                                        : null,
                                    currentMission.missionData.showMissionDescriptionCaption
                                        ? Localize.GetText(missionData.getTranslationKey("description"),
                                            missionData.description)
                                        : null));
                            }
                        }
                    }
                }

                Service<TacticalSceneService>.GetInstance().delayedSpawner.update();
                Service<TacticalSceneService>.GetInstance().update();
            }
        }


        public void runSetup()
        {
            // Static references in `GameManager` are set before level setup.
            GameManager.mainCamera = GameObject.Find("Main Camera");
            GameManager.gameUIPanel = gameplayUiReferences.gameObject;
            GameManager.shipUIManager = gameplayUiReferences.shipUiManager;

            gameplayUiReferences.missionTimerManager.init();

            // A non-null result is saved state. Its selection groups and active mission messages
            // are imported below, and the game is marked as loaded from a save, which suppresses
            // the start caption.
            StateData stateData = mapSetup.levelSetUp();

            // `currentMission` is read after `levelSetUp`, so the mission UIs get whatever mission
            // is set at that point.
            gameplayUiReferences.missionMessageManager.init(currentMission);
            gameplayUiReferences.missionDetailsUi.init(currentMission);

            gameplayUiReferences.stationBuildListManager.init(supervisor.match, supervisor.match.state.getTacticalSystem(), stateData);
            gameplayUiReferences.stationModuleListManager.init(supervisor.match, supervisor.match.state.getTacticalSystem(), stateData);

            if (stateData != null)
            {
                ShipSelection.importSelectionGroups(stateData.tacticalStateData.selectionGroupStateData);
                gameplayUiReferences.missionMessageManager.importStateData(stateData.tacticalStateData.missionStateData.activeMissionMessages);
                wasSetupFromSavedGame = true;
            }
        }

        public static void toggleUI()
        {
            UiActive = !UiActive;
        }

        public static void showGameplayUI()
        {
            gameplayUiActive = true;
        }

        public static void hideGameplayUI()
        {
            gameplayUiActive = false;
        }

        /// <summary>
        /// Refused while guided mode is on. `activate` gets the pause state from before photo mode,
        /// so `endPhotoMode` can restore it.
        /// </summary>
        public void startPhotoMode()
        {
            if(!guidedModeEnabled)
            {
                photoModeActive = true;

                Match match = Service<SupervisorService>.GetInstance().match;

                gameplayUiReferences.photoModeController.activate(match.isPaused());

                match.setPaused(true, false);

                hideGameplayUI();
            }
        }

        public void endPhotoMode()
        {
            photoModeActive = false;

            Match match = Service<SupervisorService>.GetInstance().match;

            gameplayUiReferences.photoModeController.deactivate();

            // If the game was not paused before photo mode, it is unpaused. Otherwise it stays
            // paused and an interrupt key press is fired instead.
            if (!gameplayUiReferences.photoModeController.activatedDuringPause)
            {
                match.setPaused(false, false);
            }
            else
            {
                Service<SupervisorService>.GetInstance().events.FireInterruptKeyPress();
            }

            showGameplayUI();
        }

        public static bool IsPhotoModeActive()
        {
            return photoModeActive;
        }

        /// <summary>
        /// Static list searched linearly; returns the first entry whose `jumpsTo` is the given
        /// system, or null.
        /// </summary>
        public static List<OperationsControl> wormholes = new List<OperationsControl>();
        public static OperationsControl getWormholeByDestination(StarSystem s)
        {
            for (int i = 0; i < wormholes.Count; i++)
            {
                if (wormholes[i].jumpsTo == s)
                {
                    return wormholes[i];
                }
            }
            return null;
        }

        private ShipData deployCheckShipData;
        /// <summary>
        /// Round-robin index into `queuedInHyperspace` used by `Update`.
        /// </summary>
        private int lastJumpInQueueItemCheck = 0;
        /// <summary>
        /// Validates a deploy request against the ship type's deploy limit. On success it queues
        /// the jump, deducts the ship's command point cost from its faction and fires the post-add
        /// event.
        /// </summary>
        private void handleDeployRequest(object sender, GameEventArgs args )
        {
            deployCheckShipData = args.ss.getGameData<ShipData>();

            // Despite its name, this local list holds all ships of the requested type for the
            // faction in the tactical system, both active and in hyperspace.
            List<ShipStock> shipsInHyperspace = match.state.getTacticalSystem().getAllShips(args.ss.getFaction(), true).Where(x => x.getGameData<ShipData>() == deployCheckShipData).ToList();

            // Allowed if the ship is mission-temporary, the limit is 0, or active non-temporary
            // ships plus queued hyperspace ships are below the limit. With limit 2, one active
            // ship and one queued ship give 2 < 2, so the request is rejected.
            if (args.ss.missionTemporary || deployCheckShipData.deployLimit == 0 || shipsInHyperspace.Where(x => x.getStatus() == StockItemStatus.Active).Count(x => x.getGameData<ShipData>() == deployCheckShipData && x.missionTemporary == false) + shipsInHyperspace.Where(x => x.getStatus() == StockItemStatus.Hyperspace).Count(x => x.getGameData<ShipData>() == deployCheckShipData && x.jumpQueued) < deployCheckShipData.deployLimit)
            {
                args.ss.jumpQueued = true;
                
                commandPointService.addPoints(args.ss.getFaction(), 0 - args.ss.getGameData<ShipData>().commandPointCost);

                Service<SupervisorService>.GetInstance().events.FireDeployQueueAddPost(args.ss);
            }            
        }

        private void playSimpleCutscene(object sender, CutsceneArgs args)
        {
            cameraScript.playCutscene(args);
            hideGameplayUI();
            // Cutscenes hide gameplay UI and reset game speed.
            match.resetGameSpeed();
        }

        private void playCutscene(object sender, CutsceneArgs args)
        {
            // Unlike the simple variant, full cutscenes have their parent settings cleared before
            // playing.
            args.parent = null;
            args.parentForWholeScene = false;
            cameraScript.playCutscene(args);
            hideGameplayUI();
            match.resetGameSpeed();
        }

        private void cutsceneEnded(object sender, CutsceneArgs args)
        {
            // Gameplay UI returns only while a mission is still incomplete; with no mission it
            // stays hidden.
            if(currentMission != null && currentMission.missionState == DFScript.ConditionCompletionState.Incomplete)
            {
                showGameplayUI();
            }

            if (currentMission != null)
            {
                currentMission.cutsceneEnded(args);
            }
        }

        private void cutsceneQuit(object sender, GameEventArgs args)
        {
            this.cameraScript.exitCutscene(true);
        }

        void OnEnable()
        {
            // Paired with `OnDisable` so `OnSceneLoaded` is only subscribed while this component
            // is enabled.
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        void OnDisable()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }

        void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (!abortInit)
            {
                runSetup();
            }
        }

        public bool isSetupComplete()
        {
            return setupComplete;
        }

        /// <summary>
        /// Fires `TacticalReady` on every call, including when the value is set to false.
        /// </summary>
        public void setSetupComplete(bool newValue)
        {
            setupComplete = newValue;
            Service<SupervisorService>.GetInstance().events.FireTacticalReady();
        }
    }
}
