/*
 * Runs the campaign manager scene. If no match has been initialised, it boots the system services
 * and starts a Manager-mode campaign match. It then takes a ManagerPayload from the supervisor if
 * there is one and builds the starmap, tabs, objectives and campaign messages. When the payload
 * carries a battle report, PostBattleController.cleanUp settles the aftermath and a report modal
 * opens. While enabled, the controller follows supervisor turn events to switch the mouse mode
 * between busy and ready. Each frame it ticks every fleet, the inputs and the notification
 * controller. The order in Awake matters: payloadStart must be read before managerSetUp, and
 * managerSetUp must run before the first Update.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using System.Collections.Generic;
using JALNERO;
using JALNERO.Core;
using JALNERO.Core.DFScript;
using JALNERO.Core.Events.Args;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Starmap;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Campaign.Notifications;
using JALNERO.Sys;
using JALNERO.UI;
using JALNERO.UI.Widgets.Tabs;
using JALNERO.UI.CampaignManager;
using JALNERO.UI.CampaignManager.Starmap;
using JALNERO.UI.CampaignManager.Modals;
using JALNERO.UI.CampaignManager.LoadoutEditor;
using JALNERO.UI.Tactical.CampaignMessages;

namespace JALNERO.Core.Campaign
{
    public class ManagerController : MonoBehaviour
    {
        public StarmapUI starmap;
        public LoadoutSelectorController loadoutSelectorController;
        public GameObject skirmishGoButton;
        public GameObject starMapButton;
        public TabButtonGroup mainTabController;
        public ModalManager modalManager;
        public ObjectiveDetailsUI objectives;
        public CampaignMessageManager campaignMessageManager;

        private NotificationController notificationController;
        private ManagerPayload payloadStart;
        private GameState.State state;

        private void Awake() {
            // Only when the supervisor reports no initialised match, the system is booted and a
            // Manager-mode campaign match is started with no payload. This lets the scene open
            // without a match having been set up before it.
            if (!Service<SupervisorService>.GetInstance().matchInitialised) {
                Service<SystemService>.GetInstance().boot();
                Service<SupervisorService>.GetInstance().jumpMatchInit(SupervisorService.GameMode.Manager, GameType.Campaign, null, false);
            }

            // Applies the saved system volume settings to the audio mixer; Start repeats the same
            // three steps.
            OptionsService optionsService = Service<OptionsService>.GetInstance();
            SystemOptions systemOptions = optionsService.systemOptions;
            systemOptions.updateVolumeMixer(optionsService.getAudioMixer());

            // Cached here because the battle-report Notification below and OnDisable both read it.
            state = Service<SupervisorService>.GetInstance().match.state;

            Debug.Log("Manager awake");
            Debug.Log(Service<SupervisorService>.GetInstance().getStartPayload());

            // The payload is taken only when its runtime type is exactly ManagerPayload; GetType()
            // equality rejects subclasses as well as other payload types.
            if (Service<SupervisorService>.GetInstance().getStartPayload() != null
                && Service<SupervisorService>.GetInstance().getStartPayload().GetType() == typeof(ManagerPayload))
                payloadStart = (ManagerPayload)Service<SupervisorService>.GetInstance().getStartPayload();

            // Must follow the payload read, because managerSetUp checks payloadStart.loadedState
            // to restore saved campaign messages.
            managerSetUp();
            if (payloadStart != null)
            {
                // The supervisor's copy is cleared once consumed, but the payloadStart field keeps
                // it so Start can still fire the report event.
                Service<SupervisorService>.GetInstance().clearStartPayload();

                if (payloadStart.battleReport != null) {
                    // The object is not stored, but its constructor calls postCreate, which
                    // registers it with the notification controller and fires the new-notification
                    // event.
                    Notification n = new Notification(state.factionStates.localPlayerFaction, payloadStart.battleReport.location, JALNERO.Core.Campaign.Notifications.NotificationController.NotificationType.BattleReport, state, payloadStart.battleReport);

                    PostBattleController post = new PostBattleController();
                    // Cleanup runs before the fleet icons are refreshed and the camera is
                    // positioned, so both happen after ships have been erased or sent retreating.
                    post.cleanUp(payloadStart.battleReport);

                    starmap.updateFleetIcons(null, null);
                    starmap.setInitialPosition(payloadStart.battleReport.location);

                    modalManager.activateModal(ModalManager.ModalTypes.BattleReport, payloadStart.battleReport);
                }
            }
            else {
                // Without a payload, the starmap opens on the match's initial system.
                starmap.setInitialPosition(Service<SupervisorService>.GetInstance().match.initialSystem);
            }

            Service<JALNERO.Console.ConsoleController>.GetInstance().amVisible = false;
            // Refreshes the faction location-effects cache once setup is done; the turn coroutine
            // refreshes it again each turn.
            state.factionStates.updateLocationEffectsCache();
        }

        void Start() {
            // The battle-report event fires in Start rather than Awake, so it runs after every
            // object in the scene has had its Awake call.
            Service<SupervisorService>.GetInstance().doManagerCallbackOnLoad();

            if (payloadStart != null)
                if (payloadStart.battleReport != null)
                    Service<SupervisorService>.GetInstance().events.FirePostMissionReportAvailable(payloadStart.battleReport);

            OptionsService optionsService = Service<OptionsService>.GetInstance();
            SystemOptions systemOptions = optionsService.systemOptions;
            systemOptions.updateVolumeMixer(optionsService.getAudioMixer());
        }

        /// <summary>
        /// Every subscription made here has a matching removal in OnDisable; leaving one out would
        /// keep calling this component after it is disabled.
        /// </summary>
        private void OnEnable() {
            SceneManager.sceneLoaded += OnSceneLoaded;
            Service<SupervisorService>.GetInstance().events.LaunchLoadoutScreen += goToOutfitting;
            Service<SupervisorService>.GetInstance().events.Turn += turnStartHandler;
            Service<SupervisorService>.GetInstance().events.TurnComplete += turnEndHandler;
        }

        private void OnDisable() {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            Service<SupervisorService>.GetInstance().events.LaunchLoadoutScreen -= goToOutfitting;
            Service<SupervisorService>.GetInstance().events.Turn -= turnStartHandler;
            Service<SupervisorService>.GetInstance().events.TurnComplete -= turnEndHandler;
            // Disabling the manager also cancels any tutorial that is running in the campaign.
            state.campaign.cancelActiveTutorial();
        }

        /// <summary>
        /// Turn is fired when a turn begins, so campaign mouse input is set to busy until
        /// TurnComplete arrives.
        /// </summary>
        private void turnStartHandler(object sender, GameEventArgs e) {
            GameInputs.setCampaignMouseMode(MouseModes.Busy);
        }

        private void turnEndHandler(object sender, GameEventArgs e) {
            GameInputs.setCampaignMouseMode(MouseModes.Ready);
        }

        /// <summary>
        /// Handles a request to open the loadout screen by switching to the Outfitting tab and
        /// selecting the star system carried by the event.
        /// </summary>
        private void goToOutfitting(object sender, GameEventManagerTabSwitchArgs e) {
            mainTabController.activateTab("Outfitting", false);
            loadoutSelectorController.selectStarSystem(e.location, false);
        }

        private void OnSceneLoaded(Scene scene, LoadSceneMode mode) {
            
        }

        /// <summary>
        /// Firing Turn starts StateController's turn coroutine and, through turnStartHandler, puts
        /// the mouse into busy mode.
        /// </summary>
        public void turnButtonHandler() {
            Service<SupervisorService>.GetInstance().events.FireTurn();
        }

        private void managerSetUp() {
            JALNERO.Core.GameState.Stock.StockManager.mapInit(new List<StarSystem>()); // all locations

            starmap.init(Service<SupervisorService>.GetInstance().match.state, StarmapUI.Mode.Campaign);
            Debug.Log("starmap inited");
            
            ShipSelection.init();
            mainTabController.init();
            Match match = Service<SupervisorService>.GetInstance().match;
            objectives.init(Service<SupervisorService>.GetInstance().match.state.campaign);
            GameType gameType = match.state.gameOptions.gameType;
            // Skirmish hides the starmap button and opens Shipyard; Campaign hides the skirmish Go
            // button and opens Starmap. Any other game type leaves both buttons visible and
            // activates no tab here.
            switch (gameType)
            {
                case GameType.Skirmish:
                    starMapButton.SetActive(false);
                    mainTabController.activateTab("Shipyard", false);
                    break;

                case GameType.Campaign:
                    skirmishGoButton.SetActive(false);
                    mainTabController.activateTab("Starmap", false);
                    break;
            }

            campaignMessageManager.init(Service<SupervisorService>.GetInstance().match.state.campaign);

            // Cached for Update, which calls it every frame; Awake runs this method before any
            // Update can happen.
            notificationController = Service<SupervisorService>.GetInstance().match.state.notificationController;

            // Only loaded saves restore the active campaign messages. A failure is caught and
            // written to the console, using the inner exception's stack trace when there is one,
            // and the scene goes on loading.
            if (payloadStart != null && payloadStart.loadedState != null) {
                try {
                    campaignMessageManager.importStateData(payloadStart.loadedState.managerStateData.activeCampaignMessages);
                } catch (System.Exception ex) {
                    Service<JALNERO.Console.ConsoleController>.GetInstance().setVisible(true);
                    Service<JALNERO.Console.ConsoleController>.GetInstance().appendLogLine("Error restoring saved game:", true);
                    Service<JALNERO.Console.ConsoleController>.GetInstance().logException(ex.Message + "\n" + (ex.InnerException != null ? ex.InnerException.StackTrace : ex.StackTrace), ex.InnerException ?? ex);
                    Service<JALNERO.Console.ConsoleController>.GetInstance().appendLogLine("Dust Fleet may now be unstable, please return to the main menu.", true);
                }
            }
        }

        /// <summary>
        /// Each frame, fleets are ticked first, then the inputs, then the notification controller.
        /// </summary>
        private void Update() {
            updateFleets();
            GameInputs.update(false, true);
            notificationController.update();
        }

        /// <summary>
        /// Calls update on every fleet in every star system of the current match's starmap. It
        /// reads the starmap fresh on each call instead of caching it.
        /// </summary>
        public void updateFleets()
        {
            StarMap starMap = Service<SupervisorService>.GetInstance().match.state.starMap;

            for (int i = 0; i < starMap.starSystems.Count; i++)
            {
                for (int j = 0; j < starMap.starSystems[i].fleets.Count; j++)
                {
                    starMap.starSystems[i].fleets[j].update();
                }
            }
        }

        public void skirmishStart() {
           
        }
    }

    /// <summary>
    /// Settles a finished battle at its location: throwaway ships are erased, losing fleets retreat
    /// or are destroyed, and station ownership, shipyard faction and threat level are updated.
    /// </summary>
    public class PostBattleController
    {
        /// <summary>
        /// Returns true only when the ship was among the local player's ships at the start of the
        /// battle and its ship data is not marked as a station.
        /// </summary>
        public bool wasCapturedAndPlayerCanKeep(BattleReport battleReport, ShipStock shipStock)
        {
            //if the ship was among the player's ships at the start of the battle and is not a station
            if (battleReport.startingShips[Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction].Contains(shipStock) == true &&
                shipStock.getGameData<JALNERO.Data.ShipData>().isStation == false)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Works fleet by fleet at the battle location, then updates the system-wide claim, the
        /// hub-change event, the shipyard faction and the threat level once.
        /// </summary>
        public void cleanUp(BattleReport battleReport)
        {
            StarSystem starSystem = battleReport.location;
            List<JALNERO.Core.Starmap.StarFleet> fleets = battleReport.location.getFleets(null, true);
            List<ShipStock> tempStorage = new List<ShipStock>();

            for (int i = 0; i < fleets.Count; i++)
            {
                List<ShipStock> fleetList = fleets[i].getList();

                // The buffer is reused, so it is cleared for each fleet before that fleet's ships
                // are selected.
                tempStorage.Clear();
                for (int j = 0; j < fleetList.Count; j++)
                {
                    // A ship is removed when it is flagged temporary or its weight class is Huge
                    // or heavier. All other ships stay and are only logged.
                    if (fleetList[j].temporary 
                    || fleetList[j].getGameData<JALNERO.Data.ShipData>().weightClass >= WeightClass.Huge)
                    {
                        tempStorage.Add(fleetList[j]);
                    }
                    else
                    {
                        Debug.Log("Not erase: " + fleetList[j].getName());
                    }
                }

                // Selected ships are destroyed and erased in a separate pass after selection has
                // finished walking fleetList.
                for (int j = 0; j < tempStorage.Count; j++)
                {
                    Debug.Log("Erase: " + tempStorage[j].getName());
                    tempStorage[j].destroy();
                    tempStorage[j].erase();
                }

                // The list is fetched again so the count below reflects only the ships that
                // survived the erase pass.
                fleetList = fleets[i].getList();
                // Only a fleet whose faction lost, that can enter hyperspace and still has ships
                // goes on to retreat or be destroyed. Fleets of winning factions are left in
                // place.
                if (battleReport.losers.Contains(fleets[i].faction) && fleets[i].canHyperspace() && fleetList.Count > 0 && fleets[i].canHyperspace())
                {
                    StarSystem retreatTarget = null;
                    // The retreat target is the fleet's previous location, and only when that is a
                    // different system from the battle site.
                    if (fleets[i].previousLocation != null && fleets[i].previousLocation != starSystem) {
                        retreatTarget = fleets[i].previousLocation;
                    }

                    if (retreatTarget != null)
                    {
                        // The path runs from the battle system to the previous location and is
                        // computed for the fleet's own faction. A null result means no route
                        // exists, and the whole fleet is destroyed instead of retreating.
                        var path = starSystem.starMap.getPathTo(starSystem, fleets[i].previousLocation, fleets[i].faction);
                        if (path != null)
                        {
                            Debug.Log("Setting path:" + starSystem.name + " " + fleets[i].previousLocation);

                            fleets[i].setJourney(path);
                            fleets[i].setRetreating(true);
                        }
                        else
                        {
                            Debug.LogError("Invalid path:" + starSystem.name + " " + fleets[i].previousLocation);

                            for (int c = 0; c < fleetList.Count; c++) {
                                fleetList[c].destroy();
                            }
                        }
                    }
                    else
                    {
                        // A losing fleet with no usable previous location cannot retreat, so all
                        // of its remaining ships are destroyed.
                        for (int c = 0; c < fleetList.Count; c++)
                        {
                            fleetList[c].destroy();
                        }
                    }
                }
            }

            //update station claim
            starSystem.updateStationClaim(battleReport.winners[0], true);

            //controller listeners
            if (battleReport.StationWasDestroyed())
            {
                // The hub-change event fires only when the battle report says a station was
                // destroyed.
                Service<SupervisorService>.GetInstance().events.FireStarmapHubChange(starSystem);
            }

            ((JALNERO.Core.GameState.Stock.Shipyards.LocationShipyard)starSystem.shipyard).updateFaction();

            // A completed mission lowers the threat by its threatReduction: a reduction of 3
            // becomes changeThreatLevel(-3). This works against the +1 per turn that
            // StateController adds when the threat meter is on.
            if (battleReport.mission != null && battleReport.mission.missionState == ConditionCompletionState.Complete)
                battleReport.mission.state.campaign.changeThreatLevel(0 - battleReport.mission.missionData.threatReduction);
        }
    }
}
