/*
 * Three-parameter message command whose source is a string instead of an item group: slot 0 is the
 * source, slot 1 the required localized text and slot 2 an optional audio clip. Apart from slot 0,
 * its layout matches MissionMessageLegacy field for field, so the two differ only in how the
 * sender is named.
 */
using JALNERO.Core.Attributes;
using UnityEngine;

namespace JALNERO.Core.DFScript.Missions.Commands
{
    [DustFleetEditorDoc("Shows the player a message, using a string to identify a specific source that isn’t an itemGroup " +
                        "(for which you can use MissionMessage) - for example, if you need a player ship to " +
                        "transmit, but you don’t know what the player has, or you want to send a message from Fleet Command.")]
    public class MissionMessageLegacyCustom : JALNERO.Core.DFScript.Common.BaseCommand
    {
        [ExposeInEditor]
        [MapsToParameter(0)]
        [ValidationIsRequiredField]
        [EditorFieldName("")]
        [DustFleetEditorDoc("To find a ship: “find:<factionId>:<WeightClass>” (eg “find:0:Frigate” for a player frigate). " +
                            "To send from Fleet Command: “special:FleetCommand”")]
        public string messageSource;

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
