/*
 * Keeps one PageItem per page of an IHasPages source and marks the items whose pages the source
 * reports as visible. init hides the template and runs a first build; each Update rebuilds when
 * the page count changes, then sets every item's active state. A rebuild creates or destroys items
 * to match the count, numbers them 0 to count-1 and puts them in that sibling order.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using TMPro;
using JALNERO.UI.Interfaces;

namespace JALNERO.Core.UI.Widgets.Pagination {
  public class PageSelector : MonoBehaviour {
    public IHasPages pagesSource;
    public PageItem itemTemplate;

    List<PageItem> items = new List<PageItem>();
    List<int> visiblePages = new List<int>();
    List<PageItem> itemsToRemove = new List<PageItem>();
    int pagesCount;

    bool initialised;


    public void init(IHasPages pagesSource) {
      this.pagesSource = pagesSource;

      itemTemplate.gameObject.SetActive(false);

      // pagesCount is still 0 at the first call, so no items are made until Update sees the
      // source's real count.
      internalInit();
    }

    /// <summary>
    /// The change is subtracted, so shiftPage(1) on page 3 goes to page 2.
    /// </summary>
    public void shiftPage(int change) {
      pagesSource.goToPage(pagesSource.getCurrentPageIndex() - change);
    }

    public void Update() {
      if (initialised) {
        if (pagesCount != pagesSource.getPageCount()) {
          pagesCount = pagesSource.getPageCount();
          internalInit();
        }

        visiblePages = pagesSource.getVisiblePages();

        for (int a = 0; a < items.Count; a++) {
          if (visiblePages.Contains(items[a].pageIndex)) {
            items[a].setActive(true);
          } else {
            items[a].setActive(false);
          }
        }
      }
    }

    void internalInit() {
      if (items.Count > pagesCount) {
        itemsToRemove.Clear();
        for (int a = 0; a < items.Count; a++) {
          // Items at index pagesCount and beyond are dropped from the list and their GameObjects
          // are destroyed.
          if (a + 1 > pagesCount) {
            itemsToRemove.Add(items[a]);
          }
        }
        for (int a = 0; a < itemsToRemove.Count; a++) {
          items.Remove(itemsToRemove[a]);
          Destroy(itemsToRemove[a].gameObject);
        }
      } else if (items.Count < pagesCount) {
        int needed = pagesCount - items.Count;
        for (int a = 0; a < needed; a++) {
          items.Add(JALNERO.UI.UIController.createFromTemplate<PageItem>(itemTemplate.gameObject, true, true).init(this));
        }
      }

      // Renumbering every item keeps indices matching positions after removals; SetAsLastSibling
      // in index order lays them out 0, 1, 2 and so on.
      for (int a = 0; a < pagesCount; a++) {
        items[a].pageIndex = a;
        items[a].transform.SetAsLastSibling();
      }

      initialised = true;
    }
  }
}
