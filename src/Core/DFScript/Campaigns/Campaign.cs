/*
 * Builds a running campaign from its data and owns its objectives, triggers and commands. The
 * constructor fills three dictionaries keyed by refName (objectives, triggers, commands), filling
 * each condition's missing fields from the condition pool first, and then creates the command
 * scheduler. activateCampaign loads the package assets and subscribes checkCampaignState to
 * condition-change events; deactivateCampaign undoes both and also deactivates every active
 * objective and trigger, so the two calls belong in pairs. Either startCampaign (a new game) or
 * importStateData (a loaded save) switches conditions on. checkCampaignState derives the overall
 * outcome from the must-complete and must-not-fail subsets, and nodeDispatcher routes script
 * outputs to commands, objectives or triggers by refName.
 */
using JALNERO.Core.DFScript.Campaigns.Conditions;
using JALNERO.Core.Events.Args;
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Starmap;
using JALNERO.Core.Supervisor;
using JALNERO.Data;
using static JALNERO.Data.DFScript.DFScriptController;
using static JALNERO.Data.GameState.StateData;
using JALNERO.Core.DFScript.Missions;
using System.Collections.Generic;
using UnityEngine;
using JALNERO.Core.DFScript.Common;

namespace JALNERO.Core.DFScript.Campaigns
{
    public class Campaign :  IGameState<CampaignStateData>
    {
        /// <summary>
        /// Game state the campaign acts on: the scheduler reads its turn, and CommandParser reads
        /// its factions and star map.
        /// </summary>
        public State state;

        public CampaignData campaignData;
        public CampaignPackage campaignPackage;
        public CommandScheduler commandScheduler;

        /// <summary>
        /// Overall outcome. checkCampaignState re-evaluates only while this is Incomplete, so once
        /// it becomes Complete or Failed only a direct setCampaignState call changes it.
        /// </summary>
        public ConditionState campaignState = ConditionState.Incomplete;

        public VictoryConditionInfo.VictoryCondition victoryCondition;
        public Dictionary<string, ICampaignObjective> objectives;
        public Dictionary<string, ICampaignTrigger> triggers;
        /// <summary>
        /// Subsets of objectives that share the same objective instances, keyed by the same
        /// refNames. They change only through the add/remove methods or importStateData, and
        /// checkCampaignState reads them.
        /// </summary>
        public Dictionary<string, ICampaignObjective> mustCompleteObjectives;
        public Dictionary<string, ICampaignObjective> mustNotFailObjectives;

        /// <summary>
        /// Commands are kept as raw data keyed by refName, so nodeDispatcher can find one from an
        /// output's targetRefName and hand it to the scheduler.
        /// </summary>
        public Dictionary<string, CommandData> campaignCommands;
        /// <summary>
        /// Stays within 1..campaignData.maxThreat when changed through changeThreatLevel.
        /// </summary>
        public int threatLevel = 1;

        /// <summary>
        /// Assets already loaded from the package's asset bundle, keyed by asset name; a load that
        /// returned null is not stored.
        /// </summary>
        Dictionary<string, Object> loadedAssets = new Dictionary<string, Object>();

