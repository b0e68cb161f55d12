/*
 * Animates this transform's localScale between startSize and endSize with LeanTween. Play snaps to
 * startSize and tweens to endSize, optionally deactivating the GameObject at the end;
 * PlayBackwards does the reverse. The descriptors are stored so Cancel can stop a tween that is
 * still running.
 */
using UnityEngine;

namespace JALNERO.UI.Animation
{
	public class ScaleChange : MonoBehaviour, IGBAnimation
	{
		public float startDelay = 0;
		public float timeTaken = 0.3f;

		public Vector3 startSize = Vector3.zero;
		public Vector3 endSize = Vector3.one;
		public bool setInactiveAtEnd;

		LTDescr delayTweenId;
		LTDescr scaleTweenId;

		public void StartState()
		{
			this.transform.localScale = this.startSize;
		}

		public void EndState()
		{
			this.transform.localScale = this.endSize;
		}

		public void OnDisable()
		{
		}

		/// <summary>
		/// Null and isTweening checks make this harmless before any Play or after completion. The
		/// false argument keeps the deactivating onComplete from running on cancel.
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

			if(this.scaleTweenId != null)
			{
				if(LeanTween.isTweening(this.scaleTweenId.id))
				{
					LeanTween.cancel(this.scaleTweenId.id, false);
				}
			}
		}

		public void Play()
		{
			this.StartState();
			// With the default sizes, the object grows from zero to full size over 0.3 seconds.
			this.scaleTweenId = LeanTween.scale(this.gameObject, this.endSize, this.timeTaken)
										.setOnComplete(delegate { if(this.setInactiveAtEnd) { this.gameObject.SetActive(false); } });
		}

		public void PlayBackwards()
		{
			this.EndState();
			// This has no completion callback, so setInactiveAtEnd is ignored when shrinking back.
			this.scaleTweenId = LeanTween.scale(this.gameObject, this.startSize, this.timeTaken);
		}
	}
}
