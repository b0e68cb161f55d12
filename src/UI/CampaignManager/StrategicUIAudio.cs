/*
 * Plays strategic UI sound effects through one AudioSource. Each public method passes its own clip
 * to playFX, so these methods can be hooked to UI events without arguments. PlayOneShot lets clips
 * overlap without replacing the source's assigned clip.
 */
using UnityEngine;

namespace JALNERO.UI.CampaignManager
{
    public class StrategicUIAudio : MonoBehaviour
    {
        public AudioSource audioSource;
        public AudioClip hubSelect;
        public AudioClip buildStart;
        public AudioClip buildStartBig;
        public AudioClip listItemSelect;
        public AudioClip researchSelect;
        public AudioClip networkPowerup;
        public AudioClip networkPowerdown;
        public AudioClip turnInitiate;
        public AudioClip setCourse;

        private void playFX(AudioClip selectedFX)
        {
            // A clip slot left unassigned plays nothing instead of passing null to the
            // AudioSource.
            if (selectedFX != null)
            {
                audioSource.PlayOneShot(selectedFX);
            }
        }
        public void playHubSelect() { playFX(hubSelect); }
        public void playBuildStart() { playFX(buildStart); }
        public void playBuildStartBig() { playFX(buildStartBig); }
        public void playListItemSelect() { playFX(listItemSelect); }
        public void playResearchSelect() { playFX(researchSelect); }

        public void playNetworkPowerup() { playFX(networkPowerup); }
        public void playNetworkPowerdown() { playFX(networkPowerdown); }

        public void playTurnInitiate() { playFX(turnInitiate); }
        public void playSetCourse() { playFX(setCourse); }

    }
}
