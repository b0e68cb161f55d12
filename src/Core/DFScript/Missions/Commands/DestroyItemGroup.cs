/*
 * Script command with two parameters: a required item group, and a time span over which its
 * members are removed.
 */
using JALNERO.Core.Attributes;
using JALNERO.Data;
using JALNERO.Data.DFScript;
using UnityEngine;

namespace JALNERO.Core.DFScript.Missions.Commands
{
    [DustFleetEditorDoc("Spawns the named item group at the specified wormhole.")]
    public class DestroyItemGroup : JALNERO.Core.DFScript.Common.BaseCommand
    {
        [ExposeInEditor]
        [MapsToParameter(0)]
        [ValidationIsRequiredField]
        [EditorFieldName("")]
        [DustFleetEditorDoc("The item group to destroy")]
        public ItemGroupData itemGroup;

        [ExposeInEditor]
        [MapsToParameter(1)]
        [DustFleetEditorDoc("Time period over which to destroy them")]
        public float destroyPeriod = 1f;
    }
}
