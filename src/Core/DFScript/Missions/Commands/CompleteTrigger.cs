/*
 * Script command naming one trigger to mark completed, holding only that required reference for
 * editor and parameter mapping.
 */
using JALNERO.Core.Attributes;
using JALNERO.Data.DFScript;
using UnityEngine;

namespace JALNERO.Core.DFScript.Missions.Commands
{
    [DustFleetEditorDoc("Mark a trigger as completed. This will execute the onComplete event for that trigger.")]
    public class CompleteTrigger : JALNERO.Core.DFScript.Common.BaseCommand
    {
        [ExposeInEditor]
        [MapsToParameter(0)]
        [ValidationIsRequiredField]
        [EditorFieldName("Trigger")]
        [DustFleetEditorDoc("The trigger to complete")]
        public DFScriptController.TriggerData missionTrigger;
    }
}
