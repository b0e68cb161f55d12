/*
 * Keeps the global pointer state as statics that other code sets: the active command mode, the
 * hover mode, the hold flag and the box-select drag corners. Setting either mode marks the pointer
 * dirty. The next Update then applies the hardware cursor texture for the active mode, or for the
 * hover mode when the active mode is Ready, and syncs the box-select image. Each Update also sizes
 * the box-select rectangle from the drag corners, divided by the canvas scale. LateUpdate raycasts
 * the UI at the mouse position and stores in GBInputManager.isOverGUI whether the top hit sits
 * under a MouseDetector.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using JALNERO.Core.Supervisor;
using JALNERO.Core;
using JALNERO.UI.Common.ItemView;
using JALNERO.Core.GBInput;

namespace JALNERO.UI
{
	public class MousePointer : MonoBehaviour
	{
		/// <summary>
		/// Mode suggested by what the mouse is over; it only drives the cursor while mouseMode is
		/// Ready.
		/// </summary>
		static MouseModes _mouseHoverMode;

		public Image mousePointerImage;
		public Texture2D mousePointerTexture;
		public static Sprite pointer_normal;
		public static Sprite pointer_attack;
		public static Sprite pointer_attackTurrets;
		public static Sprite pointer_capture;
		public static Sprite pointer_mine;
		public static Sprite pointer_move;
		public static Sprite pointer_repair;
		public static Sprite pointer_wormhole;
		public static Sprite pointer_dock;
		public static Sprite pointer_guard;
		public static Texture2D pointerTexture_normal;
		public static Texture2D pointerTexture_attack;
		public static Texture2D pointerTexture_attackTurrets;
		public static Texture2D pointerTexture_capture;
		public static Texture2D pointerTexture_mine;
		public static Texture2D pointerTexture_move;
		public static Texture2D pointerTexture_repair;
		public static Texture2D pointerTexture_wormhole;
		public static Texture2D pointerTexture_dock;
		public static Texture2D pointerTexture_guard;
		public static Texture2D pointerTexture_busy;

		/// <summary>
		/// The setter marks the pointer dirty even when the value is unchanged, so any assignment
		/// refreshes the cursor on the next Update.
		/// </summary>
		public static MouseModes mouseMode
		{
			get
			{
				return _mouseMode;
			}
			set
			{
				mouseModeDirty = true;
				_mouseMode = value;
			}
		}

		public static MouseModes mouseHoverMode
		{
			get
			{
				return _mouseHoverMode;
			}
			set
			{
				mouseModeDirty = true;
				_mouseHoverMode = value;
			}
		}

		/// <summary>
		/// Screen-space corners of the box-select drag, read by Update while boxSelect is set.
		/// </summary>
		public static Vector3 movementStart = new Vector3(0, 0, 0);
		public static Vector3 movementEnd = new Vector3(0, 0, 0);
		public static Vector3 movementStartCorrected = new Vector3(0, 0, 0);
		public static Vector3 movementEndCorrected = new Vector3(0, 0, 0);
		public Image boxImage;
		/// <summary>
		/// Starts as Ready, so the hover mode drives the cursor at first.
		/// </summary>
		private static MouseModes _mouseMode = MouseModes.Ready;

		public static bool boxSelect = false;

		/// <summary>
		/// True while a mode is held rather than toggled. setMode, endHoldMode and a repeated
		/// toggleHoldMode clear it.
		/// </summary>
		public static bool inHoldMode = false;
		/// <summary>
		/// Starts true so the first Update applies a cursor.
		/// </summary>
		private static bool mouseModeDirty = true;
		/// <summary>
		/// updateMousePointer sets this to true and then copies it to Cursor.visible.
		/// </summary>
		public static bool useStockPointer = true;

		/// <summary>
		/// This flag belongs to the instance while the loaded assets are static, so each new
		/// MousePointer loads them again in Start.
		/// </summary>
		private bool imagesLoaded = false;

		private bool canvasScaleFound = false;
		private Vector2 scale = new Vector2(1, 1);
		private CanvasScaler canvasScaler;
		
		void Start()
		{
			// Resources.Load returns null for a path that has no asset; the null is stored as-is.
			if (!imagesLoaded)
			{
				pointer_normal = Resources.Load<Sprite>("UI/mouse/sprite/normal");
				pointer_attack = Resources.Load<Sprite>("UI/mouse/sprite/attack");
				pointer_attackTurrets = Resources.Load<Sprite>("UI/mouse/sprite/attackTurrets");
				pointer_mine = Resources.Load<Sprite>("UI/mouse/sprite/mine");
				pointer_move = Resources.Load<Sprite>("UI/mouse/sprite/move");
				pointer_repair = Resources.Load<Sprite>("UI/mouse/sprite/repair");
				pointer_wormhole = Resources.Load<Sprite>("UI/mouse/sprite/enterWormhole");
				pointer_dock = Resources.Load<Sprite>("UI/mouse/sprite/dock");
				pointer_capture = Resources.Load<Sprite>("UI/mouse/sprite/capture");
				pointer_guard = Resources.Load<Sprite>("UI/mouse/sprite/guard");
				pointerTexture_normal = Resources.Load<Texture2D>("UI/mouse/texture/normal");
				pointerTexture_attack = Resources.Load<Texture2D>("UI/mouse/texture/attack");
				pointerTexture_attackTurrets = Resources.Load<Texture2D>("UI/mouse/texture/attackTurrets");
				pointerTexture_mine = Resources.Load<Texture2D>("UI/mouse/texture/mine");
				pointerTexture_move = Resources.Load<Texture2D>("UI/mouse/texture/move");
				pointerTexture_repair = Resources.Load<Texture2D>("UI/mouse/texture/repair");
				pointerTexture_wormhole = Resources.Load<Texture2D>("UI/mouse/texture/enterWormhole");
				pointerTexture_dock = Resources.Load<Texture2D>("UI/mouse/texture/dock");
				pointerTexture_capture = Resources.Load<Texture2D>("UI/mouse/texture/capture");
				pointerTexture_guard = Resources.Load<Texture2D>("UI/mouse/texture/guard");
				pointerTexture_busy = Resources.Load<Texture2D>("UI/mouse/texture/busy");				
				if (mousePointerImage != null)
				{
					// The sprite-based pointer image is hidden at start; updateMousePointer drives
					// the hardware cursor through textures instead.
					mousePointerImage.gameObject.SetActive(false);
				}
				imagesLoaded = true;
				mouseModeDirty = true;
			}

			// Without a parent CanvasScaler the scale stays 1, so box sizes are used in raw screen
			// pixels.
			canvasScaler = base.gameObject.GetComponentInParent<CanvasScaler>();
			if(canvasScaler != null)
			{
				canvasScaleFound = true;
				scale = canvasScaler.transform.localScale;
			}
			else
			{
				scale = new Vector2(1, 1);
			}
		}

		// Update is called once per frame
		void Update()
		{
			if(mouseModeDirty)
			{
				updateMousePointer();
			}
			if(canvasScaleFound)
			{
				// Re-read every frame so a change in canvas scale is picked up.
				scale = canvasScaler.transform.localScale;
			}
			if (boxSelect)
			{
				// minxy is the top-left corner in screen space, meaning the smallest x and the
				// largest y. For example, start (100,300) and end (250,120) give minxy (100,300)
				// and maxxy (250,120). The size is then (150,180), which becomes (75,90) at a
				// canvas scale of 2.
				var minxy = new Vector2(Math.Min(movementStart.x, movementEnd.x), Math.Max(movementStart.y, movementEnd.y));
				var maxxy = new Vector2(Math.Max(movementStart.x, movementEnd.x), Math.Min(movementStart.y, movementEnd.y));
				var sizeDelta = new Vector2(maxxy.x - minxy.x, minxy.y - maxxy.y) / scale;
				boxImage.transform.position = minxy;
				boxImage.transform.GetComponent<RectTransform>().sizeDelta = sizeDelta;
			}
		}

		void LateUpdate()
		{
			// This is the same as not (over GUI and Select held). While Select is held over the
			// GUI the flag is left as it is, so a press that began on the UI keeps counting as
			// over the GUI.
			if (!GBInputManager.isOverGUI || (GBInputManager.isOverGUI && !GBInputManager.get("Select")))
			{
				PointerEventData pointer = new PointerEventData(EventSystem.current);
				pointer.position = Input.mousePosition;
				List<RaycastResult> result = new List<RaycastResult>();
				EventSystem.current.RaycastAll(pointer, result);
				// If it is in that list, then it is over UI.
				if (result.Count > 0)
				{
					// Only the topmost hit is checked. UI that has no MouseDetector among its
					// parents counts as not over the GUI.
					if (result[0].gameObject.GetComponentInParent<MouseDetector>() != null)
					{
						//This means the mouse is over any gameobject that has a canvas object or a child of it - which is any UI.
						GBInputManager.isOverGUI = true;

					}
					else
					{
						GBInputManager.isOverGUI = false;
					}
				}
				else
				{
					GBInputManager.isOverGUI = false;
				}

			}
		}

		#region Public Methods
		/// <summary>
		/// Choosing the active mode again turns it off and returns to Ready; inHoldMode is not
		/// touched.
		/// </summary>
		public static void toggleMode(MouseModes newMode)
		{
			if (mouseMode == newMode)
			{
				mouseMode = MouseModes.Ready;
				return;
			}
			mouseMode = newMode;
		}

		public static void setMode(MouseModes newMode)
		{
			mouseMode = newMode;
			inHoldMode = false;
		}

		/// <summary>
		/// The first call enters the mode and sets hold. While holding, the same mode cancels back
		/// to Ready, and a different mode switches to it and stays in hold.
		/// </summary>
		public static void toggleHoldMode(MouseModes newMode)
		{
			if (inHoldMode)
			{
				if (mouseMode == newMode)
				{
					mouseMode = MouseModes.Ready;
					inHoldMode = false;
					return;
				}
				mouseMode = newMode;
			}
			else
			{
				mouseMode = newMode;
				inHoldMode = true;
			}
		}

		/// <summary>
		/// The mode ends only if it is still the active one, so releasing one mode's input does not
		/// cancel a different mode chosen since.
		/// </summary>
		public static void endHoldMode(MouseModes newMode)
		{
			if (mouseMode == newMode)
			{
				mouseMode = MouseModes.Ready;
				inHoldMode = false;
			}
		}

		/// <summary>
		/// Marks the current mode as held; in Ready mode this does nothing.
		/// </summary>
		public static void startHoldMode()
		{
			if (mouseMode != MouseModes.Ready)
			{
				inHoldMode = true;
			}
		}

		/// <summary>
		/// Assigns the sprite only when it differs, and shows the image if it is hidden.
		/// </summary>
		private void setPointerImage(Sprite image)
		{
			if (mousePointerImage.sprite != image)
			{
				mousePointerImage.sprite = image;
			}

			if (!mousePointerImage.gameObject.activeSelf)
			{
				mousePointerImage.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Compared with the last texture applied, so Cursor.SetCursor runs only on a change. With
		/// center set, the hotspot is the middle by integer division, so 32x32 gives (16,16) and
		/// 33x33 also gives (16,16). Otherwise the hotspot is the top-left corner.
		/// </summary>
		private void setPointerImage(Texture2D image, bool center = false)
		{
			if (mousePointerTexture != image)
			{
				mousePointerTexture = image;
				if (center)
				{
					Cursor.SetCursor(image, new Vector2((image.width / 2), (image.height / 2)), CursorMode.Auto);
				}
				else
				{
					Cursor.SetCursor(image, Vector2.zero, CursorMode.Auto);
				}
			}
		}

		private void updateMousePointer()
		{
			useStockPointer = true;
			// In Manager game mode the selection lines are hidden first; only the Move case below
			// turns them back on.
			if (Service<SupervisorService>.GetInstance().getGameMode() == SupervisorService.GameMode.Manager)
			{
				ShipSelection.lines.enable(false);
			}
			// For example, mouseMode Ready with hover Attack shows the attack cursor, while
			// mouseMode Move shows the move cursor whatever the hover mode is.
			var hover = mouseHoverMode;
			var mode = hover;
			if (mouseMode != MouseModes.Ready)
			{
				mode = mouseMode;
			}

			// boxSelect is a plain field, so a change to it shows here only when something else
			// marks the pointer dirty.
			if (boxSelect == false && this.boxImage.gameObject.activeSelf)
			{
				this.boxImage.gameObject.SetActive(false);
			}
			else if (boxSelect == true && !this.boxImage.gameObject.activeSelf)
			{
				this.boxImage.gameObject.SetActive(true);
			}

			switch (mode)
			{
				case MouseModes.Focus:
					setPointerImage(pointerTexture_normal);
					break;
				case MouseModes.Move:
					setPointerImage(pointerTexture_move);
					if (Service<SupervisorService>.GetInstance().getGameMode() == SupervisorService.GameMode.Manager)
					{
						ShipSelection.lines.enable(true);
					}
					break;
				case MouseModes.Attack:
					setPointerImage(pointerTexture_attack);
					break;
				case MouseModes.AttackTurrets:
					setPointerImage(pointerTexture_attackTurrets);
					break;
				case MouseModes.Repair:
					setPointerImage(pointerTexture_repair);
					break;
				case MouseModes.Capture:
					setPointerImage(pointerTexture_capture);
					break;
				case MouseModes.Mine:
					setPointerImage(pointerTexture_mine);
					break;
				case MouseModes.Dock:
					setPointerImage(pointerTexture_dock);
					break;
				case MouseModes.Wormhole:
					setPointerImage(pointerTexture_wormhole);
					break;
				case MouseModes.Guard:
					setPointerImage(pointerTexture_guard);
					break;
				// Busy is the only cursor with a centred hotspot.
				case MouseModes.Busy:
					setPointerImage(pointerTexture_busy, true);
					break;
				// Ready and any mode not listed use the normal texture.
				default:
					setPointerImage(pointerTexture_normal);
					break;
			}
			// useStockPointer was set to true at the start of this method.
			Cursor.visible = useStockPointer;
			mouseModeDirty = false;
		}

		public void updateMouseStateForTactical()
		{

		}

		public void updateMouseStateForManager()
		{

		}
		#endregion

	}
}
