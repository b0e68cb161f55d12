/*
 * Shows campaign and tutorial messages one at a time from a queue fed by campaign events. init
 * must run first: it creates the queue and subscribes the handlers that OnDestroy later removes.
 * Each Update puts the next message on screen when none is showing, rechecks the shown message's
 * linked trigger, and clears the message once its time runs out. Trigger changes and tutorial
 * button clicks can clear it earlier. The queue and the current message can be exported as raw
 * command data and rebuilt later through importStateData.
 */
using System.Collections.Generic;
using System.Linq;
using JALNERO.Core;
using JALNERO.Core.DFScript.Campaigns;
using JALNERO.Core.Events;
using JALNERO.Core.Events.Args;
using JALNERO.Core.Supervisor;
using JALNERO.Data.DFScript;
using JALNERO.UI.Animation;
using JALNERO.Database.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.Tactical.CampaignMessages  {
    public class CampaignMessageManager : MonoBehaviour
    {
        public GameObject messageBox;
        public GameObject tutorialMessageBox;
        
        public TextPrinter title;
        public TextPrinter description;
        public Image icon;
        public GameObject messageButtonContainer;
        public TextPrinter messageButtonText;
        

        public TextPrinter tutorialDescription;
        public GameObject tutorialButtonContainer;
        public TextPrinter tutorialButtonText;

        private string lastTitle = "@";
        /// <summary>
        /// Fallback on-screen time in seconds for messages whose showDuration is 0.
        /// </summary>
        private float campaignMessageShowTime = 6f;

        /// <summary>
        /// Messages wait here in arrival order; only currentCampaignMessage is on screen.
        /// </summary>
        private Queue<CampaignMessageForUI> campaignMessages;
        private float campaignMessageStartTime;
        private CampaignMessageForUI currentCampaignMessage;
        private Campaign campaign;

        public void init(Campaign campaign)
        {
            this.campaign = campaign;
            campaignMessages = new Queue<CampaignMessageForUI>();
            // Hides both boxes so no stale message shows before the first one is dequeued.
            clearMessage();
            Service<SupervisorService>.GetInstance().events.CampaignMessage += add;
            Service<SupervisorService>.GetInstance().events.CampaignTutorialMessage += add;
            Service<SupervisorService>.GetInstance().events.TutorialClick += checkButton;
            Service<SupervisorService>.GetInstance().events.CampaignConditionStateChange += conditionStateChangeHandler;
        }

        private void OnDestroy()
        {
            Service<SupervisorService>.GetInstance().events.CampaignMessage -= add;
            Service<SupervisorService>.GetInstance().events.CampaignTutorialMessage -= add;
            Service<SupervisorService>.GetInstance().events.TutorialClick -= checkButton;
            Service<SupervisorService>.GetInstance().events.CampaignConditionStateChange -= conditionStateChangeHandler;

        }

        /// <summary>
        /// A recheck happens only when the changed condition's refName matches the shown message's
        /// trigger. When no message is shown, nothing happens.
        /// </summary>
        private void conditionStateChangeHandler(object sender, CampaignConditionArgs e)
        {
            if (currentCampaignMessage != null) 
            {
                if (currentCampaignMessage.cm != null) 
                { 
                    if (currentCampaignMessage.cm.relatesToTrigger != null) 
                    { 
                        if (e.campaignCondition.getRefName() == currentCampaignMessage.cm.relatesToTrigger.refName) checkCurrentMessageTrigger();
                    }
                }
                else if (currentCampaignMessage.tm != null) {
                    if (currentCampaignMessage.tm.relatesToTrigger != null) 
                    {
                        if (e.campaignCondition.getRefName() == currentCampaignMessage.tm.relatesToTrigger.refName) checkCurrentMessageTrigger();
                    }
                }
                
            }
        }

        /// <summary>
        /// A message closes once its trigger is no longer Incomplete, or has been active and has
        /// now stopped; the next queued message then shows at once.
        /// </summary>
        private void checkCurrentMessageTrigger()
        {
            if (currentCampaignMessage.cm != null) { 
                if (currentCampaignMessage.cm.relatesToTrigger != null) 
                { 
                    // The message holds only the trigger's data entry, so the live state is read
                    // from the campaign's triggers under the same refName.
                    if (campaign.triggers[currentCampaignMessage.cm.relatesToTrigger.refName].getConditionCompletionState() != Core.DFScript.ConditionCompletionState.Incomplete ||
                        (campaign.triggers[currentCampaignMessage.cm.relatesToTrigger.refName].isActive() == false &&
                        campaign.triggers[currentCampaignMessage.cm.relatesToTrigger.refName].wasActive()))
                    {
                        clearMessage();
                        getNextMessageIfNeededAvailable();
                        return;
                    }
                }

                // A message whose trigger is still Incomplete, or that waits for a closing button
                // press, has its start time moved to now on every check. Because Update runs this
                // check each frame before the timeout test, such a message never times out and
                // stays until its trigger or button closes it.
                if ((currentCampaignMessage.cm.relatesToTrigger != null &&
                    campaign.triggers[currentCampaignMessage.cm.relatesToTrigger.refName].getConditionCompletionState() == Core.DFScript.ConditionCompletionState.Incomplete) 
                    || (currentCampaignMessage.cm.showButton && currentCampaignMessage.cm.closeOnButtonPress))
                {
                    //reset the timer.
                    campaignMessageStartTime = Time.unscaledTime;
                }    
            }
            else if (currentCampaignMessage.tm != null)
            {
                if (currentCampaignMessage.tm.relatesToTrigger != null) 
                { 
                    if (campaign.triggers[currentCampaignMessage.tm.relatesToTrigger.refName].getConditionCompletionState() != Core.DFScript.ConditionCompletionState.Incomplete ||
                        (campaign.triggers[currentCampaignMessage.tm.relatesToTrigger.refName].isActive() == false &&
                        campaign.triggers[currentCampaignMessage.tm.relatesToTrigger.refName].wasActive()))
                    {
                        clearMessage();
                        getNextMessageIfNeededAvailable();
                        return;
                    }
                }

                if ((currentCampaignMessage.tm.relatesToTrigger != null &&
                    campaign.triggers[currentCampaignMessage.tm.relatesToTrigger.refName].getConditionCompletionState() == Core.DFScript.ConditionCompletionState.Incomplete) 
                    || (currentCampaignMessage.tm.showButton && currentCampaignMessage.tm.closeOnButtonPress))
                {
                    //reset the timer.
                    campaignMessageStartTime = Time.unscaledTime;
                }

            }
        }

        public void add(object sender, CampaignMessageArgs e)
        {
            // Both overloads wrap the event's command data the same way, and the wrapper uses the
            // command name to decide which kind of message it is.
            campaignMessages.Enqueue(new CampaignMessageForUI(e.campaign, e.campaignMessageData));
        }

        public void add(object sender, CampaignTutorialMessageArgs e)
        {
            campaignMessages.Enqueue(new CampaignMessageForUI(e.campaign, e.campaignMessageData));
        }

        void Update()
        {
            // Dequeueing runs before the trigger check, so a newly shown message is checked in the
            // same frame.
            getNextMessageIfNeededAvailable();


            if (currentCampaignMessage != null)
            {
                checkCurrentMessageTrigger();  
            }

            //onscreen message time checker.
            if (currentCampaignMessage != null && 
                (((currentCampaignMessage.showDuration != 0f) && ((campaignMessageStartTime + currentCampaignMessage.showDuration) < Time.unscaledTime)) || 
                ((currentCampaignMessage.showDuration == 0f) && ( campaignMessageStartTime + campaignMessageShowTime) < Time.unscaledTime )))
            {
                // For example, a message shown at 10.0 with showDuration 5.5 clears once
                // Time.unscaledTime passes 15.5; with showDuration 0 it would clear after 16.0.
                // Unscaled time keeps the countdown independent of the game's time scale.
                clearMessage();
                // The next queued message appears in the same frame, without a gap.
                getNextMessageIfNeededAvailable();
            }

        }


        private void getNextMessageIfNeededAvailable()
        {
            if (campaignMessages.Count > 0 && currentCampaignMessage == null)
            {
                getNextNotification();
            }
        }



        private void getNextNotification()
        {
            currentCampaignMessage = campaignMessages.Dequeue();
            if (currentCampaignMessage.cd.command != "TutorialMessage")
            {
                messageBox.SetActive(true);
                lastTitle = title.text;
                title.setText(currentCampaignMessage.getTitle());
                // Campaign messages use the main box with title, portrait and an optional button.
                // Their audio is handed off through the mission message audio event together with
                // the title.
                description.setText(currentCampaignMessage.cm.messageText);
                icon.sprite = currentCampaignMessage.getSprite();
                if (currentCampaignMessage.cm.showButton)
                {
                    messageButtonContainer.SetActive(true);
                    messageButtonText.text = currentCampaignMessage.cm.buttonText;
                }
                else
                {
                    messageButtonContainer.SetActive(false);
                }

                if (currentCampaignMessage.cm.messageAudioFile != null) {
                    Service<SupervisorService>.GetInstance().events.FireMissionMessageAudio(currentCampaignMessage.getTitle(), currentCampaignMessage.cm.messageAudioFile);
                }
            }
            else
            {
                // Tutorial messages use their own box with only text and an optional button, and
                // they fire no audio event.
                tutorialMessageBox.SetActive(true);
                lastTitle = "";
                tutorialDescription.setText(currentCampaignMessage.tm.messageText);
                if (currentCampaignMessage.tm.showButton)
                {
                    tutorialButtonContainer.SetActive(true);
                    tutorialButtonText.text = currentCampaignMessage.tm.buttonText;
                }
                else
                {
                    tutorialButtonContainer.SetActive(false);
                }
            }

            // The timeout is measured from here, unless checkCurrentMessageTrigger keeps moving it
            // forward.
            campaignMessageStartTime = Time.unscaledTime;

        }

        /// <summary>
        /// Hides both boxes whichever kind was shown. The next message is taken only by the caller
        /// or by the next Update.
        /// </summary>
        void clearMessage()
        {
            messageBox.SetActive(false);
            tutorialMessageBox.SetActive(false);
            currentCampaignMessage = null;
        }

        void checkButton(System.Object sender, GameEventTutorialArgs e)
        {
            if (currentCampaignMessage != null)
            {
                if ((currentCampaignMessage.cm != null && currentCampaignMessage.cm.showButton && currentCampaignMessage.cm.closeOnButtonPress) ||
                   (currentCampaignMessage.tm != null && currentCampaignMessage.tm.showButton && currentCampaignMessage.tm.closeOnButtonPress))
                {
                    // A click closes the message only if the message has a button set to close it
                    // and the clicked tag is one of the two message buttons. The next message then
                    // appears on the next Update.
                    if ((e.tutorialItemTag == "tutorialMessage/button") || (e.tutorialItemTag == "campaignMessage/button"))
                    {
                        clearMessage();
                    }
                }
            }
        }

        public List<DFScriptController.CommandData> exportStateData()
        {
            List<DFScriptController.CommandData> messages = new List<DFScriptController.CommandData>();
            if (currentCampaignMessage != null)
            {
                // The on-screen message is exported first, then the queue in order, so after
                // import it shows again first with a fresh timer.
                messages.Add(currentCampaignMessage.cd);
            }

            List<CampaignMessageForUI> remaining = campaignMessages.ToList();
            for (int i = 0; i < remaining.Count; i++)
            {
                messages.Add(remaining[i].cd);
            }

            return messages;
        }

        /// <summary>
        /// Imported commands are appended to whatever is already queued and rebuilt through the
        /// same add overloads, using this manager's campaign and no event sender.
        /// </summary>
        public void importStateData(List<DFScriptController.CommandData> importedMessages)
        {
            for (int i = 0; i < importedMessages.Count; i++)
            {
                if (importedMessages[i].command == "TutorialMessage")
                {
                    add(null, new CampaignTutorialMessageArgs() { campaign = campaign, campaignMessageData = importedMessages[i]});
                }
                else
                {
                    add(null, new CampaignMessageArgs() { campaign = campaign, campaignMessageData = importedMessages[i] });
                }
            }
        }
    }
}
