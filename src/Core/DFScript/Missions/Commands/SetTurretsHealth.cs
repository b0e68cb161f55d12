/*
 * Script command that sets turret health on one item group as a fraction, separate from the hull
 * health that SetHealth sets.
 */
using JALNERO.Core.Attributes;
using JALNERO.Core.DFScript.Common;
using JALNERO.Data;

namespace JALNERO.Core.DFScript.Missions.Commands
{
    /// <summary>
    /// Use to set the health of turrets on an item_group.
    /// </summary>
    [DustFleetEditorDoc("Set the health level of an item group.")]
    public class SetTurretsHealth : BaseCommand
    {
        [ExposeInEditor]
        [DustFleetEditorDoc("The item group that will be affected")]
        [MapsToParameter(0)]
        [ValidationIsRequiredField]
        [EditorFieldName("Group")]
        public ItemGroupData itemGroup;

        /// <summary>
        /// Uses the same 0.0 to 1.0 scale as SetHealth.fraction but applies to the ship's turrets;
        /// 1.0 is the top of the range.
        /// </summary>
        [ExposeInEditor]
        [DustFleetEditorDoc("The health of the ship's turrets, range 0.0 - 1.0")]
        [MapsToParameter(1)]
        [ValidationIsRequiredField]
        [EditorFieldName("Turret health (0.0 - 1.0)")]
        public float fraction;

    }
}
