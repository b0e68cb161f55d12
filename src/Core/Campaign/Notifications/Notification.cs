/*
 * Models campaign notifications about a star system and their countdown timers. A Notification is
 * built either live, from a faction, location, type and optional battle report or ship, with its
 * text localized at creation, or from saved NotificationData, with its stored text reused. Both
 * constructors end in postCreate, which announces the notification and registers it with the
 * state's notification controller. getData turns it back into save data. NotificationTimer
 * measures an unscaled-time countdown, registers itself with the match's controller and latches
 * once it has expired.
 */
using System;
using UnityEngine;

using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Starmap;
using JALNERO.UI;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Events.Args;

using JALNERO.UI.CampaignManager;
using JALNERO.UI.CampaignManager.Starmap;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using JALNERO.Database.Localization;

namespace JALNERO.Core.Campaign.Notifications
{
    public class Notification
    {
        public string outputTitle = "";
        public string outputDesc = "";
        public NotificationController.NotificationType notificationType;
        public StarSystem location;
        public BattleReport battleReport;
        public Data.MissionData missionData;
        public Data.Faction faction;
        public int turnCreated;

        /// <summary>
        /// Set only by the live constructor, from unscaled time so pausing or slowing the game
        /// clock does not affect it.
        /// </summary>
        protected float createdAt;
        float contestedTime = 10f;
        public NotificationTimer timer;

        public bool read;

        private State state;
        public bool binned;

        /// <summary>
        /// Static, so one "Strategic" table reference is created lazily and shared by all
        /// notifications.
        /// </summary>
        private static LocalizedStringTable strategicStrings;

        /// <summary>
        /// The live constructor needs a non-null location, because it reads location.mission here
        /// and location.refName and location.name in initText.
        /// </summary>
        public Notification(Data.Faction f, StarSystem location, NotificationController.NotificationType notificationType, State state, BattleReport battleReport = null, object data = null)
        {
            this.state = state;

            faction = f;
            this.location = location;
            this.notificationType = notificationType;
            this.battleReport = battleReport;
            createdAt = Time.unscaledTime;

            // A mission is linked only when the notification's location currently has one.
            if (location.mission != null)
                missionData = location.mission.missionData;

            // Records the turn at creation. StateController increments the turn before building
            // ShipBuilt notifications, so those carry the new turn number.
            turnCreated = state.turn;

            // Text is built before postCreate so listeners of the new-notification event already
            // see the finished title and description.
            initText(data);
            postCreate();
        }

        /// <summary>
        /// The restore path takes the title and description as saved instead of translating them
        /// again. Location and mission are looked up by their saved ref names.
        /// </summary>
        public Notification(Data.GameState.StateData.NotificationData nd, State state)
        {
            this.state = state;
            faction = state.campaignPackage.factionData.getById(nd.factionId);
            location = state.starMap.findByRefName(nd.location);
            notificationType = nd.notificationType;
            
            // The mission lookup runs only when a mission ref name was saved.
            if (nd.missionData != "")
                missionData = state.campaignPackage.findMission(nd.missionData);

            turnCreated = nd.turnCreated;
            
            outputTitle = nd.outputTitle;
            outputDesc = nd.outputDesc;
            binned = nd.binned;

            postCreate();
        }

        /// <summary>
        /// Both constructors end here: the new-notification event is fired first, then the
        /// notification is added to the state's controller.
        /// </summary>
        public void postCreate()
        {
            Service<SupervisorService>.GetInstance().events.FireNewNotification(this);
            state.notificationController.registerNotification(this);
        }

        public void onTimerComplete()
        {
           
        }

        /// <summary>
        /// Removes this notification's timer from the state's notification controller.
        /// </summary>
        public void cancelTimer()
        {
            state.notificationController.removeTimer(timer);
        }

        /// <summary>
        /// Marks the notification as read; passing silent skips the NotificationAction event.
        /// </summary>
        public void markAsRead(bool silent = false)
        {
            read = true;
            if (!silent)
                Service<SupervisorService>.GetInstance().events.FireNotificationAction(this);
        }

        /// <summary>
        /// Binning sets the flag, which getData saves, and removes the notification from the
        /// controller's registry.
        /// </summary>
        public void setBinned()
        {
            binned = true;
            state.notificationController.unregisterNotification(this);
        }

