using UnityEngine;

namespace JALNERO.Core
{
    public static class CameraExtensions
    {
        /// <summary>
        /// Where a perspective camera, keeping its current rotation, must stand for the bounds to
        /// fill its view: the sphere around the bounds just touches the narrower of the vertical
        /// and horizontal fields of view.
        /// </summary>
        public static void GetPerspectiveFocusTransforms(this Camera camera, out Vector3 position, out Quaternion rotation, Bounds bounds)
        {
            rotation = camera.transform.rotation;

            float halfVertical = camera.fieldOfView * 0.5f * Mathf.Deg2Rad;
            float halfHorizontal = Mathf.Atan(Mathf.Tan(halfVertical) * camera.aspect);
            float halfAngle = Mathf.Min(halfVertical, halfHorizontal);

            float radius = bounds.extents.magnitude;
            float distance = radius / Mathf.Sin(halfAngle);

            position = bounds.center - (rotation * Vector3.forward) * distance;
        }
    }
}
