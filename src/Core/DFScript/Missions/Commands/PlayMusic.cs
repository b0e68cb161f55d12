/*
 * Script command naming a music track by string, with an option to queue it behind the current
 * track instead of playing it at once.
 */
using JALNERO.Core.Attributes;
using UnityEngine;

namespace JALNERO.Core.DFScript.Missions.Commands
{
    [DustFleetEditorDoc("Play a named music track.")]
    public class PlayMusic : JALNERO.Core.DFScript.Common.BaseCommand
    {
        [ExposeInEditor]
        [MapsToParameter(0)]
        [ValidationIsRequiredField]
        [EditorFieldName("Track name")]
        [DustFleetEditorDoc("The music track to play")]
        public string trackName;

        [ExposeInEditor]
        [MapsToParameter(1)]
        [EditorFieldName("Play after current")]
        [DustFleetEditorDoc("Whether to wait for the current on to finish before playing the next one")]
        public bool playNext;
    }
}
