/*
 * Pairs the text of a tactical notification with the data record that TacticalNotificationItem
 * reads for the message colour and for where a click moves the camera.
 */
using JALNERO.Core;
using JALNERO.Core.Events.Args;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Core.Tactical.UI;
using JALNERO.Data;
using JALNERO.Database;
using JALNERO.Database.Localization;
using UnityEngine;

namespace JALNERO.UI.Tactical.TacticalNotifications
{
    public class TacticalNotification{
        public string text = "";
        public TacticalNotificationData aggregateNotificationData = new TacticalNotificationData();
    }
}
