/*
 * Script command that names one mission timer, bound to parameter 0 and marked required; the class
 * declares no methods of its own.
 */
using JALNERO.Core.Attributes;
using JALNERO.Core.DFScript.Common;
using static JALNERO.Data.MissionData;
using UnityEngine;

namespace JALNERO.Core.DFScript.Missions.Commands
{
    using Attributes;

    /// <summary>
    /// Use to reset a timer.
    /// </summary>
    [DustFleetEditorDoc("Resets a time to it's starting value.")]
    public class ResetTimer : BaseCommand
    {
        /// <summary>
        /// MissionTimerData resolves through the using static import of MissionData, which brings
        /// that type's nested types into scope.
        /// </summary>
        [ExposeInEditor]
        [DustFleetEditorDoc("The timer to reset")]
        [MapsToParameter(0)]
        [ValidationIsRequiredField]
        [EditorFieldName("Timer")]
        public MissionTimerData missionTimer;
    }
}
