/*
 * Script command that sets the passive target acquisition range for a list of item groups, using a
 * preset range plus a custom value that only matters for the Custom preset.
 */
using System.Collections.Generic;
using JALNERO.Core.Attributes;
using JALNERO.Core.DFScript.Common;
using JALNERO.Data;

namespace JALNERO.Core.DFScript.Missions.Commands
{
    /// <summary>
    /// Use to set the target acqusition range of a ship.
    /// </summary>
    [DustFleetEditorDoc("Set the target acqusition range of a ship, useful holding AIs back from engaging too early. By default, ships are set to 'unlimited'.")]
    public class SetPassiveTargetAcquisitionRange : BaseCommand 
    {
        [ExposeInEditor]
        [MapsToParameter(0)]
        [DustFleetEditorDoc("The ship(s) you are setting the acquisition range for")]
        [ValidationIsRequiredField]
        [EditorFieldName("")]
        public List<ItemGroupData> itemGroups;

        [ExposeInEditor]
        [MapsToParameter(1)]
        [DustFleetEditorDoc("The acquisition range.")]
        [EditorFieldName("")]
        public PassiveTargetAcquisitionRange targetAcqusitionRange;

        /// <summary>
        /// EditorShowIf names the field targetAcqusitionRange by string, so the text must match
        /// that field's name exactly; renaming either side is not caught by the compiler.
        /// </summary>
        [ExposeInEditor]
        [MapsToParameter(2)]
        [DustFleetEditorDoc("The custom range.")]
        [EditorFieldName("")]
        [EditorShowIf("targetAcqusitionRange",PassiveTargetAcquisitionRange.Custom)]
        public float customValue;
    }
}
