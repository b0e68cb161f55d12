/*
 * Campaign script command naming a mission and the star system to spawn it at. Both fields are
 * required, fill parameter slots 0 and 1, and are tagged as mission and location fields for the
 * editor.
 */
using JALNERO.Core.Attributes;
using JALNERO.Core.DFScript.Common;
using JALNERO.Core.Supervisor;
using JALNERO.Data;
using UnityEngine;
using JALNERO.Sys;
using UnityEngine.SceneManagement;
using JALNERO.Core.DFScript.Common.ProxyTypes;
using JALNERO.Data.DFScript;
using JALNERO.Core.DFScript.Campaigns.Triggers;


namespace JALNERO.Core.DFScript.Campaigns.Commands
{
    /// <summary>
    /// There is no HideEditorFields attribute here, so the inherited delay field stays editable,
    /// unlike in the tutorial commands.
    /// </summary>
    [DustFleetEditorDoc("Spawns the specified mission")]
    public class SpawnMission : BaseCommand
    {
        [ExposeInEditor]
        [DustFleetEditorDoc("The mission to spawn")]
        [MapsToParameter(0)]
        [ValidationIsRequiredField]
        [EditorFieldName("Mission")]
        [IsMissionField]
        public MissionData mission;

        [ExposeInEditor]
        [DustFleetEditorDoc("Where to spawn it")]
        [MapsToParameter(1)]
        [ValidationIsRequiredField]
        [EditorFieldName("Location")]
        [IsLocationField]
        public StarSystemAny starSystem;
    }
}
