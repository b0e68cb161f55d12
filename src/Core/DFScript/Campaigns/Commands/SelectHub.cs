/*
 * Script command data naming one hub to select. The delay field is hidden, and the command is
 * marked as needing the campaign manager.
 */
using JALNERO.Core.Attributes;
using JALNERO.Core.DFScript.Common;
using JALNERO.Core.DFScript.Common.ProxyTypes;

namespace JALNERO.Core.DFScript.Campaigns.Commands
{
  [DustFleetEditorDoc("Select a hub on the starmap")]
  [CampaignCommandRequiresManager]
  [HideEditorFields("delay")]
  public class SelectHub : BaseCommand
  {
    [DustFleetEditorDoc("The hub to select.")]
    [ExposeInEditor]
    [MapsToParameter(0)]
    [ValidationIsRequiredField]
    [EditorFieldName("Hub")]
    public StarSystemAny hub;
  }
}
