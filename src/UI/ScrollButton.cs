/*
 * Nudges a ScrollRect's content by a fixed amount when clicked, animating the move with a Glide
 * tweener. Each frame it recomputes the most negative allowed offset from the content and
 * container sizes. It also advances the tweener by unscaled time, so the animation runs even when
 * Time.timeScale is 0. A click cancels any running tween on the content, shifts one axis by
 * scrollAmount, clamps the result between scrollMax and 0, and tweens localPosition to it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Glide;

namespace JALNERO.UI
{
	public class ScrollButton : MonoBehaviour, IPointerClickHandler
	{
		#region Variables
		public int scrollAmount = 100;
		public float scrollSeconds = 0.3f;
		public ScrollRect scrollRect;
		public enum ScrollDirection { X, Y }
		public ScrollDirection scrollDirection;
		public bool opposite;
		RectTransform container;
		RectTransform content;
		/// <summary>
		/// Most negative allowed position on the chosen axis. For example, content 500 wide in a
		/// 200-wide container gives -300, so positions stay in -300 to 0.
		/// </summary>
		float scrollMax;
		Tweener tweener;
		#endregion

		#region Standard MonoBehavior Methods
		/// <summary>
		/// Awake Is called once when first created.
		/// </summary>
		void Awake()
		{
			// Without a viewport, the ScrollRect's own rect serves as the visible area.
			if (scrollRect.viewport == null)
			{
				container = scrollRect.GetComponent<RectTransform>();
			}
			else
			{
				container = scrollRect.viewport;
			}
			content = scrollRect.content;
			tweener = new Tweener();
		}

		/// <summary>
		///  is Called every frame the object is on.
		/// </summary>
		void Update()
		{
			switch (scrollDirection)
			{
				case ScrollDirection.X:
					scrollMax = 0 - (content.rect.width - container.rect.width);
					break;
				case ScrollDirection.Y:
					scrollMax = 0 - (content.rect.height - container.rect.height);
					break;
			}
			tweener.Update(Time.unscaledDeltaTime);
		}
		#endregion

		#region Other Methods
		/// <summary>
		/// Scrolls the content by scrollAmount in the set direction, clamped to the scrollable range.
		/// </summary>
		void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
		{
			// Cancelling first stops an earlier click's tween from fighting the new one.
			tweener.TargetCancel(scrollRect.content); //cancels any tweens that are altering the scroll rect.
			Vector3 scrollTo = content.localPosition;
			switch (scrollDirection)
			{
				case ScrollDirection.X:
					if (opposite)
					{
						// opposite subtracts instead of adds. For example, x at -250 with amount
						// 100 and opposite set gives -350, which the clamp below turns into -300.
						scrollTo.x = scrollTo.x - scrollAmount;
					}
					else
					{
						scrollTo.x = scrollTo.x + scrollAmount;
					}

					// The 0 bound is tested first, then scrollMax, so the result lands back inside
					// the range.
					if (scrollTo.x > 0)
					{
						scrollTo.x = 0;
					}
					else if (scrollTo.x < scrollMax)
					{
						scrollTo.x = scrollMax;
					}

					break;
				case ScrollDirection.Y:
					if (opposite)
					{
						scrollTo.y = scrollTo.y - scrollAmount;
					}
					else
					{
						scrollTo.y = scrollTo.y + scrollAmount;
					}
					if (scrollTo.y > 0)
					{
						scrollTo.y = 0;
					}
					else if (scrollTo.y < scrollMax)
					{
						scrollTo.y = scrollMax;
					}

					break;

			}
			// Moves the content over scrollSeconds from where it is now to the clamped target.
			GlideUtils.GlideVector3.TweenVector3(tweener, scrollRect.content, "localPosition", scrollTo, scrollSeconds, 0);
		}
		#endregion
	}
}
