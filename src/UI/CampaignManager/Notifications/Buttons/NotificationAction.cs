/*
 * Base click handler for notification buttons. When clearsNotification is set, a click fires the
 * supervisor's notification action event with the linked notification; otherwise the click does
 * nothing here. Subclasses can extend the click by overriding OnPointerClick.
 */
using JALNERO.Core.Supervisor;
using UnityEngine;
using UnityEngine.EventSystems;

namespace JALNERO.UI.CampaignManager.Notifications.Buttons
{
    public class NotificationAction : MonoBehaviour, IPointerClickHandler
    {
        public NotificationUIItem notification;
        public bool clearsNotification;

        public virtual void OnPointerClick(PointerEventData data)
        {
            if(clearsNotification)
            {
                Service<SupervisorService>.GetInstance().events.FireNotificationAction(notification.notification);
            }
        }
    }
}
