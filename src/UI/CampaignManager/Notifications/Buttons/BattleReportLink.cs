/*
 * Notification button that switches to the starmap tab, selects the battle report's location, and
 * fires a campaign modal change of type BattleReport carrying the report. The base click handling
 * runs last, after the view is set up.
 */
using JALNERO.Core.Supervisor;
using JALNERO.UI.CampaignManager.Starmap.HubData;
using UnityEngine.EventSystems;
using ModalTypes = JALNERO.UI.CampaignManager.Modals.ModalManager.ModalTypes;

namespace JALNERO.UI.CampaignManager.Notifications.Buttons {
    public class BattleReportLink : NotificationAction {
        public TabController tabController;
        public BattleReport battleReport;
        public HubDataManager hubDataManager;

        public override void OnPointerClick(PointerEventData data) {
            // The tab name must match a tab known to tabController.
            tabController.activateTab("Panel_Starmap");
            hubDataManager.selectStarSystem(battleReport.location, true);
            Service<SupervisorService>.GetInstance().events.FireCampaignModalChange(ModalTypes.BattleReport, battleReport);
            base.OnPointerClick(data);
        }
    }
}
