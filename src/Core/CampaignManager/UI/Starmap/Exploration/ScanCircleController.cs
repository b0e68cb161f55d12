/*
 * Grows or shrinks one fog-overlay circle toward the size given to setTarget, each time its owner
 * calls manualUpdate. The size eases by a Time.deltaTime * 5 fraction and stops once the width is
 * within 0.5 of the target. The object is deactivated while its width is 1 or less.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;

namespace JALNERO.Core.CampaignManager.UI.Starmap.Exploration
{
	public class ScanCircleController : MonoBehaviour
	{
		public RectTransform rt;
		public Vector2 targetSize;
		public UICircle circle;
		bool targetReached;

		public void Awake()
		{
			rt = GetComponent<RectTransform>();
			circle = GetComponent<UICircle>();
		}

		public void setTarget(Vector2 targetSize)
		{
			this.targetSize = targetSize;
			this.targetReached = false;
		}

		public void manualUpdate()
		{
			if (gameObject.activeSelf != rt.sizeDelta.x > 1)
			{
				gameObject.SetActive(rt.sizeDelta.x > 1);
			}
			if (!targetReached)
			{
				rt.sizeDelta = Vector3.Lerp(rt.sizeDelta, targetSize, Time.deltaTime * 5);
				if (Mathf.Abs(rt.sizeDelta.x - targetSize.x) < 0.5f)
				{
					targetReached = true;
				}
			}
		}
	}
}
