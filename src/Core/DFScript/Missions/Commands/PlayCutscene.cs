/*
 * Script command that plays a Unity Timeline asset, with a flag for how a skip affects the timing
 * of queued commands.
 */
using JALNERO.Core.Attributes;
using UnityEngine;
using UnityEngine.Timeline;

namespace JALNERO.Core.DFScript.Missions.Commands
{
    [DustFleetEditorDoc("Play a cutscene.")]
    public class PlayCutscene : JALNERO.Core.DFScript.Common.BaseCommand
    {
        [ExposeInEditor]
        [MapsToParameter(0)]
        [DustFleetEditorDoc("Cutscene asset name")]
        public TimelineAsset cutScene;

        [ExposeInEditor]
        [MapsToParameter(1)]
        [DustFleetEditorDoc("If this cutscene is skipped, subtract the remaining time from queued commands")]
        public bool skipTime = true;
    }
}
