// Stand-in for the Unity engine's UnityEngine.Audio.AudioMixer (not the engine's code).
// Nothing is heard; the mixer holds the values set on its parameters.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }
    }
}
