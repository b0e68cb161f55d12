// Stand-in for the Unity engine's UnityEngine.ParticleSystem and its modules (not the engine's code).
// No particles are emitted or drawn. The system holds its settings and its playing state; a system that stops
// (by Stop, or at the end of its duration when it does not loop) carries out its stop action.
namespace UnityEngine
{
    public enum ParticleSystemStopAction { None = 0, Disable = 1, Destroy = 2, Callback = 3 }

    public enum ParticleSystemShapeType { Sphere = 0, Hemisphere = 2, Cone = 4, Box = 5, Mesh = 6, Circle = 10, MeshRenderer = 13 }

    public sealed class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant) { this.constant = constant; }

            public float constant { get; set; }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system) { this.system = system; }

            public bool loop { get { return system.looping; } set { system.looping = value; } }
            public float duration { get { return system.durationValue; } set { system.durationValue = value; } }
            public ParticleSystemStopAction stopAction { get { return system.stopActionValue; } set { system.stopActionValue = value; } }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem system;

            internal ShapeModule(ParticleSystem system) { this.system = system; }

            public ParticleSystemShapeType shapeType { get { return system.shapeTypeValue; } set { system.shapeTypeValue = value; } }
            public MeshRenderer meshRenderer { get { return system.shapeRenderer; } set { system.shapeRenderer = value; } }
            public float radius { get { return system.shapeRadius; } set { system.shapeRadius = value; } }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public bool enabled { get { return system.emissionEnabled; } set { system.emissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return system.rate; } set { system.rate = value; } }
        }

        private bool looping = true;
        private float durationValue = 5f;
        private ParticleSystemStopAction stopActionValue;
        private ParticleSystemShapeType shapeTypeValue = ParticleSystemShapeType.Cone;
        private MeshRenderer shapeRenderer;
        private float shapeRadius = 1f;
        private bool emissionEnabled = true;
        private MinMaxCurve rate = 10f;

        [System.NonSerialized] private bool playing;
        [System.NonSerialized] private float playStarted;
        [System.NonSerialized] private float timeAtStart;

        public MainModule main { get { return new MainModule(this); } }
        public ShapeModule shape { get { return new ShapeModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }

        // Playback position within the duration, in seconds.
        public float time
        {
            get
            {
                if (!playing) return timeAtStart;
                float t = timeAtStart + (Time.time - playStarted);
                return looping ? (durationValue > 0f ? t % durationValue : 0f) : Mathf.Min(t, durationValue);
            }
            set
            {
                timeAtStart = value;
                playStarted = Time.time;
            }
        }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren)) ps.PlayThis();
        }

        public void Stop() { Stop(true); }

        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren)) ps.StopThis();
        }

        public void Clear(bool withChildren)
        {
            // There are no live particles to remove.
        }

        private ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
        }

        private void PlayThis()
        {
            if (playing) return;
            playing = true;
            playStarted = Time.time;
            // A system that does not loop ends after its duration; with the Destroy action its object then goes.
            if (!looping && stopActionValue == ParticleSystemStopAction.Destroy)
                Object.Destroy(gameObject, Mathf.Max(0f, durationValue - timeAtStart));
        }

        private void StopThis()
        {
            if (!playing) return;
            timeAtStart = 0f;
            playing = false;
            switch (stopActionValue)
            {
                case ParticleSystemStopAction.Disable: gameObject.SetActive(false); break;
                case ParticleSystemStopAction.Destroy: Object.Destroy(gameObject); break;
                case ParticleSystemStopAction.Callback: gameObject.SendMessage("OnParticleSystemStopped", null); break;
            }
        }
    }
}
