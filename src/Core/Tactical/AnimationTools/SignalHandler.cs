/*
 * Turns cutscene message markers fired by a timeline into mission commands. Awake loads the shared
 * signal asset and finds the map controller. When a marker fires, its message id is matched
 * against the current mission's cutscene commands.
 */
using JALNERO.Core.DFScript.Missions;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Rendering;
using UnityEngine.Timeline;

namespace JALNERO.Core.Tactical.AnimationTools
{
    public class SignalHandler : MonoBehaviour, INotificationReceiver
    {
        /// <summary>
        /// Static, so the first handler to wake loads it and later handlers reuse it.
        /// </summary>
        public static SignalAsset cutsceneMessageSignal;

        private MapController mapController;
       
        private Mission mission;
        
        private void Awake()
        {
            firstInit();
        }
        
        public void OnNotify(Playable origin, INotification notification, System.Object context)
        {
            var marker = notification as CutsceneMessageMarker;
            
            if (marker == null)
            {
                return;
            }

            cutsceneMessageHandler(marker.messageId);
        }

        /// <summary>
        /// Every command with a matching refName runs, in list order.
        /// </summary>
        public void cutsceneMessageHandler(string messageRef)
        {
            Mission mission = getMission();
            
            for (int i = 0; i < mission.missionData.cutsceneCommands.Count; i++)
            {
                if (messageRef == mission.missionData.cutsceneCommands[i].refName)
                {
                    mission.commandScheduler.commandParser.parse(mission.missionData.cutsceneCommands[i].commandData, true);
                }
            }
        }

        public void firstInit()
        {
            if (cutsceneMessageSignal == null)
            {
                cutsceneMessageSignal = Resources.Load<SignalAsset>("Animation/Signals/Cutscene_Message");
            }

            if (mapController == null)
            {
                mapController = FindObjectOfType<MapController>();
            }
        }

        private Mission getMission()
        {
            // Once found, the mission is kept, so a later change of the controller's current
            // mission is not seen here.
            if (mission == null && mapController != null)
            {
                mission = mapController.currentMission;
            }

            return mission;
        }
    }
}
