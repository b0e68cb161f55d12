// Stand-in for the Unity engine's UnityEngine.EventSystems.EventSystem and RaycastResult (not the engine's code).
// The first enabled event system is the current one. Nothing is drawn, so raycasts into the UI find nothing.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> systems = new List<EventSystem>();

        public static EventSystem current { get { return systems.Count > 0 ? systems[0] : null; } }

        private void OnEnable() { systems.Add(this); }

        private void OnDisable() { systems.Remove(this); }

        // Nothing reads the selection back.
        public void SetSelectedGameObject(GameObject selected) { }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) { raycastResults.Clear(); }
    }
}
