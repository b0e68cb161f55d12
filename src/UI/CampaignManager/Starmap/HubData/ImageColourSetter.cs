/*
 * Tints the Image on its own GameObject with the given colour and does nothing when there is no
 * Image. HubDataManager calls it on every instance under the hub panel with the owner's map
 * colour.
 */
using UnityEngine;

using UnityEngine.UI;

using JALNERO.Data;
using TMPro;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core;
using JALNERO.UI;

using JALNERO.UI.Common.Starmap;
using JALNERO.UI.Buttons;
using JALNERO.UI.Animation;


namespace JALNERO.UI.CampaignManager.Starmap.HubData
{
    public class ImageColourSetter : MonoBehaviour
    {

        public void setColour(Color c)
        {
            Image i = gameObject.GetComponent<Image>();
            if (i != null)
            {
                i.GetComponent<UnityEngine.UI.Image>().color = c;
            }
        }
    }
}
