// Stand-in for the Unity engine's UnityEngine.EventSystems.UIBehaviour (not the engine's code).
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }
}
