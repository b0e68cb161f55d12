/*
 * Tutorial command describing a message shown to the player: localized multiline text, optional
 * audio, an optional trigger that suppresses the message, and an optional button. The six fields
 * fill parameter slots 0 to 5 in declaration order. The button's label and close-on-press settings
 * appear in the editor only while showButton is true.
 */
using JALNERO.Core.Attributes;
using JALNERO.Core.DFScript.Common;
using JALNERO.Core.Supervisor;
using UnityEngine;
using JALNERO.Data.DFScript;

namespace JALNERO.Core.DFScript.Campaigns.Commands
{
    [DustFleetEditorDoc("Shows the player a tutorial message.")]
    [HideEditorFields("delay")]
    [CampaignCommandRequiresManager]
    public class TutorialMessage : BaseCommand
    {
        /// <summary>
        /// The field label is an empty string, so the input is shown without a caption. The text is
        /// marked for localization and edited as multiline input.
        /// </summary>
        [DustFleetEditorDoc("The content of the message")]    
        [ExposeInEditor]
        [MapsToParameter(0)]
        [ValidationIsRequiredField]
        [EditorFieldName("")]
        [EditorFieldOptions(EditorFieldOptions.EditorFieldOption.MultilineInput)]
        [LocalizedTextField]
        public string messageText;

        [DustFleetEditorDoc("The audio file to play with the message")]
        [ExposeInEditor]
        [MapsToParameter(1)]
        [EditorFieldName("")]
        public AudioClip messageAudioFile;

        [DustFleetEditorDoc("A trigger that the message relates to. The message will not be shown if the trigger is completed or failed, or deactivated after being active.")]
        [ExposeInEditor]
        [MapsToParameter(2)]
        public DFScriptController.TriggerData relatesToTrigger;
        
        [DustFleetEditorDoc("Display a button on the tutorial message")]    
        [ExposeInEditor]
        [MapsToParameter(3)]
        public bool showButton;
        
        /// <summary>
        /// Shown in the editor only when showButton is true; closeOnButtonPress below uses the same
        /// condition.
        /// </summary>
        [DustFleetEditorDoc("Text for the tutorial message button")]    
        [ExposeInEditor]
        [MapsToParameter(4)]
        [EditorShowIf("showButton", true)]
        [LocalizedTextField]
        public string buttonText;
        
        [DustFleetEditorDoc("Automatically close the message when the button is pressed")]    
        [ExposeInEditor]
        [MapsToParameter(5)]
        [EditorShowIf("showButton", true)]
        public bool closeOnButtonPress;
    }
}
