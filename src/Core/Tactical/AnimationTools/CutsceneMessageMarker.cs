/*
 * Timeline marker that fires as a notification carrying a message id string for receivers.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace JALNERO.Core.Tactical.AnimationTools
{
    public class CutsceneMessageMarker : Marker, INotification
    {
        public PropertyName id => new PropertyName();

        public string messageId = "";
    }
}
