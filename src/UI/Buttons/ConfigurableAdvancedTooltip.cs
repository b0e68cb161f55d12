/*
 * Keeps a tooltip panel attached to one side of a target RectTransform and shows it after a delay.
 * init must run before the first LateUpdate, because it assigns the RectTransform that every
 * per-frame step uses. Each LateUpdate first checks whether the tooltip has run off screen and
 * flips it to the opposite side, then re-anchors it to the target's edge, then shows only the
 * arrow matching the current side. currentPosition is the state shared by these three steps.
 */
using JALNERO.Core.Common.UI;
using System.Collections.Generic;
using UnityEngine;

namespace JALNERO.UI.Buttons
{
public class ConfigurableAdvancedTooltip : MonoBehaviour
{
    public enum MyPosition
    {
		Above,
		Below,
		ToTheLeft,
		ToTheRight
    }

	public enum Positioning
    {
		AsPlaced,
		ManagedVertical,
		ManagedHorizontal
    }

	public TMPro.TextMeshProUGUI label;
	public float appearDelay = 0.5f;


	//Preferred Position
	public Positioning positioningMode = Positioning.AsPlaced;
	public MyPosition preferredPosition;
	public MyPosition currentPosition = MyPosition.Above;

	//Target UI Object
	public RectTransform targetObject;

	private RectTransform myRectTransform;
	public Camera camera;

	public float spacing = 4;

	/// <summary>
	/// The pivot is placed on the tooltip's edge that faces the target. For example, Above uses
	/// (0.5, 0), the bottom centre, so the panel extends upward from the anchor point.
	/// </summary>
	private Dictionary<MyPosition, Vector3> pivotPositions = new Dictionary<MyPosition, Vector3>()
	{
		{ MyPosition.Above, new Vector3(0.5f, 0, 0) },
		{ MyPosition.Below, new Vector3(0.5f, 1, 0) },
		{ MyPosition.ToTheLeft, new Vector3(1, 0.5f, 0) },
		{ MyPosition.ToTheRight, new Vector3(0, 0.5f, 0) }
	};

	/// <summary>
	/// Unit directions multiplied by spacing and added to the anchor point. With Above and spacing
	/// 4, the offset is (0, -4, 0).
	/// </summary>
	private Dictionary<MyPosition, Vector3> spacingPositions = new Dictionary<MyPosition, Vector3>()
	{
		{ MyPosition.Above, new Vector3(0, -1, 0) },
		{ MyPosition.Below, new Vector3(0, 1, 0) },
		{ MyPosition.ToTheLeft, new Vector3(-1, 0, 0) },
		{ MyPosition.ToTheRight, new Vector3(1, 0, 0) }
	};


	public List<GameObject> arrows = new List<GameObject>();

	private Vector3[] targetObjectCorners = new Vector3[4];

	/// <summary>
	/// Falls back to the main camera, which checkForPositionSwap uses for its WorldToScreenPoint
	/// call.
	/// </summary>
	public void Awake()
    {
		if (camera == null)
			camera = Camera.main;
    }

	/// <summary>
	/// Resetting to preferredPosition drops any flip from an earlier showing. The same GameObject
	/// needs a component implementing IAcceptsData to receive the data.
	/// </summary>
	public void init(RectTransform target, object data)
	{
		currentPosition = preferredPosition;
		gameObject.GetComponent<IAcceptsData>().init(data);

		myRectTransform = (RectTransform)transform;
		targetObject = target;
		updatePosition();
    }

	public void setLabel(string newText)
	{
		label.text = newText;
	}

	/// <summary>
	/// Cancelling first hides the tooltip and drops any pending show, so repeated calls restart the
	/// delay instead of stacking. Invoke finds "show" by name, so renaming that method breaks this
	/// call.
	/// </summary>
	public void showWithDelay()
	{
		cancelShow();

		Invoke("show", appearDelay);
	}

	public void show()
    {
		gameObject.SetActive(true);
	}

    #region CANCEL
    public void cancelShow()
	{
		CancelInvoke("show");
		gameObject.SetActive(false);
	}
	#endregion

	int _arrowToKeepActive;


	public void LateUpdate()
	{
		checkForPositionSwap();
		updatePosition();
		updateArrows();
	}

