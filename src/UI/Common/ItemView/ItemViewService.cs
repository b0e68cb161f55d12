/*
 * Keeps the single preview item and the camera that renders it, shared as a service. The camera is
 * found by name on first use, limited to the "MenuItem" layer and kept inactive until enable is
 * called. setItem replaces the item, moves it to that layer and removes its physics and audio
 * components.
 */
using JALNERO;
using JALNERO.Core.GameState;
using JALNERO.Core.Supervisor;
using JALNERO.Data;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.Common.ItemView {
	internal class ItemViewService : JALNERO.Service<ItemViewService> {
		private Camera guiItemCamera;
		private GameObject guiItemObject;
		public float distance = 0;
		public Vector3 lookAt = Vector3.zero;
		
		/// <summary>
		/// The camera is configured once and then cached; a scene without an object named "GUI
		/// Camera" makes cameraGo null here.
		/// </summary>
		public Camera getCamera() {
			if (guiItemCamera == null) {
				GameObject cameraGo = GameObject.Find("GUI Camera");

				guiItemCamera = cameraGo.GetComponent<Camera>();
				// The preview renders only objects on the "MenuItem" layer, which setItem assigns
				// to the item.
				guiItemCamera.cullingMask = 1 << LayerMask.NameToLayer("MenuItem");
				guiItemCamera.transform.position = new Vector3(0, 0, -40);
				guiItemCamera.clearFlags = CameraClearFlags.SolidColor;


				guiItemCamera.depth = 1;
				guiItemCamera.gameObject.SetActive(false);
			}

			return guiItemCamera;
		}

		public GameObject getItem() {
			return guiItemObject;
		}

		/// <summary>
		/// The previous item is destroyed before the new one is stored, so at most one preview item
		/// exists. Passing null just clears it.
		/// </summary>
		public void setItem(GameObject go) {
			clearItem();

			guiItemObject = go;

			if (go != null) {
				guiItemObject.layer = LayerMask.NameToLayer("MenuItem");

				// Including inactive children puts the whole hierarchy on the preview layer, so no
				// part of the item renders in the main scene cameras by layer.
				foreach (Transform trans in guiItemObject.GetComponentsInChildren<Transform>(true)) {
					trans.gameObject.layer = LayerMask.NameToLayer("MenuItem");
				}

				foreach (Rigidbody rb in guiItemObject.GetComponentsInChildren<Rigidbody>(true)) {
					GameObject.Destroy(rb);
				}

				foreach (AudioSource t in guiItemObject.GetComponentsInChildren<AudioSource>(true)) {
					GameObject.Destroy(t);
				}
			}
		}

		public void enable() {
			if (guiItemCamera != null) {
				guiItemCamera.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// The item is cleared only when the camera has already been created.
		/// </summary>
		public void disable() {
			if (guiItemCamera != null) {
				guiItemCamera.gameObject.SetActive(false);
				clearItem();
			}
		}

		/// <summary>
		/// The reference is kept after Destroy, but Unity's overloaded equality makes a destroyed
		/// object compare equal to null, which ItemViewController uses to hide the image.
		/// </summary>
		public void clearItem() {
			if (guiItemObject != null) {
				GameObject.Destroy(guiItemObject);
			}
		}
	}
}
