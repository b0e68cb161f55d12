/*
 * Declares the editor-facing parameters of a capture standing order: two required item groups,
 * found by CommandInfo through their MapsToParameter indices.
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
    [DustFleetEditorDoc("Tell an item group to capture another item group. This is a standing order and will be applied to all current ships of this item group, and any new ones that jump in. Also disables the ability to recieve other non-standing orders. Reset with SetAllowNewOrders to return control to the player/AI.")]
    public class StandingOrderCapture: BaseCommand
    {
        /// <summary>
        /// Parameter 0: the group that receives the order.
        /// </summary>
        [ExposeInEditor]
        [DustFleetEditorDoc("The item group to give the order to")]
        [MapsToParameter(index: 0)]
        [ValidationIsRequiredField]
        [EditorFieldName("Item group")]
        public ItemGroupData itemGroup;

        /// <summary>
        /// Parameter 1: the group to capture. getParameterNameByIndex with index 1 returns this
        /// field's name, itemGroupToAttack.
        /// </summary>
        [ExposeInEditor]
        [DustFleetEditorDoc("The item group to capture")]
        [MapsToParameter(index: 1)]
        [ValidationIsRequiredField]
        [EditorFieldName("Capturing")]
        public ItemGroupData itemGroupToAttack;
    }
}
