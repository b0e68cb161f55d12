/*
 * Script command data pairing a faction with one star system, in slots 0 and 1. A field named
 * delay is hidden from the editor.
 */
using JALNERO.Core.Attributes;
using JALNERO.Core.DFScript.Common;
using JALNERO.Core.DFScript.Common.ProxyTypes;
using JALNERO.Data;

namespace JALNERO.Core.DFScript.Campaigns.Commands
{
  [DustFleetEditorDoc("Set all ships at a location to specified faction")]
  [HideEditorFields("delay")]
  public class SetFaction : BaseCommand
  {
    [DustFleetEditorDoc("The faction to set the ships to")]
    [ExposeInEditor]
    [MapsToParameter(0)]
    [ValidationIsRequiredField]
    [EditorFieldName("Faction")]
    public Faction faction;

    /// <summary>
    /// The field is named location, while the editor shows it under the label Hub.
    /// </summary>
    [DustFleetEditorDoc("The hub to select.")]
    [ExposeInEditor]
    [MapsToParameter(1)]
    [ValidationIsRequiredField]
    [EditorFieldName("Hub")]
    public StarSystemAny location;
  }
}
