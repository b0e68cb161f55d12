/*
 * Script command that sets the hull health of one item group to a fraction, with both values bound
 * as required parameters.
 */
using JALNERO.Core.Attributes;
using JALNERO.Core.DFScript.Common;
using JALNERO.Data;

namespace JALNERO.Core.DFScript.Missions.Commands
{
    /// <summary>
    /// Use to set the health of an item_group.
    /// </summary>
    [DustFleetEditorDoc("Set the health level of an item group.")]
    public class SetHealth : BaseCommand
    {
        [ExposeInEditor]
        [DustFleetEditorDoc("The item group that will be switching factions")]
        [MapsToParameter(0)]
        [ValidationIsRequiredField]
        [EditorFieldName("Group")]
        public ItemGroupData itemGroup;

        /// <summary>
        /// A fraction rather than an absolute amount: 0.0 is the low end and 1.0 the high end of
        /// the documented range, so 0.5 sits halfway.
        /// </summary>
        [ExposeInEditor]
        [DustFleetEditorDoc("The health of the ship's hull, range 0.0 - 1.0")]
        [MapsToParameter(1)]
        [ValidationIsRequiredField]
        [EditorFieldName("Ship health (0.0 - 1.0)")]
        public float fraction;

    }
}