        /// <summary>
        /// Picks the title and description keys by type, then fills in placeholders. MissionArrival
        /// reuses the uncontested-arrival text. Types not listed leave both strings empty.
        /// </summary>
        void initText(object data)
        {
            string title = "";
            string desc = "";

            switch (notificationType)
            {
                case NotificationController.NotificationType.UncontestedArrival:
                    title = getTranslatedText("notificationFleetArrivedTitle");
                    desc = getTranslatedText("notificationFleetArrivedDesc");
                    break;
                case NotificationController.NotificationType.MissionArrival:
                    title = getTranslatedText("notificationFleetArrivedTitle");
                    desc = getTranslatedText("notificationFleetArrivedDesc");
                    break;
                case NotificationController.NotificationType.Defend:
                    title = getTranslatedText("notificationBattleTitle");
                    desc = getTranslatedText("notificationBattleDefendDesc");
                    break;
                case NotificationController.NotificationType.Attack:
                    title = getTranslatedText("notificationBattleTitle");
                    desc = getTranslatedText("notificationBattleAttackDesc");
                    break;
                case NotificationController.NotificationType.BattleReport:
                    title = getTranslatedText("notificationBattleReportTitle");
                    desc = getTranslatedText("notificationBattleReportDesc");
                    break;
                case NotificationController.NotificationType.ShipBuilt:
                    title = getTranslatedText("notificationShipBuiltTitle");
                    desc = getTranslatedText("notificationShipBuiltDesc");
                    break;
                case NotificationController.NotificationType.StationJoin:
                    title = getTranslatedText("notificationStationJoinTitle");
                    desc = getTranslatedText("notificationStationJoinDesc");
                    break;
                case NotificationController.NotificationType.LowPower:
                    title = getTranslatedText("notificationLowPowerTitle");
                    desc = getTranslatedText("notificationLowPowerDesc");
                    break;
                case NotificationController.NotificationType.None:

                    title = "";
                    desc = "";

                    break;
            }

            // The display-name key is the system's starmap translation key plus "/displayName".
            // When that text cannot be found, Localize.GetText is given location.name to use.
            string sysNameTranslationKey = state.campaignPackage.starmapData.getStarmapDataTranslationKey(location.refName) + "/displayName";

            title = title.Replace("[SYSTEM_NAME]", Localize.GetText(sysNameTranslationKey, location.name));
            desc = desc.Replace("[SYSTEM_NAME]", Localize.GetText(sysNameTranslationKey, location.name));

            // The [SHIP_TYPE] placeholder is filled only when the extra data is a ShipStock, as
            // with the built ship StateController passes for ShipBuilt. Otherwise the placeholder
            // stays in the text.
            if (data != null && data is ShipStock) 
            {
                Data.ShipData sd = ((ShipStock)data).getGameData<Data.ShipData>();
                title = title.Replace("[SHIP_TYPE]", Localize.GetText(sd.getTranslationKey("displayName"), sd.displayName));
                desc = desc.Replace("[SHIP_TYPE]", Localize.GetText(sd.getTranslationKey("displayName"), sd.displayName));
            }

            outputTitle = title;
            outputDesc = desc;
        }

        /// <summary>
        /// Location and mission are saved by ref name, and each is written only when present.
        /// Faction is saved by id, which assumes faction is set.
        /// </summary>
        public Data.GameState.StateData.NotificationData getData()
        {
            Data.GameState.StateData.NotificationData nd = new Data.GameState.StateData.NotificationData();
            nd.notificationType = notificationType;
            if (location != null)
                nd.location = location.getData().refName;
            if (missionData != null)
                nd.missionData = missionData.refName;
            nd.outputTitle = outputTitle;
            nd.outputDesc = outputDesc;
            nd.factionId = faction.factionId;
            nd.turnCreated = turnCreated;
            nd.binned = binned;

            return nd;
        }

        /// <summary>
        /// Returns the key itself when localization has not finished initializing or the Strategic
        /// table has no such entry, so callers always get a non-null string.
        /// </summary>
        public string getTranslatedText(string key)
        {
            if (!UnityEngine.Localization.Settings.LocalizationSettings.InitializationOperation.IsDone) {
                Debug.Log("Localization not initialized yet");
                return key;
            }

            if (strategicStrings == null) strategicStrings = new LocalizedStringTable("Strategic");
            UnityEngine.Localization.Tables.StringTableEntry entry = strategicStrings.GetTable().GetEntry(key);
            if (entry == null) return key;

            return entry.LocalizedValue;
        }
    }


    public class NotificationTimer
    {
        float createdAt;
        float expiresAt;
        Notification parentNotification;
        bool triggered;

        /// <summary>
        /// Expiry is creation time plus length in unscaled seconds. The timer registers itself with
        /// the current match's notification controller, found through the supervisor rather than
        /// through the notification's state.
        /// </summary>
        public NotificationTimer(Notification notification, float length)
        {
            createdAt = Time.unscaledTime;
            expiresAt = createdAt + length;
            parentNotification = notification;

            Service<SupervisorService>.GetInstance().match.state.notificationController.addTimer(this);
        }

        /// <summary>
        /// Rounded to two decimals and never below zero: expiring at 12.5 with the clock at 10.123
        /// gives 2.38, and past expiry gives 0.
        /// </summary>
        public float getTimeLeft()
        {
            return Mathf.Max((float)Math.Round(expiresAt - Time.unscaledTime, 2), 0);
        }

        /// <summary>
        /// With creation at 10, expiry at 20 and the clock at 15, this gives 1 - 5/10 = 0.5. After
        /// expiry the value is clamped to 0.
        /// </summary>
        public float getFractionLeft()
        {
            float fraction = 1 - ((Time.unscaledTime - createdAt) / (expiresAt - createdAt));
            return Mathf.Max(fraction, 0);
        }

        /// <summary>
        /// Latches: once the expiry time has passed, triggered stays true and later calls keep
        /// returning true.
        /// </summary>
        public bool checkCompletion()
        {
            if (expiresAt < Time.unscaledTime && !triggered)
                triggered = true;

            return triggered;
        }

        /// <summary>
        /// Forwards to the notification's onTimerComplete only after checkCompletion has latched
        /// the trigger.
        /// </summary>
        public void doCompletion()
        {
            if (triggered) parentNotification.onTimerComplete();
        }
    }
}
