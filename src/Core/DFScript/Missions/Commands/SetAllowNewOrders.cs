/*
 * Script command that pairs a required item group with a flag deciding whether that group may take
 * new orders from its player or AI; its summary ties this to disabling standing orders.
 */
using JALNERO.Core.Attributes;
using JALNERO.Core.DFScript.Common;
using JALNERO.Data;


namespace JALNERO.Core.DFScript.Missions.Commands
{
    using Attributes;
    /// <summary>
    /// Use to set allow entities to take new orders from AI or player. Disables standing orders.
    /// </summary>
    [DustFleetEditorDoc("Set an item group to a specific faction. Useful for apparent allies to turn against the player or vice versa.")]
    public class SetAllowNewOrders : BaseCommand
    {
        /// <summary>
        /// Bound to parameter 0, ahead of the flag at parameter 1; both fields are marked required.
        /// </summary>
        [ExposeInEditor]
        [DustFleetEditorDoc("The item group that will be having it's order mode changed")]
        [MapsToParameter(0)]
        [ValidationIsRequiredField]
        [EditorFieldName("Group")]
        public ItemGroupData itemGroup;

        /// <summary>
        /// Left unset, this bool is false, which the checkbox wording of its doc reads as not
        /// allowing new orders.
        /// </summary>
        [ExposeInEditor]
        [DustFleetEditorDoc("Check the box to allow the group to dynamically be ordered around by the player or controlling AI player")]
        [MapsToParameter(1)]
        [ValidationIsRequiredField]
        [EditorFieldName("Allow new orders")]
        public bool allowNewOrders;
    }
}
