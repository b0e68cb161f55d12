/*
 * Counterpart of ActivateTimer, with an identical required MissionTimerData parameter that scripts
 * use to stop a timer.
 */
using JALNERO.Core.Attributes;
using JALNERO.Data.DFScript;
using static JALNERO.Data.MissionData;
using UnityEngine;

namespace JALNERO.Core.DFScript.Missions.Commands
{
    [DustFleetEditorDoc("Deactivates the specified timer. It will stop counting and disappear from the display.")]
    public class DeactivateTimer : JALNERO.Core.DFScript.Common.BaseCommand
    {
        [ExposeInEditor]
        [MapsToParameter(0)]
        [ValidationIsRequiredField]
        [EditorFieldName("Timer")]
        [DustFleetEditorDoc("The timer to deactivate")]
        public MissionTimerData missionTimer;
    }
}
