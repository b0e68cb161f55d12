/*
 * Script command that recharges modules on an item group's ships and can also recharge every
 * station's modules.
 */
using JALNERO.Core.Attributes;
using JALNERO.Data;

namespace JALNERO.Core.DFScript.Missions.Commands
{
    [DustFleetEditorDoc("Recharge the modules of ships or stations.")]
    public class RechargeModules : JALNERO.Core.DFScript.Common.BaseCommand
    {
        [ExposeInEditor]
        [MapsToParameter(0)]
        [EditorFieldName("")]
        [DustFleetEditorDoc("The ship(s) you are recharging modules on")]
        public ItemGroupData itemGroup;

        [ExposeInEditor]
        [MapsToParameter(1)]
        [EditorFieldName("Recharge all station modules")]
        [DustFleetEditorDoc("Whether or not to recharge all station modukes")]
        public bool rechargeAllStationModules;
    }
}
