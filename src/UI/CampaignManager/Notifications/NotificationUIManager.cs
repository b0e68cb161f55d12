/*
 * Builds and tears down the campaign notification list. notify picks a template card by
 * notification type, skips duplicates for some types, clones the template, and records the clone
 * both in the static activeUiNotifications map and in the game state's activeNotifications list.
 * unNotify destroys the card, bins the notification and drops it from both collections. unNotify
 * is reached from three places: every turn start, a notification button action, and a post-mission
 * report, which clears turn-blocking cards that no longer block. Start rebuilds missing cards when
 * the scene loads again, because the static map outlives this component.
 */
using System.Collections.Generic;
using JALNERO.Core;
using JALNERO.Core.Campaign.Notifications;
using JALNERO.Core.Events.Args;
using JALNERO.Core.GameState;
using JALNERO.Core.Starmap;
using JALNERO.Core.Supervisor;
using UnityEngine;
using UnityEngine.UI;
using static JALNERO.Core.Campaign.Notifications.NotificationController;

namespace JALNERO.UI.CampaignManager.Notifications {
    public class NotificationUIManager : MonoBehaviour {
        public GameObject noNotifications;
        /// <summary>
        /// Each template is an inactive source object that notify clones; Start hides them after
        /// the restore pass.
        /// </summary>
        public NotificationUIItem defend_template;
        public NotificationUIItem attack_template;
        public NotificationUIItem arrival_template;
        public NotificationUIItem missionArrival_template;
        public NotificationUIItem timedEvent_template;
        public NotificationUIItem battleReport_template;
        public NotificationUIItem shipBuilt_template;
        public NotificationUIItem stationJoin_template;
        public NotificationUIItem lowPower_template;
        public TurnButtonController turnButtonController;

        /// <summary>
        /// Static, so it survives this component being destroyed. Entries whose card was destroyed
        /// then compare equal to null and are pruned in Start.
        /// </summary>
        public static Dictionary<Notification, NotificationUIItem> activeUiNotifications = new Dictionary<Notification, NotificationUIItem>();
        public GameObject notificationList;

        public Toggle notificationToggle;

        /// <summary>
        /// Cached in Awake from the current match, so every handler works on the state that was
        /// active when this component woke.
        /// </summary>
        private Core.GameState.State state;

        private void Awake() {
            // Each subscription here has a matching unsubscribe in OnDestroy, so the static event
            // source keeps no handler on a destroyed manager.
            state = Service<SupervisorService>.GetInstance().match.state;
            Service<SupervisorService>.GetInstance().events.NotificationAction += notificationAction;
            Service<SupervisorService>.GetInstance().events.NewNotification += notify;
            Service<SupervisorService>.GetInstance().events.Turn += turnProcessingStart;
            Service<SupervisorService>.GetInstance().events.PostMissionReportAvailable += postMissionReportAvailableHandler;
        }

        private void OnDestroy() {
            Service<SupervisorService>.GetInstance().events.NotificationAction -= notificationAction;
            Service<SupervisorService>.GetInstance().events.NewNotification -= notify;
            Service<SupervisorService>.GetInstance().events.Turn -= turnProcessingStart;
            Service<SupervisorService>.GetInstance().events.PostMissionReportAvailable -= postMissionReportAvailableHandler;
        }

        private void Start() {
            // Notifications

            if (state.initialPlayerFleet != null) {
                Service<SupervisorService>.GetInstance().events.FireStarmapArrive(state.initialPlayerFleet, null, state.initialPlayerFleet.location);
                state.initialPlayerFleet = null;
            }

            // Every state notification without a live card gets one. notify only appends to
            // state.activeNotifications when it is missing, so this loop does not grow the list it
            // walks.
            for (int i = 0; i < state.activeNotifications.Count; i++) {
                if (!activeUiNotifications.ContainsKey(state.activeNotifications[i]) || activeUiNotifications[state.activeNotifications[i]] == null) {
                    GameEventNewNotificationArgs args = new GameEventNewNotificationArgs {
                        notification = state.activeNotifications[i]
                    };
                    notify(null, args);
                }
            }

            // Keys with destroyed cards are collected first, because a Dictionary cannot be
            // modified while it is being enumerated.
            List<Notification> toRemove = new List<Notification>();
            foreach (KeyValuePair<Notification, NotificationUIItem> pair in activeUiNotifications) {
                if (pair.Value == null) {
                    toRemove.Add(pair.Key);
                }
            }

            for (int i = 0; i < toRemove.Count; i++) {
                activeUiNotifications.Remove(toRemove[i]);
            }

            // Notifications the controller still holds that have no card and are not binned are
            // fired again as new notification events.
            List<Notification> all = state.notificationController.getNotifications();
            for (int i = 0; i < all.Count; i++) {
                Notification n = all[i];
                if (!activeUiNotifications.ContainsKey(n) && !n.binned) {
                    UnityEngine.Debug.Log("Restoring notification at:" + n.location + " " + n.notificationType);
                    Service<SupervisorService>.GetInstance().events.FireNewNotification(n);
                }
            }

            // Templates are hidden only after the restore pass, which cloned from them.
            defend_template.gameObject.SetActive(false);
            attack_template.gameObject.SetActive(false);
            arrival_template.gameObject.SetActive(false);
            missionArrival_template.gameObject.SetActive(false);
            timedEvent_template.gameObject.SetActive(false);
            battleReport_template.gameObject.SetActive(false);
            shipBuilt_template.gameObject.SetActive(false);
            stationJoin_template.gameObject.SetActive(false);
            lowPower_template.gameObject.SetActive(false);

            // Turn-button busy state is rechecked once all restored cards exist.
            turnButtonController.busyCheck();
        }

