/*
 * Notification button that selects its star system on the hub starmap, opens the mission mini-info
 * details for it, and only then runs the base notification click handling.
 */
using JALNERO.Core.Starmap;
using JALNERO.UI.CampaignManager.Starmap.HubData;
using UnityEngine.EventSystems;

namespace JALNERO.UI.CampaignManager.Notifications.Buttons {
    public class BattleLink : NotificationAction {
        public HubDataManager hubDataManager;
        public StarSystem starSystem;

        public override void OnPointerClick(PointerEventData data) {
            // Selection comes first so that viewDetails shows the system just chosen.
            hubDataManager.selectStarSystem(starSystem, true);
            hubDataManager.missionMiniInfoController.viewDetails();
            base.OnPointerClick(data);
        }
    }
}
