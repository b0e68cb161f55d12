/*
 * Shows one player-visible mission timer at a time, in a box with its title and a minutes:seconds
 * countdown. init creates the queue, hides the box and subscribes to the supervisor's timer
 * events. Timers flagged showToPlayer are queued in activation order and removed on deactivate or
 * finish. Update shows the oldest queued timer whenever none is shown, and must not run before
 * init creates the list.
 */
using System.Collections.Generic;
using System.Resources;
using JALNERO.Core.DFScript.Missions;
using JALNERO.Core.Events.Args;
using JALNERO.Core.Supervisor;
using JALNERO.UI.Animation;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.Tactical
{
    public class MissionTimerManager : MonoBehaviour
    {
        public TextPrinter title;
        public Text timerText;
        public GameObject timerBox;
    
        List<MissionTimer> missionTimers;
        MissionTimer currentMissionTimer;

        public void init()
        {
            missionTimers = new List<MissionTimer>();
            
            clearTimer();

            Service<SupervisorService>.GetInstance().events.MissionTimerActivate += add;
            Service<SupervisorService>.GetInstance().events.MissionTimerDeactivate += remove;
            Service<SupervisorService>.GetInstance().events.MissionTimerFinish += remove;
        }

        void OnDestroy()
        {
            Service<SupervisorService>.GetInstance().events.MissionTimerActivate -= add;
            Service<SupervisorService>.GetInstance().events.MissionTimerDeactivate -= remove;
            Service<SupervisorService>.GetInstance().events.MissionTimerFinish -= remove;
        }

        /// <summary>
        /// Hidden timers are logged but never queued.
        /// </summary>
        public void add(object sender, MissionTimerArgs e)
        {
            if (e.missionTimer.missionTimerData.showToPlayer)
            {
                missionTimers.Add(e.missionTimer);
            }

            Debug.Log("Mission timer event: " + e.missionTimer.missionTimerData.displayName);
        }

        /// <summary>
        /// Removing the shown timer clears the box; the next Update then picks the new first entry.
        /// </summary>
        public void remove(object sender, MissionTimerArgs e)
        {
            if (e.missionTimer.missionTimerData.showToPlayer)
            {
                missionTimers.Remove(e.missionTimer);

                if (currentMissionTimer == e.missionTimer)
                {
                    clearTimer();
                }
            }
        }

        void Update()
        {
            if(missionTimers.Count > 0 && currentMissionTimer == null)
            {
                getNextTimer();
            }

            if(currentMissionTimer != null)
            {
                // For 125.7 seconds left this gives 2 and 5, shown as "2:05"; seconds below 10 get
                // a leading zero.
                int minutes = Mathf.FloorToInt(currentMissionTimer.timeLeft / 60);
                int seconds = Mathf.FloorToInt(currentMissionTimer.timeLeft % 60);
                timerText.text = minutes.ToString() + ":" + (seconds < 10 ? "0" : "") + seconds.ToString();
            }
        }

        void getNextTimer()
        {
            // Leaves the timer in the list; it leaves only through remove.
            currentMissionTimer = missionTimers[0];
            timerBox.SetActive(true);
            title.setText(currentMissionTimer.missionTimerData.displayName);
        }

        void clearTimer()
        {
            timerBox.SetActive(false);
            currentMissionTimer = null;
        }
    }
}
