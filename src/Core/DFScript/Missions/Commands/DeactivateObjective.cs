/*
 * Counterpart of ActivateObjective, with the same single required objective field under the
 * deactivate command name.
 */
using JALNERO.Core.Attributes;
using JALNERO.Data.DFScript;
using UnityEngine;

namespace JALNERO.Core.DFScript.Missions.Commands
{
    [DustFleetEditorDoc("Deactivates the specified objective")]
    public class DeactivateObjective : JALNERO.Core.DFScript.Common.BaseCommand
    {
        [ExposeInEditor]
        [MapsToParameter(0)]
        [ValidationIsRequiredField]
        [EditorFieldName("Objective")]
        [DustFleetEditorDoc("The objective to deactivate")]
        public DFScriptController.ObjectiveData missionObjective;
    }
}
