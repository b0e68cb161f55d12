/*
 * Holds the live campaign session as one root object and converts it to a StateData snapshot and
 * back. The constructor builds fresh subsystems: tech, star map, turn state, factions,
 * notifications, loadouts and misc data. Each subsystem is given this State, so it can reach the
 * others through it. exportStateData asks each subsystem for its own data block. It then adds
 * either tactical scene details or manager campaign messages, read from live scene objects
 * according to the supervisor's game mode. importStateData replaces the subsystems with new
 * instances loaded from a snapshot in a fixed order.
 */
using System.Collections.Generic;

using UnityEngine;

using JALNERO.Data;
using JALNERO.Data.GameState;
using JALNERO.Core.Starmap;
using JALNERO.Core.DFScript.Campaigns;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Common.DropAwards;
using JALNERO.Core.Tactical;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Core.Campaign.Notifications;
using JALNERO.Core.Supervisor;
using JALNERO.UI.Tactical.CampaignMessages;

namespace JALNERO.Core.GameState
{
    /// <summary>The GameState class stores all relevant data relating to the game in progress.</summary>
    public class State : IGameState<StateData>
	{
        public Tech tech;
        public List<Notification> activeNotifications = new List<Notification>();
        public StarMap starMap;
        public TurnState turnState;
        public FactionStates factionStates;
        public NotificationController notificationController;
        public LoadoutManager loadoutManager;
        public CampaignPackage campaignPackage;
        public JALNERO.Core.DFScript.Campaigns.Campaign campaign;
        public MiscGameStateData miscGameStateData;
        public GameOptions gameOptions;
        public StarFleet initialPlayerFleet;
        /// <summary>
        /// Star system of the current tactical battle, set through setTacticalSystem;
        /// exportStateData reads it in tactical mode.
        /// </summary>
        private StarSystem tacticalSystem;

        /// <summary>
        /// Starts at 1 for a new game and is copied to and from StateData.turn.
        /// </summary>
        public int turn = 1;

        public State(CampaignPackage newCampaignPackage)
		{
            campaignPackage = newCampaignPackage;
            init();
        }

        /// <summary>
        /// Creates a new instance of every subsystem, but campaign, initialPlayerFleet and
        /// tacticalSystem stay null here until they are assigned from outside or by
        /// importStateData.
        /// </summary>
        private void init()
		{
            // ShipStock.cache and Squadron are static, so calling init on them here affects all
            // code that uses them, not just this State.
            ShipStock.cache.init();
            Squadron.init();
            gameOptions = new GameOptions();
            tech = new Tech(this);
            starMap = new StarMap(this);
            turnState = new TurnState();
            factionStates = new FactionStates(this);
            notificationController = new NotificationController(this);
            loadoutManager = new LoadoutManager();
            miscGameStateData = new MiscGameStateData();
        }

        public void setNewStateData()
        {

        }