        /// <summary>
        /// After a mission report, cards that can block the turn but no longer do are removed. For
        /// example, a defend card whose system is no longer contested is removed, while one still
        /// contested is only logged.
        /// </summary>
        private void postMissionReportAvailableHandler(object sender, PostMissionArgs e) {
            UnityEngine.Debug.Log("Post mission report notification handling");
            List<Notification> toRemove = new List<Notification>();
            foreach (KeyValuePair<Notification, NotificationUIItem> pair in activeUiNotifications) {
                if (pair.Value.canBlockTurn && !pair.Value.isBlockingTurn()) {
                    toRemove.Add(pair.Key);
                    UnityEngine.Debug.Log("Clearing blocking notification for: " + pair.Key.location);
                }
                else if (pair.Value.canBlockTurn && pair.Value.isBlockingTurn()) {
                    UnityEngine.Debug.Log("Notification is still blocking turn");
                }
            }
            // Removal happens after the enumeration, because unNotify edits the map.
            for (int i = 0; i < toRemove.Count; i++) {
                unNotify(toRemove[i]);
            }
        }

        /// <summary>
        /// Returns true as soon as one card is both able to block the turn and currently blocking
        /// it; an empty map gives false.
        /// </summary>
        public bool hasBlockingNotifications() {
            foreach (KeyValuePair<Notification, NotificationUIItem> pair in activeUiNotifications) {
                if (pair.Value.canBlockTurn && pair.Value.isBlockingTurn()) {
                    return true;
                }
            }
            return false;
        }

        private void turnProcessingStart(object sender, GameEventArgs e) {
            clearOldNotifications();
        }

        private void clearOldNotifications() {
            List<Notification> toRemove = new List<Notification>();
            foreach (KeyValuePair<Notification, NotificationUIItem> pair in activeUiNotifications) {
                // Ages start at state.turn minus turnCreated, so a card of age 0 or more reaches
                // at least 1 here and is removed. Only a negative age, from a turnCreated later
                // than state.turn, survives another turn.
                pair.Value.notificationAge++;
                if (pair.Value.notificationAge > 0) {
                    toRemove.Add(pair.Key);
                }
            }

            for (int i = 0; i < toRemove.Count; i++) {
                unNotify(toRemove[i]);
            }
        }

        /// <summary>
        /// Removes the card if one exists and is alive, then cancels the notification's timer, bins
        /// it and takes it out of the state list. This also works for notifications that never had
        /// a card. A null notification is ignored.
        /// </summary>
        void unNotify(Notification n) {
            if (n != null) {
                if (activeUiNotifications.ContainsKey(n)) {
                    if (activeUiNotifications[n] != null) {
                        Destroy(activeUiNotifications[n].gameObject);
                    }
                    activeUiNotifications.Remove(n);
                }

                n.cancelTimer();
                n.setBinned();
                UnityEngine.Debug.Log("Binned notification:" + n.location + " " + n.notificationType);
                if (state.activeNotifications.Contains(n)) {
                    state.activeNotifications.Remove(n);
                }
            }
        }

