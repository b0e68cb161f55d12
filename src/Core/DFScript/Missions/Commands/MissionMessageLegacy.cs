/*
 * Older three-parameter message command: a required item-group source, required localized text in
 * slot 1 and an optional audio clip in slot 2. MissionMessage holds the same three fields in slots
 * 1, 7 and 8, alongside further options.
 */
using JALNERO.Core.Attributes;
using JALNERO.Data;
using JALNERO.Data.DFScript;
using UnityEngine;

namespace JALNERO.Core.DFScript.Missions.Commands
{
    [DustFleetEditorDoc("Shows the player a message from the specified item group.")]
    public class MissionMessageLegacy : JALNERO.Core.DFScript.Common.BaseCommand
    {
        [ExposeInEditor]
        [MapsToParameter(0)]
        [ValidationIsRequiredField]
        [EditorFieldName("")]
        [DustFleetEditorDoc("The item group that transmits the message")]
        public ItemGroupData itemGroup;

        [ExposeInEditor]
        [MapsToParameter(1)]
        [ValidationIsRequiredField]
        [EditorFieldName("")]
        [LocalizedTextField]
        [DustFleetEditorDoc("The content of the message")]
        public string messageText;

        [ExposeInEditor]
        [MapsToParameter(2)]
        [EditorFieldName("")]
        [DustFleetEditorDoc("The audio file to play with the message")]
        public AudioClip messageAudioFile;
    }
}
