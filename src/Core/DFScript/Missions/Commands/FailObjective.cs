/*
 * Script command that marks one objective failed; if that objective is on the must-not-fail list,
 * the whole mission fails.
 */
using JALNERO.Core.Attributes;
using JALNERO.Data.DFScript;
using UnityEngine;

namespace JALNERO.Core.DFScript.Missions.Commands
{
    [DustFleetEditorDoc("Mark an objective as failed. This will trigger the onFail event for that objective.")]
    public class FailObjective : JALNERO.Core.DFScript.Common.BaseCommand
    {
        [ExposeInEditor]
        [MapsToParameter(0)]
        [ValidationIsRequiredField]
        [EditorFieldName("Objective")]
        [DustFleetEditorDoc("The objective to fail")]
        public DFScriptController.ObjectiveData missionObjective;
    }
}
