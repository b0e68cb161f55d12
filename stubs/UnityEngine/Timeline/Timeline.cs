// Stand-in for the Unity Timeline package's UnityEngine.Timeline (TimelineAsset, Marker, SignalAsset) (not the package's code).
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    public class TimelineAsset : PlayableAsset
    {
    }

    public abstract class Marker : ScriptableObject
    {
    }

    public class SignalAsset : ScriptableObject
    {
    }
}
