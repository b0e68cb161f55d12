/*
 * Contested-system card whose attack and starmap buttons both target the notification's location.
 * Each frame it redraws a countdown bar and a seconds label from the notification's timer.
 */
using JALNERO.Core.Events.Args;
using JALNERO.UI.CampaignManager.Notifications.Buttons;
using UnityEngine.UI;

namespace JALNERO.UI.CampaignManager.Notifications {
    public class Notification_ContestedReady : NotificationUIItem {
        public Button attack;
        public CommandLink commandLink;
        public Button starmap;
        public StarmapLink starmapLink;
        public Image timeBar;
        public Text timeCount;

        public override void init(GameEventNewNotificationArgs e) {
            base.init(e);

            starmapLink.starSystem = e.notification.location;
            commandLink.starSystem = e.notification.location;
        }

        /// <summary>
        /// Update requires the notification to carry a timer; the bar uses the remaining fraction,
        /// and the label shows remaining time followed by "s".
        /// </summary>
        private void Update() {
            timeBar.fillAmount = notification.timer.getFractionLeft();
            timeCount.text = notification.timer.getTimeLeft().ToString() + "s";
        }
    }
}
