/*
 * Campaign script command holding a starmap hub and a flag for whether that hub is visible on the
 * starmap. Each value is bound to a positional parameter slot, and the inherited delay field is
 * hidden from the editor.
 */
using JALNERO.Core.Attributes;
using JALNERO.Core.DFScript.Common;
using UnityEngine;

namespace JALNERO.Core.DFScript.Campaigns.Commands
{
    [DustFleetEditorDoc("Set all ships at a location to specified faction")]
    [HideEditorFields("delay")]
    public class SetLocationVisible : BaseCommand
    {
        /// <summary>
        /// Marked required, so the command fails editor validation until a hub is chosen.
        /// </summary>
        [ExposeInEditor]
        [DustFleetEditorDoc("The hub to select.")]
        [MapsToParameter(0)]
        [ValidationIsRequiredField]
        [EditorFieldName("Hub")]
        public Common.ProxyTypes.StarSystemAny location;

        [ExposeInEditor]
        [DustFleetEditorDoc("Sets whether this location is visible on the starmap")]
        [MapsToParameter(1)]
        [EditorFieldName("Visible")]
        public bool visible;
    }
}
