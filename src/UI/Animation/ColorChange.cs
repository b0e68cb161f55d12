/*
 * Animates an Image's colour between startColor and endColor with LeanTween. Play snaps to
 * startColor and tweens to endColor, optionally deactivating the GameObject when it finishes;
 * PlayBackwards does the reverse. The tween descriptors are kept so Cancel can stop whatever is
 * still running.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.Animation
{
	public class ColorChange : MonoBehaviour, IGBAnimation
	{
		public float startDelay = 0;
		public float timeTaken = 0.3f;

		public Color startColor = Color.white;
		public Color endColor = Color.clear;

		public Image image;
		public bool setInactiveAtEnd;

		LTDescr delayTweenId;
		LTDescr colorTweenId;

		public void StartState()
		{
			this.image.color = this.startColor;
		}

		public void EndState()
		{
			this.image.color = this.endColor;
		}

		public void OnDisable()
		{
		}

		/// <summary>
		/// Each descriptor is checked for null and for a running tween first, so calling this
		/// before any Play, or after a tween finished, does nothing. Passing false means the
		/// onComplete callback (the deactivation) does not fire.
		/// </summary>
		public void Cancel()
		{
			if(this.delayTweenId != null)
			{
				if(LeanTween.isTweening(this.delayTweenId.id))
				{
					LeanTween.cancel(this.delayTweenId.id, false);
				}
			}

			if(this.colorTweenId != null)
			{
				if(LeanTween.isTweening(this.colorTweenId.id))
				{
					LeanTween.cancel(this.colorTweenId.id, false);
				}
			}
		}

		public void Play()
		{
			this.StartState();
			// Snapping to startColor first means the tween always starts from the same colour,
			// even if the previous one was interrupted.
			this.colorTweenId = LeanTween.color(this.image.rectTransform, this.endColor, this.timeTaken)
										.setOnComplete(delegate { if(this.setInactiveAtEnd) { this.gameObject.SetActive(false); } });
		}

		public void PlayBackwards()
		{
			this.EndState();
			// This has no completion callback, so the object stays active after playing backwards.
			this.colorTweenId = LeanTween.color(this.image.rectTransform, this.startColor, this.timeTaken);
		}
	}
}
