/*
 * Script command data for a pop-up message: action type, title, body, banner image and optional
 * audio, followed by fields whose visibility depends on the action type. The class holds no logic.
 * A field named delay is hidden from the editor, and the command is marked as needing the campaign
 * manager.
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
  public class CampaignPopUpMessage : BaseCommand
  {
    /// <summary>
    /// The chosen value decides which trailing fields appear: buttonText for Continue, and
    /// showLoadButton and showCredits for EndCampaign.
    /// </summary>
    [DustFleetEditorDoc("What type of message is this?")]
    [ExposeInEditor]
    [MapsToParameter(0)]
    [ValidationIsRequiredField]
    [EditorFieldName("")]
    public CampaignPopUpMessageActionType messageActionType;

    [DustFleetEditorDoc("Title of the message")]
    [ExposeInEditor]
    [MapsToParameter(1)]
    [ValidationIsRequiredField]
    [EditorFieldName("")]
    [LocalizedTextField]
    public string title;

    [DustFleetEditorDoc("The content of the message")]
    [ExposeInEditor]
    [MapsToParameter(2)]
    [ValidationIsRequiredField]
    [EditorFieldName("")]
    [LocalizedTextField]
    [EditorFieldOptions(EditorFieldOptions.EditorFieldOption.MultilineInput)]
    public string bodyText;

    /// <summary>
    /// This is required, unlike the audio field below. The field name records the expected 1000x300
    /// banner size.
    /// </summary>
    [DustFleetEditorDoc("An image that is shown with the message.")]
    [ExposeInEditor]
    [MapsToParameter(3)]
    [ValidationIsRequiredField]
    [EditorFieldName("Banner image (1000x300)")]
    public Sprite messageBanner;

    [DustFleetEditorDoc("The audio file to play with the message")]
    [ExposeInEditor]
    [MapsToParameter(4)]
    [EditorFieldName("")]
    public AudioClip messageAudioFile;

    [DustFleetEditorDoc("Text for the message action button")]
    [ExposeInEditor]
    [MapsToParameter(5)]
    [EditorShowIf("messageActionType", CampaignPopUpMessageActionType.Continue)]
    [LocalizedTextField]
    public string buttonText;

    /// <summary>
    /// This bool and showCredits default to false, so an EndCampaign pop-up shows neither unless
    /// they are checked.
    /// </summary>
    [DustFleetEditorDoc("Check to show the load game button on the pop up")]
    [ExposeInEditor]
    [MapsToParameter(6)]
    [EditorShowIf("messageActionType", CampaignPopUpMessageActionType.EndCampaign)]
    public bool showLoadButton;

    [DustFleetEditorDoc("Check to load the credits after the campaign ends.")]
    [ExposeInEditor]
    [MapsToParameter(7)]
    [EditorShowIf("messageActionType", CampaignPopUpMessageActionType.EndCampaign)]
    public bool showCredits;
  }
}
