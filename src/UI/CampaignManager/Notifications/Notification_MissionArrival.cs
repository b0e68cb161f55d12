/*
 * Mission arrival card: after the base setup, both its starmap and battle links target the
 * notification's location, and a localized mission teaser is shown.
 */
using JALNERO.Core.Events.Args;
using JALNERO.Database.Localization;
using JALNERO.UI.CampaignManager.Notifications.Buttons;
using UnityEngine.UI;

namespace JALNERO.UI.CampaignManager.Notifications {
    public class Notification_MissionArrival : NotificationUIItem {
        public BattleLink battleLink;
        public StarmapLink starmapLink;
        public TMPro.TextMeshProUGUI missionTeaser;

        public override void init(GameEventNewNotificationArgs e) {
            base.init(e);

            starmapLink.starSystem = e.notification.location;
            battleLink.starSystem = e.notification.location;

            // The teaser text comes from the mission data's teaser translation key, with the
            // mission's own teaser passed alongside.
            missionTeaser.text = Localize.GetText(e.notification.missionData.getTranslationKey("teaser"), e.notification.missionData.teaser);
        }
    }
}
