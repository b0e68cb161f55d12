/*
 * Previews a move order while the pointer is in Move or MoveVertical mode: a plate at the
 * selection's average position that grows over a short time, and guide lines and rings drawn
 * through a LineGroup. In Move mode the horizontal target comes from ShipSelection's mouse-plane
 * intersect at the selection's height, and a vertical plane facing the camera is placed through
 * it. In MoveVertical mode the height offset is read from that vertical plane. Everything is read
 * from and written back to ShipSelection's static planes and positions, so those intersects must
 * be current each frame. When the mode flips between the two, the hardware cursor is warped to the
 * matching target on screen. Any other mode hides the preview and clears the height offset.
 */
using System.Collections.Generic;
using UnityEngine;
using JALNERO.UI.Utility;
using JALNERO.UI.Utility.Line;
using JALNERO.Core;

namespace JALNERO.UI
{
	/// <summary>
	/// Shows the move order plate and guide lines while a move command is being placed.
	/// </summary>
	class CommandUI : MonoBehaviour
	{
		#region Variables
		public GameObject plate;
		public GameObject sphere;
		public Vector3 moveXZPosition = Vector3.zero;
		public Vector3 moveYPosition = Vector3.zero;
		public LineGroup lines;
		public float moveXZDistance;
		public float moveYDistance;
		public GameObject cameraY;

		/// <summary>
		/// Seconds for the plate to grow from zero to full size; updatePlate divides the elapsed
		/// time by it.
		/// </summary>
		private float plateGrowTime = 0.2f;
		/// <summary>
		/// Growth fraction from 0 to 1; it scales both the plate and the ring drawn around the
		/// selection.
		/// </summary>
		private float plateScale;
		private float plateGrowStart;
		/// <summary>
		/// Mode seen on the last Update, used to detect the frame on which Move and MoveVertical
		/// switch.
		/// </summary>
		private MouseModes previousFrameMouseMode;
		#endregion


		#region Standard MonoBehavior Methods

		/// <summary>
		/// Start is called once when first enabled.
		/// </summary>
		void Start()
		{
			// Needs GameManager.mainCamera to be set before Start, and this object must have a
			// RectTransform for the lines.
			lines = new LineGroup(this.transform as RectTransform, "Command UI Lines", GameManager.mainCamera.GetComponent<Camera>());
			lines.setOutline(true, Colors.commandOutline);
			// Helper object that carries only the camera's yaw, used to orient the vertical plane.
			cameraY = new GameObject();
			cameraY.name = "CommandUI: Camera Y";
		}