	#region POSITION!
	/// <summary>
	/// GetWorldCorners returns the corners clockwise from bottom-left (0 bottom-left, 1 top-left, 2
	/// top-right, 3 bottom-right). Each case therefore anchors to the midpoint of the target edge
	/// on the chosen side; Above uses corners 1 and 2, the top edge.
	/// </summary>
	public void updatePosition()
    {
		myRectTransform.pivot = pivotPositions[currentPosition];
		targetObject.GetWorldCorners(targetObjectCorners);

		switch(currentPosition)
        {
			default:
				break;
			case MyPosition.Above:
				myRectTransform.position = Vector3.Lerp(targetObjectCorners[1], targetObjectCorners[2], 0.5f) + (spacingPositions[currentPosition] * spacing);
				break;
			case MyPosition.Below:
				myRectTransform.position = Vector3.Lerp(targetObjectCorners[0], targetObjectCorners[3], 0.5f) + (spacingPositions[currentPosition] * spacing);
				break;
			case MyPosition.ToTheLeft:
				myRectTransform.position = Vector3.Lerp(targetObjectCorners[0], targetObjectCorners[1], 0.5f) + (spacingPositions[currentPosition] * spacing);
				break;
			case MyPosition.ToTheRight:
				myRectTransform.position = Vector3.Lerp(targetObjectCorners[2], targetObjectCorners[3], 0.5f) + (spacingPositions[currentPosition] * spacing);
				break;
		}
    }

	/// <summary>
	/// Above keeps arrow 3, Below 1, ToTheLeft 2 and ToTheRight 0, and deactivates all others. If
	/// the list has fewer entries than the chosen index, every arrow ends up hidden. SetActive is
	/// called only when the state actually changes.
	/// </summary>
	public void updateArrows()
	{
		switch(currentPosition)
		{
			case MyPosition.Above:
				_arrowToKeepActive = 3;
				break;
			case MyPosition.Below:
				_arrowToKeepActive = 1;
				break;
			case MyPosition.ToTheLeft:
				_arrowToKeepActive = 2;
				break;
			case MyPosition.ToTheRight:
				_arrowToKeepActive = 0;
				break;
		}

		for(int i = 0; i < arrows.Count; i++)
		{
			if(i == _arrowToKeepActive)
            {
				if (!arrows[i].activeSelf)
					arrows[i].SetActive(true);
            }
			else
            {
				if (arrows[i].activeSelf)
					arrows[i].SetActive(false);
            }
		}
	}

	/// <summary>
	/// This runs before updatePosition, so it tests where the tooltip was placed on the previous
	/// frame. It takes the midpoint of the tooltip's own far edge; for Above that is corners 1 and
	/// 2, the top.
	/// </summary>
	public void checkForPositionSwap()
    {
		myRectTransform.GetWorldCorners(myWorldCorners);

		switch (currentPosition)
		{
			case MyPosition.Above:
				myWorldPointToCheck = Vector3.Lerp(myWorldCorners[1], myWorldCorners[2], 0.5f);
				break;
			case MyPosition.Below:
				myWorldPointToCheck = Vector3.Lerp(myWorldCorners[0], myWorldCorners[3], 0.5f);
				break;
			case MyPosition.ToTheLeft:
				myWorldPointToCheck = Vector3.Lerp(myWorldCorners[0], myWorldCorners[1], 0.5f);
				break;
			case MyPosition.ToTheRight:
				myWorldPointToCheck = Vector3.Lerp(myWorldCorners[2], myWorldCorners[3], 0.5f);
				break;
		}

		myWorldPointToCheckScreenPoint = camera.WorldToScreenPoint(myWorldPointToCheck);

		// At most one flip happens per frame, to the opposite side. The same LateUpdate then
		// re-anchors the tooltip there through updatePosition. The tooltip stays on the flipped
		// side until that side overflows in turn.
		switch (currentPosition)
		{
			default:
				break;
			case MyPosition.Above:
				if (myWorldPointToCheck.y > Screen.height)
				{
					currentPosition = MyPosition.Below;
					return;
				}
				break;
			case MyPosition.Below:
				if (myWorldPointToCheck.y < 0)
				{
					currentPosition = MyPosition.Above;
					return;
				}
				break;
			case MyPosition.ToTheLeft:
				if (myWorldPointToCheck.x < 0)
				{
					currentPosition = MyPosition.ToTheRight;
					return;
				}
				break;
			case MyPosition.ToTheRight:
				if (myWorldPointToCheck.x > Screen.width)
				{
					currentPosition = MyPosition.ToTheLeft;
					return;
				}
				break;
		}
	}

	private Vector3[] myWorldCorners = new Vector3[4];
	private Vector3 myWorldPointToCheck;
	private Vector2 myWorldPointToCheckScreenPoint;
	#endregion
}
}
