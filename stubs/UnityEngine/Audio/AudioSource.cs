// Stand-in for the Unity engine's UnityEngine.AudioSource (not the engine's code).
// Nothing is heard. A source is playing from Play (or PlayOneShot) until Stop or until its clip's length has passed
// (in real time); a looping clip plays until stopped.
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        [System.NonSerialized] private bool playing;
        [System.NonSerialized] private float playEnds;
        [System.NonSerialized] private float oneShotEnds = float.NegativeInfinity;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }

        public bool isPlaying
        {
            get
            {
                float now = Time.unscaledTime;
                return (playing && (loop || now <= playEnds)) || now <= oneShotEnds;
            }
        }

        public void Play()
        {
            if (clip == null) return;
            playing = true;
            playEnds = Time.unscaledTime + clip.length;
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null) return;
            oneShotEnds = Mathf.Max(oneShotEnds, Time.unscaledTime + clip.length);
        }

        public void Stop()
        {
            playing = false;
            oneShotEnds = float.NegativeInfinity;
        }
    }
}
