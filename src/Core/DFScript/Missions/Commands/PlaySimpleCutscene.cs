/*
 * Script command that plays a Timeline cutscene framed on a target: an item group, or a StarSystem
 * wormhole that overrides it. parentToItem decides whether the view stays with the target, and
 * skipTime works like the flag in PlayCutscene.
 */
using JALNERO.Core.Attributes;
using JALNERO.Core.Starmap;
using JALNERO.Data;
using UnityEngine;
using UnityEngine.Timeline;

namespace JALNERO.Core.DFScript.Missions.Commands
{
    [DustFleetEditorDoc("Play a simple camera cutscene on the selected item group.")]
    public class PlaySimpleCutscene : JALNERO.Core.DFScript.Common.BaseCommand
    {
        [ExposeInEditor]
        [MapsToParameter(0)]
        [EditorFieldName("")]
        [DustFleetEditorDoc("The item group to play the cutscene on")]
        public ItemGroupData itemGroup;

        [ExposeInEditor]
        [MapsToParameter(1)]
        [DustFleetEditorDoc("The specific wormhole to play the cutscene on (overrides item group) (requires a starmap to be" +
                            " specified for this mission)")]
        public StarSystem sourceWormhole;

        [ExposeInEditor]
        [MapsToParameter(2)]
        [DustFleetEditorDoc("Cutscene asset name")]
        public TimelineAsset cutScene;

        [ExposeInEditor]
        [MapsToParameter(3)]
        [DustFleetEditorDoc("Whether to stay with the object or not")]
        public bool parentToItem;

        [ExposeInEditor]
        [MapsToParameter(4)]
        [DustFleetEditorDoc("If this cutscene is skipped, subtract the remaining time from queued commands")]
        public bool skipTime = true;
    }
}
