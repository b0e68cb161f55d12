using JALNERO.Core.Attributes;
using JALNERO.Core.DFScript.Common;
using JALNERO.Data.DFScript;

namespace JALNERO.Core.DFScript.Missions.Commands
{
    using Attributes;
    /// <summary>
    /// Use to remove an objective from the list of objectives that must be completed.
    /// </summary>
    [DustFleetEditorDoc("Removes the specified objective from the list of objectives that must be completed.")]
    public class RemoveFromMustCompleteObjectives : BaseCommand
    {
        /// <summary>
        /// Parameter 0 of the command. The required-field check stops the command being saved
        /// without an objective to take off the must-complete list.
        /// </summary>
        [ExposeInEditor]
        [DustFleetEditorDoc("The objective to remove")]
        [MapsToParameter(0)]
        [ValidationIsRequiredField]
        [EditorFieldName("Objective")]
        public DFScriptController.ObjectiveData missionObjective;
    }
}
