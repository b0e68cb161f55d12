/*
 * Blinks an unread indicator while the match's notification controller reports unread
 * notifications. The image flips between shown and hidden each time a 0.75-second ticker fires,
 * and it is hidden as soon as nothing is unread.
 */
using JALNERO.Core.Supervisor;
using UnityEngine;

namespace JALNERO.UI.CampaignManager.Notifications {
    public class NotificationUIFlasher : MonoBehaviour {
        public Ticker unreadTicker;
        public GameObject unreadImage;

        private Core.Campaign.Notifications.NotificationController notificationController;

        void Start() {
            // Setup runs only while the controller is unset, and it replaces any ticker assigned
            // in the inspector with a 0.75-second one.
            if (notificationController == null) {
                unreadTicker = new Ticker(0.75f);
                notificationController = Service<SupervisorService>.GetInstance().match.state.notificationController;
            }
        }

        void Update() {
            // Until Start has fetched the controller, Update does nothing.
            if (notificationController != null) {
                if (notificationController.hasUnread) {
                    // Each tick that returns true flips the image, so the indicator alternates
                    // visible and hidden at the ticker's pace.
                    if (unreadTicker.tick(true)) {
                        if (!unreadImage.activeSelf) {
                            unreadImage.SetActive(true);
                        }
                        else {
                            unreadImage.SetActive(false);
                        }
                    }
                }
                else {
                    // Once nothing is unread, the image is forced off so it never stays lit
                    // mid-blink.
                    if (unreadImage.activeSelf) {
                        unreadImage.SetActive(false);
                    }
                }
            }
        }
    }
}
