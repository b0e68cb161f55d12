/*
 * Script command that describes a spawn of one item group. spawnMethod picks how the group
 * arrives, and EditorShowIf ties sourceWormhole to the PresetSystemWormhole method. The remaining
 * fields, at parameters 3 to 6, set the owning faction, order control, starting hull and whether
 * the ships last beyond the mission.
 */
using JALNERO.Core.Attributes;
using JALNERO.Core.DFScript.Common;
using JALNERO.Core.Starmap;
using JALNERO.Data;

namespace JALNERO.Core.DFScript.Missions.Commands
{
    /// <summary>
    /// Use to spawn an item group in space. Must specify the item group, and spawn method, from an item spawner, or from a pre-existing starmap in this mission.
    /// </summary>
    [DustFleetEditorDoc("Spawns the named item group at the specified wormhole.")]
    public class SpawnItemGroup : BaseCommand
    {


        [ExposeInEditor]
        [MapsToParameter(0)]
        [DustFleetEditorDoc("The item group to spawn")]
        [ValidationIsRequiredField]
        [EditorFieldName("")]
        public ItemGroupData itemGroup;

        [ExposeInEditor]
        [MapsToParameter(1)]
        [DustFleetEditorDoc("The wormhole type")]
        [EditorFieldName("")]
        public CommandSpawnMethod spawnMethod;

        /// <summary>
        /// Marked required and shown only for PresetSystemWormhole; its doc makes it depend on the
        /// mission having a starmap.
        /// </summary>
        [ExposeInEditor]
        [MapsToParameter(2)]
        [DustFleetEditorDoc("The specific wormhole reference (requires a starmap to be specified for this mission)")]
        [EditorShowIf("spawnMethod", CommandSpawnMethod.PresetSystemWormhole)]
        [ValidationIsRequiredField] 
        public StarSystem sourceWormhole;

        [ExposeInEditor]
        [MapsToParameter(3)]
        [DustFleetEditorDoc("Faction owner")]
        [ValidationIsRequiredField]
        [EditorFieldName("")]
        public Faction faction;

        [ExposeInEditor]
        [MapsToParameter(4)]
        [DustFleetEditorDoc("Check this box to allow ships to be given new orders by their player or AI player, overriding standing orders")]
        public bool allowNewOrders = true;
        
        /// <summary>
        /// 1f is full hull on the 0.0 to 1.0 scale, so 0.5 would start the ships at half hull.
        /// </summary>
        [ExposeInEditor]
        [MapsToParameter(5)]
        [DustFleetEditorDoc("How much hull the ships start with (0.0 - 1.0)")]
        public float startingHull = 1f;

        /// <summary>
        /// Defaults to true, in line with the doc's recommendation that spawned ships are removed
        /// after the mission.
        /// </summary>
        [ExposeInEditor]
        [MapsToParameter(6)]
        [DustFleetEditorDoc("These ships are only created for the mission, and are deleted afterwords. Recommended as true.")]
        public bool temporaryForMission = true;

    }


}
