/*
 * Battle report card: after the base setup, its starmap link is aimed at the battle's location,
 * and the notification's battle report is kept on the card and handed to the view-report link.
 */
using JALNERO.Core.Events.Args;
using JALNERO.UI.CampaignManager.Notifications.Buttons;
using UnityEngine.UI;

namespace JALNERO.UI.CampaignManager.Notifications {
    public class Notification_BattleReport : NotificationUIItem {
        public Button starmap;
        public StarmapLink starmapLink;
        public Button viewReport;
        public BattleReportLink battleReportLink;
        
        public BattleReport battleReport;

        public override void init(GameEventNewNotificationArgs e) {
            base.init(e);

            starmapLink.starSystem = e.notification.location;

            // The card and the link hold the same report, so the button opens the battle this card
            // describes.
            battleReport = e.notification.battleReport;
            battleReportLink.battleReport = e.notification.battleReport;
        }
    }
}
