/*
 * Once after each enable, resizes targetContainer to the width of innerContainerToMatch plus the
 * horizontal gap between targetContainer and targetViewport, capped at maxWidth.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.DF.Core.UI.Utility
{
    public class WidthController : MonoBehaviour
    {
        public RectTransform targetContainer, targetViewport, innerContainerToMatch;

        public float maxWidth;

        float widthDifference = 0;

        bool justEnabled;

        public void OnEnable()
        {
            justEnabled = true;
        }

        public void LateUpdate()
        {
            if(justEnabled)
            {
                // Forcing the layout first gives the current width of innerContainerToMatch in
                // this same frame.
                LayoutRebuilder.ForceRebuildLayoutImmediate(innerContainerToMatch);

                //get thumbnail container world bounds
                Vector3[] containerWorldCorners = new Vector3[4];
                Vector3[] thumbnailViewportWorldCorners = new Vector3[4];
                targetContainer.GetWorldCorners(containerWorldCorners);
                targetViewport.GetWorldCorners(thumbnailViewportWorldCorners);
                
                //convert to local space
                Vector3[] containerLocalCorners = new Vector3[4];
                Vector3[] thumbnailLocalCorners = new Vector3[4];

                for (int i = 0; i < 4; i++)
                {
                    containerLocalCorners[i] = targetContainer.InverseTransformPoint(containerWorldCorners[i]);
                    thumbnailLocalCorners[i] = targetContainer.InverseTransformPoint(thumbnailViewportWorldCorners[i]);                    
                }

                // Corners 0 and 3 are bottom-left and bottom-right; with container x at -200/200
                // and viewport x at -180/180, the gap is 20 + 20 = 40.
                widthDifference = (Mathf.Abs(containerLocalCorners[0].x) - Mathf.Abs(thumbnailLocalCorners[0].x)) + (Mathf.Abs(containerLocalCorners[3].x) - Mathf.Abs(thumbnailLocalCorners[3].x));

                float newWidth = innerContainerToMatch.rect.width + widthDifference;

                // Example: an inner width of 500 plus 40 gives 540, which maxWidth then caps; only
                // the x of sizeDelta changes.
                targetContainer.sizeDelta = new Vector2(Mathf.Min(newWidth, maxWidth), targetContainer.sizeDelta.y);

                justEnabled = false;
            }
        }
    }
}
