/*
 * Script command data for moving one faction's ships between two star systems. It holds faction,
 * source, destination and arrival status in slots 0 to 3 and has no logic of its own. Path checks
 * and ship placement happen wherever the command is run.
 */
using JALNERO.Core.Attributes;
using JALNERO.Core.DFScript.Common;
using JALNERO.Core.DFScript.Common.ProxyTypes;
using JALNERO.Data;

namespace JALNERO.Core.DFScript.Campaigns.Commands
{
  [DustFleetEditorDoc("Move ships of a chosen faction from one location to another. There must be a valid path between the locations (ie no missions or enemies in the way), or the ships will not be moved. Use sparingly and only in situations where you know the state of the starmap. Stations will never be moved.")]
  public class MoveShips : BaseCommand
  {
    /// <summary>
    /// This carries IsMissionField, which the faction fields of the other commands here lack.
    /// </summary>
    [DustFleetEditorDoc("Which faction you want to move the ships for")]
    [ExposeInEditor]
    [MapsToParameter(0)]
    [ValidationIsRequiredField]
    [EditorFieldName("Faction")]
    [IsMissionField]
    public Faction faction;

    /// <summary>
    /// Both location fields carry IsLocationField, and both are required.
    /// </summary>
    [DustFleetEditorDoc("Where the ships are")]
    [ExposeInEditor]
    [MapsToParameter(1)]
    [ValidationIsRequiredField]
    [EditorFieldName("Source location")]
    [IsLocationField]
    public StarSystemAny sourceStarSystem;

    [DustFleetEditorDoc("Where to move them to")]
    [ExposeInEditor]
    [MapsToParameter(2)]
    [ValidationIsRequiredField]
    [EditorFieldName("Destination location")]
    [IsLocationField]
    public StarSystemAny destinationStarSystem;

    /// <summary>
    /// The placement described for each status depends on the path between the source and
    /// destination fields, so all three are read together.
    /// </summary>
    [DustFleetEditorDoc("Ships in hyperspace will start behind the wormhole of the location they arrived from, determined by the path between source and destination. Ships in normal space will be arranged around the center of the map.")]
    [ExposeInEditor]
    [MapsToParameter(3)]
    [ValidationIsRequiredField]
    [EditorFieldName("Status")]
    public ShipStarmapStatus status;
  }
}
