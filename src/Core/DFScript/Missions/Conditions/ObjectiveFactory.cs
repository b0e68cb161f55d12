/*
 * Turns objective definitions from mission script data into runtime objectives.
 * getMissionObjective dispatches on the definition's conditionType string, builds the matching
 * condition from the mission and that same definition, and wraps it in a MissionObjective that
 * receives both as well. getDefaultFailObjective builds a definition in code instead of reading
 * one, links it by refName to an AddToMustNotFailObjectives command registered on the mission, and
 * returns the resulting objective. The class holds no fields, so calls on any instance are
 * independent of each other.
 */
using System;

using UnityEngine;

using JALNERO.Core.DFScript.Missions.Objective;
using JALNERO.Data;
using JALNERO.Data.DFScript;

namespace JALNERO.Core.DFScript.Missions.Conditions
{
    /// <summary>
    /// Stateless; TriggerFactory repeats the same 22 case labels for triggers, so a new condition
    /// type needs a case in both.
    /// </summary>
    public class ObjectiveFactory
    {
        /// <summary>
        /// Every call returns a new objective with its own new condition, so two calls with the
        /// same definition never share condition state. For an unrecognised type it logs an error
        /// and returns null, so callers must check the result.
        /// </summary>
        public IMissionObjective getMissionObjective(Mission mission, DFScriptController.ObjectiveData missionObjectiveData)
        {
            // Matching is exact and case-sensitive, as C# string switches are, so "manual" falls
            // to default. A null conditionType also reaches default, while a null
            // missionObjectiveData throws here on member access.
            switch (missionObjectiveData.conditionType)
            {
                // Each case passes the same mission and definition objects to both the condition
                // and the wrapper, so both read the same parameter data.
                case "ApproachTargets":
                    return new Objective.MissionObjective(new ApproachTargetsCondition(mission, missionObjectiveData),
                                                          mission,
                                                          missionObjectiveData);
                case "CaptureTargets":
                    return new Objective.MissionObjective(new CaptureTargetsCondition(mission, missionObjectiveData),
                                                          mission,
                                                          missionObjectiveData);
                case "DefendTargets":
                    return new Objective.MissionObjective(new DefendTargetsCondition(mission, missionObjectiveData),
                                                          mission,
                                                          missionObjectiveData);
                // For example, "DestroyAllFaction" yields
                // MissionObjective(DestroyAllFactionCondition(mission, data), mission, data);
                // every other case follows this pattern.
                case "DestroyAllFaction":
                    return new Objective.MissionObjective(new DestroyAllFactionCondition(mission, missionObjectiveData),
                                                          mission,
                                                          missionObjectiveData);
                case "DestroyTargets":
                    return new Objective.MissionObjective(new DestroyTargetsCondition(mission, missionObjectiveData),
                                                          mission,
                                                          missionObjectiveData);
                case "DestroyAllTurrets":
                    return new Objective.MissionObjective(new DestroyAllTurretsCondition(mission, missionObjectiveData),
                                                          mission,
                                                          missionObjectiveData);

                case "DockWithItemGroup":
                    return new Objective.MissionObjective(new DockWithItemGroupCondition(mission, missionObjectiveData),
                                                          mission,
                                                          missionObjectiveData);
                // getDefaultFailObjective constructs this same condition class directly.
                case "HaveAtLeastOneShip":
                    return new Objective.MissionObjective(new HaveAtLeastOneShipCondition(mission, missionObjectiveData),
                                                          mission,
                                                          missionObjectiveData);
                case "SelectItemGroup":
                    return new Objective.MissionObjective(new SelectItemGroupCondition(mission, missionObjectiveData),
                                                          mission,
                                                          missionObjectiveData);
                case "ItemGroupOrder":
                    return new Objective.MissionObjective(new ItemGroupOrderCondition(mission, missionObjectiveData),
                                                          mission,
                                                          missionObjectiveData);
                case "ItemGroupDockingFighters":
                    return new Objective.MissionObjective(new ItemGroupDockingFightersCondition(mission, missionObjectiveData),
                                                          mission,
                                                          missionObjectiveData);
                case "ItemGroupLaunchingFighters":
                    return new Objective.MissionObjective(new ItemGroupLaunchingFightersCondition(mission, missionObjectiveData),
                                                          mission,
                                                          missionObjectiveData);
                case "FightersAttackingItemGroupTurrets":
                    return new Objective.MissionObjective(new FightersAttackingItemGroupTurretsCondition(mission, missionObjectiveData),
                                                          mission,
                                                          missionObjectiveData);
                case "CapturingItemGroup":
                    return new Objective.MissionObjective(new CapturingItemGroupCondition(mission, missionObjectiveData),
                                                          mission,
                                                          missionObjectiveData);
                case "ObjectiveComplete":
                    return new Objective.MissionObjective(new ObjectiveCompleteCondition(mission, missionObjectiveData),
                                                          mission,
                                                          missionObjectiveData);
                case "ConditionResolved":
                    return new Objective.MissionObjective(new ConditionResolvedCondition(mission, missionObjectiveData),
                                                          mission,
                                                          missionObjectiveData);
                case "Manual":
                    return new Objective.MissionObjective(new ManualCondition(mission, missionObjectiveData),
                                                          mission,
                                                          missionObjectiveData);
                case "EvacTargets":
                    return new Objective.MissionObjective(new EvacTargetsCondition(mission, missionObjectiveData),
                                                          mission,
                                                          missionObjectiveData);
                case "TutorialElementClicked":
                    return new Objective.MissionObjective(new TutorialElementClickedCondition(mission, missionObjectiveData),
                                                          mission,
                                                          missionObjectiveData);
                case "MessageButtonClicked":
                    return new Objective.MissionObjective(new MessageButtonClickedCondition(mission, missionObjectiveData),
                                                          mission,
                                                          missionObjectiveData);
                case "MineAmount":
                    return new Objective.MissionObjective(new MineAmountCondition(mission, missionObjectiveData),
                                                          mission,
                                                          missionObjectiveData);
                case "CameraAction":
                    return new Objective.MissionObjective(new CameraActionCondition(mission, missionObjectiveData),
                                                          mission,
                                                          missionObjectiveData);
                // Reached by any string outside the 22 labels; the error names the bad value, and
                // null is returned rather than an exception thrown.
                default:
                    Debug.LogError("Unknown mission objective type: " + missionObjectiveData.conditionType);
                    return null;
            }
        }

