/*
 * Fills a campaign pop-up modal from a script command's parameters. Title and body text are looked
 * up by keys built from the command's translation key plus "/params/<name>", with the raw
 * parameter value passed along. The banner sprite and audio clip are loaded from the campaign
 * package. Which buttons are visible depends on the action type and on two boolean flags. init
 * must run first, because createHydratedMessage reads campaign.
 */
using JALNERO.Core.DFScript.Campaigns;
using JALNERO.Core.DFScript.Campaigns.Commands;
using JALNERO.Core.Events.Args;
using JALNERO.Data.DFScript;
using JALNERO.Database.Localization;
using JALNERO.UI;
using JALNERO.UI.Buttons;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.Core.CampaignManager.UI.Modals
{
    public class PopUpMessageController : MonoBehaviour
    {
        public TextMeshProUGUI titleText;
        public TextMeshProUGUI bodyText;
        public Image bannerImage;
        public ConfigurableButton continueButton;
        public ConfigurableButton loadButton;
        public ConfigurableButton quitButton;
        public ConfigurableButton quitWithCreditsButton;
        public JALNERO.Core.DFScript.Campaigns.Campaign campaign;

        /// <summary>
        /// campaign is set before the message is built because every lookup below goes through
        /// campaign.campaignData or campaignPackage.
        /// </summary>
        public void init(CampaignPopUpMessageArgs modalDataObject)
        {
            campaign = modalDataObject.campaign;
            createHydratedMessage(modalDataObject.campaignPopUpMessageData);
        }

        public void createHydratedMessage(DFScriptController.CommandData commandData )
        {
            // Enum.Parse throws if messageActionType is not a member name, and this happens before
            // any UI is changed.
            var messageActionType = (CampaignPopUpMessageActionType) System.Enum.Parse(typeof(CampaignPopUpMessageActionType), commandData.parameterData.getValue("messageActionType"));

            // hydrate the text
            if (commandData.parameterData.getValue("title").Trim() != "")
            {
                titleText.gameObject.SetActive(true);
                // An empty or whitespace-only title hides the title object instead of showing
                // blank text.
                titleText.text = Localize.GetText(campaign.campaignData.getCommandTranslationKey(commandData.refName) + "/params/" + "title", commandData.parameterData.getValue("title"));
            }
            else
            {
                titleText.gameObject.SetActive(false);
            }


            // The body is always set, even when its parameter is empty.
            bodyText.text = Localize.GetText(campaign.campaignData.getCommandTranslationKey(commandData.refName) + "/params/" + "bodyText", commandData.parameterData.getValue("bodyText"));

            
            // hydrate the banner image
            Sprite bannerSprite = null;
            if (commandData.parameterData.getValue("messageBanner").Trim() != "")
            {
                bannerSprite = campaign.campaignPackage.loadAsset<Sprite>(commandData.parameterData.getValue("messageBanner"));
            }
            // When no banner is named or loading returns null, the image keeps whatever sprite it
            // already had.
            if (bannerSprite != null)
            {
                bannerImage.sprite = bannerSprite;
            }

            // hydrate the audio file
            if (commandData.parameterData.getValue("messageAudioFile").Trim() != "")
            {
                campaign.campaignPackage.loadAsset<AudioClip>(commandData.parameterData.getValue("messageAudioFile"));
            }




            // hydrate the action type
            if (messageActionType == CampaignPopUpMessageActionType.Continue) 
            {
                // The continue button's label is localised from the messageActionType parameter's
                // key, not from a fixed string.
                continueButton.setText(Localize.GetText(campaign.campaignData.getCommandTranslationKey(commandData.refName) + "/params/" + "messageActionType", commandData.parameterData.getValue("messageActionType")));
                continueButton.gameObject.SetActive(true);
                quitButton.gameObject.SetActive(false);
                quitWithCreditsButton.gameObject.SetActive(false);
            }
            else if (messageActionType == CampaignPopUpMessageActionType.EndCampaign)
            {
                // A showCredits value that bool.TryParse accepts, case-insensitively, picks
                // between the two quit buttons; a missing or unparseable value falls back to the
                // plain quit button. Any other action type leaves the continue and quit buttons as
                // they were.
                continueButton.gameObject.SetActive(false);
                bool resultCredits;
                if (bool.TryParse(commandData.parameterData.getValue("showCredits"), out resultCredits))
                {
                    quitButton.gameObject.SetActive(!resultCredits);
                    quitWithCreditsButton.gameObject.SetActive(resultCredits);
                    
                }
                else
                {
                    quitButton.gameObject.SetActive(true);
                    quitWithCreditsButton.gameObject.SetActive(false);
                    
                }
                
            }

            // hydrate any load checkpoint option
            
            bool result;
            // The load button is hidden unless showLoadButton parses as true.
            if (bool.TryParse(commandData.parameterData.getValue("showLoadButton"), out result))
            {
                loadButton.gameObject.SetActive(result);
            }
            else
            {
                loadButton.gameObject.SetActive(false);
            }
            
        }
    }
}
