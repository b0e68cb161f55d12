/*
 * Sets the colour of the text component on the same object.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace JALNERO.UI.CampaignManager.Starmap.HubData
{
    public class TextColourSetter : MonoBehaviour
    {
        /// <summary>
        /// A TextMeshProUGUI is preferred, and a legacy UI Text is used only if none is found; with
        /// neither present, the call does nothing.
        /// </summary>
        public void setColour(Color c)
        {
            var tmp = this.gameObject.GetComponent<TextMeshProUGUI>();
            if(tmp != null)
            {
                tmp.color = c;
            }
            else
            {
                var txt = this.gameObject.GetComponent<Text>();
                if(txt != null)
                {
                    txt.color = c;
                }
            }
        }
    }
}
