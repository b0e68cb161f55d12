/*
 * Defend card whose battle link and starSystem field both hold the notification's location. It
 * reports blocking the turn while that system is contested, which the manager checks before
 * clearing cards and when asked about blocking notifications.
 */
using JALNERO.Core.Events.Args;
using JALNERO.UI.CampaignManager.Notifications.Buttons;
using UnityEngine.UI;

namespace JALNERO.UI.CampaignManager.Notifications {
    public class Notification_Defend : NotificationUIItem {
        public Button command;
        public BattleLink battleLink;

        public override void init(GameEventNewNotificationArgs e) {
            base.init(e);

            battleLink.starSystem = e.notification.location;
            starSystem = e.notification.location;
        }

        public override bool isBlockingTurn() {
            return starSystem.isContested();
        }
    }
}
