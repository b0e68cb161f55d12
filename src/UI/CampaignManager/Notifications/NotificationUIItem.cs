/*
 * Base card for one notification in the campaign list. init copies the notification's title and
 * description text into the card. setAge dims cards older than the current turn by stopping the
 * animator and applying a stored alpha. Hovering a dimmed card raises it to full opacity, and
 * leaving restores the stored value. Subclasses override init, onTimerComplete and isBlockingTurn.
 */
using JALNERO.Core.Campaign.Notifications;
using JALNERO.Core.Events.Args;
using UnityEngine;
using UnityEngine.EventSystems;
using JALNERO.Core.Starmap;

namespace JALNERO.UI.CampaignManager.Notifications {
    public class NotificationUIItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
        public TMPro.TextMeshProUGUI title;
        public TMPro.TextMeshProUGUI details;

        /// <summary>
        /// Starts at 0.5 as the dim level for old cards, and is overwritten with the card's current
        /// alpha whenever hovering raises it.
        /// </summary>
        private float oldAlphaValue = 0.5f;

        public Notification notification;
        public CanvasGroup canvasGroup;
        public int notificationAge;
        public Animator animator;
        public bool sticky;
        public bool canBlockTurn;
        public StarSystem starSystem;

        public virtual void init(GameEventNewNotificationArgs e) {
            title.text = e.notification.outputTitle;
            details.text = e.notification.outputDesc;
            notification = e.notification;
        }

        public void setAge(int notificationAge) {
            this.notificationAge = notificationAge;
            // Age 0 means the notification was created this turn, so its animator keeps running
            // and alpha is left alone.
            if (notificationAge > 0) {
                animator.enabled = false;
                canvasGroup.alpha = oldAlphaValue;
            }
        }

        public void OnPointerEnter(PointerEventData eventData) {
            // Alpha is saved only when below 1, so a repeated enter never stores 1.0 as the value
            // to restore.
            if (notificationAge > 0 && canvasGroup.alpha < 1.0f) {
                oldAlphaValue = canvasGroup.alpha;
                canvasGroup.alpha = 1.0f;
            }
        }

        public void OnPointerExit(PointerEventData eventData) {
            // fullyExited keeps the card bright while the pointer only moves onto one of its
            // children.
            if (eventData.fullyExited && notificationAge > 0) {
                canvasGroup.alpha = oldAlphaValue;
            }
        }

        public virtual void onTimerComplete() {
        }

        /// <summary>
        /// By default a card never blocks the turn; subclasses such as Notification_Defend override
        /// this.
        /// </summary>
        public virtual bool isBlockingTurn() {
            return false;
        }
    }
}
