/*
 * Scrolls a horizontal row of items one item at a time with the mouse wheel and exposes the row to
 * a PageSelector, with each item counted as a page. On the first Update, init collects the
 * container's active children, counts how many start inside the viewport and works out the highest
 * index the row may scroll to. goToIndex tweens the container so the chosen item sits at the
 * viewport's left edge. When the tween ends, the visible items are recomputed from the shared
 * targetPosition.
 */
using JALNERO.Core.UI.Widgets.Pagination;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using JALNERO.UI.Interfaces;


namespace Assets.Scripts.DF.Core.UI.Utility
{
    public class ScrollChunk : MonoBehaviour, IScrollHandler, IHasPages
    {
        public RectTransform viewport;
        public RectTransform itemContainer;
        public List<RectTransform> contents;
        public Vector3 targetPosition;
        public int itemIndex;
        public int maxIndex;
        int oldIndex;
        int newIndex;
        bool initialised = false;
        public PageSelector pageSelector;
        public int itemsInView;

        List<int> _tempVisiblePages;

        public void Update()
        {
            if(!initialised)
            {init();
            }
        }

        public void OnScroll(PointerEventData eventData)
        {
            newIndex = itemIndex;
            if(eventData.scrollDelta.y>0)
            {
                ++newIndex;
            }
            else
            {
                // Any delta that is not positive, including a purely horizontal scroll, steps back
                // one item.
                --newIndex;
            }
            goToIndex(newIndex);
        }

        void goToIndex(int requiredIndex)
        {
            itemIndex = requiredIndex;
            itemIndex = Mathf.Clamp(itemIndex, 0, maxIndex); //Clamp
            // oldIndex starts at 0, and a clamped index equal to it does nothing, so scrolling
            // past either end starts no tween.
            if(oldIndex!=itemIndex)
            {
                targetPosition = -(contents[itemIndex].localPosition);
                // Cancelling first keeps a tween that is still running from competing with the new
                // one during fast scrolling.
                LeanTween.cancel(itemContainer);
                LeanTween.moveLocal(itemContainer.gameObject, targetPosition, 0.1f).setOnComplete(() => { updateVisiblePages(); });
                oldIndex = itemIndex;
            }
            
        }

        public void init()
        {
            //Get content children that are active
            contents = new List<RectTransform>();
            int count = itemContainer.childCount;
            for (int i = 0; i<count;i++)
            {
                if(itemContainer.GetChild(i).gameObject.activeSelf)
                {
                    contents.Add((RectTransform)itemContainer.GetChild(i));
                }
                  
            }
            initialised = true;
            maxIndex = 0;
            itemsInView = 0;
            for (int i = 0; i < contents.Count; i++)
            {
                if (contents[i].localPosition.x >= 0)
                {
                    if (contents[i].localPosition.x < viewport.rect.width)
                    {
                        itemsInView++;
                    }
                }
            }
            for (int i = 0; i<contents.Count;i++)
            {
                Debug.Log(i + ": " + contents[i].localPosition.x+ " "+ viewport.rect.width); 
                if (contents[i].localPosition.x>=viewport.rect.width)
                {
                    // Example: items at x 0, 100, 200, 300 and 400 in a 300-wide viewport give
                    // itemsInView 3; the last item at or past 300 is index 4, so maxIndex = 4+1-3
                    // = 2, which shows items 2 to 4. Only the last qualifying index counts, so
                    // this depends on contents being in left-to-right order.
                    maxIndex = i+1-itemsInView;
                }
            }
            updateVisiblePages();
            // The page selector is shown only when some items do not fit in the viewport.
            if (itemsInView<contents.Count)
            {
                //Update page options
                if (pageSelector != null)
                {
                    pageSelector.gameObject.SetActive(true);
                    //init pageSelector
                    pageSelector.init(this);
                }
            }
            else if (pageSelector != null)
            {
                pageSelector.gameObject.SetActive(false);
            }
        }

        public void goToPage(int requestedPage)
        {
            goToIndex(requestedPage);
        }

        public int getPageCount()
        {
            // Every item counts as a page, although goToIndex clamps any request above maxIndex.
            return contents.Count;
        }

        public List<int> getVisiblePages()
        {
            // Returns the shared list itself, which is null before the first update and is cleared
            // and refilled after each move.
            return _tempVisiblePages;
        }

        void updateVisiblePages()
        {
            if (_tempVisiblePages == null) _tempVisiblePages = new List<int>();
            _tempVisiblePages.Clear();
            for (int i = 0; i < contents.Count; i++)
            {
                // Uses the tween's target rather than the container's current position: with
                // targetPosition.x at -200, items at 200, 300 and 400 map to 0, 100 and 200 and
                // are listed as visible in a 300-wide viewport.
                if (contents[i].localPosition.x + targetPosition.x >= 0)
                {
                    if (contents[i].localPosition.x + targetPosition.x < viewport.rect.width)
                    {
                        _tempVisiblePages.Add(i);
                    }
                }
            }
        }

        public int getCurrentPageIndex()
        {
            return itemIndex;
        }
    }

}