        /// <summary>
        /// Builds a fleet-survival objective with no script data: the definition, its command and
        /// the wiring between them are all made here. Each call creates a fresh GUID refName, so
        /// repeated calls give distinct objectives instead of clashing on a name.
        /// </summary>
        public Objective.MissionObjective getDefaultFailObjective(Mission mission)
        {
            DFScriptController.ObjectiveData objectiveData = new DFScriptController.ObjectiveData();
            // Must match a case label above, although the condition is built directly below rather
            // than through getMissionObjective.
            objectiveData.conditionType = "HaveAtLeastOneShip";
            // Set active at start; the onActivate link below is how this objective joins the
            // must-not-fail list.
            objectiveData.activeAtStart = true;
            objectiveData.displayName = "Keep your fleet alive";
            // Parameters are stored as strings; faction "0" matches the id the message source
            // format uses for player ships.
            objectiveData.parameterData.setValue("faction", "0");
            // This GUID is the key that the command's missionObjective parameter points back to.
            objectiveData.refName = Guid.NewGuid().ToString();

            DFScriptController.CommandData commandData = new DFScriptController.CommandData();
            // The command is named by string, so this must keep matching the
            // AddToMustNotFailObjectives class name.
            commandData.command = "AddToMustNotFailObjectives";
            // The key must match that command's field name, missionObjective, and the value is
            // this objective's refName.
            commandData.parameterData.setValue("missionObjective", objectiveData.refName);
            // Registered with the mission, where nodeDispatcher looks the output's target up.
            mission.missionCommands.Add(commandData.refName, commandData);
            // When the objective activates, this output fires the command's execute input;
            // targetRefName must equal the key just added to missionCommands.
            objectiveData.onActivate.Add(new DFScriptController.Output()
                                         {
                                             targetRefName = commandData.refName
                                           , targetInputName = "execute"
                                         });
            // Built directly with its condition rather than through getMissionObjective, and
            // returned as the concrete MissionObjective type.
            return new Objective.MissionObjective(new HaveAtLeastOneShipCondition(mission, objectiveData), mission, objectiveData);
        }
    }
}
