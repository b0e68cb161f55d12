/*
 * Marks every notification as read when this object wakes, and again whenever it is enabled while
 * unread ones exist. This clears the hasUnread flag that the unread indicators watch.
 */
using JALNERO.Core.Supervisor;
using UnityEngine;

namespace JALNERO.UI.CampaignManager.Notifications {
    public class NotificationUIRead : MonoBehaviour {
        private Core.Campaign.Notifications.NotificationController notificationController;

        void Awake() {
            if (notificationController == null) {
                notificationController = Service<SupervisorService>.GetInstance().match.state.notificationController;
            }
            // Awake marks all as read even when nothing is unread; OnEnable checks the flag first.
            notificationController.markAllAsRead();
        }

        private void OnEnable() {
            if (notificationController.hasUnread) {
                notificationController.markAllAsRead();
            }
        }
    }
}