        /// <summary>
        /// campaign must already be set, because its exportStateData is called on every export
        /// whatever the game mode.
        /// </summary>
        public StateData exportStateData()
        {
            StateData sd = new StateData();

            sd.techData = tech.exportStateData();
            sd.factionData = factionStates.exportStateData();
            sd.starFleetStateData = starMap.getStarFleetData();
            sd.starmapData = starMap.getData();
            sd.turnData = turnState.exportStateData();
            sd.notificationData = notificationController.exportStateData();
            sd.loadoutData = loadoutManager.exportStateData();
            sd.campaignStateData = campaign.exportStateData();
            sd.gameOptions = gameOptions;
            sd.miscGameStateData = miscGameStateData;

            // campaignId is taken from the package, and gameType is repeated from gameOptions, so
            // both sit at the top level of the snapshot.
            sd.campaignId = campaignPackage.campaignData.campaignId;
            sd.gameType = gameOptions.gameType;
            
            sd.turn = turn;

            // The game mode decides which extra block is filled: Tactical reads the MapController
            // and related services, Manager reads the CampaignMessageManager, and any other mode
            // adds nothing.
            sd.gameMode = Service<SupervisorService>.GetInstance().getGameMode();
            if (sd.gameMode == SupervisorService.GameMode.Tactical)
            {
                // Tactical export requires a MapController in the scene; its mission, camera and
                // build list UI supply the fields below.
                MapController mc = MonoBehaviour.FindObjectOfType<MapController>();
                sd.tacticalStateData.restartState = Service<SupervisorService>.GetInstance().cachedRestartState;
                // Mission id and mission data are written only while a mission is running; the
                // remaining tactical fields are written either way.
                if (MonoBehaviour.FindObjectOfType<MapController>().currentMission != null)
                {
                    sd.tacticalStateData.missionId = mc.currentMission.missionData.refName;
                    sd.tacticalStateData.missionStateData = mc.currentMission.exportStateData();
                }
                
                // Dereferences the tactical system, so setTacticalSystem must have been called
                // before saving in tactical mode.
                sd.tacticalStateData.location = getTacticalSystem().refName;
                sd.tacticalStateData.mapTime = Service<MapClockService>.GetInstance().getMapTime();
                sd.tacticalStateData.cameraStateData = mc.cameraScript.exportStateData();
                sd.tacticalStateData.buildManagerStateData = mc.gameplayUiReferences.stationBuildListManager.exportBuildManagerData();
                sd.tacticalStateData.selectionGroupStateData = ShipSelection.exportSelectionGroups();
                sd.tacticalStateData.startingShips = Service<BattleReportService>.GetInstance().getBattleReport().exportStartingShips();
            }
            else if (sd.gameMode == SupervisorService.GameMode.Manager)
            {
                // Manager export requires a CampaignMessageManager in the scene to supply the open
                // campaign messages.
                CampaignMessageManager cmm = MonoBehaviour.FindObjectOfType<CampaignMessageManager>();
                sd.managerStateData.activeCampaignMessages = cmm.exportStateData();
            }

            return sd;
        }
        
        /// <summary>
        /// Each subsystem is replaced by a new object rather than reset, so anything still holding
        /// a previous instance keeps the old one.
        /// </summary>
        public void importStateData(StateData stateData)
        {
            // gameType is applied to the current options first; the whole gameOptions object is
            // then replaced from the snapshot at the end.
            gameOptions.gameType = stateData.gameType;
            turn = stateData.turn;
                        
            factionStates = new FactionStates(this);
            factionStates.importStateData(stateData.factionData);
            
            tech = new Tech(this);
            tech.importStateData(stateData.techData);

            loadoutManager = new LoadoutManager();
            loadoutManager.importStateData(stateData.loadoutData);
            
            starMap = new StarMap(this);
            // The star map is rebuilt before any fleet exists, and ships are placed into it only
            // after every StarFleet has been constructed from its saved entry.
            starMap.createFromData(stateData.starmapData);

            for (int i = 0; i < stateData.starFleetStateData.starFleetData.Count; i++)
            {
                // The new fleet is not kept in a variable here; its constructor receives the saved
                // fleet data and this State.
                new StarFleet(stateData.starFleetStateData.starFleetData[i], this);
            }
            starMap.populateShipsFromData(stateData.starmapData);
            
            turnState = new TurnState();
            turnState.importStateData(stateData.turnData);

            notificationController = new NotificationController(this);
            notificationController.importStateData(stateData.notificationData);

            // The campaign is created from the package's campaign data and then loaded with saved
            // progress; the constructor above does not create it.
            campaign = new JALNERO.Core.DFScript.Campaigns.Campaign(campaignPackage.campaignData, this);
            campaign.importStateData(stateData.campaignStateData);

            gameOptions = stateData.gameOptions;
            miscGameStateData = stateData.miscGameStateData;
        }

		public void setTacticalSystem(StarSystem location)
		{
            tacticalSystem = location;
		}

		public StarSystem getTacticalSystem()
		{
			return tacticalSystem;
		}
	}
}
