/*
 * Shows one required station type for a location effect as an icon with a tooltip name, plus a
 * tick and an opacity that mark whether the location's station meets it.
 */
using UnityEngine;

using UnityEngine.UI;

using JALNERO.Data;
using TMPro;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core;
using JALNERO.UI;
using JALNERO.Database.Localization;

using JALNERO.UI.Common.Starmap;
using JALNERO.UI.Buttons;
using JALNERO.UI.Animation;


namespace JALNERO.UI.CampaignManager.Starmap.HubData
{
    public class LocationEffectRequirementItem : MonoBehaviour
    {

        public Image requirementIcon;
        public ConfigurableTooltip configurableTooltip;
        public GameObject tick;
        public CanvasGroup canvasGroup;



        public void init(LocationEffect locationEffect, int requirementIndex)
        {
            // The required entry is a name looked up in game data, and the result's rendered
            // sprite and localized display name fill the row.
            ShipData shipData = GameDataGlobal.find<ShipData>(locationEffect.requiredStations[requirementIndex]);
            requirementIcon.sprite = shipData.renderedSprite;
            configurableTooltip.setLabel(Localize.GetText(shipData.getTranslationKey("displayName"), shipData.displayName));
        }

        /// <summary>
        /// Fulfilled wins over unneeded. Fulfilled shows the tick at full opacity, unneeded hides
        /// it at half opacity, and neither hides it at full opacity.
        /// </summary>
        public void setFulfilled(bool fulfilled, bool unneeded)
        {

            if (fulfilled)
            {
                tick.SetActive(true);
                canvasGroup.alpha = 1;
            }
            else if (unneeded)
            {
                tick.SetActive(false);
                canvasGroup.alpha = 0.5f;

            }
            else
            {
                tick.SetActive(false);
                canvasGroup.alpha = 1;
            }
        }
    }
}
