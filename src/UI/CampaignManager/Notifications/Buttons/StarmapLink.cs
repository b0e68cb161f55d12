/*
 * A notification button that switches to the "Panel_Starmap" tab and selects its star system
 * there, then runs the base click. The notification is therefore cleared only after the selection.
 */
using JALNERO.Core.Starmap;
using JALNERO.UI.CampaignManager.Starmap.HubData;
using UnityEngine.EventSystems;

namespace JALNERO.UI.CampaignManager.Notifications.Buttons
{
    public class StarmapLink : NotificationAction
    {
        public TabController tabController;
        public HubDataManager hubDataManager;
        public StarSystem starSystem;

        public override void OnPointerClick(PointerEventData data)
        {
            tabController.activateTab("Panel_Starmap");
            hubDataManager.selectStarSystem(starSystem, true);
            base.OnPointerClick(data);
        }
    }
}
