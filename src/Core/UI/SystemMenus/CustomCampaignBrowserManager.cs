/*
 * Opens the custom campaign browser when enabled; when it closes, this object hides and returnTo
 * is shown again.
 */
using JALNERO.Data;
using ModIOBrowser;
using UnityEngine;

namespace JALNERO.Core.UI.SystemMenus {
  public class CustomCampaignBrowserManager : MonoBehaviour {
    public GameObject returnTo;

    private void OnEnable() {
      Browser.Open(onClose);
    }

    private void onClose() {
      gameObject.SetActive(false);
      returnTo.SetActive(true);
    }
  }
}
