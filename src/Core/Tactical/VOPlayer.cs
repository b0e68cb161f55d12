/*
 * Plays mission radio voice clips on an AudioSource that it adds to its own GameObject. It plays a
 * start chime first when a new speaker begins or after a quiet gap. It subscribes to the
 * supervisor's mission audio event on Awake and unsubscribes when destroyed.
 */
using UnityEngine;
using JALNERO.Core.Supervisor;
using JALNERO.Core.GameState;
using JALNERO.Core.DFScript.Missions;
using JALNERO.Core.Events.Args;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Core.Tactical.Ship.AI;

namespace JALNERO.Core.Tactical
{
    public class VOPlayer : MonoBehaviour
    {
        private AssetBundle voAssets;
        public AudioClip messageStart;
        private string[] voAssetNames;
        private AudioSource radioAudio;
        private GameState.FactionStates f;
        private float lastMessageEnded;
        private string lastMessageSource = "";

        public void Awake()
        {
            Supervisor.SupervisorService supervisor = Service<Supervisor.SupervisorService>.GetInstance();
            f = supervisor.match.state.factionStates;
            // The += binds whichever playMissionMessage overload matches the event's handler type.
            supervisor.events.MissionMessageAudio += playMissionMessage;
            radioAudio = gameObject.AddComponent<AudioSource>();
        }

        public void OnDestroy()
        {
            Service<Supervisor.SupervisorService>.GetInstance().events.MissionMessageAudio -= playMissionMessage;
        }

        private void playMissionMessage(object sender, TutorialMessageArgs e)
        {
           
        }

        private void playMissionMessage(object sender, MessageAudioArgs e)
        {
            bool delaying = false;
            radioAudio.Stop();
            // The chime plays when the source changes or when more than 6 s of unscaled time have
            // passed since the previous message ended. For the same source, a message that ended
            // at 10 gets no chime at 14 but does get one at 17.
            if(lastMessageSource != e.sourceInfo || Time.unscaledTime - lastMessageEnded > 6f)
            {
                if(messageStart!=null)
                {
                    radioAudio.PlayOneShot(messageStart);
                    delaying = true;
                }
            }
            lastMessageSource = e.sourceInfo;
            if (e.audioFile != null)
            {
                // After a chime, LeanTween starts the message clip 0.5 s later.
                if (delaying) LeanTween.delayedCall(0.5f, () => { radioAudio.PlayOneShot(e.audioFile); });
                else radioAudio.PlayOneShot(e.audioFile);
                // The end time is now plus the clip length, not counting the 0.5 s delay; a
                // message with no clip counts as lasting 6 s.
                lastMessageEnded = Time.unscaledTime + e.audioFile.length;
            }
            else lastMessageEnded = Time.unscaledTime + 6f;
        }
    }
}
