/*
 * Keeps the campaign's notifications and their timers, and saves and restores the notifications
 * through IGameState. Each update call fires the timers whose checkCompletion returns true. Export
 * drops binned notifications, and import rebuilds notifications from saved data and then refreshes
 * the state's active list.
 */
using System.Collections.Generic;
using System.Linq;
using JALNERO.Core.GameState;
using static JALNERO.Data.GameState.StateData;

namespace JALNERO.Core.Campaign.Notifications {
    public class NotificationController : IGameState<NotificationStateData> {
        public enum NotificationType {
            UncontestedArrival,
            TimedEventArrival,
            MissionArrival,
            Defend,
            Attack,
            BattleReport,
            ShipBuilt,
            StationJoin,
            LowPower,
            None
        };

        List<NotificationTimer> timers;

        List<Notification> notifications;

        public bool hasUnread = false;

        public State state;

        public NotificationController(State state) {
            notifications = new List<Notification>();
            timers = new List<NotificationTimer>();

            this.state = state;
        }

        public void registerNotification(Notification n) {
            notifications.Add(n);
        }

        public void unregisterNotification(Notification n) {
            notifications.Remove(n);
        }

        public List<Notification> getNotifications() {
            // Returns a copy, so callers can loop over it while notifications are registered or
            // unregistered.
            return new List<Notification>(notifications);
        }

        /// <summary>
        /// Works in two passes: every timer is checked first and fired only afterwards, so a
        /// completion that adds or removes timers does not disturb the loop over the list.
        /// </summary>
        public void update() {
            List<NotificationTimer> triggeredTimers = new List<NotificationTimer>();

            for (int i = 0; i < timers.Count; i++) {
                if (timers[i].checkCompletion()) {
                    triggeredTimers.Add(timers[i]);
                }
            }

            for (int i = 0; i < triggeredTimers.Count; i++) {
                // Fired timers are not removed here; a timer stays in the list until removeTimer
                // is called.
                triggeredTimers[i].doCompletion();
            }
        }

        public void addTimer(NotificationTimer timer) {
            timers.Add(timer);
        }

        public void removeTimer(NotificationTimer timer) {
            timers.Remove(timer);
        }

        public void markAllAsRead() {
            for (int i = 0; i < notifications.Count; i++) {
                notifications[i].read = true;
            }

            hasUnread = false;
        }

        public NotificationStateData exportStateData() {
            NotificationStateData data = new NotificationStateData();

            for (int i = 0; i < notifications.Count; i++) {
                // Binned notifications are left out of the save, so they do not come back on
                // import.
                if (!notifications[i].binned) {
                    data.notificationData.Add(notifications[i].getData());
                }
            }

            return data;
        }

        public void importStateData(NotificationStateData data) {
            for (int i = 0; i < data.notificationData.Count; i++) {
                // The new object is not kept here; the notifications list changes only through
                // registerNotification.
                new Notification(data.notificationData[i], state);

            }

            // Built from the whole list, so notifications that were present before the import are
            // included too, as long as they are not binned.
            state.activeNotifications = notifications.Where(x => !x.binned).ToList();
        }
    }
}
