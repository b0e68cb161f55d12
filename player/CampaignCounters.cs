// The campaign screen's counters (funds, research, protomatter, turn), the idle shipyard button, the
// end-turn button's states and the notification list with its rows and their links. Nothing is drawn.
using System.Collections.Generic;
using JALNERO.Core.Campaign;
using JALNERO.UI;
using JALNERO.UI.CampaignManager;
using JALNERO.UI.CampaignManager.Notifications;
using JALNERO.UI.CampaignManager.Notifications.Buttons;
using JALNERO.UI.CampaignManager.Starmap.HubData;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        /// The counters, each a value and its change per turn (the research counter opens the tech
        /// tree), the turn, the idle shipyard button, and the End Turn button's states and the
        /// notification list it waits for.
        static void campaignCounters(GameObject canvas, ManagerController manager, TurnButtonController turnButton)
        {
            GameObject counters = child(canvas, "Counters");
            ResourceCounterController funds = child(counters, "Funds").AddComponent<ResourceCounterController>();
            counterText(funds.gameObject, out funds.fundsValue, out funds.fundsChangeValue);
            resourceBreakdown(funds.gameObject);
            Button research = button(counters, "Research", null);
            ResearchCounterController researchCounter = research.gameObject.AddComponent<ResearchCounterController>();
            counterText(research.gameObject, out researchCounter.fundsValue, out researchCounter.fundsChangeValue);
            UnityEventTools.AddPersistentListener(research.onClick, researchCounter.showTechTree);
            ProtomatterCounterController protomatter = child(counters, "Protomatter").AddComponent<ProtomatterCounterController>();
            counterText(protomatter.gameObject, out protomatter.fundsValue, out protomatter.fundsChangeValue);
            GameObject turn = child(counters, "Turn");
            turn.AddComponent<TurnCounter>().turnCount = child(turn, "Value").AddComponent<TextMeshProUGUI>();
            threatMeter(canvas);

            Button idle = button(canvas, "Idle Shipyard", null);
            IdleShipyardButtonController idleShipyard = idle.gameObject.AddComponent<IdleShipyardButtonController>();
            idleShipyard.hubDataManager = manager.starmap.hubDataContainer.GetComponent<HubDataManager>();
            UnityEventTools.AddPersistentListener(idle.onClick, idleShipyard.handleClick);

            turnButton.notificationUiManager = notifications(canvas, turnButton, manager);
        }

        static void counterText(GameObject counter, out TextMeshProUGUI value, out TextMeshProUGUI change)
        {
            value = child(counter, "Value").AddComponent<TextMeshProUGUI>();
            change = child(counter, "Change").AddComponent<TextMeshProUGUI>();
        }

        /// The production (stations, ships, locations) and upkeep (stations, ships) beside the funds.
        static void resourceBreakdown(GameObject funds)
        {
            GameObject go = child(funds, "Breakdown");
            ResourceBreakdownController breakdown = go.AddComponent<ResourceBreakdownController>();
            GameObject production = child(go, "Production"), upkeep = child(go, "Upkeep");
            breakdown.stationProduction = child(production, "Stations").AddComponent<TextMeshProUGUI>();
            breakdown.shipProduction = child(production, "Ships").AddComponent<TextMeshProUGUI>();
            breakdown.locationProduction = child(production, "Locations").AddComponent<TextMeshProUGUI>();
            breakdown.stationCost = child(upkeep, "Stations").AddComponent<TextMeshProUGUI>();
            breakdown.shipCost = child(upkeep, "Ships").AddComponent<TextMeshProUGUI>();
        }

        /// The threat meter: a dit per threat level in a row whose width follows the most dits; a
        /// dit's placeholder art is a text ("■") so that the player reads the level off it.
        static void threatMeter(GameObject canvas)
        {
            GameObject go = rect(canvas, "Threat");
            ThreatController threat = go.AddComponent<ThreatController>();
            threat.threatContainer = rect(go, "Dits").GetComponent<RectTransform>();
            threat.threatGraphHorizontalLayout = threat.threatContainer.gameObject.AddComponent<HorizontalLayoutGroup>();
            threat.threatGraphLayoutElement = threat.threatContainer.gameObject.AddComponent<LayoutElement>();
            threat.threatDit = rect(threat.threatContainer.gameObject, "Dit").GetComponent<RectTransform>();
            threat.threatDit.gameObject.AddComponent<Image>();
            threat.threatDit.gameObject.AddComponent<TextMeshProUGUI>().text = "\u25A0";
            threat.threatDits = new List<GameObject>();
        }

        /// The notification list, shown by its toggle ("Notifications"), with a row template per
        /// kind; the links go through a tab controller whose starmap panel is the starmap tab.
        static NotificationUIManager notifications(GameObject canvas, TurnButtonController turnButton, ManagerController manager)
        {
            GameObject starmapTab = manager.starmap.transform.parent.gameObject;
            TabController tabs = starmapTab.transform.parent.gameObject.AddComponent<TabController>();
            HubDataManager hubData = manager.starmap.hubDataContainer.GetComponent<HubDataManager>();

            GameObject go = child(canvas, "Notifications");
            NotificationUIManager n = go.AddComponent<NotificationUIManager>();
            n.turnButtonController = turnButton;
            n.noNotifications = child(go, "No Notifications");
            n.notificationList = child(go, "List");
            n.notificationList.SetActive(false);
            n.notificationToggle = go.AddComponent<Toggle>();
            UnityEventTools.AddPersistentListener(n.notificationToggle.onValueChanged, n.toggleList);
            // the unread light on the toggle, put out by the list's read marker once the list is open
            go.AddComponent<NotificationUILight>().unreadImage = child(go, "Unread");
            n.notificationList.AddComponent<NotificationUIRead>();

            GameObject list = n.notificationList;
            Notification_Arrival arrival = notificationRow<Notification_Arrival>(list, "Arrival");
            arrival.starmapLink = link<StarmapLink>(arrival, "View System", out arrival.starmap);
            Notification_ShipBuilt built = notificationRow<Notification_ShipBuilt>(list, "Ship Built");
            built.starmapLink = link<StarmapLink>(built, "View System", out built.starmap);
            Notification_StationJoin join = notificationRow<Notification_StationJoin>(list, "Station Join");
            join.starmapLink = link<StarmapLink>(join, "View System", out join.starmap);
            Notification_LowPower lowPower = notificationRow<Notification_LowPower>(list, "Low Power");
            lowPower.starmapLink = link<StarmapLink>(lowPower, "View System", out lowPower.starmap);
            Notification_MissionArrival mission = notificationRow<Notification_MissionArrival>(list, "Mission Arrival");
            mission.starmapLink = link<StarmapLink>(mission, "View System", out _);
            mission.battleLink = link<BattleLink>(mission, "View Mission", out _);
            mission.missionTeaser = child(mission.gameObject, "Teaser").AddComponent<TextMeshProUGUI>();
            // A defence blocks the turn while the system is contested; an attack (a row with no timer,
            // which the contested row's code would read) only links to the battle.
            Notification_Defend defend = notificationRow<Notification_Defend>(list, "Defend");
            defend.battleLink = link<BattleLink>(defend, "View Battle", out defend.command);
            Notification_Defend attack = notificationRow<Notification_Defend>(list, "Attack");
            attack.battleLink = link<BattleLink>(attack, "View Battle", out attack.command);
            defend.canBlockTurn = true;
            Notification_BattleReport report = notificationRow<Notification_BattleReport>(list, "Battle Report");
            report.starmapLink = link<StarmapLink>(report, "View System", out report.starmap);
            report.battleReportLink = link<BattleReportLink>(report, "View Report", out report.viewReport);

            n.arrival_template = arrival;
            n.shipBuilt_template = built;
            n.stationJoin_template = join;
            n.lowPower_template = lowPower;
            n.missionArrival_template = mission;
            n.defend_template = defend;
            n.attack_template = attack;
            n.battleReport_template = report;
            n.timedEvent_template = notificationRow<NotificationUIItem>(list, "Timed Event");
            foreach (NotificationAction action in list.GetComponentsInChildren<NotificationAction>(true))
            {
                action.clearsNotification = true;
                if (action is StarmapLink s) { s.tabController = tabs; s.hubDataManager = hubData; }
                if (action is BattleLink b) b.hubDataManager = hubData;
                if (action is BattleReportLink r) { r.tabController = tabs; r.hubDataManager = hubData; }
            }
            return n;
        }

        /// A row: its title and details, faded through its canvas group when old.
        static T notificationRow<T>(GameObject list, string name) where T : NotificationUIItem
        {
            GameObject go = child(list, name);
            T row = go.AddComponent<T>();
            row.title = child(go, "Title").AddComponent<TextMeshProUGUI>();
            row.details = child(go, "Details").AddComponent<TextMeshProUGUI>();
            row.canvasGroup = go.AddComponent<CanvasGroup>();
            row.animator = go.AddComponent<Animator>();
            return row;
        }

        /// A row's button and the link on it that the click reaches.
        static T link<T>(NotificationUIItem row, string name, out Button b) where T : NotificationAction
        {
            b = button(row.gameObject, name, null);
            T action = b.gameObject.AddComponent<T>();
            action.notification = row;
            return action;
        }
    }
}
