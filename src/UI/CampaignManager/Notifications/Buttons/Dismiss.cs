/*
 * Button that performs only the base notification action and adds no behaviour of its own.
 */
using UnityEngine.EventSystems;

namespace JALNERO.UI.CampaignManager.Notifications.Buttons {
    public class Dismiss : NotificationAction {
        public override void OnPointerClick(PointerEventData data) {
            base.OnPointerClick(data);
        }
    }
}
