/*
 * Declares a wormhole command with three mapped parameters: a required item group, a wormhole
 * type, and a specific system used with the preset type.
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
    [DustFleetEditorDoc("Tell an item group to head to and go through a wormhole.")]
    public class UseWormhole: BaseCommand
    {
        /// <summary>
        /// Index 0, required: the group to send through.
        /// </summary>
        [ExposeInEditor]
        [DustFleetEditorDoc("The item group to give the order to")]
        [MapsToParameter(index: 0)]
        [ValidationIsRequiredField]
        [EditorFieldName("")]
        public ItemGroupData itemGroup;
        
        /// <summary>
        /// Index 1, optional. When it is missing, fillUnspecifiedFields stores the ToString text of
        /// the type's default value.
        /// </summary>
        [ExposeInEditor]
        [DustFleetEditorDoc("The wormhole to target: Allied, Enemy, Neutral. They will always be available, although the game will assign wormholes as best it can if the requested wormhole does not exist. That can mean that all three types will refer to the same wormhole in extreme situations, such as there being only one.")]
        [MapsToParameter(index: 1)]
        [EditorFieldName("")]
        public CommandWormholeTypes wormholeType;

        /// <summary>
        /// Index 2, linked by EditorShowIf to wormholeType being PresetSystemWormhole.
        /// </summary>
        [ExposeInEditor]
        [DustFleetEditorDoc("The specific wormhole reference (requires a starmap to be specified for this mission)")]
        [MapsToParameter(index: 2)]
        [EditorShowIf("wormholeType", CommandWormholeTypes.PresetSystemWormhole)]
        public StarSystem destinationWormhole;
    }
}
