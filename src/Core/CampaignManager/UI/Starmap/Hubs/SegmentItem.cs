/*
 * Wraps a UI Image whose fillAmount shows one chunk of a hub segment, easing it toward
 * targetChunkSize when update is called while active. setChunkSize with immediate set skips the
 * animation.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.Core.CampaignManager.UI.Starmap.Hubs
{
    public class SegmentItem
    {
        public float           targetChunkSize;
        private Image           image;
        private bool            active;
        private bool           targetReached = true;

        public SegmentItem(Image image)
        {
            this.image = image;
        }

        public void setChunkSize(float newChunkSize, bool immediate = false)
        {
            targetChunkSize = newChunkSize;
            if (immediate)
            {
                image.fillAmount = newChunkSize;
                targetReached = true;
            }
            else
            {
                targetReached = false;
            }
        }

        public void setActive(bool newActive)
        {
            active = newActive;
            if (image.gameObject.activeSelf != newActive)
            {
                image.gameObject.SetActive(newActive);
            }
        }

        public void update()
        {
            // An inactive item does not animate; a target set while inactive starts easing only
            // after setActive(true).
            if (active && !targetReached)
            {
                image.fillAmount = Mathf.Lerp(image.fillAmount, targetChunkSize, Time.deltaTime * 5);
                // The fill snaps to the target once within 0.01, because the lerp alone would only
                // approach it.
                if (Mathf.Abs(image.fillAmount - targetChunkSize) < 0.01f)
                {
                    image.fillAmount = targetChunkSize;
                    targetReached = true;

                    // Reaching exactly zero hides the image, so a later non-zero target needs
                    // setActive(true) before it animates.
                    if (targetChunkSize == 0)
                    {
                        setActive(false);
                    }
                }
            }
        }
    }
}
