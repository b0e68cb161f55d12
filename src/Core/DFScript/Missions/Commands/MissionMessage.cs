/*
 * Script command describing a message shown to the player, with fourteen parameters in slots 0 to
 * 13. sourceType decides whether the editor shows itemGroup or sourceFilter, and useCustomName,
 * portraitSource and showButton each reveal their dependent fields the same way. It combines the
 * fields of MissionMessageLegacy and MissionMessageLegacyCustom and adds portrait, trigger-link
 * and button options. Slot numbers stay fixed whichever options are chosen, so every instance has
 * all fourteen slots.
 */
using JALNERO.Core.Attributes;
using JALNERO.Core.Starmap;
using JALNERO.Data;
using JALNERO.Data.DFScript;


using UnityEngine;

namespace JALNERO.Core.DFScript.Missions.Commands
{
    [DustFleetEditorDoc("Shows the player a message from the specified item group.")]
    public class MissionMessage : JALNERO.Core.DFScript.Common.BaseCommand
    {
        [ExposeInEditor]
        [MapsToParameter(0)]
        [ValidationIsRequiredField]
        [EditorFieldName("")]
        [DustFleetEditorDoc("Where the message is coming from")]
        public MissionMessageSource sourceType;

        [ExposeInEditor]
        [MapsToParameter(1)]
        [ValidationIsRequiredField]
        [EditorFieldName("")]
        [EditorShowIf("sourceType", MissionMessageSource.ItemGroup)]
        [DustFleetEditorDoc("The item group that transmits the message")]
        public ItemGroupData itemGroup;

        [ExposeInEditor]
        [MapsToParameter(2)]
        [ValidationIsRequiredField]
        [EditorFieldName("")]
        [EditorShowIf("sourceType", MissionMessageSource.FindShip)]
        [DustFleetEditorDoc("To find a ship: “find:<factionId>:<WeightClass>” (eg “find:0:Frigate” for a player frigate). " +
                            "To send from Fleet Command: “special:FleetCommand”")]
        public string sourceFilter;

        [ExposeInEditor]
        [MapsToParameter(3)]
        [ValidationIsRequiredField]
        [EditorFieldName("")]
        [DustFleetEditorDoc("Check this to enter a custom name to accompany the message")]
        public bool useCustomName;

        [ExposeInEditor]
        [MapsToParameter(4)]
        [ValidationIsRequiredField]
        [EditorFieldName("")]
        [EditorShowIf("useCustomName", true)]
        [LocalizedTextField]
        [DustFleetEditorDoc("The custom name")]
        public string customName;
        
        [ExposeInEditor]
        [MapsToParameter(5)]
        [ValidationIsRequiredField]
        [EditorFieldName("")]
        [DustFleetEditorDoc("What portrait to use")]
        public MissionMessagePortraitSource portraitSource;
        
        [ExposeInEditor]
        [MapsToParameter(6)]
        [ValidationIsRequiredField]
        [EditorFieldName("")]
        [EditorShowIf("portraitSource", MissionMessagePortraitSource.SelectPortrait)]
        [DustFleetEditorDoc("Portrait file")]
        public Sprite messagePortrait;

        [ExposeInEditor]
        [MapsToParameter(7)]
        [ValidationIsRequiredField]
        [EditorFieldName("")]
        [LocalizedTextField,
         EditorFieldOptions(EditorFieldOptions.EditorFieldOption.MultilineInput)]
        [DustFleetEditorDoc("The content of the message")]
        public string messageText;

        [ExposeInEditor]
        [MapsToParameter(8)]
        [EditorFieldName("")]
        [DustFleetEditorDoc("The audio file to play with the message")]
        public AudioClip messageAudioFile;

        [ExposeInEditor]
        [MapsToParameter(9)]
        [DustFleetEditorDoc("A trigger that the message relates to. The message will not be shown if the trigger is completed or failed, or deactivated" +
                            " after being active.")]
        public DFScriptController.TriggerData relatesToTrigger;
        
        [ExposeInEditor]
        [MapsToParameter(10)]
        [DustFleetEditorDoc("Display a button on the tutorial message")]
        public bool showButton;
        
        [ExposeInEditor]
        [MapsToParameter(11)]
        [EditorShowIf("showButton", true)]
        [LocalizedTextField]
        [DustFleetEditorDoc("Text for the tutorial message button")]
        public string buttonText;

        [ExposeInEditor]
        [MapsToParameter(12)]
        [EditorShowIf("showButton", true)]
        [DustFleetEditorDoc("Automatically close the message when the button is pressed")]
        public bool closeOnButtonPress;
        
        [ExposeInEditor]
        [MapsToParameter(13)]
        [DustFleetEditorDoc("Notes for voiceover export")]
        public string voNotes;
    }
}
