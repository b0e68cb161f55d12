/*
 * Declares a stop standing order whose only mapped parameter is the required item group, so
 * CommandInfo.getParameterCount reports 1.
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
    [DustFleetEditorDoc("Tell an item group to stop. This will cancel existing scripted standing orders, but will not make the ship inactive - it will still seek and react to enemies. Also disables the ability to recieve other non-standing orders. Reset with SetAllowNewOrders to return control to the player/AI.")]
    public class StandingOrderStop: BaseCommand
    {
        /// <summary>
        /// Index 0 and the only mapped field; the inherited delay carries no MapsToParameter and is
        /// never looked up by index.
        /// </summary>
        [ExposeInEditor]
        [DustFleetEditorDoc("The item group to give the order to")]
        [MapsToParameter(index: 0)]
        [ValidationIsRequiredField]
        [EditorFieldName("Item group")]
        public ItemGroupData itemGroup;
    }
}
