/*
 * Script command that pairs one item group with a CommandMovementOverride mode, bound at
 * parameters 0 and 1.
 */
using JALNERO.Core.Attributes;
using JALNERO.Core.DFScript.Common;
using JALNERO.Data;

namespace JALNERO.Core.DFScript.Missions.Commands
{
    /// <summary>
    /// Use to set the a movement ovverride of a ship.
    /// </summary>
    [DustFleetEditorDoc("Set the movement override of a ship, useful for derelict ships where you want to keep them resting at different angles.")]
    public class SetMovementOverride : BaseCommand
    {
        [ExposeInEditor]
        [MapsToParameter(0)]
        [DustFleetEditorDoc("The ship(s) you are setting the movement override for")]
        [ValidationIsRequiredField]
        [EditorFieldName("")]
        public ItemGroupData itemGroup;

        /// <summary>
        /// Not marked required; its doc names 'default' as the mode that restores normal behaviour,
        /// so that is the value to use to undo an earlier override.
        /// </summary>
        [ExposeInEditor]
        [MapsToParameter(1)]
        [DustFleetEditorDoc("The override mode - 'default' will make it behave normally.")]
        [EditorFieldName("")]
        public CommandMovementOverride movementOverride;
    }
}
