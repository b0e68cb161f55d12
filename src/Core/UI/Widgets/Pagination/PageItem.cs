/*
 * One clickable page marker for a PageSelector: a click sends the source to this item's page, and
 * setActive tweens it to 1.5 height or back over 0.2 seconds only when its state changes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

using JALNERO.UI.Interfaces;

namespace JALNERO.Core.UI.Widgets.Pagination {
  public class PageItem : MonoBehaviour, IPointerClickHandler {
    public int pageIndex;
    private bool isActive;
    private PageSelector ps;

    public PageItem init(PageSelector ps) {
      this.ps = ps;

      return this;
    }

    public void OnPointerClick(PointerEventData eventData) {
      ps.pagesSource.goToPage(pageIndex);
    }

    public void setActive(bool active) {
      if (active && !isActive) {
        // Cancelling first stops a running tween from competing with the new one.
        LeanTween.cancel(gameObject);
        LeanTween.scale(gameObject, new Vector3(1.0f, 1.5f, 1.0f), 0.2f);
      } else if (!active && isActive) {
        LeanTween.cancel(gameObject);
        LeanTween.scale(gameObject, new Vector3(1.0f, 1.0f, 1.0f), 0.2f);
      }

      isActive = active;
    }
  }
}
