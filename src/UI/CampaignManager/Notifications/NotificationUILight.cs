/*
 * Keeps an unread indicator visible exactly while the match's notification controller reports
 * unread notifications. Update calls SetActive only when the flag and the image's state differ.
 */
using JALNERO.Core.Supervisor;
using UnityEngine;

namespace JALNERO.UI.CampaignManager.Notifications {
    public class NotificationUILight : MonoBehaviour {
        public GameObject unreadImage;
        private Core.Campaign.Notifications.NotificationController notificationController;

        void Start() {
            // The controller is fetched once; Update depends on it being set here.
            notificationController = Service<SupervisorService>.GetInstance().match.state.notificationController;
        }

        void Update() {
            if (notificationController.hasUnread != unreadImage.activeSelf) {
                unreadImage.SetActive(notificationController.hasUnread);
            }
        }
    }
}
