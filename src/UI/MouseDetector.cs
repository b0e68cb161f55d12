using UnityEngine;

namespace JALNERO.UI
{
	/// <summary>
	/// Marker component for the UI roots: a raycast hit on an object under one counts as the mouse
	/// being over the UI (see MousePointer).
	/// </summary>
	public class MouseDetector : MonoBehaviour
	{
	}
}
