/*
 * Shows a 3D item preview on a UI image and lets the user spin it by dragging. Each frame it
 * resizes the preview camera's render texture to match the image rect, shows the image only while
 * ItemViewService holds an item, and places the camera on an orbit around lookAt. Horizontal drags
 * add spin momentum, which decays every frame.
 */
using System;
using JALNERO;
using JALNERO.UI.Common.ItemView;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.UI;
using EventSystem = UnityEngine.EventSystems.EventSystem;

namespace JALNERO.UI.Common.ItemView {
	public class ItemViewController : MonoBehaviour , UnityEngine.EventSystems.IDragHandler, UnityEngine.EventSystems.IBeginDragHandler {
		public RawImage renderedCamImage;
		public RectTransform camImageRect;
		
		public float rotationValue = 135;
		public float rotationMomentum = 0;
		/// <summary>
		/// Momentum is multiplied by this each frame, so a spin of 1 degree per frame falls below
		/// 0.01 after about 44 frames and is then zeroed.
		/// </summary>
		private float rotationMomentumDecayRate = 0.9f;
		
		public float distance = 0;
		public Vector3 lookAt = Vector3.zero;

		public CameraMode cameraMode = CameraMode.OrbitX;

		public Vector2 lastDragPosition = Vector2.zero;
		/// <summary>
		/// Set to 5 on every drag event and counted down by one each frame.
		/// </summary>
		public int dragInProgress = 0;
		
		public Canvas canvas;
		public RectTransform canvasRect;
		
		/// <summary>
		/// GetComponentsInParent lists canvases from this object upward, so the last element is
		/// taken as the top-level canvas, whose scale is used to convert coordinates.
		/// </summary>
		private void Awake() {
			Canvas[] parentCanvases = gameObject.GetComponentsInParent<Canvas>();
			Canvas topLevelCanvas = parentCanvases[parentCanvases.Length - 1];

			canvasRect = topLevelCanvas.GetComponent<RectTransform>();
		}

		/// <summary>
		/// Projects a screen point onto the preview image's plane, passing no camera as for an
		/// overlay canvas. It then divides by the root canvas scale and keeps the input's z; with
		/// scale 2, a world x of 100 becomes 50.
		/// </summary>
		public Vector3 getCoordinatesFromScreen(Vector3 mouseCoords) {
			Vector3 coords = Vector2.zero;

			RectTransformUtility.ScreenPointToWorldPointInRectangle(
				camImageRect, 
				mouseCoords, 
				null,
				out coords
			);

			coords *= (1f / canvasRect.localScale.x);

			return new Vector3(coords.x, coords.y, mouseCoords.z);
		}

		private void Update() {
			if (dragInProgress > 0) {
				dragInProgress--;
			}

			ItemViewService itemViewService = ItemViewService.GetInstance();

			Camera guiItemCamera = itemViewService.getCamera();
			GameObject guiItemObject = itemViewService.getItem();

			// Rounded up, so a rect 100.4 wide gets a 101-pixel texture.
			int targetWidth = (int)Math.Ceiling((double)camImageRect.rect.width);
			int targetHeight = (int)Math.Ceiling((double)camImageRect.rect.height);

			// The camera and the image are pointed at the new texture before the old one is
			// released, so neither is left using a released texture.
			if (guiItemCamera.targetTexture.width != targetWidth || guiItemCamera.targetTexture.height != targetHeight) {
				RenderTexture tex = guiItemCamera.targetTexture;

				guiItemCamera.targetTexture = new RenderTexture(targetWidth, targetHeight, 24);
				renderedCamImage.texture = guiItemCamera.targetTexture;
				tex.Release();
			}

			if (guiItemObject == null) {
				camImageRect.gameObject.SetActive(false);
			} else {
				camImageRect.gameObject.SetActive(true);
			}

			// Momentum is applied first and then decayed, so a drag moves the item in the same
			// frame.
			rotationValue += rotationMomentum;

			rotationMomentum = rotationMomentum * rotationMomentumDecayRate;
			if (Mathf.Abs(rotationMomentum) < 0.01f) {
				rotationMomentum = 0;
			}

			// The camera starts at lookAt, turns by rotationValue around y, tilts 20 degrees down
			// and backs off distance along its own view axis, which places it on a circle around
			// lookAt facing it.
			if (cameraMode == CameraMode.OrbitX) {
				guiItemCamera.transform.position = lookAt;

				guiItemCamera.transform.eulerAngles = Vector3.zero;
				guiItemCamera.transform.Rotate(new Vector3(0, rotationValue, 0));
				guiItemCamera.transform.Rotate(new Vector3(20, 0, 0));
				guiItemCamera.transform.Translate(new Vector3(0, 0, -distance));
			}
		}

		public void OnBeginDrag(UnityEngine.EventSystems.PointerEventData data) {
			lastDragPosition = data.position;
		}

		public void OnDrag(UnityEngine.EventSystems.PointerEventData data) {
			Vector2 delta = data.position - lastDragPosition;

			lastDragPosition = data.position;

			// Only horizontal movement counts: a 40-pixel drag adds 1 degree per frame of spin.
			rotationMomentum += delta.x * 0.025f;
			dragInProgress = 5;
		}
	}
}
