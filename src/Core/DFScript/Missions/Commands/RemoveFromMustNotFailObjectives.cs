using JALNERO.Core.Attributes;
using JALNERO.Core.DFScript.Common;
using JALNERO.Data.DFScript;

namespace JALNERO.Core.DFScript.Missions.Commands
{
    /// <summary>
    /// Use to remove an objective from the list of objectives that must not fail.
    /// </summary>
    [DustFleetEditorDoc("Removes the named objective from the list of objectives that must not be failed.")]
    public class RemoveFromMustNotFailObjectives : BaseCommand
    {
        /// <summary>
        /// The only parameter. It is required, because removing from the must-not-fail list needs a
        /// named objective to act on.
        /// </summary>
        [ExposeInEditor]
        [DustFleetEditorDoc("The objective to remove")]
        [MapsToParameter(0)]
        [ValidationIsRequiredField]
        [EditorFieldName("Objective")]
        public DFScriptController.ObjectiveData missionObjective;
    }
}
