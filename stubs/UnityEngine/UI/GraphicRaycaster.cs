// Stand-in for the Unity engine's UnityEngine.UI.GraphicRaycaster (not the engine's code). Nothing is drawn, so it hits nothing.
namespace UnityEngine.UI
{
    public class GraphicRaycaster : EventSystems.UIBehaviour
    {
    }
}
