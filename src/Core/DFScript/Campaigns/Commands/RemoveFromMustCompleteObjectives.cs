/*
 * Script command data naming one objective to take off the must-complete list. It carries only
 * that reference, in parameter slot 0.
 */
using JALNERO.Core.Attributes;
using JALNERO.Core.DFScript.Common;
using JALNERO.Data.DFScript;

namespace JALNERO.Core.DFScript.Campaigns.Commands
{
  [DustFleetEditorDoc("Removes the specified objective from the list of objectives that must be completed.")]
  public class RemoveFromMustCompleteObjectives : BaseCommand
  {
    [DustFleetEditorDoc("The objective to remove")]
    [ExposeInEditor]
    [MapsToParameter(0)]
    [ValidationIsRequiredField]
    [EditorFieldName("Objective")]
    public DFScriptController.ObjectiveData campaignObjective;
  }
}