        public Campaign(CampaignData campaignData, State state)
        {
            this.state = state;
            campaignPackage = campaignData.getCampaignPackage();
            mustCompleteObjectives = new Dictionary<string, ICampaignObjective>();
            mustNotFailObjectives = new Dictionary<string, ICampaignObjective>();
            this.campaignData = campaignData;
            ObjectiveFactory objectiveFactory = new ObjectiveFactory();
            TriggerFactory triggerFactory = new TriggerFactory();

            objectives = new Dictionary<string, ICampaignObjective>();
            // Dictionary.Add throws on a repeated key, so refNames must be unique among
            // objectives, among triggers and among commands.
            for (int i = 0; i < campaignData.objectives.Count; i++)
            {
                // Missing fields are filled from the shared condition pool before the factory
                // builds the objective, so the factory sees the completed data.
                ConditionInfo.fillUnspecifiedFields(campaignData.objectives[i], campaignData.getConditionsPool());
                objectives.Add(campaignData.objectives[i].refName, objectiveFactory.getCampaignObjective(this, campaignData.objectives[i]));
            }

            triggers = new Dictionary<string, ICampaignTrigger>();
            for (int i = 0; i < campaignData.triggers.Count; i++)
            {
                ConditionInfo.fillUnspecifiedFields(campaignData.triggers[i], campaignData.getConditionsPool());
                triggers.Add(campaignData.triggers[i].refName, triggerFactory.getCampaignTrigger(this, campaignData.triggers[i]));
            }

            campaignCommands = new Dictionary<string, CommandData>();
            for (int i = 0; i < campaignData.commands.Count; i++)
            {
                campaignCommands.Add(campaignData.commands[i].refName, campaignData.commands[i]);
            }

            // The scheduler, and the CommandParser it creates, both keep a reference to this
            // campaign.
            commandScheduler = new CommandScheduler(this);
        }

        /// <summary>
        /// Returns default(T), which is null for these Unity object types, when the package has no
        /// asset bundle or the name is empty. A cached hit is cast to T, so asking for the same
        /// name with an incompatible type throws InvalidCastException. A name that failed to load
        /// is retried against the bundle on every call.
        /// </summary>
        public T loadAsset<T>(string assetName) where T : UnityEngine.Object
        {
            if(campaignData.getCampaignPackage().assetBundle != null && assetName != "")
            {
                if (loadedAssets.ContainsKey(assetName))
                {
                    return (T)loadedAssets[assetName];
                }
                else
                {
                    T loadedAsset = campaignData.getCampaignPackage().assetBundle.LoadAsset<T>(assetName);
                    if(loadedAsset != null)
                    {
                        loadedAssets.Add(assetName, loadedAsset);
                    }
                    return loadedAsset;
                }
            }
            return default(T);
        }

