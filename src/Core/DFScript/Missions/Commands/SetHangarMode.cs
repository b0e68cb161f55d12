/*
 * Script command that pairs one item group with a HangarLaunchMode value, bound at parameters 0
 * and 1.
 */
using JALNERO.Core.Attributes;
using JALNERO.Core.DFScript.Common;
using JALNERO.Data;

namespace JALNERO.Core.DFScript.Missions.Commands
{
    /// <summary>
    /// Use to set the hangar launch mode of a ship.
    /// </summary>
    [DustFleetEditorDoc("Set the hangar mode of a ship, useful for triggering when you want fighters to be launched by the AI. Not recommended for player ships.")]
    public class SetHangarMode : BaseCommand
    {
        [ExposeInEditor]
        [MapsToParameter(0)]
        [DustFleetEditorDoc("The ship(s) you are setting the hangar mode for")]
        [ValidationIsRequiredField]
        [EditorFieldName("")]
        public ItemGroupData itemGroup;

        /// <summary>
        /// Only the group is marked required; the launch mode is not, so it can be left at the
        /// enum's default value.
        /// </summary>
        [ExposeInEditor]
        [MapsToParameter(1)]
        [DustFleetEditorDoc("The docking mode. Use 'default' to restore the ship's natural docking mode, and 'none' to prevent any docking.")]
        [EditorFieldName("")]
        public HangarLaunchMode hangarLaunchMode;
    }
}
