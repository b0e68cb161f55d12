/*
 * Script command that sets label text on either ship groups or a wormhole. labelTarget selects
 * which, and EditorShowIf ties itemGroupsToLabel to ItemGroup and wormholeToLabel to
 * PresetSystemWormhole, while labelText applies in both cases.
 */
using JALNERO.Core.Attributes;
using JALNERO.Core.DFScript.Common;
using JALNERO.Core.Starmap;
using JALNERO.Data;
using System.Collections.Generic;

namespace JALNERO.Core.DFScript.Missions.Commands
{
    /// <summary>
    /// Use to apply a label to any ship in an item group, or a wormhole.
    /// </summary>
    [DustFleetEditorDoc("Set a label to sho on each ship in an item group or a wormhole.")]
    public class SetLabel : BaseCommand
    {
        [ExposeInEditor]
        [MapsToParameter(0)]
        [DustFleetEditorDoc("What type of item you are labelling.")]
        [EditorFieldName("")]
        public LabelTargetType labelTarget;

        [ExposeInEditor]
        [MapsToParameter(1)]
        [DustFleetEditorDoc("The ship(s) you are labelling.")]
        [ValidationIsRequiredField]
        [EditorFieldName("")]
        [EditorShowIf("labelTarget", LabelTargetType.ItemGroup)]
        public List<ItemGroupData> itemGroupsToLabel;

        [ExposeInEditor]
        [MapsToParameter(2)]
        [DustFleetEditorDoc("The specific wormhole reference to label")]
        [ValidationIsRequiredField]
        [EditorShowIf("labelTarget", LabelTargetType.PresetSystemWormhole)]
        public StarSystem wormholeToLabel;

        /// <summary>
        /// Marked LocalizedTextField and initialised to an empty string rather than left null; its
        /// doc states that a blank value removes the label.
        /// </summary>
        [ExposeInEditor]
        [MapsToParameter(3)]
        [DustFleetEditorDoc("The text of the label. Leave blank to remove a label.")]
        [LocalizedTextField]
        public string labelText = "";
    }
}
