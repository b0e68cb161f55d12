/*
 * Script command data pairing a faction with a signed protomatter amount. It holds no logic of its
 * own, and the two fields fill parameter slots 0 and 1 in that order.
 */
using JALNERO.Core.Attributes;
using JALNERO.Core.DFScript.Common;
using JALNERO.Data;

namespace JALNERO.Core.DFScript.Campaigns.Commands
{
  [DustFleetEditorDoc("Add protomatter to faction")]
  public class AddFactionProtomatter : BaseCommand
  {
    [DustFleetEditorDoc("The faction that will receive the protomatter.")]
    [ExposeInEditor]
    [MapsToParameter(0)]
    [ValidationIsRequiredField]
    [EditorFieldName("Faction")]
    public Faction faction;

    /// <summary>
    /// This class does no range check, so the sign alone sets the direction of the change.
    /// </summary>
    [DustFleetEditorDoc("Amount of protomatter to add. Use a negative amount to subtract.")]
    [ExposeInEditor]
    [MapsToParameter(1)]
    [ValidationIsRequiredField]
    [EditorFieldName("Protomatter amount")]
    public int amount;
  }
}
