/*
 * Shows one mission reward inside a card that has a container for each reward kind. init switches
 * on the award type and shows only the matching container. Blueprint rewards look up ship, turret
 * or module data by prefab name for a localized label and icon. A ship reward looks up the
 * preset's ship, and resource, research and protomatter rewards show their numeric value.
 */
using JALNERO.Data;
using JALNERO.Database.Localization;
using JALNERO.Core.Common.DropAwards;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Localization;
using TMPro;
using JALNERO.Core.Supervisor;
using JALNERO.Data.DFScript;

namespace JALNERO.UI.CampaignManager.Starmap.HubData
{
    /// <summary>
    /// An item representing a reward that will be received on completing the current mission.
    /// </summary>
    public class RewardItemInfo : MonoBehaviour
    {
        // Used by editor.
        public GameObject blueprintContainer;
        public Image blueprintIcon;
        public Image blueprintShipIcon;
        public Text blueprintLabel;

        public GameObject shipContainer;
        public Image shipIcon;
        public Text shipLabel;

        public GameObject resourcesContainer;
        public TextMeshProUGUI resourcesLabel;

        public GameObject researchContainer;
        public TextMeshProUGUI researchLabel;

        public GameObject protomatterContainer;
        public TextMeshProUGUI protomatterLabel;

        /// <summary>
        /// Hides the blueprint, ship and resources containers so that init reveals only the one it
        /// needs; the research and protomatter containers are not touched here.
        /// </summary>
        public void Awake()
        {
            
            this.blueprintContainer.SetActive(false);
            this.shipContainer.SetActive(false);
            this.resourcesContainer.SetActive(false);
        }

        public void init(MissionData.MissionRewardData rewardItem)
        {
            // Award types not listed below leave every container as it already is.
            switch(rewardItem.rewardType)
            {
                // Hull blueprints share the blueprint container with turrets and modules, but they
                // show the ship sprite in blueprintShipIcon and hide blueprintIcon.
                case AwardFactory.AwardType.HullBlueprintAward:
                    this.blueprintContainer.SetActive(true);
                    var shipData = GameDataGlobal.find<ShipData>(rewardItem.rewardPrefabName);
                    this.blueprintLabel.text = Localize.GetText(shipData.getTranslationKey(nameof(shipData.displayName)), shipData.displayName);
                    this.blueprintShipIcon.sprite = shipData.renderedSprite;
                    this.blueprintIcon.gameObject.SetActive(false);
                    break;
                case AwardFactory.AwardType.TurretBlueprintAward:
                    this.blueprintContainer.SetActive(true);
                    // The prefab name must refer to existing TurretData, since the lookup result
                    // is used directly.
                    var turretData = GameDataGlobal.find<TurretData>(rewardItem.rewardPrefabName);
                    this.blueprintLabel.text = Localize.GetText(turretData.getTranslationKey(nameof(turretData.displayName)), turretData.displayName);
                    this.blueprintIcon.sprite = turretData.largeIcon;
                    // Turret blueprints show largeIcon in blueprintIcon and hide the ship image.
                    this.blueprintShipIcon.gameObject.SetActive(false);
                    break;
                case AwardFactory.AwardType.ModuleBlueprintAward:
                    this.blueprintContainer.SetActive(true);
                    var moduleData = GameDataGlobal.find<ModuleData>(rewardItem.rewardPrefabName);
                    this.blueprintLabel.text = Localize.GetText(moduleData.getTranslationKey(nameof(moduleData.displayName)), moduleData.displayName);
                    // Module blueprints set blueprintIcon to the module's icon.
                    this.blueprintIcon.sprite = moduleData.icon;
                    break;
                case AwardFactory.AwardType.ShipAward:
                    this.shipContainer.SetActive(true);
                    // Ship rewards take the prefab from shipPresetData, not from rewardPrefabName.
                    var shipRewardData = GameDataGlobal.find<ShipData>(rewardItem.shipPresetData.shipPrefabName);
                    this.shipLabel.text = Localize.GetText(shipRewardData.getTranslationKey(nameof(shipRewardData.displayName)), shipRewardData.displayName);
                    this.shipIcon.sprite = shipRewardData.renderedSprite;
                    break;
                case AwardFactory.AwardType.ResourceAward:
                    this.resourcesContainer.SetActive(true);
                    // Resource, research and protomatter rewards print value as text; for example,
                    // 250 shows "250".
                    this.resourcesLabel.text = rewardItem.value.ToString();
                    break;
                case AwardFactory.AwardType.ResearchAward:
                    this.researchContainer.SetActive(true);
                    this.researchLabel.text = rewardItem.value.ToString();
                    break;
                case AwardFactory.AwardType.ProtomatterAward:
                    this.protomatterContainer.SetActive(true);
                    this.protomatterLabel.text = rewardItem.value.ToString();
                    break;
            }
        }
    }
}
