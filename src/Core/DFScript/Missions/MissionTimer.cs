/*
 * Runs a mission countdown against the mission's missionTime clock and feeds its lifecycle into
 * the mission's node dispatcher. activate subscribes finishHandler to the supervisor's shared
 * MissionTimerFinish event and runs the onActivate nodes. update recomputes timeLeft on each call
 * and fires MissionTimerFinish once the time reaches zero. finishHandler then unsubscribes and
 * runs the onFinish nodes, while deactivate unsubscribes and runs the onDeactivate nodes.
 * exportStateData and importStateData save and restore the fields, and import re-subscribes an
 * active timer without firing any events.
 */
using System.Linq;
using JALNERO.Core.DFScript.Missions.Triggers;
using JALNERO.Core.DFScript.Common;
using JALNERO.Core.Supervisor;
using static JALNERO.Data.MissionData;
using JALNERO.Core.Events.Args;
using static JALNERO.Data.GameState.StateData.TacticalStateData.MissionStateData;

namespace JALNERO.Core.DFScript.Missions
{
    public class MissionTimer : IDFEventEmitter
    {
        public Mission mission;
        public MissionTimerData missionTimerData;

        public bool active = false;
        /// <summary>
        /// Because the clock is reset only on the first activation, a timer that is deactivated and
        /// reactivated keeps its original startedAt, so time spent inactive still counts against
        /// the countdown.
        /// </summary>
        public bool activatedOnce = false;
        public float startedAt = 0f;
        public float timeLeft = 0f;
        public bool finished = false;

        public MissionTimer(Mission mission, MissionTimerData missionTimerData)
        {
            this.mission = mission;
            this.missionTimerData = missionTimerData;
        }

        //This is called at the start of the mission
        public void reset()
        {
            resetClock();
            finished = false;

            if (!active) //If the timer is not active, activatedOnce can be reset. 
            {
                activatedOnce = false;
            }
            else
            {
                // Removing the handler before adding it leaves exactly one subscription, since
                // removing an absent handler does nothing; a second subscription would run the
                // onFinish nodes twice.
                SupervisorService.GetInstance().events.MissionTimerFinish -= finishHandler;
                SupervisorService.GetInstance().events.MissionTimerFinish += finishHandler;
            }
        }

        //startedAt is set to mission time again.
        private void resetClock()
        {
            startedAt = mission.missionTime;
        }

        public void activate(bool resumeFromLoad = false)
        {
            active = true;
            // Both branches end by subscribing finishHandler, so a timer restored from a save
            // still reacts to its finish.
            if (!resumeFromLoad)  //If the game is resuming from load, don't fire events
            {
                if (!activatedOnce)
                {
                    activatedOnce = true;
                    resetClock();
                }

                UnityEngine.Debug.Log("Activate timer: " + missionTimerData.displayName);
                SupervisorService.GetInstance().events.FireMissionTimerActivate(this);

                for (int i = 0; i < missionTimerData.onActivate.Count; i++)
                {
                    mission.nodeDispatcher(missionTimerData.onActivate[i]);
                }
            }

            SupervisorService.GetInstance().events.MissionTimerFinish -= finishHandler;
            SupervisorService.GetInstance().events.MissionTimerFinish += finishHandler;
        }

        public void deactivate()
        {
            active = false;

            SupervisorService.GetInstance().events.FireMissionTimerDeactivate(this);
            SupervisorService.GetInstance().events.MissionTimerFinish -= finishHandler;

            for (int i = 0; i < missionTimerData.onDeactivate.Count; i++)
            {
                mission.nodeDispatcher(missionTimerData.onDeactivate[i]);
            }
        }

        //This event handler looks for the event that for this timer and then calls the timer's events.
        //No point in firing MissionTimerFinish here because this handler is listening to MissionTimerFinish
        public void finishHandler(object sender, MissionTimerArgs args)
        {
            // Every timer listens to the same event, so a timer acts only on its own reference.
            if (args.missionTimer == this)
            {
                // Unsubscribing before dispatching makes the onFinish nodes run at most once per
                // subscription.
                SupervisorService.GetInstance().events.MissionTimerFinish -= finishHandler;

                for (int i = 0; i < missionTimerData.onFinish.Count; i++)
                {
                    mission.nodeDispatcher(missionTimerData.onFinish[i]);
                }
            }
        }

        public void update()
        {
            if (!finished && active)
            {
                // For example, with 60 seconds, startedAt 10 and missionTime 45, timeLeft is 25;
                // at missionTime 75 it would be -5, so it is clamped to 0 and the timer finishes.
                timeLeft = missionTimerData.seconds - (mission.missionTime - startedAt);
                if (timeLeft <= 0)
                {
                    timeLeft = 0;
                    // finished is set before the event fires, so later update calls stop
                    // recomputing and cannot fire the event again.
                    finished = true;
                    SupervisorService.GetInstance().events.FireMissionTimerFinish(this);
                }
            }
        }

        public string[] getEventNames()
        {
            return new string[] { "onActivate", "onDeactivate", "onFinish" };
        }

        public TimerStateData exportStateData()
        {
            TimerStateData tsd = new TimerStateData()
            {
                refName = missionTimerData.refName,
                active = active,
                activatedOnce = activatedOnce,
                startedAt = startedAt,
                timeLeft = timeLeft,
                finished = finished
            };

            return tsd;
        }

        public void importStateData(TimerStateData tsd)
        {

            if (tsd.active)
            {
                // activate(true) sets active and subscribes, but it skips the clock reset, the
                // log, the activate event and the onActivate nodes; the assignments below then
                // overwrite the clock fields with the saved values.
                activate(true);
            }
            else
            {
                active = false;
            }

            startedAt = tsd.startedAt;
            activatedOnce = tsd.activatedOnce;
            timeLeft = tsd.timeLeft;
            finished = tsd.finished;
        }

    }
}
