/*
 * Turns this object to face the main camera each frame; the camera is looked up once at Start, so
 * if there is no main camera then the object never turns.
 */
using UnityEngine;

namespace Assets.Scripts.DF.Core.Tactical.Effects
{
    public class LookAtCamera : MonoBehaviour
    {
        private Transform mainCameraTransform;

        private void Start()
        {
            Camera mainCamera = Camera.main;
            if (mainCamera != null)
            {
                mainCameraTransform = mainCamera.transform;
            }
        }

        private void Update()
        {
            if (mainCameraTransform != null)
            {
                transform.LookAt(mainCameraTransform);
            }
        }
    }
}
