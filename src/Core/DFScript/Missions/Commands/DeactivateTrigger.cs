/*
 * Counterpart of ActivateTrigger, declaring the same single required trigger field under the
 * deactivate command name.
 */
using JALNERO.Core.Attributes;
using JALNERO.Data.DFScript;
using UnityEngine;

namespace JALNERO.Core.DFScript.Missions.Commands
{
    [DustFleetEditorDoc("Deactivates the specified trigger")]
    public class DeactivateTrigger : JALNERO.Core.DFScript.Common.BaseCommand
    {
        [ExposeInEditor]
        [MapsToParameter(0)]
        [ValidationIsRequiredField]
        [EditorFieldName("Trigger")]
        [DustFleetEditorDoc("The trigger to deactivate")]
        public DFScriptController.TriggerData missionTrigger;
    }
}
