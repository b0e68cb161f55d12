/*
 * Script command that issues a standing attack order to one item group. targetType chooses between
 * naming a single group to attack and a rule built from a faction plus an optional ship type.
 * EditorShowIf ties itemGroupToAttack to ItemGroup, and both faction and shipData to ByRule. Its
 * doc names SetAllowNewOrders as the command that hands control of the group back.
 */
using JALNERO.Core.Attributes;
using JALNERO.Core.DFScript.Common;
using JALNERO.Data;

namespace JALNERO.Core.DFScript.Missions.Commands
{
    /// <summary>
    /// Use to set a standing attack order. For example, in a campaign, send a patrol to defend a territory.
    /// </summary>
    [DustFleetEditorDoc("Tell an item group to attack another item group. This is a standing order and will be applied to all current ships of this item group, and any new ones that jump in. Also disables the ability to recieve other non-standing orders. Reset with SetAllowNewOrders to return control to the player/AI.")]
    public class StandingOrderAttack : BaseCommand
    {
        [ExposeInEditor]
        [MapsToParameter(0)]
        [DustFleetEditorDoc("The item group to give the order to")]
        [ValidationIsRequiredField]
        [EditorFieldName("Item group")]
        public ItemGroupData itemGroup;

        /// <summary>
        /// Not marked required, so an unset value falls to the enum's default member, and that
        /// value decides which target fields the editor shows.
        /// </summary>
        [ExposeInEditor]
        [MapsToParameter(1)]
        [DustFleetEditorDoc("The type of target you want to use")]
        [EditorFieldName("Target method")]
        public StandingOrderAttackType targetType;

        [ExposeInEditor]
        [MapsToParameter(2)]
        [DustFleetEditorDoc("The item group to attack")]
        [ValidationIsRequiredField]
        [EditorFieldName("Attacking")]
        [EditorShowIf("targetType", StandingOrderAttackType.ItemGroup)]
        public ItemGroupData itemGroupToAttack;

        [ExposeInEditor]
        [MapsToParameter(3)]
        [DustFleetEditorDoc("The faction to attack")]
        [ValidationIsRequiredField]
        [EditorFieldName("Faction")]
        [EditorShowIf("targetType", StandingOrderAttackType.ByRule)]
        public Faction faction; 

        /// <summary>
        /// The only ByRule field not marked required; its doc reads a blank value as any ship type,
        /// so a rule can match on faction alone.
        /// </summary>
        [ExposeInEditor]
        [MapsToParameter(4)]
        [DustFleetEditorDoc("The ship type you want to attack. Leave blank for 'any'.")]
        [EditorFieldName("")]
        [EditorShowIf("targetType", StandingOrderAttackType.ByRule)]
        public ShipData shipData;


    }
}
