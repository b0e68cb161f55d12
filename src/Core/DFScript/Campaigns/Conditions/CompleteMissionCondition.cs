/*
 * Tracks a list of missions and completes when each has been reported Complete, or fails once any
 * is reported Failed. The constructor resolves the comma-separated mission parameter into
 * MissionData, and activate builds a per-mission state table. Post-mission report events update
 * that table and re-evaluate. The table can be saved as strings and restored, so progress survives
 * a save and load.
 */
using JALNERO.Core.Attributes;
using JALNERO.Core.DFScript.Campaigns;
using JALNERO.Core.DFScript.Campaigns.Conditions;
using JALNERO.Core.Events.Args;
using JALNERO.Core.Supervisor;
using JALNERO.UI.CampaignManager;
using JALNERO.Console;
using JALNERO.Data;
using static JALNERO.Data.DFScript.DFScriptController;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using CampaignConditionStateData = JALNERO.Data.GameState.StateData.CampaignStateData.CampaignConditionStateData;

namespace JALNERO.Core.DFScript.Campaigns.Conditions
{
    public class CompleteMissionCondition : BaseCampaignCondition, ICampaignCondition
    {
        [ExposeInEditor]
        [MapsToParameter(0)]
        [IsMissionField]
        [EditorFieldName("")]

        public List<MissionData> mission;

        /// <summary>
        /// Holds the last report received. evaluate does nothing until one has arrived, so a
        /// freshly activated or restored condition keeps its state until the next mission report.
        /// </summary>
        private BattleReport eventBattleReport;

        /// <summary>
        /// Maps a mission reference name to its last reported state. Only missions in this table
        /// are tracked.
        /// </summary>
        private Dictionary<string, ConditionCompletionState> completedMissions = new Dictionary<string, ConditionCompletionState>();

        public CompleteMissionCondition(Campaign campaign, ConditionData campaignConditionData) : base(campaign, campaignConditionData)
        {
            if (campaign != null)
            {

                string missionRefNames;
                string[] refNameList;

                missionRefNames = campaignConditionData.parameterData.getValue("mission");
                if (missionRefNames == null)
                {
                    missionRefNames = "";
                }
                // A null parameter becomes an empty string, and Split still yields one element, so
                // the list always gets at least one lookup.
                refNameList = missionRefNames.Split(',');

                mission = new List<MissionData>();

                for (int i = 0; i < refNameList.Length; i++)
                {
                    mission.Add(campaign.campaignPackage.findMission(refNameList[i]));
                }
            }            
        }

        public override void missionStateEventHandler(object sender, PostMissionArgs args)
        {
            Boolean missionTracked = false;

            eventBattleReport = args.battleReport;

            // A report for a mission outside the table, or with no mission, still replaces the
            // stored report but does not trigger an evaluation.
            if (eventBattleReport.mission != null && completedMissions.ContainsKey(eventBattleReport.mission.missionData.refName))
            {
                completedMissions[eventBattleReport.mission.missionData.refName] = eventBattleReport.mission.missionState;
                missionTracked = true;
            }

            if (missionTracked)
            {
                this.evaluate();
            }
        }
        public override void evaluate()
        {
            Debug.Log("Evaluating complete mission objective");

            if (eventBattleReport != null)
            {
                Debug.Log("Battle report found...");

                // Example: tracking A and B with A Complete and B Incomplete gives 1 of 2 complete
                // and no failure, so the state stays Incomplete. Once B is Complete it becomes
                // Complete.
                if (completedMissions.Values.Count(x => x == ConditionCompletionState.Complete) == completedMissions.Count)
                {
                    setConditionCompletionState(ConditionCompletionState.Complete);

                    Debug.Log(("COMPLETE: " + eventBattleReport.mission.missionData.displayName));
                }
                else if (completedMissions.Values.Count(x => x == ConditionCompletionState.Failed) > 0)
                {
                    setConditionCompletionState(ConditionCompletionState.Failed);
                }
                else
                {
                    setConditionCompletionState(ConditionCompletionState.Incomplete);
                }
            }
        }

        public override void activate(bool withoutEvents = false)
        {
            Debug.Log("Activate complete mission condition...");
            onActivate(withoutEvents);
            Service<SupervisorService>.GetInstance().events.PostMissionReportAvailable += missionStateEventHandler;

            // Every activation starts from a fresh table with all missions Incomplete. A reference
            // name listed twice makes Dictionary.Add throw.
            completedMissions.Clear();
            for(int i = 0; i < mission.Count; i++)
            {
                completedMissions.Add(mission[i].refName, ConditionCompletionState.Incomplete);
            }
        }

        public override void deactivate(bool withoutEvents = false)
        {
            onDeactivate(withoutEvents);
            Service<SupervisorService>.GetInstance().events.PostMissionReportAvailable -= missionStateEventHandler;
        }

        public override CampaignConditionStateData getConditionState()
        {
            CampaignConditionStateData conditionStateData = new CampaignConditionStateData();
            conditionStateData.stateDataStr = new List<string>();

            foreach(KeyValuePair<string, ConditionCompletionState> entry in completedMissions)
            {
                // Each entry is saved as "refName,State", for example "A,Complete".
                conditionStateData.stateDataStr.Add(entry.Key + "," + entry.Value.ToString());
            }

            return conditionStateData;
        }

        public override void setConditionState(CampaignConditionStateData conditionState)
        {
            // Missions missing from the saved data default to Incomplete, and saved entries then
            // overwrite them. The indexer also adds saved names that are no longer in the mission
            // list.
            completedMissions.Clear();
            for (int i = 0; i < mission.Count; i++)
            {
                completedMissions.Add(mission[i].refName, ConditionCompletionState.Incomplete);
            }

            
            for (int i = 0; i < conditionState.stateDataStr.Count; i++)
            {
                string[] keyVal = conditionState.stateDataStr[i].Split(',');
                ConditionCompletionState state;
                // Parsing ignores case. An unreadable state leaves that mission Incomplete and
                // logs an error.
                if (Enum.TryParse(keyVal[1], true, out state))
                {
                    completedMissions[keyVal[0]] = state;
                }
                else
                {
                    Service<ConsoleController>.GetInstance().logError("CompleteMissionCondition: Unable to restore completion state for mission: " + conditionState.stateDataStr[i] + ". Campaign may now be soft-locked if that mission was supposed to be already completed."); // error
                }
            }
        }
    }
}