        /// <summary>
        /// True when any active objective whose condition is a CompleteMissionCondition points at a
        /// mission with the same refName. The mission parameter's name is resolved through the
        /// condition pool, its value is read from the condition's parameters, and the mission is
        /// looked up by that value in the package.
        /// </summary>
        public bool isCampaignObjectiveMission(Mission mission)
        {
            foreach (KeyValuePair<string, ICampaignObjective> entry in objectives)
            {
                if(entry.Value.getCondition() is CompleteMissionCondition && entry.Value.isActive())
                {
                    ConditionData conditionData = ((CompleteMissionCondition)entry.Value.getCondition()).campaignConditionData;

                    string missionParameter = ConditionInfo.getMissionParameter(conditionData, campaignData.getConditionsPool());

                    if(missionParameter != null)
                    {
                        MissionData md = campaignData.getCampaignPackage().findMission(conditionData.parameterData.getValue(missionParameter));
                        if (md != null && md.refName == mission.missionData.refName)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Affects only triggers that are tutorial conditions and currently active; each is
        /// deactivated with the argument true.
        /// </summary>
        public void cancelActiveTutorial()
        {
            foreach (KeyValuePair<string, ICampaignTrigger> entry in triggers)
            {
                if (entry.Value.isTutorialCondition() && entry.Value.isActive())
                {
                    entry.Value.deactivate(true);
                }
            }
        }

        public void activateCampaign()
        {
            campaignPackage.loadAssets();
            // Each call adds one subscription and deactivateCampaign removes one, so calling this
            // twice without a deactivate in between would run checkCampaignState twice per event.
            Service<SupervisorService>.GetInstance().events.CampaignConditionStateChange += checkCampaignState;
        }

        public void deactivateCampaign()
        {
            Service<SupervisorService>.GetInstance().events.CampaignConditionStateChange -= checkCampaignState;
            foreach (KeyValuePair<string, ICampaignObjective> entry in objectives)
            {
                if (entry.Value.isActive())
                {
                    entry.Value.deactivate();
                }
            }
            foreach (KeyValuePair<string, ICampaignTrigger> entry in triggers)
            {
                if (entry.Value.isActive())
                {
                    entry.Value.deactivate();
                }
            }
            campaignPackage.unloadAssets();
        }

        /// <summary>
        /// Activates with no argument. importStateData instead uses activate(true) when restoring a
        /// save, so a loaded campaign should not also be started.
        /// </summary>
        public void startCampaign()
        {
            foreach (KeyValuePair<string, ICampaignObjective> entry in objectives)
            {
                if (entry.Value.isActiveAtStart())
                {
                    entry.Value.activate();
                }
            }
            foreach (KeyValuePair<string, ICampaignTrigger> entry in triggers)
            {
                if (entry.Value.isActiveAtStart())
                {
                    entry.Value.activate();
                }
            }
        }

        /// <summary>
        /// Failure takes precedence. Any active must-not-fail objective in the Failed state fails
        /// the campaign. Otherwise a must-complete objective counts only while it is active or
        /// already Complete, so an inactive Incomplete or Failed one is ignored. Example: A is
        /// active and Complete, B is inactive and Incomplete, C is inactive and Complete. B is
        /// skipped, success is 2, and the campaign becomes Complete. An empty or fully ignored set
        /// leaves the state Incomplete.
        /// </summary>
        void checkCampaignState(object sender, CampaignConditionArgs e)
        {
            if(campaignState == ConditionState.Incomplete)
            {
                ConditionState newState = ConditionState.Incomplete;

                // Despite its name, this counts failed must-not-fail objectives.
                int mustNotFailCompleteCount = 0;

                foreach (KeyValuePair<string, ICampaignObjective> entry in mustNotFailObjectives)
                {
                    if(entry.Value.isActive() && entry.Value.getConditionCompletionState() == ConditionCompletionState.Failed)
                    {
                        mustNotFailCompleteCount++;
                    }
                }

                if(mustNotFailCompleteCount > 0)
                {
                    newState = ConditionState.Failed;
                }
                else
                {
                    int mustCompleteIncompleteCount = 0;
                    int mustCompleteSuccessCount = 0;
                    int mustCompleteFailCount = 0;
                    foreach (KeyValuePair<string, ICampaignObjective> entry in mustCompleteObjectives)
                    {
                        if (entry.Value.isActive() || entry.Value.getConditionCompletionState() == ConditionCompletionState.Complete)
                        {
                            if (entry.Value.getConditionCompletionState() == ConditionCompletionState.Failed)
                            {
                                mustCompleteFailCount++;
                            }
                            else if (entry.Value.getConditionCompletionState() == ConditionCompletionState.Complete)
                            {
                                mustCompleteSuccessCount++;
                            }
                            else if (entry.Value.getConditionCompletionState() == ConditionCompletionState.Incomplete)
                            {
                                mustCompleteIncompleteCount++;
                            }
                        }
                    }
                    if(mustCompleteFailCount > 0)
                    {
                        newState = ConditionState.Failed;
                    }
                    else if (mustCompleteIncompleteCount > 0)
                    {
                        newState = ConditionState.Incomplete;
                    }
                    else if (mustCompleteSuccessCount > 0 && mustCompleteIncompleteCount == 0 && mustCompleteFailCount == 0)
                    {
                        newState = ConditionState.Complete;
                    }
                }

                // setCampaignState fires an event only when the value actually changes, so calling
                // it again with the same result is harmless.
                setCampaignState(newState);
            }
        }

        /// <summary>
        /// Both the log and FireCampaignStateChange happen only on a real change; setting the
        /// current state again does nothing.
        /// </summary>
        public void setCampaignState(ConditionState newState)
        {
            if(newState != campaignState)
            {
                campaignState = newState;
                UnityEngine.Debug.Log("Campaign STATE: " + campaignState.ToString());
                Service<SupervisorService>.GetInstance().events.FireCampaignStateChange(this);
            }
        }

        /// <summary>
        /// objectives[objectiveRefName] throws KeyNotFoundException for a name that is not an
        /// objective. Re-evaluating at once means adding an objective that is already Failed can
        /// fail the campaign immediately. sender is passed as null.
        /// </summary>
        public void addToMustCompleteObjectives(string objectiveRefName)
        {
            if(mustCompleteObjectives.ContainsKey(objectiveRefName) == false)
            {
                mustCompleteObjectives.Add(objectiveRefName, objectives[objectiveRefName]);
                checkCampaignState(null, new CampaignConditionArgs
                {
                    campaignCondition = objectives[objectiveRefName]
                });
            }
        }

        /// <summary>
        /// Re-evaluates after removing, so removing the last incomplete must-complete objective can
        /// complete the campaign immediately.
        /// </summary>
        public void removeFromMustCompleteObjectives(string objectiveRefName)
        {
            if(mustCompleteObjectives.ContainsKey(objectiveRefName))
            {
                mustCompleteObjectives.Remove(objectiveRefName);
                checkCampaignState(null, new CampaignConditionArgs
                {
                    campaignCondition = objectives[objectiveRefName]
                });
            }
        }

        public void addToMustNotFailObjectives(string objectiveRefName)
        {
            if (mustNotFailObjectives.ContainsKey(objectiveRefName) == false)
            {
                mustNotFailObjectives.Add(objectiveRefName, objectives[objectiveRefName]);
                checkCampaignState(null, new CampaignConditionArgs
                {
                    campaignCondition = objectives[objectiveRefName]
                });
            }
        }

        /// <summary>
        /// Unlike the other three membership methods, this one does not re-evaluate; the new set
        /// takes effect on the next condition-change event.
        /// </summary>
        public void removeFromMustNotFailObjectives(string objectiveRefName)
        {
            if (mustNotFailObjectives.ContainsKey(objectiveRefName))
            {
                mustNotFailObjectives.Remove(objectiveRefName);
            }
        }

        /// <summary>
        /// Records names rather than objects: the active objectives and triggers, each condition's
        /// own state, both membership sets, and the threat level. campaignState is not written by
        /// this method.
        /// </summary>
        public CampaignStateData exportStateData()
        {
            CampaignStateData csd = new CampaignStateData();

            foreach (KeyValuePair<string, ICampaignObjective> entry in objectives)
            {
                if (entry.Value.isActive()) {
                    csd.activeObjectives.Add(entry.Key);
                }
                CampaignStateData.CampaignConditionStateData ccsd = entry.Value.getConditionState();
                if (ccsd != null)
                {
                    // The dictionary key is stamped onto each state object so that importStateData
                    // can route it back to the same objective or trigger.
                    ccsd.conditionRefName = entry.Key;
                    csd.campaignConditionStateData.Add(ccsd);
                }
            }
            foreach (KeyValuePair<string, ICampaignTrigger> entry in triggers)
            {
                if (entry.Value.isActive())
                {
                    csd.activeTriggers.Add(entry.Key);
                }
                CampaignStateData.CampaignConditionStateData ccsd = entry.Value.getConditionState();
                if (ccsd != null)
                {
                    ccsd.conditionRefName = entry.Key;
                    csd.campaignConditionStateData.Add(ccsd);
                }
            }
            foreach (KeyValuePair<string, ICampaignObjective> entry in mustCompleteObjectives)
            {
                csd.mustCompleteObjectives.Add(entry.Key);
            }
            foreach (KeyValuePair<string, ICampaignObjective> entry in mustNotFailObjectives)
            {
                csd.mustNotFailObjectives.Add(entry.Key);
            }
            csd.threatLevel = threatLevel;
            return csd;
        }

        /// <summary>
        /// Expects a freshly built campaign. Dictionary.Add throws if a membership name is already
        /// present, and an unknown refName in any list throws KeyNotFoundException. Conditions are
        /// activated first and their saved states applied last. Nothing here calls
        /// checkCampaignState.
        /// </summary>
        public void importStateData(CampaignStateData data)
        {
            for (int i = 0;i < data.activeObjectives.Count; i++)
            {
                objectives[data.activeObjectives[i]].activate(true);
            }
            for (int i = 0; i < data.activeTriggers.Count; i++)
            {
                triggers[data.activeTriggers[i]].activate(true);
                Debug.Log("Activating: " + data.activeTriggers[i] + ": " + triggers[data.activeTriggers[i]].getConditionCompletionState().ToString());
            }
            for (int i = 0; i < data.mustCompleteObjectives.Count; i++)
            {
                mustCompleteObjectives.Add(data.mustCompleteObjectives[i], objectives[data.mustCompleteObjectives[i]]);
            }
            for (int i = 0; i < data.mustNotFailObjectives.Count; i++)
            {
                mustNotFailObjectives.Add(data.mustNotFailObjectives[i], objectives[data.mustNotFailObjectives[i]]);
            }
            for (int i = 0; i < data.campaignConditionStateData.Count; i++)
            {
                // A saved state whose name matches neither dictionary is skipped; a name present
                // in both dictionaries is applied to both.
                if (objectives.ContainsKey(data.campaignConditionStateData[i].conditionRefName))
                {
                    objectives[data.campaignConditionStateData[i].conditionRefName].setConditionState(data.campaignConditionStateData[i]);
                }
                if (triggers.ContainsKey(data.campaignConditionStateData[i].conditionRefName))
                {
                    triggers[data.campaignConditionStateData[i].conditionRefName].setConditionState(data.campaignConditionStateData[i]);
                }
            }
            threatLevel = data.threatLevel;
        }

        /// <summary>
        /// Clamps after adding. Example with maxThreat 5 and a level of 2: adding 7 gives 9,
        /// clamped to 5; adding -4 gives -2, raised to 1.
        /// </summary>
        public void changeThreatLevel(int byAmount)
        {
            threatLevel += byAmount;
            if(threatLevel < 1)
            {
                threatLevel = 1;
            }
            else if (threatLevel > campaignData.maxThreat)
            {
                threatLevel = campaignData.maxThreat;
            }
        }

        /// <summary>
        /// Checks commands first, then objectives, then triggers, so a refName present in more than
        /// one dictionary reaches only the first match. Commands accept only the input "execute",
        /// while objectives and triggers accept "activate" and "deactivate". Other input names and
        /// unknown refNames are ignored.
        /// </summary>
        public void nodeDispatcher(Output output)
        {
            if (campaignCommands.ContainsKey(output.targetRefName))
            {
                if(output.targetInputName == "execute")
                {
                    Debug.Log("EXECUTE: " + campaignCommands[output.targetRefName].command);
                    // Commands go through the scheduler rather than the parser directly, so their
                    // delay and any manager-mode requirement still apply.
                    commandScheduler.run(campaignCommands[output.targetRefName]);
                }
            }
            else if (objectives.ContainsKey(output.targetRefName))
            {
                if (output.targetInputName == "activate")
                {
                    objectives[output.targetRefName].activate();
                }
                else if(output.targetInputName == "deactivate")
                {
                    objectives[output.targetRefName].deactivate();
                }
            }
            else if (triggers.ContainsKey(output.targetRefName))
            {
                if (output.targetInputName == "activate")
                {
                    triggers[output.targetRefName].activate();
                }
                else if (output.targetInputName == "deactivate")
                {
                    triggers[output.targetRefName].deactivate();
                }
            }
        }
    }
}
