/*
 * Declares the two required item-group parameters of a guard standing order, mapped by index for
 * CommandInfo; getParameterCount reports 2 for this type.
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
    public class StandingOrderGuard: BaseCommand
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
        /// Index 1: the group to guard, stored and looked up under the field name itemGroupToGuard.
        /// </summary>
        [ExposeInEditor]
        [DustFleetEditorDoc("The item group to guard")]
        [MapsToParameter(index: 1)]
        [ValidationIsRequiredField]
        [EditorFieldName("Guarding")]
        public ItemGroupData itemGroupToGuard;
    }
}