        private void notify(object sender, GameEventNewNotificationArgs e) {
            // Only the local player's notifications get cards; any other faction's notification is
            // marked read and binned straight away.
            if (e.notification.faction == state.factionStates.localPlayerFaction) {
                // When noDuplicateCheck is true the card is always shown. BattleReport, ShipBuilt
                // and StationJoin keep true, and every other mapped type clears it and goes
                // through isDuplicateOf.
                bool noDuplicateCheck = true;
                NotificationUIItem item = null;
                if (e.notification.notificationType == NotificationType.UncontestedArrival) {
                    item = arrival_template;
                    noDuplicateCheck = false;
                }
                else if (e.notification.notificationType == NotificationType.TimedEventArrival) {
                    item = timedEvent_template;
                    noDuplicateCheck = false;
                }
                else if (e.notification.notificationType == NotificationType.MissionArrival) {
                    item = missionArrival_template;
                    noDuplicateCheck = false;
                }
                else if (e.notification.notificationType == NotificationType.Defend) {
                    item = defend_template;
                    noDuplicateCheck = false;
                }
                else if (e.notification.notificationType == NotificationType.Attack) {
                    item = attack_template;
                    noDuplicateCheck = false;
                }
                else if (e.notification.notificationType == NotificationType.BattleReport) {
                    item = battleReport_template;
                }
                else if (e.notification.notificationType == NotificationType.ShipBuilt) {
                    item = shipBuilt_template;
                }
                else if (e.notification.notificationType == NotificationType.StationJoin) {
                    item = stationJoin_template;
                }
                else if (e.notification.notificationType == NotificationType.LowPower) {
                    item = lowPower_template;
                    noDuplicateCheck = false;
                }

                // An unmapped type leaves item null and, like a duplicate, is marked read and
                // binned.
                if (item != null && (noDuplicateCheck || !isDuplicateOf(e.notification))) {
                    NotificationUIItem nui = UIController.createFromTemplate<NotificationUIItem>(item.gameObject, true, true);
                    nui.init(e);
                    // Age is turns since creation; for example, turn 7 minus turnCreated 5 gives
                    // 2, so the card starts dimmed.
                    nui.setAge(state.turn - e.notification.turnCreated);

                    // An existing key, such as one left with a destroyed card, is pointed at the
                    // new card.
                    if (!activeUiNotifications.ContainsKey(e.notification)) {
                        activeUiNotifications.Add(e.notification, nui);
                    }
                    else {
                        activeUiNotifications[e.notification] = nui;
                    }

                    if (!state.activeNotifications.Contains(e.notification)) {
                        state.activeNotifications.Add(e.notification);
                    }

                    // Sticky cards go to the end. A non-sticky card is placed at the lowest
                    // sibling index held by any sticky card, so sticky cards stay together at the
                    // bottom. With 5 children and sticky cards at indices 3 and 4, idx falls from
                    // 4 to 3 and the new card goes to 3.
                    if (nui.sticky) {
                        nui.transform.SetAsLastSibling();
                    }
                    else {
                        int idx = nui.transform.parent.childCount - 1;
                        foreach (KeyValuePair<Notification, NotificationUIItem> pair in activeUiNotifications) {
                            if (pair.Value != null && pair.Value.sticky && pair.Value.transform.GetSiblingIndex() < idx) {
                                idx = pair.Value.transform.GetSiblingIndex();
                            }
                        }
                        nui.transform.SetSiblingIndex(idx);
                    }

                    // Any shown card hides the empty-list placeholder and sets the unread flag
                    // that the indicators read.
                    noNotifications.SetActive(false);
                    state.notificationController.hasUnread = true;
                }
                else {
                    e.notification.markAsRead(true);
                    e.notification.setBinned();
                }
            }
            else {
                e.notification.markAsRead(true);
                e.notification.setBinned();
            }
        }

        /// <summary>
        /// Returns true when a different notification already in the map was created on the same
        /// turn for the same faction, at the same location, with the same type or the Attack/Defend
        /// counterpart. LowPower notifications match regardless of location. For example, a Defend
        /// at a system on turn 4 makes a later Attack at that system on turn 4 a duplicate. The
        /// reference check stops a notification from matching itself.
        /// </summary>
        public bool isDuplicateOf(Notification n) {
            foreach (KeyValuePair<Notification, NotificationUIItem> pair in activeUiNotifications) {
                if (n.turnCreated == pair.Key.turnCreated) {
                    if (n.notificationType == pair.Key.notificationType ||
                        (n.notificationType == NotificationType.Attack && pair.Key.notificationType == NotificationType.Defend)
                            || (n.notificationType == NotificationType.Defend && pair.Key.notificationType == NotificationType.Attack)) {
                        if (n.faction == pair.Key.faction) {
                            if (n.location == pair.Key.location ||
                                n.notificationType == NotificationType.LowPower) {
                                if (pair.Key != n) {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Shows or hides the list object; the parameter hides the state field inside this method.
        /// </summary>
        public void toggleList(bool state) {
            notificationList.SetActive(state);
        }

        /// <summary>
        /// A button action closes the notification toggle, then removes and bins the acted-on
        /// notification.
        /// </summary>
        public void notificationAction(object sender, GameEventNotificationArgs e) {
            notificationToggle.isOn = false;
            unNotify(e.notification);
        }
    }
}
