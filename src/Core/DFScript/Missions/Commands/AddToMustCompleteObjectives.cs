/*
 * Script command whose single required parameter names an objective for the mission's
 * must-complete list; the class declares only data and editor metadata.
 */
using JALNERO.Core.Attributes;
using JALNERO.Data.DFScript;
using UnityEngine;

namespace JALNERO.Core.DFScript.Missions.Commands
{
    /// <summary>
    /// The doc text is built from concatenated literals, so the spacing between pieces comes only
    /// from spaces inside each literal.
    /// </summary>
    [DustFleetEditorDoc("Adds the specified objective to the list of objectives that must be completed in order to complete this mission. If " +
                        "the objective is failed, the whole mission fails. If the objective is completed, the mission is only completed" +
                        " if all the other objectives on the list are also completed. If the objective goes inactive, it’s not counted as" +
                        " being on the list" +
                        ", and does not count towards the current evaluation of the mission status.")]
    public class AddToMustCompleteObjectives : JALNERO.Core.DFScript.Common.BaseCommand
    {
        [ExposeInEditor]
        [MapsToParameter(0)]
        [ValidationIsRequiredField]
        [EditorFieldName("Objective")]
        [DustFleetEditorDoc("The objective to add")]
        public DFScriptController.ObjectiveData missionObjective;
    }
}
