/*
 * A build queue entry's on-screen tile, showing the ship sprite, a count label and a progress bar,
 * polled once per frame against its BuildQueueItem. A plain entry only refreshes its count label
 * when the item's build count changes. An entry flagged as the displayed item shows the progress
 * of the unit under construction and swipes in when given a new item. When its build count drops,
 * it fires a build queue change event, swipes out and destroys itself. Hovering shows the cancel
 * button, and the click handlers pass cancel and promote to the BuildQueueItem.
 */
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical.ShipBuild;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace JALNERO.UI.Tactical.ShipBuild
{
    public class BuildQueueUIItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public BuildQueueItem buildQueueItem;
        public Text itemName;
        public Image itemImage;
        public Image progressBar;
        public Image progressBarOuter;
        public GameObject cancelButton;
        public bool isDisplayedItem;
        public bool isInCompletedState;

        public float swipeDistance = 50;

        /// <summary>
        /// Build count seen at the last init or frame. A drop below this value is how the displayed
        /// item learns that a unit has finished.
        /// </summary>
        private int lastBuildCount;

        /// <summary>
        /// isNew is true only when a different BuildQueueItem is passed, so re-initialising with
        /// the same item does not replay the swipe-in. lastBuildCount is reset so that Update does
        /// not read the new item's count as a change.
        /// </summary>
        public void init(BuildQueueItem bqi)
        {
            bool isNew = false;

            if (buildQueueItem != bqi)
            {
                isNew = true;
            }

            buildQueueItem = bqi;
            updateName();
            itemImage.sprite = bqi.shipData.renderedSprite;
            progressBar.fillAmount = 0;
            lastBuildCount = bqi.buildCount;
            
            if (isDisplayedItem)
            {
                showDisplayedItem(isNew);
            }
        }

        private void Start()
        {
        }

        private void updateName()
        {
            // A single unit, or the displayed item, gets no count label.
            if (buildQueueItem.buildCount == 1 || isDisplayedItem)
            {
                itemName.gameObject.SetActive(false);
                return;
            }

            // For the item being built, the label shows the units left after the current one. For
            // example, a buildCount of 3 shows "2".
            if (buildQueueItem.isCurrentItem())
            {
                if (buildQueueItem.buildCount > 1)
                {
                    itemName.gameObject.SetActive(true);
                    itemName.text = (buildQueueItem.buildCount - 1).ToString();
                }
            }
            else
            {
                itemName.gameObject.SetActive(true);
                itemName.text = buildQueueItem.buildCount.ToString();
            }
        }

        void Update()
        {
            if (buildQueueItem != null)
            {
                if (isDisplayedItem)
                {
                    // For example, lastBuildCount 2 with buildCount now 1 finishes the item. The
                    // isInCompletedState check stops this from firing again on later frames while
                    // the fade-out runs.
                    if (!isInCompletedState && lastBuildCount > buildQueueItem.buildCount)
                    {
                        finishDisplayedItem();
                    }

                    if (isInCompletedState)
                    {
                        // Once completed, the bar is pinned full for the rest of the exit
                        // animation.
                        progressBar.fillAmount = 1;
                    }
                    else if (buildQueueItem != null)
                    {
                        progressBar.fillAmount = buildQueueItem.getCompletionAmount();
                    }

                    if (lastBuildCount != buildQueueItem.buildCount)
                    {
                        lastBuildCount = buildQueueItem.buildCount;
                    }
                }
                else if (lastBuildCount != buildQueueItem.buildCount)
                {
                    updateName();
                    lastBuildCount = buildQueueItem.buildCount;
                }

                // display outer if running
                if (progressBarOuter.gameObject.activeSelf != isDisplayedItem)
                {
                    // This runs only when the outer bar's active state differs from
                    // isDisplayedItem, and it then shows the outer bar only while this is the
                    // current item.
                    progressBarOuter.gameObject.SetActive(buildQueueItem.isCurrentItem());
                }
            }
        }

        // animate when the first item becomes the active item to be build
        public void showDisplayedItem(bool isNew)
        {
            if (isNew)
            {
                // Moving to the first sibling puts the newly active item at the front of the
                // parent's layout order.
                this.transform.SetAsFirstSibling();
                
                if (gameObject.activeInHierarchy)
                {
                    // The image starts swipeDistance to the right and fully transparent, then
                    // fades in and moves back over 0.3 s. The target is computed from the shifted
                    // position, so with x 0 and swipeDistance 50 it starts at 50 and ends at 0.
                    this.itemImage.transform.localPosition = new Vector3(this.itemImage.transform.localPosition.x + swipeDistance, this.itemImage.transform.localPosition.y, this.itemImage.transform.localPosition.z);
                    this.itemImage.color = new Color(1f, 1f, 1f, 0);
                    LeanTween.alpha(this.itemImage.transform as RectTransform, 1f, 0.3f);
                    LeanTween.moveLocal(this.itemImage.gameObject, new Vector3(this.itemImage.transform.localPosition.x - swipeDistance, this.itemImage.transform.localPosition.y, this.itemImage.transform.localPosition.z), 0.3f).setEase(LeanTweenType.easeOutExpo);
                }
            }
        }
        
        public void finishDisplayedItem()
        {
            // This is set before the event fires, so Update stops checking for completion straight
            // away.
            isInCompletedState = true;
            Service<SupervisorService>.GetInstance().events.FireBuildQueueChange(buildQueueItem.buildQueue.shipStock);

            if (gameObject.activeInHierarchy)
            {
                LeanTween.alpha(this.itemImage.transform as RectTransform, 0f, 0.3f);
                LeanTween.alpha(this.progressBar.transform as RectTransform, 0f, 0.3f);
                this.progressBarOuter.color = Color.clear;
                // The image fades and slides swipeDistance to the left, and the GameObject is
                // destroyed when the move completes.
                LeanTween.moveLocal(this.itemImage.gameObject, new Vector3(this.itemImage.transform.localPosition.x - swipeDistance, this.itemImage.transform.localPosition.y, this.itemImage.transform.localPosition.z), 0.3f).setEase(LeanTweenType.easeInExpo).setOnComplete(() => { Destroy(gameObject); });
            }
            else
            {
                // Tweens are skipped on an inactive object, so it is destroyed at once.
                Destroy(gameObject);
            }
        }

        public void clickCancel()
        {
            buildQueueItem.cancel();

        }

        public void clickPromote()
        {
            buildQueueItem.bringToTop();
        }

        /// <summary>
        /// The cancel button is visible only while the pointer is over the tile.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            cancelButton.SetActive(true);
        }
        
        public void OnPointerExit(PointerEventData eventData)
        {
            cancelButton.SetActive(false);
        }
    }
}
