/*
 * Shows mission and tutorial messages one at a time from a queue. init stores the mission, creates
 * the queue and subscribes to the message, tutorial click and condition change events; incoming
 * messages are only queued, and Update dequeues the next one whenever none is showing, fills the
 * mission or tutorial box, starts any audio and records the start time. A message closes when its
 * time runs out, when its related trigger completes or deactivates, or when its close button is
 * pressed. The current and queued messages can be exported as command data and imported back.
 */
using JALNERO.Core.DFScript.Missions;
using JALNERO.Core.DFScript.Missions.Commands;
using JALNERO.Core.Events.Args;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Supervisor;
using JALNERO.Data;
using JALNERO.Data.DFScript;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using JALNERO.UI.Animation;
using TMPro;
using UnityEngine.UI;
using System;
using static JALNERO.Core.DFScript.Missions.Mission;

namespace JALNERO.UI.Tactical.MissionMessages
{
    public class MissionMessageManager : MonoBehaviour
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

        private Queue<MissionMessageForUI> missionMessages;
        private float missionMessageStartTime;
        /// <summary>
        /// Default seconds on screen for messages whose showDuration is 0, i.e. those without
        /// audio.
        /// </summary>
        private float missionMessageShowTime = 6;
        private string lastTitle = "@";

        private MissionMessageForUI currentMissionMessage;
        private Mission mission;

        public void init(Mission mission)
        {
            this.mission = mission;
            missionMessages = new Queue<MissionMessageForUI>();
            clearMessage();
            JALNERO.Service<SupervisorService>.GetInstance().events.MissionMessage += add;
            JALNERO.Service<SupervisorService>.GetInstance().events.TutorialMessage += add;
            JALNERO.Service<SupervisorService>.GetInstance().events.TutorialClick += checkButton;
            JALNERO.Service<SupervisorService>.GetInstance().events.MissionConditionStateChange += conditionStateChangeHandler;
        }

        private void OnDestroy()
        {
            JALNERO.Service<SupervisorService>.GetInstance().events.MissionMessage -= add;
            JALNERO.Service<SupervisorService>.GetInstance().events.TutorialMessage -= add;
            JALNERO.Service<SupervisorService>.GetInstance().events.TutorialClick -= checkButton;
            JALNERO.Service<SupervisorService>.GetInstance().events.MissionConditionStateChange -= conditionStateChangeHandler;
        }

        /// <summary>
        /// Reacts only when the changed condition is the current message's related trigger, matched
        /// by refName.
        /// </summary>
        void conditionStateChangeHandler(object sender, MissionConditionArgs e)
        {
            if (currentMissionMessage != null && currentMissionMessage.mm.relatesToTrigger != null && e.missionCondition.getRefName()==currentMissionMessage.mm.relatesToTrigger.refName)
            {
                checkCurrentMessageTrigger();
            }
        }

        /// <summary>
        /// Closes the message once its trigger is no longer incomplete, or was active and now
        /// isn't, then moves on to the next queued one. While the trigger stays incomplete, or
        /// while the message waits for a closing button press, the start time is reset to now on
        /// every call, so the display timer can't run out; Update calls this each frame.
        /// </summary>
        void checkCurrentMessageTrigger()
        {
            if (currentMissionMessage.mm.relatesToTrigger != null)
            {
                if (mission.triggers[currentMissionMessage.mm.relatesToTrigger.refName].getConditionCompletionState() != Core.DFScript.ConditionCompletionState.Incomplete || (!mission.triggers[currentMissionMessage.mm.relatesToTrigger.refName].isActive() && mission.triggers[currentMissionMessage.mm.relatesToTrigger.refName].wasActive()))
                {
                    clearMessage();
                    getNextMessageIfNeededAvailable();
                    return;
                }
            }

            if((currentMissionMessage.mm.relatesToTrigger != null && mission.triggers[currentMissionMessage.mm.relatesToTrigger.refName].getConditionCompletionState() == Core.DFScript.ConditionCompletionState.Incomplete) || (currentMissionMessage.mm.showButton && currentMissionMessage.mm.closeOnButtonPress))
            {
                missionMessageStartTime = Time.unscaledTime;
            }
        }

        /// <summary>
        /// Both overloads only queue: building the message resolves parameters and loads assets
        /// when it is queued, but nothing is shown until Update.
        /// </summary>
        public void add(object sender, MissionMessageArgs e)
        {
            missionMessages.Enqueue(new MissionMessageForUI(e.mission, e.missionMessageData));
        }

        public void add(object sender, TutorialMessageArgs e)
        {
            missionMessages.Enqueue(new MissionMessageForUI(e.mission, e.missionMessageData));
        }