		/// <summary>
		/// Update is called once every frame.
		/// </summary>
		void Update()
		{
			// Transitions are handled before the mode switch so the cursor jumps on the same frame
			// the mode changes.
			switch (previousFrameMouseMode)
			{
				case MouseModes.Move:
					if (MousePointer.mouseMode == MouseModes.MoveVertical)
					{
						// Entering vertical adjustment puts the cursor on the current height
						// target, so the drag starts where the line ends.
						Vector2 v = GameManager.mainCamera.GetComponent<Camera>().WorldToScreenPoint(moveYPosition);
						ProMouse.Instance.SetCursorPosition(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y));
					}
					break;
				case MouseModes.MoveVertical:
					if (MousePointer.mouseMode == MouseModes.Move)
					{
						// Returning to horizontal placement puts the cursor back on the horizontal
						// target.
						Vector2 v = GameManager.mainCamera.GetComponent<Camera>().WorldToScreenPoint(moveXZPosition);
						ProMouse.Instance.SetCursorPosition(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y));
					}
					break;
			}
			switch (MousePointer.mouseMode)
			{
				case MouseModes.Move:
					// The plate is reset only when it is hidden, so the grow animation restarts
					// once per new move order, not every frame.
					if (!plate.activeSelf)
					{
						initPlate();
					}
					else
					{
						updatePlate();
					}
					// While ProMouse reports the mouse busy, the horizontal target and the
					// vertical plane keep their previous values.
					if (!ProMouse.Instance.MouseBusy)
					{
						moveXZPosition = new Vector3(ShipSelection.mousePlaneIntersect.x, ShipSelection.averageSelectionPosition.y, ShipSelection.mousePlaneIntersect.z);
						moveXZDistance = Vector3.Distance(ShipSelection.averageSelectionPosition, moveXZPosition);
						// Copying the camera rotation and then zeroing pitch and roll keeps only
						// the yaw. With a yaw of 90 degrees, forward is +X, so the plane normal
						// becomes -X, which is a vertical plane facing back toward the camera.
						cameraY.transform.rotation = GameManager.mainCamera.transform.rotation;
						Vector3 cameraRotation = cameraY.transform.eulerAngles;
						cameraRotation.x = 0;
						cameraRotation.z = 0;
						cameraY.transform.eulerAngles = cameraRotation;
						ShipSelection.mouseYPlane.SetNormalAndPosition(cameraY.transform.TransformDirection(-Vector3.forward).normalized, moveXZPosition);
					}
					// moveYDistance carries over from an earlier vertical adjustment, so moving
					// the mouse horizontally keeps the chosen height.
					moveYPosition = new Vector3(moveXZPosition.x, ShipSelection.averageSelectionPosition.y + moveYDistance, moveXZPosition.z);
					// On the frame that comes back from MoveVertical, the horizontal plane is left
					// at the raised height set there; on later frames it returns to the
					// selection's height.
					if (previousFrameMouseMode != MouseModes.MoveVertical)
					{
						ShipSelection.mousePlane.SetNormalAndPosition(Vector3.up, new Vector3(ShipSelection.averageSelectionPosition.x, ShipSelection.averageSelectionPosition.y, ShipSelection.averageSelectionPosition.z));
					}
					ShipSelection.moveOrderPosition = moveYPosition;
					updateMoveLines();
					break;
				case MouseModes.MoveVertical:
					updatePlate();
					// The offset is relative to the selection's average height. For example, an
					// intersect at y 35 with an average at y 10 gives 25.
					moveYDistance = ShipSelection.mouseYPlaneIntersect.y - ShipSelection.averageSelectionPosition.y;
					if (!ProMouse.Instance.MouseBusy)
					{
						moveYPosition = new Vector3(moveXZPosition.x, ShipSelection.averageSelectionPosition.y + moveYDistance, moveXZPosition.z);
						// The horizontal plane is lifted to the new height, ready for the switch
						// back to Move mode.
						ShipSelection.mousePlane.SetNormalAndPosition(Vector3.up, new Vector3(ShipSelection.averageSelectionPosition.x, ShipSelection.averageSelectionPosition.y + moveYDistance, ShipSelection.averageSelectionPosition.z));
					}
					updateMoveLines();
					break;
				default:
					if (plate.activeSelf)
					{
						plate.SetActive(false);
					}
					if (sphere.activeSelf)
					{
						sphere.SetActive(false);
					}
					lines.enable(false);
					// Clearing the offset makes the next move order start level with the
					// selection.
					moveYDistance = 0;
					break;
			}
			previousFrameMouseMode = MousePointer.mouseMode;
		}
		#endregion

		/// <summary>
		/// Draws four polylines, with colours matched by index. The first is an elbow path from the
		/// selection to the horizontal target and then up to the final target. The second is a
		/// 40-point ring around the selection whose radius grows with the plate. The third is a
		/// direct line to the final target. The fourth is a fixed ring of radius 20 at the final
		/// target.
		/// </summary>
		private void updateMoveLines()
		{
			lines.enable(true);
			lines.createLinesFromVector3(new List<List<Vector3>>() {
				new List<Vector3>(){
					ShipSelection.averageSelectionPosition,
					moveXZPosition,
					moveYPosition
				},
				FlatCircle.getCoords(ShipSelection.averageSelectionPosition,moveXZDistance * plateScale,Vector3.zero,40,FlatCircle.Plane.xz),
				new List<Vector3>(){
					ShipSelection.averageSelectionPosition,
					moveYPosition
				},
				FlatCircle.getCoords(moveYPosition,20f, Vector3.zero, 40, FlatCircle.Plane.xz)
			},
				new List<Color>() { Colors.move, Colors.move, Colors.moveIndicator, Colors.moveIndicator },
				null
			);
		}

		private void initPlate()
		{
			plateScale = 0;
			plateGrowStart = Time.time;
			plate.SetActive(true);
		}

		private void updatePlate()
		{
			// For example, 0.1 s after initPlate gives 0.1 / 0.2 = 0.5, so the plate is half size;
			// the value is clamped at 1 from 0.2 s on.
			float growTime = (Time.time - plateGrowStart)/ plateGrowTime;
			if(growTime > 1)
			{
				growTime = 1;
			}
			plateScale = growTime;
			plate.transform.position = ShipSelection.averageSelectionPosition;
			// Only X and Z grow. A target 100 units away gives a 100 by 100 plate once growth
			// reaches 1.
			plate.transform.localScale = new Vector3(moveXZDistance * plateScale, 1, moveXZDistance * plateScale);
		}

		public static void setMouseMode(MouseModes mm)
		{
		}
	}
}
