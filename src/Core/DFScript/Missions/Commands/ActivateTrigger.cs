/*
 * Script command carrying one required trigger reference from parameter slot 0, with no behaviour
 * of its own.
 */
using JALNERO.Core.Attributes;
using JALNERO.Data.DFScript;
using UnityEngine;

namespace JALNERO.Core.DFScript.Missions.Commands
{
    [DustFleetEditorDoc("Activates the specified trigger")]
    public class ActivateTrigger : JALNERO.Core.DFScript.Common.BaseCommand
    {
        [ExposeInEditor]
        [MapsToParameter(0)]
        [ValidationIsRequiredField]
        [EditorFieldName("Trigger")]
        [DustFleetEditorDoc("The trigger to activate")]
        public DFScriptController.TriggerData missionTrigger;
    }
}
