/*
 * Wraps one campaign script command for the message UI, turning its raw parameters into either a
 * tutorial message or a campaign message depending on the command name. The constructor builds
 * exactly one of tm and cm, so every accessor checks the command before reading them. Title and
 * portrait come from the campaign message's sender, and senders written as special:name are mapped
 * to built-in titles and icons.
 */
using JALNERO.Core;
using JALNERO.Core.DFScript.Campaigns;
using JALNERO.Core.DFScript.Campaigns.Commands;
using JALNERO.Data.DFScript;
using UnityEngine;

namespace JALNERO.UI.Tactical.CampaignMessages {
    public class CampaignMessageForUI {
        public Campaign campaign;
        public DFScriptController.CommandData cd;
        public CampaignMessage cm;
        public TutorialMessage tm;
        /// <summary>
        /// Seconds to keep the message up. It stays 0 when there is no audio, and the manager then
        /// uses its own default time.
        /// </summary>
        public float showDuration;
        
        public CampaignMessageForUI(Campaign campaign, DFScriptController.CommandData cd) {
            this.campaign = campaign;
            this.cd = cd;

            if (cd.command == "TutorialMessage") {
                tm = createHydratedTutorialMessage(cd);
                
                if (tm.messageAudioFile != null) {
                    // Audio length plus one second, so a 4.5 s clip gives 5.5 s.
                    showDuration = tm.messageAudioFile.length + 1f;
                }
            }
            else {
                cm = createHydratedCampaignMessage(cd);

                if (cm.messageAudioFile != null) {
                    showDuration = cm.messageAudioFile.length + 1f;
                }
            }
        }

        public string getTitle() {

            if (isSpecial()) return getSpecialTitle();
            // Tutorial messages have no sender, so they show no title or portrait.
            if (cd.command == "TutorialMessage") return "";
            return cm.senderName;
        }

        public Sprite getSprite() {

            if (isSpecial()) return getSpecialSprite();
            if (cd.command == "TutorialMessage") return null;
            return cm.messagePortrait;
        }

        /// <summary>
        /// The sender is read after localization. The prefix must be exactly special, while the
        /// part after the colon is compared in lower case.
        /// </summary>
        public bool isSpecial() {
            return cd.command == "CampaignMessage" &&
                     cm.senderName.Split(':')[0] == "special";
        }

        public Sprite getSpecialSprite()
        {
            if (cd.command == "CampaignMessage" &&
                cm.senderName.Split(':')[1].ToLower() == "fleetcommand")
            {
                return Service<IconService>.GetInstance().getFleetCommandMessageIcon();
            }
            return null;
        }

        public string getSpecialTitle()
        {
            if (cd.command == "CampaignMessage") {
            
                if (cm.senderName.Split(':')[1].ToLower() == "fleetcommand")
                {
                    return "Fleet Command";
                }
                // Any special sender other than fleetcommand gets a fixed fallback title and no
                // sprite.
                return "Unknown";
            }
            return "";

            
        }

        public CampaignMessage createHydratedCampaignMessage(DFScriptController.CommandData commandData)
        {
            CampaignMessage cm = new CampaignMessage();

            // Each text field is looked up under the command's translation key plus /params/ and
            // the field name, with the raw parameter value passed along as well.
            cm.senderName = Database.Localization.Localize.GetText(campaign.campaignData.getCommandTranslationKey(commandData.refName) + "/params/senderName", commandData.parameterData.getValue("senderName"));
            // Enum.Parse is case-sensitive and throws on a name that is not a
            // CampaignMessagePortraitSource member.
            cm.portraitSource = (CampaignMessagePortraitSource)System.Enum.Parse(typeof(CampaignMessagePortraitSource), commandData.parameterData.getValue("portraitSource"));
            cm.messagePortrait = campaign.campaignPackage.loadAsset<Sprite>(commandData.parameterData.getValue("messagePortrait"));
            cm.messageText = Database.Localization.Localize.GetText(campaign.campaignData.getCommandTranslationKey(commandData.refName) + "/params/messageText", commandData.parameterData.getValue("messageText"));
            cm.messageAudioFile = campaign.campaignPackage.loadAsset<AudioClip>(commandData.parameterData.getValue("messageAudioFile"));


            // The loop has no break, so if several triggers share the refName the last one is
            // kept. With no match, relatesToTrigger stays null.
            for (int i = 0; i < campaign.campaignData.triggers.Count; i++) {
                if (commandData.parameterData.getValue("relatesToTrigger") == campaign.campaignData.triggers[i].refName) {
                    cm.relatesToTrigger = campaign.campaignData.triggers[i];
                }
            }

            // Any value bool.TryParse rejects counts as false: true or True gives true, while yes
            // gives false.
            if (!bool.TryParse(commandData.parameterData.getValue("showButton"), out bool result)) {
                result = false;
            }
            cm.showButton = result;
            cm.buttonText = Database.Localization.Localize.GetText(campaign.campaignData.getCommandTranslationKey(commandData.refName) + "/params/buttonText", commandData.parameterData.getValue("buttonText"));
            if (!bool.TryParse(commandData.parameterData.getValue("closeOnButtonPress"), out bool otherResult)) {
                otherResult = false;
            }
            cm.closeOnButtonPress = otherResult;

            return cm;

        }

        public TutorialMessage createHydratedTutorialMessage(DFScriptController.CommandData commandData) {
            TutorialMessage tm = new TutorialMessage();

            tm.messageText = Database.Localization.Localize.GetText(campaign.campaignData.getCommandTranslationKey(commandData.refName) + "/params/messageText", commandData.parameterData.getValue("messageText"));
            
            // The audio clip is only looked up when the command has more than one parameter.
            // Otherwise messageAudioFile stays unset and showDuration stays 0.
            if (commandData.parameterData.parameters.Count > 1) {
                tm.messageAudioFile = campaign.campaignPackage.loadAsset<AudioClip>(commandData.parameterData.getValue("messageAudioFile"));
            }

            for (int i = 0; i < campaign.campaignData.triggers.Count; i++) {
                if (commandData.parameterData.getValue("relatesToTrigger") == campaign.campaignData.triggers[i].refName) {
                    tm.relatesToTrigger = campaign.campaignData.triggers[i];
                }
            }

            if (!bool.TryParse(commandData.parameterData.getValue("showButton"), out bool result)) {
                result = false;
            }
            tm.showButton = result;
            tm.buttonText = Database.Localization.Localize.GetText(campaign.campaignData.getCommandTranslationKey(commandData.refName) + "/params/buttonText", commandData.parameterData.getValue("buttonText"));
            // Like the campaign version, this reads its own closeOnButtonPress parameter.
            if (!bool.TryParse(commandData.parameterData.getValue("closeOnButtonPress"), out bool otherResult)) {
                otherResult = false;
            }
            tm.closeOnButtonPress = otherResult;

            return tm;
        }
    }
}
