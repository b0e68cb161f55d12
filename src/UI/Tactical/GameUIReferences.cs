/*
 * Holds inspector-assigned references to the tactical screen's UI controllers, such as mission
 * details, timers, notifications, the ship list and build panels, so other code can reach them
 * through one component. It has no logic of its own.
 */
using JALNERO.Core.Tactical.PhotoMode;
using JALNERO.Core.Tactical.UI;
using JALNERO.UI.Tactical.MissionMessages;
using JALNERO.UI.Tactical.Notifications;
using JALNERO.UI.Tactical.ShipList;
using JALNERO.UI.Tactical.ShipUI;
using JALNERO.UI.Tactical.StationManager;
using JALNERO.UI.Tactical.ShipBuild;
using UnityEngine;

namespace JALNERO.UI.Tactical
{
    public class GameUIReferences: MonoBehaviour
    {
        public GameObject activeGameControls;
        public PhotoModeController photoModeController;
        public MissionDetailsUI missionDetailsUi;
        public NotificationManager notificationManager;
        public MissionMessageManager missionMessageManager;
        public MissionTimerManager missionTimerManager;
        public ShipList.ShipList shipListUI;
        public BuildManagerUIController buildManagerUiController;
        public ShipUIManager shipUiManager;
        /// <summary>
        /// Two fields share the StationListManager type, one for the station build list and one for
        /// the station module list, told apart only by which instance is assigned.
        /// </summary>
        public StationListManager stationBuildListManager;
        public StationListManager stationModuleListManager;
        public Core.Tactical.GameSpeedController gameSpeedController;
        public JALNERO.Core.Tactical.UI.ShipList.DeployButtonHighlighter deployButtonHighlighter;
        public JALNERO.Core.Tactical.UI.ShortcutController shortcutController;

        private void OnDisable()
        {
        }
    }
}
