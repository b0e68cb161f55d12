/*
 * Popup for a docked squadron row: each button forwards to its HangarItem to launch or retire,
 * then hides the popup.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.Tactical.CarrierManager
{
    public class DockedActionsMenu : MonoBehaviour
    {
        public HangarItem hangarItem;

        public void launchButtonClick()
        {
            this.hangarItem.launch();
            this.gameObject.SetActive(false);
        }

        public void retireButtonClick()
        {
            this.hangarItem.retire();
            this.gameObject.SetActive(false);
        }
    }
}
