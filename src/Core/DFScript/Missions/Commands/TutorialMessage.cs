/*
 * Declares a tutorial message command with five mapped parameters, indices 0 to 4, of which only
 * the message text is marked required.
 */
using UnityEngine;
using JALNERO.Core.DFScript.Common;
using static JALNERO.Data.DFScript.DFScriptController;
using JALNERO.Core.DFScript;
using JALNERO.Core.Starmap;
using JALNERO.Core.Attributes;

namespace JALNERO.Core.DFScript.Missions.Commands
{
    [DustFleetEditorDoc("Shows the player a tutorial message.")]
    public class TutorialMessage: BaseCommand
    {
        /// <summary>
        /// Index 0, required. A string with no initializer defaults to null, so
        /// fillUnspecifiedFields never writes it.
        /// </summary>
        [ExposeInEditor]
        [DustFleetEditorDoc("The content of the message")]
        [MapsToParameter(index: 0)]
        [ValidationIsRequiredField]
        [EditorFieldName("")]
        [LocalizedTextField]
        [EditorFieldOptions(EditorFieldOptions.EditorFieldOption.MultilineInput)]
        public string messageText; // string
        
        /// <summary>
        /// Index 1, optional. It defaults to null, so it stays unset when missing.
        /// </summary>
        [ExposeInEditor]
        [DustFleetEditorDoc("The audio file to play with the message")]
        [MapsToParameter(index: 1)]
        [EditorFieldName("")]
        public AudioClip messageAudioFile;

        /// <summary>
        /// Index 2, an optional trigger link that is null by default.
        /// </summary>
        [ExposeInEditor]
        [DustFleetEditorDoc("A trigger that the message relates to. The message will not be shown if the trigger is completed or failed, or deactivated after being active.")]
        [MapsToParameter(index: 2)]
        public TriggerData relatesToTrigger;// link to trigger object
        
        /// <summary>
        /// Index 3. When this value is missing and fewer than five parameters are stored,
        /// fillUnspecifiedFields fills it as "False".
        /// </summary>
        [ExposeInEditor]
        [DustFleetEditorDoc("Display a button on the tutorial message")]
        [MapsToParameter(index: 3)]
        public bool showButton;
        
        /// <summary>
        /// Index 4, linked through EditorShowIf to showButton being true.
        /// </summary>
        [ExposeInEditor]
        [DustFleetEditorDoc("Text for the tutorial message button")]
        [MapsToParameter(index: 4)]
        [EditorShowIf("showButton", true)]
        [LocalizedTextField]
        public string buttonText;
    }
}
