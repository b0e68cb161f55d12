/*
 * Holds the active and temporary system options, and loads the TacticalAudioMix mixer from
 * Resources on first request, then caches it.
 */
using JALNERO.Core;
using UnityEngine;
using UnityEngine.Audio;

namespace JALNERO.Sys {
    public class OptionsService : Service<OptionsService> {

        public SystemOptions systemOptions;
        public SystemOptions tempOptions;
        private AudioMixer audioMixer;

        public AudioMixer getAudioMixer() {
            if (audioMixer == null) {
                audioMixer  = Resources.Load<AudioMixer>("TacticalAudioMix");
            }
            return audioMixer;
        }
    }
}
