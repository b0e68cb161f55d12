/*
 * Shows one recommended tech item. It looks up the game data by prefab name and, depending on
 * whether the data is a ship, turret or module, sets the label to the localized display name and
 * shows the matching icon.
 */
using static JALNERO.Data.GameState.StateData;
using UnityEngine;
using UnityEngine.UI;
using JALNERO.Data;
using JALNERO.Database.Localization;

namespace JALNERO.UI.CampaignManager.Starmap.HubData
{
    public class RecommendedItemInfo : MonoBehaviour
    {
        public Image blueprintIcon;
        public Image blueprintShipIcon;
        public Text blueprintLabel;

        public void init(TechLevelData item)
        {
            // If the lookup yields none of the three types, the label and icons keep their
            // previous values.
            GameDataGlobal gameData = JALNERO.Data.GameDataGlobal.findTech(item.techPrefabName);
            // Ships use the rendered sprite in blueprintShipIcon; turrets and modules use
            // blueprintIcon, and the unused image is hidden.
            if ( gameData is ShipData)
            {
                ShipData data = gameData as ShipData;
                this.blueprintLabel.text = Localize.GetText(data.getTranslationKey(nameof(data.displayName)), data.displayName);
                this.blueprintShipIcon.sprite = data.renderedSprite;
                this.blueprintIcon.gameObject.SetActive(false);
                this.blueprintShipIcon.gameObject.SetActive(true);
            }
            else if ( gameData is TurretData)
            {
                TurretData data = gameData as TurretData;
                this.blueprintLabel.text = Localize.GetText(data.getTranslationKey(nameof(data.displayName)), data.displayName);
                // Turrets use largeIcon, while modules below use icon.
                this.blueprintIcon.sprite = data.largeIcon;
                this.blueprintIcon.gameObject.SetActive(true);
                this.blueprintShipIcon.gameObject.SetActive(false);
            }
            else if ( gameData is ModuleData)
            {
                ModuleData data = gameData as ModuleData;
                this.blueprintLabel.text = Localize.GetText(data.getTranslationKey(nameof(data.displayName)), data.displayName);
                this.blueprintIcon.sprite = data.icon;
                this.blueprintIcon.gameObject.SetActive(true);
                this.blueprintShipIcon.gameObject.SetActive(false);
            }
        }
    }
}
