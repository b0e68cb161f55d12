/*
 * Script command data pairing one star system with an accessibility flag, in slots 0 and 1. A
 * field named delay is hidden from the editor.
 */
using JALNERO.Core.Attributes;
using JALNERO.Core.DFScript.Common;
using JALNERO.Core.DFScript.Common.ProxyTypes;
using JALNERO.Data;

namespace JALNERO.Core.DFScript.Campaigns.Commands
{
  [DustFleetEditorDoc("Set all ships at a location to specified faction")]
  [HideEditorFields("delay")]
  public class SetLocationAccessible : BaseCommand
  {
    [DustFleetEditorDoc("The hub to select.")]
    [ExposeInEditor]
    [MapsToParameter(0)]
    [ValidationIsRequiredField]
    [EditorFieldName("Hub")]
    public StarSystemAny location;

    /// <summary>
    /// This has no required marker. A bool left unchecked is false, which requests that the
    /// location not be travellable.
    /// </summary>
    [DustFleetEditorDoc("Sets whether this location can be travelled to")]
    [ExposeInEditor]
    [MapsToParameter(1)]
    [EditorFieldName("Accessible")]
    public bool accessible;
  }
}
