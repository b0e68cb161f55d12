// Stand-in for Cinemachine's CinemachineVirtualCamera (not the package's code). Nothing is
// rendered; forcing the camera position places this object's transform there.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public void ForceCameraPosition(Vector3 pos, Quaternion rot)
        {
            transform.position = pos;
            transform.rotation = rot;
        }
    }
}
