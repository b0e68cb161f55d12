/*
 * Script command data for placing a batch of ships: owner, target star system and contents fill
 * parameter slots 0, 1 and 2. The class holds no logic of its own.
 */
using JALNERO.Core.Attributes;
using JALNERO.Core.DFScript.Common;
using JALNERO.Core.DFScript.Common.ProxyTypes;
using JALNERO.Data;

namespace JALNERO.Core.DFScript.Campaigns.Commands
{
  [DustFleetEditorDoc("Add ships to a location. Any that are already present will remain.")]
  public class AddShips : BaseCommand
  {
    [DustFleetEditorDoc("The faction of the new ships")]
    [ExposeInEditor]
    [MapsToParameter(0)]
    [ValidationIsRequiredField]
    [EditorFieldName("Faction")]
    public Faction faction;

    [DustFleetEditorDoc("Where to put them.")]
    [ExposeInEditor]
    [MapsToParameter(1)]
    [ValidationIsRequiredField]
    [EditorFieldName("Location")]
    public StarSystemAny location;

    /// <summary>
    /// This supplies what is placed, while the faction field decides who owns it. All three fields
    /// are marked required.
    /// </summary>
    [DustFleetEditorDoc("The item group to be added.")]
    [ExposeInEditor]
    [MapsToParameter(2)]
    [ValidationIsRequiredField]
    [EditorFieldName("Item group")]
    public ItemGroupData itemGroup;
  }
}
