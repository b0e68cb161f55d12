/*
 * Script command that gives one item group floors for hull and turret hull, each on a 0.0 to 1.0
 * scale, plus one further flag.
 */
using JALNERO.Core.Attributes;
using JALNERO.Core.DFScript.Common;
using JALNERO.Data;

namespace JALNERO.Core.DFScript.Missions.Commands
{
    /// <summary>
    /// Use to set the a minimum hull of a ship.
    /// </summary>
    [DustFleetEditorDoc("Set the minimum hull of a ship - useful for letting ships get damaged but not destroyed.")]
    public class SetMinimumHull : BaseCommand
    {
        [ExposeInEditor]
        [MapsToParameter(0)]
        [DustFleetEditorDoc("The ship(s) you are setting the minimum hull for")]
        [ValidationIsRequiredField]
        [EditorFieldName("")]
        public ItemGroupData itemGroup;

        /// <summary>
        /// Kept separate from minimumTurretHull at parameter 2, so hull and turrets get independent
        /// floors.
        /// </summary>
        [ExposeInEditor]
        [MapsToParameter(1)]
        [DustFleetEditorDoc("Value from 0.0 to 1.0.")]
        [EditorFieldName("")]
        public float minimumHull;
        
        [ExposeInEditor]
        [MapsToParameter(2)]
        [DustFleetEditorDoc("Value from 0.0 to 1.0.")]
        [EditorFieldName("")]
        public float minimumTurretHull;

        /// <summary>
        /// Only exposed and bound to parameter 3, with no doc or field name; left unset it is
        /// false.
        /// </summary>
        [ExposeInEditor]
        [MapsToParameter(3)]
        public bool selectionMustMatchGroupByDefinition;
        
    }
}
