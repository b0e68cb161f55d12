/*
 * Script command naming one objective for the must-not-fail list;
 * ObjectiveFactory.getDefaultFailObjective creates a command by this class name, as a string, to
 * guard the fleet.
 */
using JALNERO.Core.Attributes;
using JALNERO.Data.DFScript;
using UnityEngine;

namespace JALNERO.Core.DFScript.Missions.Commands
{
    [DustFleetEditorDoc("Adds the specified objective to the list of objectives that must not be failed." +
                        "This is useful for “Defend” objectives." +
                        "Failing any objective on this list will instantly fail the mission.")]
    public class AddToMustNotFailObjectives : JALNERO.Core.DFScript.Common.BaseCommand
    {
        [ExposeInEditor]
        [MapsToParameter(0)]
        [ValidationIsRequiredField]
        [EditorFieldName("Objective")]
        [DustFleetEditorDoc("The objective to add")]
        public DFScriptController.ObjectiveData missionObjective;
    }
}