        /// <summary>
        /// Each frame: show the next message if idle, check its trigger, then close it once its
        /// time is up. With showDuration 5.5 and a start at 100 seconds of unscaled time, it closes
        /// on the first frame after 105.5; without audio it closes after 106.
        /// </summary>
        private void Update()
        {
            getNextMessageIfNeededAvailable();

            if (currentMissionMessage!=null)
            {
                checkCurrentMessageTrigger();
            }

            if (currentMissionMessage!=null)
            {
                if ((currentMissionMessage.showDuration != 0) && ((missionMessageStartTime + currentMissionMessage.showDuration) < Time.unscaledTime))
                {
                    clearMessage();
                    getNextMessageIfNeededAvailable();
                }
                else if ((currentMissionMessage.showDuration == 0) && ((missionMessageStartTime + missionMessageShowTime) < Time.unscaledTime))
                {
                    clearMessage();
                    getNextMessageIfNeededAvailable();
                }
            }
        }

        /// <summary>
        /// A message is dequeued only when none is current, so messages never overlap.
        /// </summary>
        void getNextMessageIfNeededAvailable()
        {
            if (missionMessages.Count > 0 && currentMissionMessage == null)
            {
                getNextNotification();
            }
        }

        /// <summary>
        /// Chooses the box by sourceFilter: the tutorial box shows only the text and button, the
        /// mission box also a title and portrait.
        /// </summary>
        private void getNextNotification()
        {
            currentMissionMessage = missionMessages.Dequeue();

            // The lowered filter is compared against a lower-case literal.
            if (currentMissionMessage.mm.sourceFilter.ToLower() != "tutorialmessage")
            {
                messageBox.SetActive(true);

                lastTitle = title.text;
                title.setText(currentMissionMessage.getTitle());
                description.setText(currentMissionMessage.mm.messageText);

                icon.sprite = currentMissionMessage.getSprite();


                if (currentMissionMessage.mm.showButton)
                {
                    messageButtonContainer.SetActive(true);
                    messageButtonText.text = currentMissionMessage.mm.buttonText;
                }
                else
                {
                    messageButtonContainer.SetActive(false);
                }
            }
            else
            {
                tutorialMessageBox.SetActive(true);

                lastTitle = "";
                tutorialDescription.setText(currentMissionMessage.mm.messageText);

                if (currentMissionMessage.mm.showButton)
                {
                    tutorialButtonContainer.SetActive(true);
                    tutorialButtonText.text = currentMissionMessage.mm.buttonText;
                }
                else
                {
                    tutorialButtonContainer.SetActive(false);
                }
            }

            // The audio event carries the sourceFilter along with the clip.
            if (currentMissionMessage.mm.messageAudioFile != null)
            {
                JALNERO.Service<SupervisorService>.GetInstance().events.FireMissionMessageAudio(currentMissionMessage.mm.sourceFilter, currentMissionMessage.mm.messageAudioFile);
            }

            // Unscaled time keeps the display timer running while the game is paused or slowed.
            missionMessageStartTime = Time.unscaledTime;
        }

        /// <summary>
        /// Only closes messages that have a button and close on press, and only for the two button
        /// tags; the next message follows on a later Update.
        /// </summary>
        void checkButton(object sender, GameEventTutorialArgs e)
        {
            if(currentMissionMessage!=null && currentMissionMessage.mm.showButton && currentMissionMessage.mm.closeOnButtonPress)
            {
                if (e.tutorialItemTag == "tutorialMessage/button" || e.tutorialItemTag == "missionMessage/button")
                {
                    clearMessage();
                    
                }
            }
        }


        /// <summary>
        /// Hides both boxes and drops the current message; the queue is left as it is.
        /// </summary>
        void clearMessage()
        {
            messageBox.SetActive(false);
            tutorialMessageBox.SetActive(false);
            currentMissionMessage = null;
        }

        /// <summary>
        /// Current message first, then the queue in order, so importing restores the same sequence,
        /// with the current message shown again from the start.
        /// </summary>
        public List<DFScriptController.CommandData> exportStateData()
        {
            List<DFScriptController.CommandData> outputData = new List<DFScriptController.CommandData>();
            if (currentMissionMessage != null)
            {
                outputData.Add(currentMissionMessage.cd);
            }

            List<MissionMessageForUI> allMissionMessages = missionMessages.ToList();
            for (int i = 0; i < allMissionMessages.Count; i++)
            {
                outputData.Add(allMissionMessages[i].cd);
            }
            return outputData;
        }

        /// <summary>
        /// Routes by command name the same way the MissionMessageForUI constructor does, and
        /// appends to whatever is already queued.
        /// </summary>
        public void importStateData(List<DFScriptController.CommandData> importedMessages)
        {
            for (int i = 0; i < importedMessages.Count; i++)
            {
                if (importedMessages[i].command == "TutorialMessage")
                {
                    add(null, new TutorialMessageArgs() { mission = mission, missionMessageData = importedMessages[i] });
                }
                else
                {
                    add(null, new MissionMessageArgs() { mission = mission, missionMessageData = importedMessages[i] });
                }
            }
        }
    }
}
