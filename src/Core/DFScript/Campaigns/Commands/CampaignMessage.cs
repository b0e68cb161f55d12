/*
 * Script command data for a message shown to the player. It holds sender, portrait, text, optional
 * audio, an optional clearing trigger, an optional button and voiceover notes in parameter slots 0
 * through 9. The class has no logic: its attributes decide which fields the editor shows, which
 * must be filled and which are localized. A field named delay is hidden from the editor, and the
 * command is marked as needing the campaign manager.
 */
using JALNERO.Core.Attributes;
using JALNERO.Core.DFScript.Common;
using JALNERO.Data.DFScript;
using UnityEngine;

namespace JALNERO.Core.DFScript.Campaigns.Commands
{
  [DustFleetEditorDoc("Shows the player a message.")]
  [HideEditorFields("delay")]
  [CampaignCommandRequiresManager]
  public class CampaignMessage : BaseCommand
  {
    [DustFleetEditorDoc("Name of the sender")]
    [ExposeInEditor]
    [MapsToParameter(0)]
    [ValidationIsRequiredField]
    [EditorFieldName("Sender name")]
    [LocalizedTextField]
    public string senderName;

    [DustFleetEditorDoc("What portrait to use")]
    [ExposeInEditor]
    [MapsToParameter(1)]
    [ValidationIsRequiredField]
    [EditorFieldName("Portrait source")]
    public CampaignMessagePortraitSource portraitSource;

    /// <summary>
    /// The editor shows this only when portraitSource is SelectPortrait, yet it still carries the
    /// required-field marker.
    /// </summary>
    [DustFleetEditorDoc("Portrait file")]
    [ExposeInEditor]
    [MapsToParameter(2)]
    [ValidationIsRequiredField]
    [EditorFieldName("Image")]
    [EditorShowIf("portraitSource", CampaignMessagePortraitSource.SelectPortrait)]
    public Sprite messagePortrait;

    [DustFleetEditorDoc("The content of the message")]
    [ExposeInEditor]
    [MapsToParameter(3)]
    [ValidationIsRequiredField]
    [EditorFieldName("Message text")]
    [LocalizedTextField]
    [EditorFieldOptions(EditorFieldOptions.EditorFieldOption.MultilineInput)]
    public string messageText;

    /// <summary>
    /// Unlike the four fields above, this has no required marker, so a message may be set up
    /// without audio.
    /// </summary>
    [DustFleetEditorDoc("The audio file to play with the message")]
    [ExposeInEditor]
    [MapsToParameter(4)]
    [EditorFieldName("Audio file")]
    public AudioClip messageAudioFile;

    /// <summary>
    /// This is optional. When it is left unset, the message has no trigger tied to its clearing.
    /// </summary>
    [DustFleetEditorDoc("A trigger that the message relates to. The message will not be shown if the trigger is completed or failed, or deactivated after being active.")]
    [ExposeInEditor]
    [MapsToParameter(5)]
    [EditorFieldName("Clear on trigger")]
    public DFScriptController.TriggerData relatesToTrigger;

    [DustFleetEditorDoc("Display a button on the tutorial message")]
    [ExposeInEditor]
    [MapsToParameter(6)]
    [EditorFieldName("Show button")]
    public bool showButton;

    /// <summary>
    /// This field and closeOnButtonPress appear in the editor only when showButton is true.
    /// </summary>
    [DustFleetEditorDoc("Text for the tutorial message button")]
    [ExposeInEditor]
    [MapsToParameter(7)]
    [EditorFieldName("Button label")]
    [EditorShowIf("showButton", true)]
    [LocalizedTextField]
    public string buttonText;

    [DustFleetEditorDoc("Automatically close the message when the button is pressed")]
    [ExposeInEditor]
    [MapsToParameter(8)]
    [EditorFieldName("Close on button press")]
    [EditorShowIf("showButton", true)]
    public bool closeOnButtonPress;

    /// <summary>
    /// This has no editor field name and no required marker, but it still fills slot 9 like the
    /// other parameters.
    /// </summary>
    [DustFleetEditorDoc("Notes for voiceover export")]
    [ExposeInEditor]
    [MapsToParameter(9)]
    public string voNotes;
  }
}
