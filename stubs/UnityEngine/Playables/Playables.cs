// Stand-in for the Unity engine's UnityEngine.Playables (PlayableDirector, PlayableAsset, PlayableBinding, Playable,
// notifications) (not the engine's code). Nothing is animated. A director plays its asset in game time from Play until
// the asset's duration has passed, then stops; it holds the bindings set on it.
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    public enum PlayState { Paused = 0, Playing = 1 }

    public struct PropertyName
    {
    }

    public struct Playable
    {
    }

    public interface INotification
    {
        PropertyName id { get; }
    }

    public interface INotificationReceiver
    {
        void OnNotify(Playable origin, INotification notification, object context);
    }

    public struct PlayableBinding
    {
        public string streamName { get; internal set; }
        public Object sourceObject { get; internal set; }
        public System.Type outputTargetType { get; internal set; }
    }

    public abstract class PlayableAsset : ScriptableObject
    {
        public virtual double duration { get { return 0; } }
        public virtual IEnumerable<PlayableBinding> outputs { get { yield break; } }
    }

    public class PlayableDirector : Behaviour
    {
        private readonly Dictionary<Object, Object> bindings = new Dictionary<Object, Object>();
        private PlayableAsset asset;
        [System.NonSerialized] private bool playing;
        [System.NonSerialized] private double timeAtStart;
        [System.NonSerialized] private float playStarted;

        public bool playOnAwake { get; set; } = true;

        public PlayableAsset playableAsset
        {
            get { return asset; }
            set { asset = value; }
        }

        private double Elapsed() { return timeAtStart + (Time.time - playStarted); }

        private double Duration() { return asset == null ? 0 : asset.duration; }

        public PlayState state
        {
            get { return playing && Elapsed() < Duration() ? PlayState.Playing : PlayState.Paused; }
        }

        // At the end of the asset the director stops and its time goes back to the start.
        public double time
        {
            get
            {
                if (!playing) return timeAtStart;
                double t = Elapsed();
                return t < Duration() ? t : 0;
            }
            set
            {
                timeAtStart = value;
                playStarted = Time.time;
            }
        }

        public void Play()
        {
            if (asset == null) return;
            if (playing && Elapsed() < Duration()) return;
            if (playing) timeAtStart = 0;
            playing = true;
            playStarted = Time.time;
        }

        public void SetGenericBinding(Object key, Object value)
        {
            if (key is null) return;
            bindings[key] = value;
        }

        public Object GetGenericBinding(Object key)
        {
            Object value;
            return !(key is null) && bindings.TryGetValue(key, out value) ? value : null;
        }
    }
}
