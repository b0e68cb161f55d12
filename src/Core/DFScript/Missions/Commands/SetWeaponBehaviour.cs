/*
 * Script command that assigns a WeaponBehaviours value, from the ship AI namespace, to several
 * item groups at once.
 */
using JALNERO.Core.Attributes;
using JALNERO.Core.DFScript.Common;
using JALNERO.Core.Tactical.Ship.AI;
using JALNERO.Data;
using System.Collections.Generic;

namespace JALNERO.Core.DFScript.Missions.Commands
{
    /// <summary>
    /// Use to set the weapon behaviour of a ship.
    /// </summary>
    [DustFleetEditorDoc("Set the movement override of a ship, useful for derelict ships where you want to keep them resting at different angles.")]
    public class SetWeaponBehaviour : BaseCommand
    {
        [ExposeInEditor]
        [MapsToParameter(0)]
        [DustFleetEditorDoc("The ship(s) you are setting the behaviour for")]
        [ValidationIsRequiredField]
        [EditorFieldName("")]
        public List<ItemGroupData> itemGroups;

        /// <summary>
        /// Not marked required, unlike itemGroups; left unset it holds the enum's default value,
        /// while the list above is null until assigned.
        /// </summary>
        [ExposeInEditor]
        [MapsToParameter(1)]
        [DustFleetEditorDoc("The weapon behaviour.")]
        [EditorFieldName("")]
        public WeaponBehaviours weaponBehaviour;
    }
}
