/*
 * Draws the fog-of-war exploration overlay on the starmap. init finds the camera tagged
 * FogOverlayCamera and moves this object under a new screen-space canvas that the camera renders,
 * with scaling copied from the root canvas. It also adds one UICircle with a ScanCircleController
 * per starmap hub. The camera renders into a screen-sized RenderTexture shown through
 * fogOverlayImage, and the texture is rebuilt on enable and on screen resize. updateExploration
 * sets each circle's target diameter from the local player's sensor range, and LateUpdate animates
 * the circles and keeps the overlay on the starmap.
 */
using System.Collections.Generic;
using JALNERO.Core.GameState;
using JALNERO.Core.Starmap;
using JALNERO.UI.CampaignManager.Starmap;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.Core.CampaignManager.UI.Starmap.Exploration
{
	public class ExploredAreaController : MonoBehaviour
	{
		StarmapUI starmapUI;
		StarMap starmap;
		State state;
		Dictionary<StarSystem, ScanCircleController> circles;

		private Camera fogCamera;
		private RenderTexture renderTexture;
		public RawImage fogOverlayImage;

		Canvas rootCanvas;
		Transform originalParent;

		private float recordedFogCameraWidth;
		private float recordedFogCameraHeight;

		/// <summary>
		/// init must run before LateUpdate or updateExploration, which use starmapUI and circles.
		/// </summary>
		public void init(State state, StarmapUI starmapUI, StarMap starmap)
		{
			this.state = state;
			this.starmapUI = starmapUI;
			this.starmap = starmap;
			circles = new Dictionary<StarSystem, ScanCircleController>();

			//find the FogOverlyCamera        
			var cameras = FindObjectsOfType(typeof(Camera), true) as Camera[];
			foreach (var camera in cameras)
			{
				// If several cameras carry the tag, the last one found is used; if none does,
				// fogCamera stays null and reading its pixel size below throws.
				if (camera.gameObject.CompareTag("FogOverlayCamera"))
				{
					this.fogCamera = camera;
				}
			}

			// These sizes are compared with the screen size in LateUpdate to detect a resize.
			recordedFogCameraWidth = fogCamera.pixelWidth;
			recordedFogCameraHeight = fogCamera.pixelHeight;
			this.setupRenderTexture();

			fogCamera.gameObject.SetActive(true);


			originalParent = this.transform.parent;
			rootCanvas = gameObject.GetComponentInParent<Canvas>().rootCanvas;
			CanvasScaler rootScaler = rootCanvas.gameObject.GetComponent<CanvasScaler>();

			//create the render canvas
			GameObject renderGo = new GameObject("Fog render canvas");
			renderGo.layer = gameObject.layer;
			Canvas renderCanvas = renderGo.AddComponent<Canvas>();
			renderCanvas.renderMode = RenderMode.ScreenSpaceCamera;
			renderCanvas.planeDistance = rootCanvas.planeDistance;
			renderCanvas.worldCamera = fogCamera;
			renderCanvas.pixelPerfect = false;

			//clone the canvas scaler 
			CanvasScaler renderCanvasScaler = renderGo.AddComponent<CanvasScaler>();
			// The render canvas copies the root scaler's settings so UI placed on it scales the
			// same way as the starmap UI.
			renderCanvasScaler.uiScaleMode = rootScaler.uiScaleMode;
			renderCanvasScaler.referenceResolution = rootScaler.referenceResolution;
			renderCanvasScaler.matchWidthOrHeight = rootScaler.matchWidthOrHeight;
			renderCanvasScaler.screenMatchMode = rootScaler.screenMatchMode;
			renderCanvasScaler.referencePixelsPerUnit = rootScaler.referencePixelsPerUnit;

			//finally, move self into the render canvase
			this.transform.SetParent(renderGo.transform, true);

			for (int i = 0; i < starmapUI.hubs.Count; i++)
			{
				// Each circle starts at zero size, so ScanCircleController keeps it hidden until a
				// target is set and its width grows past 1.
				GameObject texImage = new GameObject("Circle", typeof(RectTransform));
				texImage.layer = LayerMask.NameToLayer("UIFogOverlay");
				texImage.transform.SetParent(this.transform, false);
				RectTransform rt = texImage.GetComponent<RectTransform>();
				rt.position = starmapUI.hubs[i].transform.position;
				rt.sizeDelta = Vector2.zero;


				var circle = texImage.AddComponent<UnityEngine.UI.Extensions.UICircle>();
				circle.ArcSteps = 60;
				circle.raycastTarget = false;
				texImage.AddComponent<Canvas>();
				ScanCircleController scanCircle = texImage.AddComponent<ScanCircleController>();
				// Circles are keyed by star system, so two hubs with the same system would make
				// Add throw.
				circles.Add(starmapUI.hubs[i].starSystem, scanCircle);
			}
		}

		public void setupRenderTexture()
		{
			// Detaches and releases the previous texture before a new one replaces it.
			this.releaseRenderTexture();
			renderTexture = new RenderTexture(Screen.width, Screen.height, 24);
			fogCamera.targetTexture = renderTexture;
			fogOverlayImage.texture = fogCamera.targetTexture;
		}

		//clean up
		public void releaseRenderTexture()
		{
			if (fogCamera != null)
			{
				if (fogCamera.targetTexture != null)
				{
					fogCamera.targetTexture = null;
				}
			}
			if (renderTexture != null)
			{
				renderTexture.Release();
			}
		}

		void OnEnable()
		{
			// Before init, fogCamera is null and nothing is built here; init builds the first
			// texture itself.
			if (fogCamera != null)
			{
				this.setupRenderTexture();
			}
		}

		public void OnDisable()
		{
			this.releaseRenderTexture();
		}

		public void LateUpdate()
		{
			// A resize, for example from 1920x1080 to 1280x720, rebuilds the texture at the new
			// size and records it.
			if (this.recordedFogCameraWidth != Screen.width || this.recordedFogCameraHeight != Screen.height)
			{
				this.setupRenderTexture();
				this.recordedFogCameraWidth = Screen.width;
				this.recordedFogCameraHeight = Screen.height;
			}

			foreach (var item in circles)
			{
				item.Value.manualUpdate();
			}

			// Re-aligned every frame so the fog circles follow the starmap as it moves.
			this.transform.position = starmapUI.starmap.transform.position;
			this.enabled = true;
		}

		internal void deinit()
		{
			// Disabling the component triggers OnDisable, which releases the render texture.
			fogOverlayImage.gameObject.SetActive(false);
			this.enabled = false;
		}

		public void updateExploration()
		{
			for (int i = 0; i < starmapUI.hubs.Count; i++)
			{
				updateExplorationForSystem(starmapUI.hubs[i].starSystem);
			}
		}

		public void updateExplorationForSystem(StarSystem location)
		{
			//note that SensorRange is the radius not the drawn diameter, which we need for drawing
			float diameter = (float)location.getSensorRange(state.factionStates.localPlayerFaction) * 2;
			// A location with no hub circle makes this indexer throw.
			circles[location].setTarget(new Vector2(diameter, diameter));
		}
	}
}
