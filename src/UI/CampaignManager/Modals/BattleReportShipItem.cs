/*
 * One row in a battle report ship list: the ship type's rendered sprite with an "x" count label,
 * tinted red when destroyed and white otherwise. For example, three lost ships of one type show
 * "x3" in red.
 */
using JALNERO.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.CampaignManager.Modals
{
    public class BattleReportShipItem : MonoBehaviour
    {
        public TextMeshProUGUI amountDestroyedLabel;
        public Image backgroundImageDestroyed;
        public Image shipImage;

        public void init(ShipData sd, int count, bool destroyed)
        {
            this.amountDestroyedLabel.text = "x" + count;
            this.shipImage.sprite = sd.renderedSprite;
            if (destroyed)
            {
                this.shipImage.color = Color.red;
            }
            else
            {
                this.shipImage.color = Color.white;
            }
        }
    }
}
