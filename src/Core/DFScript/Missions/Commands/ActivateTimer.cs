/*
 * Script command holding a single required timer reference; it has no logic and only describes its
 * one editor parameter.
 */
using JALNERO.Core.Attributes;
using JALNERO.Data.DFScript;
using static JALNERO.Data.MissionData;
using UnityEngine;

namespace JALNERO.Core.DFScript.Missions.Commands
{
    [DustFleetEditorDoc("Makes the specified timer active. This means it will begin counting down.")]
    public class ActivateTimer : JALNERO.Core.DFScript.Common.BaseCommand
    {
        [ExposeInEditor]
        [MapsToParameter(0)]
        [ValidationIsRequiredField]
        [EditorFieldName("Timer")]
        [DustFleetEditorDoc("The timer to activate")]
        public MissionTimerData missionTimer;
    }
}
