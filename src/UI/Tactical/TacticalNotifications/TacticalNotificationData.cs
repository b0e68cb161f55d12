/*
 * Carries what a tactical notification is about: its type, a focus object or location, other ships
 * to frame, and whether a camera view is used. It is stamped with the game time at creation.
 */
using System.Collections.Generic;
using JALNERO.Core.GameState.Stock;
using UnityEngine;

namespace JALNERO.UI.Tactical.TacticalNotifications
{
    public class TacticalNotificationData
    {
        public float dataCreatedAt;
        public bool used = false;
        public object notificationSubject = null;
        public TacticalNotificationManager.TacticalNotificationType notificationType = TacticalNotificationManager.TacticalNotificationType.Unset;
        public GameObject focusItem;
        /// <summary>
        /// Vector3.zero is treated as no location, so a spot exactly at the origin counts as unset.
        /// </summary>
        public Vector3 focusLocation = Vector3.zero;
        public List<ShipStock> otherFocusItems = new List<ShipStock>();
        public string itemName = "";
        public bool useCamera = false;
        public bool instant = false;

        public TacticalNotificationData()
        {
            dataCreatedAt = Time.time;
        }
    }
}
