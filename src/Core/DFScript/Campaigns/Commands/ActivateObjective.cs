/*
 * Script command data naming one objective to activate. It holds no logic, so whatever runs it
 * reads campaignObjective from parameter slot 0.
 */
using JALNERO.Core.Attributes;
using JALNERO.Core.DFScript.Common;
using JALNERO.Data.DFScript;

namespace JALNERO.Core.DFScript.Campaigns.Commands
{
  [DustFleetEditorDoc("Activates the specified objective")]
  public class ActivateObjective : BaseCommand
  {
    [DustFleetEditorDoc("The objective to activate")]
    [ExposeInEditor]
    [MapsToParameter(0)]
    [ValidationIsRequiredField]
    [EditorFieldName("Objective")]
    public DFScriptController.ObjectiveData campaignObjective;
  }
}
