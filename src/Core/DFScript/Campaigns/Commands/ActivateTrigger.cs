/*
 * Script command data naming one trigger to activate. It holds no logic, so whatever runs it reads
 * campaignTrigger from parameter slot 0.
 */
using JALNERO.Core.Attributes;
using JALNERO.Core.DFScript.Common;
using JALNERO.Data.DFScript;

namespace JALNERO.Core.DFScript.Campaigns.Commands
{
  [DustFleetEditorDoc("Activates the specified trigger")]
  public class ActivateTrigger : BaseCommand
  {
    [DustFleetEditorDoc("The trigger to activate")]
    [ExposeInEditor]
    [MapsToParameter(0)]
    [ValidationIsRequiredField]
    [EditorFieldName("Trigger")]
    public DFScriptController.TriggerData campaignTrigger;
  }
}
