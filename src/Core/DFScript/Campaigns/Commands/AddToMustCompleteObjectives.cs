/*
 * Script command data naming one objective to put on the mission's must-complete list. The
 * completion and failure rules are applied elsewhere, and this class only carries the objective
 * reference in parameter slot 0.
 */
using JALNERO.Core.Attributes;
using JALNERO.Core.DFScript.Common;
using JALNERO.Data.DFScript;

namespace JALNERO.Core.DFScript.Campaigns.Commands
{
  [DustFleetEditorDoc("Adds the specified objective to the list of objectives that must be completed in order to complete this mission. If the objective is failed, the whole mission fails. If the objective is completed, the mission is only completed if all the other objectives on the list are also completed. If the objective goes inactive, it’s not counted as being on the list, and does not count towards the current evaluation of the mission status.")]
  public class AddToMustCompleteObjectives : BaseCommand
  {
    [DustFleetEditorDoc("The objective to add")]
    [ExposeInEditor]
    [MapsToParameter(0)]
    [ValidationIsRequiredField]
    [EditorFieldName("Objective")]
    public DFScriptController.ObjectiveData campaignObjective;
  }
}
