/*
 * Script command data naming one objective to put on the mission's must-not-fail list. It carries
 * only that reference, in parameter slot 0, and has no logic.
 */
using JALNERO.Core.Attributes;
using JALNERO.Core.DFScript.Common;
using JALNERO.Data.DFScript;

namespace JALNERO.Core.DFScript.Campaigns.Commands
{
  [DustFleetEditorDoc("Adds the specified objective to the list of objectives that must not be failed. This is useful for “Defend” objectives. Failing any objective on this list will instantly fail the mission.")]
  public class AddToMustNotFailObjectives : BaseCommand
  {
    [DustFleetEditorDoc("The objective to add")]
    [ExposeInEditor]
    [MapsToParameter(0)]
    [ValidationIsRequiredField]
    [EditorFieldName("Objective")]
    public DFScriptController.ObjectiveData campaignObjective;
  }
}
