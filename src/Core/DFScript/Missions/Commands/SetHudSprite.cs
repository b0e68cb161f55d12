/*
 * Script command that sets HUD icon visibility for several item groups at once.
 */
using JALNERO.Core.Attributes;
using JALNERO.Core.DFScript.Common;
using JALNERO.Data;
using System.Collections.Generic;

namespace JALNERO.Core.DFScript.Missions.Commands
{
    /// <summary>
    /// Use to set the HUD sprite visibility.
    /// </summary>
    [DustFleetEditorDoc("Set the visibility of a ship's HUD icon.")]
    public class SetHudSprite : BaseCommand
    {
        /// <summary>
        /// Holds several groups so that one command covers them all; it is null until assigned.
        /// </summary>
        [ExposeInEditor]
        [MapsToParameter(0)]
        [DustFleetEditorDoc("The ship(s) you are setting the HUD icon for")]
        [ValidationIsRequiredField]
        [EditorFieldName("Item groups")]
        public List<ItemGroupData> itemGroups;

        /// <summary>
        /// Starts as true on construction, not false as a bool field would by default.
        /// </summary>
        [ExposeInEditor]
        [MapsToParameter(1)]
        [DustFleetEditorDoc("Whether the HUD icon is visible or not.")]
        [EditorFieldName("Visibility")]
        public bool visibility = true;
    }
}
