/*
 * Editor-exposed script command that carries one required objective reference and declares no
 * behaviour of its own.
 */
using JALNERO.Core.Attributes;
using JALNERO.Data.DFScript;
using UnityEngine;

namespace JALNERO.Core.DFScript.Missions.Commands
{
    [DustFleetEditorDoc("Activates the specified objective")]
    public class ActivateObjective : JALNERO.Core.DFScript.Common.BaseCommand
    {
        [ExposeInEditor]
        [MapsToParameter(0)]
        [ValidationIsRequiredField]
        [EditorFieldName("Objective")]
        [DustFleetEditorDoc("The objective to activate")]
        public DFScriptController.ObjectiveData missionObjective;
    }
}
