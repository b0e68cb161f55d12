// Stand-in for the Unity engine's Animator, AnimatorStateInfo, AnimationCurve and Keyframe (not the engine's code).
// Curves evaluate for real (cubic Hermite between keys, using the keys' tangents; clamped outside the keys).
// An animator holds its parameters; its state follows them at once: "Idle <name>" while the bool <name> last set
// true holds (a gate's "Open" reaches "Idle Open"), no named state otherwise.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Keyframe
    {
        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
            inTangent = 0f;
            outTangent = 0f;
        }

        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
    }

    public class AnimationCurve
    {
        private readonly List<Keyframe> keyList = new List<Keyframe>();

        public AnimationCurve() { }

        public AnimationCurve(params Keyframe[] keys)
        {
            foreach (Keyframe k in keys) AddKey(k);
        }

        // Inserts the key in time order; a key already at that time is kept and -1 is answered.
        public int AddKey(Keyframe key)
        {
            int i = 0;
            while (i < keyList.Count && keyList[i].time < key.time) i++;
            if (i < keyList.Count && keyList[i].time == key.time) return -1;
            keyList.Insert(i, key);
            return i;
        }

        public float Evaluate(float time)
        {
            int n = keyList.Count;
            if (n == 0) return 0f;
            if (time <= keyList[0].time) return keyList[0].value;
            if (time >= keyList[n - 1].time) return keyList[n - 1].value;
            int i = 1;
            while (keyList[i].time < time) i++;
            Keyframe a = keyList[i - 1], b = keyList[i];
            float dt = b.time - a.time;
            float s = (time - a.time) / dt;
            float s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * a.value
                 + (s3 - 2f * s2 + s) * a.outTangent * dt
                 + (-2f * s3 + 3f * s2) * b.value
                 + (s3 - s2) * b.inTangent * dt;
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly string stateName;

        internal AnimatorStateInfo(string stateName) { this.stateName = stateName; }

        public bool IsName(string name) { return stateName != null && stateName == name; }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private string state;

        public bool GetBool(string name)
        {
            bool v;
            return bools.TryGetValue(name, out v) && v;
        }

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
            if (value) state = "Idle " + name; else if (state == "Idle " + name) state = null;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(state); }
    }
}
