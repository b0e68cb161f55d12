/*
 * Reports every raycast location as invalid, so UI raycasts pass through the attached graphic to
 * what lies behind it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.Utility {
    public class GraphicIgnoreRaycast : MonoBehaviour, ICanvasRaycastFilter
    {
        public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
        {
            return false;
        }
    }

}
