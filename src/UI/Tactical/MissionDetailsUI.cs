/*
 * Builds and maintains the mission details panel: the mission's localized title and description
 * plus one MissionDetailsItemUI row per objective. init fills the panel from a Mission and adds
 * rows for objectives active at that moment. After that, the supervisor's mission condition events
 * drive updates. Each event is matched to objectives by condition, which refreshes an existing row
 * or creates one for an objective seen for the first time. Completed active conditions also raise
 * an objective notification.
 */
using System;
using System.Collections.Generic;
using JALNERO.Core;
using JALNERO.Core.DFScript;
using JALNERO.Core.DFScript.Missions;
using JALNERO.Core.Events.Args;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Core.Tactical.UI;
using JALNERO.Database.Localization;
using JALNERO.UI.Animation;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace JALNERO.UI.Tactical
{
    public class MissionDetailsUI : MonoBehaviour
    {
        private BattleReportService _victoryService;
        /// <summary>
        /// Maps each objective to its row; Add throws on a second row for the same objective, so
        /// updateForChange checks ContainsKey first.
        /// </summary>
        Dictionary<IMissionObjective, MissionDetailsItemUI> objectiveIndicators = new Dictionary<IMissionObjective, MissionDetailsItemUI>();
        Mission mission;

        public TextPrinter missionTitle;
        public TextPrinter missionDescription;
        public MissionDetailsItemUI mdTemplate;
        public Notifications.NotificationManager notificationManager;
        public ObjectiveNotification objectiveNotification;

        /// <summary>
        /// Looks up the service on first read and reuses it afterwards.
        /// </summary>
        public BattleReportService victoryService
        {
            get
            {
                if (_victoryService == null)
                {
                    _victoryService = Service<BattleReportService>.GetInstance();
                }

                return _victoryService;
            }
        }

        /// <summary>
        /// Hides the template so only the clones made from it appear.
        /// </summary>
        void Awake()
        {
            mdTemplate.gameObject.SetActive(false);
        }

        /// <summary>
        /// Subscriptions are removed in OnDestroy so a destroyed panel stops receiving events.
        /// </summary>
        void Start()
        {
            Service<SupervisorService>.GetInstance().events.MissionConditionStateChange += stateChangeHandler;
            Service<SupervisorService>.GetInstance().events.MissionConditionProgressChange += progressChangeHandler;
        }

        void OnDestroy()
        {
            Service<SupervisorService>.GetInstance().events.MissionConditionStateChange -= stateChangeHandler;
            Service<SupervisorService>.GetInstance().events.MissionConditionProgressChange -= progressChangeHandler;
        }

        public void stateChangeHandler(object sender, MissionConditionArgs args)
        {
            Debug.Log("State change: " + args.missionCondition.getProgressText());
            updateForChange(args, false);
        }
        
        public void progressChangeHandler(object sender, MissionConditionArgs args)
        {
            Debug.Log("Progress change: " + args.missionCondition.getProgressText());
            updateForChange(args, true);
        }

        /// <summary>
        /// Relies on init having set a mission, since it walks mission.objectives. Several
        /// objectives can share the event's condition, and each is handled. State changes refresh
        /// without animation, while progress changes pass true so the row pops. A notification
        /// fires only on a state change whose condition is active and Complete, so progress ticks
        /// never notify.
        /// </summary>
        public void updateForChange(MissionConditionArgs args, bool isProgressStep)
        {
            foreach(KeyValuePair<string, IMissionObjective> kvp in mission.objectives)
            {
                if(kvp.Value.getCondition() == args.missionCondition)
                {
                    if( objectiveIndicators.ContainsKey( kvp.Value ))
                    {
                        objectiveIndicators[kvp.Value].updateDetails(isProgressStep);
                    }
                    else
                    {
                        addMissionObjective(kvp.Value);
                    }

                    if (!isProgressStep && args.missionCondition.isActive() && args.missionCondition.getConditionCompletionState() == ConditionCompletionState.Complete)
                    {
                        objectiveNotification.addNotification(kvp.Value);
                    }
                }
            }
        }

        public void addMissionObjective(IMissionObjective objective)
        {
            GameObject t = UIController.createFromTemplate(mdTemplate.gameObject, true, true);
            MissionDetailsItemUI md = t.GetComponent<MissionDetailsItemUI>();
            objectiveIndicators.Add(objective, md);
            md.init(objective);
            md.updateDetails(false);
        }

        /// <summary>
        /// A null mission shows fixed placeholder text and adds no rows. Inactive objectives get
        /// their rows later, from the first condition event that matches them.
        /// </summary>
        public void init(Mission mission)
        {
            this.mission = mission;

            if (this.mission != null)
            {
                missionTitle.text = Localize.GetText(mission.missionData.getTranslationKey("displayName"), mission.missionData.displayName);
                missionDescription.text = Localize.GetText(mission.missionData.getTranslationKey("description"), mission.missionData.description);
                
                foreach (KeyValuePair<string, IMissionObjective> kvp in this.mission.objectives)
                {
                    if (kvp.Value.isActive())
                    {
                        addMissionObjective(kvp.Value);
                    }
                }
            }
            else
            {
                missionTitle.text = "No mission";
                missionDescription.text = "No mission is defined for this location";
            }
        }
    }
}
