/*
 * Script command with no methods that carries a single editor-exposed flag, bound to parameter 0.
 */
using JALNERO.Core.Attributes;
using JALNERO.Core.DFScript.Common;

namespace JALNERO.Core.DFScript.Missions.Commands
{
    using Attributes;

    /// <summary>
    /// Use to reset the game speed.
    /// </summary>
    [DustFleetEditorDoc("Set the focus object for the camera.")]
    public class ResetGameSpeed : BaseCommand
    {
        /// <summary>
        /// Starts as true on construction, not false as a bool field would by default, and its
        /// EditorFieldName is empty.
        /// </summary>
        [ExposeInEditor]
        [MapsToParameter(0)]
        [DustFleetEditorDoc("Whether the fast forward button should be available or not.")]
        [EditorFieldName("")]
        public bool fastForwardButton = true;
    }
}
