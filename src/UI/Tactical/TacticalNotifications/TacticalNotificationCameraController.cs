/*
 * Runs a separate camera that renders a notification's subject into a RenderTexture through a
 * Cinemachine target group and virtual camera. init frames the focus ship from a randomly angled
 * start pose. When a ship listed in the notification's other focus items is created, the NewShip
 * handler adds it to the group, and one second later Update drops the original focus item, so the
 * view moves from the first ship to the new arrivals. closeCamera hides the camera without
 * clearing the data.
 */
using Cinemachine;
using JALNERO.Core;
using JALNERO.Core.Events.Args;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical;
using JALNERO.Core.Tactical.Ship;
using UnityEngine;

namespace JALNERO.UI.Tactical.TacticalNotifications
{
    public class TacticalNotificationCameraController : MonoBehaviour
    {
        public TacticalNotificationData data;
        public CinemachineTargetGroup ctg;
        public CinemachineVirtualCamera cvc;
        float focusObjectOverlapTime = 1f;
        public Camera tacticalNotificationCamera;
        bool focusObjectDitched = true;
        public GameObject cameraStartPosition;

        float ditchFocusObjectAt = 0;
        bool readyToDitchFocusObject = false;
        
        /// <summary>
        /// Detaches the camera and virtual camera from this object so they keep their own world
        /// positions, and creates the helper object used to compute the start pose in init.
        /// </summary>
        private void Awake()
        {
            tacticalNotificationCamera.transform.SetParent(null);
            tacticalNotificationCamera.gameObject.SetActive(false);
            cvc.transform.SetParent(null);
            cameraStartPosition = new GameObject("Notification camera start position");
        }

        private void Start()
        {
            //Accessing these events instead of just having the notification manager handle direct invocation greatly reduces the
            //calculations that would need to be done to determine if a camera cared about a ship deploying.
            Service<SupervisorService>.GetInstance().events.NewShip += cameraTargetUpdateHandler;
            
            //Needed to make the skybox in the camera consistent with the main camera skybox.
            MapController mc = FindObjectOfType<MapController>();
            tacticalNotificationCamera.GetComponent<Skybox>().material = mc.cameraScript.GetComponent<Skybox>().material;
        }

        private void OnDestroy()
        {
            Service<SupervisorService>.GetInstance().events.NewShip -= cameraTargetUpdateHandler;
        }

        /// <summary>
        /// Drops the focus item once the overlap time set by the handler has passed; both flags
        /// then block a second removal.
        /// </summary>
        void Update()
        {
            if (!focusObjectDitched && readyToDitchFocusObject)
            {
                if (Time.time > ditchFocusObjectAt)
                {
                    focusObjectDitched = true;
                    readyToDitchFocusObject = false;
                    ctg.RemoveMember(data.focusItem.transform);
                }
            }
        }

        /// <summary>
        /// The deadline is set only by the first matching ship, so later arrivals do not postpone
        /// removal of the focus item.
        /// </summary>
        private void cameraTargetUpdateHandler(object sender, GameEventArgs e)
        {
            if (data != null && data.otherFocusItems.Contains(e.ss))
            {
                ctg.AddMember(e.ops.transform, 1f, e.ops.databaseShip.shipData.radius);

                if (data.focusItem != null && !readyToDitchFocusObject)
                {
                    readyToDitchFocusObject = true;
                    ditchFocusObjectAt = Time.time + focusObjectOverlapTime;
                }
            }
        }


        /// <summary>
        /// Clears any targets from a previous notification before adding new ones. The focus ship
        /// is added with twice its radius, while later ships use their plain radius. When the focus
        /// item has no OperationsControl, the camera stays on with an empty group and the flags
        /// stop Update from removing anything.
        /// </summary>
        public void init(TacticalNotificationData tnd, RenderTexture cameraTexture)
        {
            data = tnd;
            ctg.m_Targets = new CinemachineTargetGroup.Target[0];
            tacticalNotificationCamera.targetTexture = cameraTexture;

            tacticalNotificationCamera.gameObject.SetActive(true);

            if (tnd.focusItem != null)
            {
                OperationsControl opsController = tnd.focusItem.GetComponent<OperationsControl>();

                if (opsController != null)
                {
                    ctg.AddMember(opsController.transform, 1f, opsController.databaseShip.shipData.radius * 2);
                }
                else
                {
                    readyToDitchFocusObject = false;
                    focusObjectDitched = true;
                    return;
                }

                // Uses opsController here; the lines above return early when focusItem carries
                // no OperationsControl.
                cameraStartPosition.transform.position = opsController.transform.position;

                // The integer overload of Random.Range excludes its maximum, so the pitch offset
                // is 15–34 and the yaw offset 25–44 degrees, each made negative on a coin toss.
                float randX = Random.Range(15, 35);
                if (Random.Range(0, 2) == 1)
                {
                    randX = 0 - randX;
                }

                float randY = Random.Range(25, 45);
                if (Random.Range(0, 2) == 1)
                {
                    randY = 0 - randY;
                }

                cameraStartPosition.transform.rotation = Quaternion.Euler(tnd.focusItem.transform.rotation.eulerAngles.x + randX, tnd.focusItem.transform.rotation.eulerAngles.y + randY, 0);
                // Moves the start point along its rotated forward axis by twice the ship radius,
                // e.g. 20 units for radius 10, then places the virtual camera exactly at that
                // pose.
                cameraStartPosition.transform.position += cameraStartPosition.transform.forward * opsController.databaseShip.shipData.radius * 2;

                cvc.ForceCameraPosition(cameraStartPosition.transform.position, cameraStartPosition.transform.rotation);

                focusObjectDitched = false;
                readyToDitchFocusObject = false;
            }
            else
            {
                readyToDitchFocusObject = false;
                focusObjectDitched = true;
            }
        }

        internal RenderTexture GetRenderTexture()
        {
            return tacticalNotificationCamera.targetTexture;
        }

        internal void closeCamera()
        {
            tacticalNotificationCamera.gameObject.SetActive(false);
        }
    }
}
