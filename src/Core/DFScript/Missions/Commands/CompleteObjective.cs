/*
 * Script command naming one objective to mark completed; it holds only that required reference and
 * its editor metadata.
 */
using JALNERO.Core.Attributes;
using JALNERO.Data.DFScript;
using UnityEngine;

namespace JALNERO.Core.DFScript.Missions.Commands
{
    [DustFleetEditorDoc("Mark an objective as completed. This will trigger the onComplete event for that objective.")]
    public class CompleteObjective : JALNERO.Core.DFScript.Common.BaseCommand
    {
        [ExposeInEditor]
        [MapsToParameter(0)]
        [ValidationIsRequiredField]
        [EditorFieldName("Objective")]
        [DustFleetEditorDoc("The objective to complete")]
        public DFScriptController.ObjectiveData missionObjective;
    }
}
