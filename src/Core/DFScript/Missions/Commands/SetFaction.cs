/*
 * Script command that moves a list of item groups to one faction, with both values bound as
 * required parameters 0 and 1.
 */
using JALNERO.Core.Attributes;
using JALNERO.Core.DFScript.Common;
using JALNERO.Data;
using System.Collections.Generic;

namespace JALNERO.Core.DFScript.Missions.Commands
{
    /// <summary>
    /// Use to set the faction of item groups.
    /// </summary>
    [DustFleetEditorDoc("Set an item group to a specific faction. Useful for apparent allies to turn against the player or vice versa.")]
    public class SetFaction : BaseCommand
    {
        /// <summary>
        /// A List rather than a single group, so one command can switch several groups at once; the
        /// field has no initialiser, so it is null until assigned.
        /// </summary>
        [ExposeInEditor]
        [DustFleetEditorDoc("The item group that will be switching factions")]
        [MapsToParameter(0)]
        [ValidationIsRequiredField]
        [EditorFieldName("Group")]
        public List<ItemGroupData> itemGroup;

        [ExposeInEditor]
        [DustFleetEditorDoc("The faction to join")]
        [MapsToParameter(1)]
        [ValidationIsRequiredField]
        [EditorFieldName("New faction")]
        public Faction faction;
    }
}
