/*
 * Low-power notification card: after the base setup, its starmap link is aimed at the
 * notification's location.
 */
using JALNERO.Core.Events.Args;
using JALNERO.UI.CampaignManager.Notifications.Buttons;
using UnityEngine.UI;

namespace JALNERO.UI.CampaignManager.Notifications {
    public class Notification_LowPower : NotificationUIItem {
        public Button starmap;
        public StarmapLink starmapLink;

        public override void init(GameEventNewNotificationArgs e) {
            base.init(e);

            starmapLink.starSystem = e.notification.location;
        }
    }
}
