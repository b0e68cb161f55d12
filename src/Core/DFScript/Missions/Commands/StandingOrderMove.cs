/*
 * Declares the two required item-group parameters of a move standing order, mapped to indices 0
 * and 1 for CommandInfo's reflection lookups.
 */
using UnityEngine;
using JALNERO.Core.DFScript.Common;
using JALNERO.Data;
using static JALNERO.Data.DFScript.DFScriptController;
using JALNERO.Core.DFScript;
using JALNERO.Core.Starmap;
using JALNERO.Core.Attributes;

namespace JALNERO.Core.DFScript.Missions.Commands
{
    [DustFleetEditorDoc("Tell an item group to guard another item group. This is a standing order and will be applied to all current ships of this item group, and any new ones that jump in. Also disables the ability to recieve other non-standing orders. Reset with SetAllowNewOrders to return control to the player/AI.")]
    public class StandingOrderMove: BaseCommand
    {
        /// <summary>
        /// Index 0: the group that takes the order.
        /// </summary>
        [ExposeInEditor]
        [DustFleetEditorDoc("The item group to give the order to")]
        [MapsToParameter(index: 0)]
        [ValidationIsRequiredField]
        [EditorFieldName("Item group")]
        public ItemGroupData itemGroup;

        /// <summary>
        /// Index 1: the target group, keyed in stored parameters by the name itemGroupToMoveTo.
        /// </summary>
        [ExposeInEditor]
        [DustFleetEditorDoc("The item group to move to")]
        [MapsToParameter(index: 1)]
        [ValidationIsRequiredField]
        [EditorFieldName("Move to")]
        public ItemGroupData itemGroupToMoveTo;
    }
}
