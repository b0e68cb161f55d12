/*
 * Script command that sets whether a given star-system wormhole can be entered by ships the player
 * orders in.
 */
using JALNERO.Core.Attributes;
using JALNERO.Core.DFScript.Common;
using JALNERO.Core.Starmap;

namespace JALNERO.Core.DFScript.Missions.Commands
{
    using Attributes;
    /// <summary>
    /// Use to configure settings for a specified wormhole.
    /// </summary>
    [DustFleetEditorDoc("Configure settings for a specified wormhole.")]
    public class SetWormholeMode : BaseCommand {
        [ExposeInEditor]
        [ValidationIsRequiredField]
        [DustFleetEditorDoc("The specific wormhole reference (requires a starmap to be specified for this mission)")]
        [MapsToParameter(0)] 
        [EditorFieldName("Wormhole")]
        public StarSystem wormhole;

        /// <summary>
        /// Starts as true on construction; its doc makes false the value that stops the player
        /// ordering ships into the wormhole.
        /// </summary>
        [ExposeInEditor]
        [DustFleetEditorDoc("Whether or not the player can order ships to enter the wormhole.")]
        [MapsToParameter(1)]
        [ValidationIsRequiredField]
        [EditorFieldName("Can be entered")]
        public bool canBeEntered = true;
    }
}
