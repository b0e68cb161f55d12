/*
 * Renders one location effect as a row: its localized name, a border and faded background in the
 * effect's colour, the icon and signed value of the effect's significant stat, two tooltips, and a
 * list of the station types the effect requires. Each requirement row is marked against the
 * station present at the location, which the caller passes as its ShipData or as null.
 */
using UnityEngine;

using UnityEngine.UI;
using System.Collections.Generic;


using JALNERO.Data;
using TMPro;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core;
using JALNERO.UI;

using JALNERO.UI.Common.Starmap;
using JALNERO.UI.Buttons;
using JALNERO.UI.Animation;

using JALNERO.Database.Localization;
using JALNERO.Core.Attributes;

namespace JALNERO.UI.CampaignManager.Starmap.HubData
{
    public class LocationEffectItem : MonoBehaviour
    {
        /// <summary>
        /// Requirement rows made by the previous init. They are destroyed when init runs again so
        /// rows do not pile up.
        /// </summary>
        private List<LocationEffectRequirementItem> requiredListItems = new List<LocationEffectRequirementItem>();
        private LocationEffect locationEffect;
        public TextMeshProUGUI effectName;
        public Image icon;
        public Image border;
        public Image background;
        public TextMeshProUGUI effectValue;

        public GameObject requirementContainer;
        public LocationEffectRequirementItem locationEffectRequirementItemTemplate;

        public ConfigurableTooltip descriptionToolTip;
        public ConfigurableTooltip valueToolTip;

        public void Awake()
        {
            // The template is hidden so only its clones appear.
            locationEffectRequirementItemTemplate.gameObject.SetActive(false);
        }

        public void init(LocationEffect locationEffect, ShipData locationStation)
        {
            this.locationEffect = locationEffect;
            effectName.text = Localize.GetText(locationEffect.getTranslationKey("displayName"), locationEffect.displayName);
            border.color = this.locationEffect.bgColor;
            // The background uses the same colour as the border at 30% opacity.
            background.color = new Color(this.locationEffect.bgColor.r, this.locationEffect.bgColor.g, this.locationEffect.bgColor.b, 0.3f);

            StatInfoAttribute statInfoAttribute = locationEffect.strategicEffect.getSignificantField();
            icon.sprite = Service<IconService>.GetInstance().getStatIcon(statInfoAttribute.icon);

            float value = locationEffect.strategicEffect.getSignificantFieldValue(statInfoAttribute);

            // Values with a "%" unit are scaled by 100 for display, so 0.15 is shown as 15.
            if (statInfoAttribute.unit == "%")
            {
                value *= 100;
            }
            // A plus sign is added only for positive values. Negatives keep their own minus sign
            // and zero shows no sign, so 0.15 with "%" reads "+15%".
            effectValue.text = (value > 0 ? "+" : "") + value.ToString() + statInfoAttribute.unit;

            descriptionToolTip.setLabel(Localize.GetText(locationEffect.getTranslationKey("description"), locationEffect.description));
            valueToolTip.setLabel(statInfoAttribute.statName);

            //Required things
            for (int i = 0; i < requiredListItems.Count; i++)
            {
                Destroy(requiredListItems[i].gameObject);
            }
            requiredListItems.Clear();

            if (locationEffect.requiredStations.Count > 0)
            {
                //Construct the list
                LocationEffectRequirementItem lecm;
                for (int i = 0; i < locationEffect.requiredStations.Count; i++)
                {
                    lecm = UIController.createFromTemplate<LocationEffectRequirementItem>(locationEffectRequirementItemTemplate.gameObject, true, true);
                    lecm.init(locationEffect, i);
                    requiredListItems.Add(lecm);

                    // Each requirement row gets one of three states. With no station, every row is
                    // unfulfilled. If the station's prefab name is one of the requirements, the
                    // matching row is ticked and the others are dimmed as unneeded. If the station
                    // matches none, every row is unfulfilled. For example, requirements [A, B]
                    // with station B tick B and dim A.
                    if (locationStation == null)
                    {
                        lecm.setFulfilled(false, false);
                    }
                    else if (locationEffect.requiredStations.Contains(locationStation.getPrefabName()))
                    {
                        if (locationEffect.requiredStations[i] == locationStation.getPrefabName())
                        {
                            lecm.setFulfilled(true, false);
                        }
                        else
                        {
                            lecm.setFulfilled(false, true);
                        }
                    }
                    else
                    {
                        lecm.setFulfilled(false, false);
                    }
                }

                requirementContainer.SetActive(true);
            }
            else
            {
                // Effects with no required stations hide the requirement area.
                requirementContainer.SetActive(false);
            }

        }
    }
}
