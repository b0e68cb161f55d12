using UnityEngine;

namespace JALNERO.UI.Animation
{
	/// <summary>
	/// Closes a UI element by shrinking it to nothing; with destroyAfter set the object is
	/// destroyed at the end, otherwise it is made inactive.
	/// </summary>
	public class AnimatableUIElement : MonoBehaviour, IAnimatable
	{
		public float timeTaken = 0.3f;

		public void off(bool destroyAfter)
		{
			LeanTween.scale(gameObject, Vector3.zero, timeTaken).setOnComplete(() =>
			{
				if (destroyAfter)
				{
					Destroy(gameObject);
				}
				else
				{
					gameObject.SetActive(false);
				}
			});
		}
	}
}
