/*
 * Script command data adjusting three AI chance values for one faction. Each float, in slots 1, 3
 * and 5, is followed in the next slot by a bool that decides whether the float is added to the
 * current value or replaces it. The class itself holds no logic.
 */
using JALNERO.Core.Attributes;
using JALNERO.Core.DFScript.Common;
using JALNERO.Core.DFScript.Common.ProxyTypes;
using JALNERO.Data;

namespace JALNERO.Core.DFScript.Campaigns.Commands
{
  [DustFleetEditorDoc("Add resources to faction")]
  public class ChangeFactionAIValue : BaseCommand
  {
    [DustFleetEditorDoc("The faction that will be changed")]
    [ExposeInEditor]
    [MapsToParameter(0)]
    [ValidationIsRequiredField]
    [EditorFieldName("Faction")]
    public Faction faction;

    /// <summary>
    /// For example, with Relative on, 0.2 raises a current 0.5 to 0.7. With Relative off, 0.5 is
    /// replaced by 0.2.
    /// </summary>
    [DustFleetEditorDoc("A value between 0 and 1, or -1 and 1 for relative changes.")]
    [ExposeInEditor]
    [MapsToParameter(1)]
    [ValidationIsRequiredField]
    [EditorFieldName("AI movement chance")]
    public float aiMovementChance;

    /// <summary>
    /// This defaults to true, so a new command adds to the existing value unless it is unchecked.
    /// </summary>
    [DustFleetEditorDoc("If checked, movement chance value will be added to existing, instead of replacing.")]
    [ExposeInEditor]
    [MapsToParameter(2)]
    [ValidationIsRequiredField]
    [EditorFieldName("Relative")]
    public bool aiMovementChanceRelative = true;

    [DustFleetEditorDoc("A value between 0 and 1, or -1 and 1 for relative changes.") ]
    [ExposeInEditor]
    [MapsToParameter(3)]
    [ValidationIsRequiredField]
    [EditorFieldName("AI station build chance")]
    public float aiStationBuildChance;

    /// <summary>
    /// This also defaults to true, giving additive station chance changes by default.
    /// </summary>
    [DustFleetEditorDoc("If checked, station build chance value will be added to existing, instead of replacing.")]
    [ExposeInEditor]
    [MapsToParameter(4)]
    [ValidationIsRequiredField ]
    [EditorFieldName("Relative")]
    public bool aiStationBuildChanceRelative = true;

    [DustFleetEditorDoc("A value between 0 and 1, or -1 and 1 for relative changes.") ]
    [ExposeInEditor]
    [MapsToParameter(5)]
    [ValidationIsRequiredField]
    [EditorFieldName("AI ship build chance")]
    public float aiShipBuildChance;

    /// <summary>
    /// This defaults to true like the other two flags, so all three changes start out relative.
    /// </summary>
    [DustFleetEditorDoc("If checked, ship build chance value will be added to existing, instead of replacing.")]
    [ExposeInEditor]
    [MapsToParameter(6)]
    [ValidationIsRequiredField]
    [EditorFieldName("Relative")]
    public bool aiShipBuildChanceRelative = true;
  }
}
