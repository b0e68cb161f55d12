/*
 * Turns trigger definitions from mission script data into runtime triggers. getMissionTrigger
 * switches on the definition's conditionType, builds the matching condition from the mission and
 * definition, and wraps it in a MissionTrigger given the same two objects. It accepts the same 22
 * type names as ObjectiveFactory and reuses the same condition classes, which take either
 * ConditionData or ObjectiveData.
 */
using UnityEngine;

using JALNERO.Core.DFScript.Missions.Triggers;
using JALNERO.Data;
using JALNERO.Data.DFScript;

namespace JALNERO.Core.DFScript.Missions.Conditions
{
    /// <summary>
    /// Stateless, so one instance can serve any number of missions.
    /// </summary>
    public class TriggerFactory
    {
        /// <summary>
        /// Every call creates a fresh condition and trigger; for an unknown type it logs an error
        /// and returns null, which callers must check.
        /// </summary>
        public IMissionTrigger getMissionTrigger(Mission mission, DFScriptController.ConditionData conditionData)
        {
            // Exact, case-sensitive string match; a null conditionType goes to default, and a null
            // conditionData throws on this member access.
            switch (conditionData.conditionType)
            {
                // Argument order matches ObjectiveFactory: the condition first, then the mission
                // and the definition, which are the same objects the condition received.
                case "ApproachTargets":
                    return new Triggers.MissionTrigger(new ApproachTargetsCondition(mission, conditionData), mission, conditionData);
                case "CaptureTargets":
                    return new Triggers.MissionTrigger(new CaptureTargetsCondition(mission, conditionData), mission, conditionData);
                case "DefendTargets":
                    return new Triggers.MissionTrigger(new DefendTargetsCondition(mission, conditionData), mission, conditionData);
                case "DestroyAllFaction":
                    return new Triggers.MissionTrigger(new DestroyAllFactionCondition(mission, conditionData), mission, conditionData);
                case "DestroyTargets":
                    return new Triggers.MissionTrigger(new DestroyTargetsCondition(mission, conditionData), mission, conditionData);
                case "DestroyAllTurrets":
                    return new Triggers.MissionTrigger(new DestroyAllTurretsCondition(mission, conditionData), mission, conditionData);
                case "DockWithItemGroup":
                    return new Triggers.MissionTrigger(new DockWithItemGroupCondition(mission, conditionData), mission, conditionData);
                case "HaveAtLeastOneShip":
                    return new Triggers.MissionTrigger(new HaveAtLeastOneShipCondition(mission, conditionData), mission, conditionData);
                case "SelectItemGroup":
                    return new Triggers.MissionTrigger(new SelectItemGroupCondition(mission, conditionData), mission, conditionData);
                case "ItemGroupOrder":
                    return new Triggers.MissionTrigger(new ItemGroupOrderCondition(mission, conditionData), mission, conditionData);
                case "ItemGroupDockingFighters":
                    return new Triggers.MissionTrigger(new ItemGroupDockingFightersCondition(mission, conditionData), mission, conditionData);
                case "ItemGroupLaunchingFighters":
                    return new Triggers.MissionTrigger(new ItemGroupLaunchingFightersCondition(mission, conditionData), mission, conditionData);
                case "FightersAttackingItemGroupTurrets":
                    return new Triggers.MissionTrigger(new FightersAttackingItemGroupTurretsCondition(mission, conditionData), mission, conditionData);
                case "CapturingItemGroup":
                    return new Triggers.MissionTrigger(new CapturingItemGroupCondition(mission, conditionData), mission, conditionData);
                case "ObjectiveComplete":
                    return new Triggers.MissionTrigger(new ObjectiveCompleteCondition(mission, conditionData), mission, conditionData);
                case "ConditionResolved":
                    return new Triggers.MissionTrigger(new ConditionResolvedCondition(mission, conditionData), mission, conditionData);
                case "Manual":
                    return new Triggers.MissionTrigger(new ManualCondition(mission, conditionData), mission, conditionData);
                case "EvacTargets":
                    return new Triggers.MissionTrigger(new EvacTargetsCondition(mission, conditionData), mission, conditionData);
                case "TutorialElementClicked":
                    return new Triggers.MissionTrigger(new TutorialElementClickedCondition(mission, conditionData), mission, conditionData);
                case "MessageButtonClicked":
                    return new Triggers.MissionTrigger(new MessageButtonClickedCondition(mission, conditionData), mission, conditionData);
                case "MineAmount":
                    return new Triggers.MissionTrigger(new MineAmountCondition(mission, conditionData), mission, conditionData);
                case "CameraAction":
                    return new Triggers.MissionTrigger(new CameraActionCondition(mission, conditionData), mission, conditionData);
                // Catches any type outside the 22 labels, including a known name written with
                // different letter case.
                default:
                    Debug.LogError("Unknown mission trigger type: " + conditionData.conditionType);
                    return null;
            }
        }
    }
}
