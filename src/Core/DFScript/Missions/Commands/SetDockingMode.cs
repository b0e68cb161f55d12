/*
 * Script command that sets how the ships of one item group accept docking. dockingMode decides
 * which other fields apply: itemDockGroup pairs with SpecificGroup, shipData with SpecificType,
 * and dockingTime and addDockedShipTo with any mode other than Default. The fields are bound to
 * parameters 0 to 5 in declaration order.
 */
using JALNERO.Core.Attributes;
using JALNERO.Core.DFScript.Common;
using JALNERO.Data;

namespace JALNERO.Core.DFScript.Missions.Commands
{
    /// <summary>
    /// Use to set the docking mode of a ship.
    /// </summary>
    [DustFleetEditorDoc("Set the docking mode of a ship, useful for mission-specific interactions, such as docking with a ship to advance the narrative.")]
    public class SetDockingMode : BaseCommand
    {
        [ExposeInEditor]
        [MapsToParameter(0)]
        [DustFleetEditorDoc("The ship(s) you are setting the docking mode for")]
        [ValidationIsRequiredField]
        [EditorFieldName("")]
        public ItemGroupData itemGroup;

        /// <summary>
        /// Not marked required, so a command that never sets it keeps the enum's default value.
        /// </summary>
        [ExposeInEditor]
        [MapsToParameter(1)]
        [DustFleetEditorDoc("The docking mode. Use 'default' to restore the ship's natural docking mode, and 'none' to prevent any docking.")]
        [EditorFieldName("")]
        public CommandDockingModes dockingMode;

        [ExposeInEditor]
        [DustFleetEditorDoc("The ship group you want to allow to dock with this")]
        [MapsToParameter(2)]
        [ValidationIsRequiredField]
        [EditorFieldName("")]
        [EditorShowIf("dockingMode", CommandDockingModes.SpecificGroup)]
        public ItemGroupData itemDockGroup;

        [ExposeInEditor]
        [DustFleetEditorDoc("The ship type you want to allow to dock with this")]
        [MapsToParameter(3)]
        [ValidationIsRequiredField]
        [EditorFieldName("")]
        [EditorShowIf("dockingMode", CommandDockingModes.SpecificType)]
        public ShipData shipData;

        /// <summary>
        /// The three-argument EditorShowIf uses "!=", so this field is shown for every docking mode
        /// except Default.
        /// </summary>
        [ExposeInEditor]
        [MapsToParameter(4)]
        [DustFleetEditorDoc("How long docking should last")]
        [ValidationIsRequiredField]
        [EditorFieldName("")]
        [EditorShowIf("dockingMode", "!=", CommandDockingModes.Default)]
        public float dockingTime;
        
        /// <summary>
        /// Optional, unlike dockingTime, which is also shown for every non-Default mode but is
        /// marked required.
        /// </summary>
        [ExposeInEditor]
        [MapsToParameter(5)]
        [DustFleetEditorDoc("If a ship docks, select an item group to add it to")]
        [EditorFieldName("")]
        [EditorShowIf("dockingMode", "!=", CommandDockingModes.Default)]
        public ItemGroupData addDockedShipTo;

    }
}
