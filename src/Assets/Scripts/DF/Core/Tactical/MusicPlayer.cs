/*
 * Plays background music from a named track list, starts an ambience track after a short delay and
 * loops the current clip when it ends. Tracks are chosen by case-insensitive name. PlayTrack fades
 * the current clip out over one second before switching. AddNextTrack only queues a clip, which
 * Update plays once the current one stops. The prep flag stops Update from restarting playback
 * while a switch is underway.
 */
using JALNERO.Core.Supervisor;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.DF.Core.Tactical
{
    public class MusicPlayer : MonoBehaviour
    {
        public AudioClip currentTrack;
        public AudioClip nextTrack;
        public AudioSource audioSource;

        public float autoplayDelay = 1f;
        private float createdAt;

        private bool nextTrackIsBeingPrepped;

        
        public List<MusicTrack> tracks;

        [System.Serializable]
        public class MusicTrack
        {
            public AudioClip file;
            public string name = "";
        }

        public void Start()
        {
            createdAt = Time.time;
        }

        public void Update()
        {
            // Until a track has started, this retries every frame after the delay, including when
            // no track is named "ambienceSF".
            if(currentTrack == null && Time.time > (autoplayDelay + createdAt))
            {
                PlayTrack("ambienceSF");
            }
            if (currentTrack != null && !audioSource.isPlaying && !nextTrackIsBeingPrepped)
            {
                if (nextTrack!=null)
                {                    
                    PlayNext();
                }
                else
                {
                    // With nothing queued, the same clip is replayed, so the current track loops.
                    audioSource.Play();
                }
            }
        }

        public void AddNextTrack(string trackName)
        {
            for (int i = 0; i<tracks.Count; i++)
            {
                if(tracks[i].name.ToLower() == trackName.ToLower())
                {
                    // Every entry is checked, so with duplicate names the last match wins; no
                    // match leaves any queued track as it was.
                    nextTrack = tracks[i].file;
                }
            }
        }

        public void PlayTrack(string trackName)
        {
            // Cleared first, so an unknown name drops any queued track and leaves the current one
            // playing.
            nextTrack = null;

            for (int i = 0; i < tracks.Count; i++)
            {
                if (tracks[i].name.ToLower() == trackName.ToLower())
                {                    
                    nextTrack = tracks[i].file;
                }
            }

            if (nextTrack != null)
            {
                if (audioSource.isPlaying)
                {
                    nextTrackIsBeingPrepped = true;

                    //fadeout current track
                    LeanTween.value(1, 0, 1f).
                        setOnUpdate((float value) =>
                        {
                            // The source may have been destroyed before the tween ends.
                            if (audioSource != null)
                            {
                                (audioSource.volume) = value;
                            }
                        }).setOnComplete(() =>
                        PlayNext()
                        );
                }

                else
                {
                    nextTrackIsBeingPrepped = true;
                    PlayNext();
                }
            }
        }

        private void PlayNext()
        {
            if (audioSource != null)
            {
                audioSource.clip = nextTrack;
                audioSource.Play();
                // Restores full volume after a fade left it at 0.
                audioSource.volume = 1;
                currentTrack = nextTrack;
                nextTrack = null;
                nextTrackIsBeingPrepped = false;
            }
        }
    }

}
