/*
 * Builds a fresh set of campaign options for the stock sector assault campaign each time the
 * screen is enabled. It fills the difficulty and sector size dropdowns with localized labels and
 * maps each dropdown index to fixed option values. A difficulty change also writes the resulting
 * numbers into the summary text fields. The colour pickers update the options, the swatch images
 * and, when present, the preview ship's faction colours. launchGame fades out and hands the
 * options and the campaign data to the supervisor.
 */
using JALNERO.Core;
using JALNERO.Core.DFScript;
using JALNERO.Core.GameState;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Data;
using JALNERO.Menu;
using JALNERO.UI.Widgets.Dropdown;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Tables;
using UnityEngine.Localization;
using UnityEngine.UI;
using UnityEngine.UI.Extensions.ColorPicker;

namespace JALNERO.UI.SystemMenus
{
    public class SectorAssaultSetupController : MonoBehaviour
    {        
        public TMP_Dropdown difficultyDropDown;
        public TMP_Dropdown sectorSizeDropDown;

        public Image playerColorImage;
        public Image playerStripeColorImage;
        public ColorPickerControl playerColorSelector;
        public ColorPickerControl playerStripeColorSelector;

        public TextMeshProUGUI startingResourcesValue;
        public TextMeshProUGUI locationResourcesValue;

        public TextMeshProUGUI veterancyRateValue;
        public TextMeshProUGUI enemyBuildRateValue;
        public TextMeshProUGUI enemyStationBuildRateValue;
        public TextMeshProUGUI enemyAggressionValue;

        /// <summary>
        /// These strings are keys into menuStringTable. Their order defines the dropdown indexes
        /// that onDifficultyChange and onSectorSizeChange switch on, so reordering them changes
        /// which values each entry applies.
        /// </summary>
        private string[] difficultyChoices = { "easy", "normal", "hard" };
        private string[] sectorSizeChoices = { "small", "medium", "large", "veryLarge" };


        /// <summary>
        /// Replaced on every OnEnable, so choices from an earlier visit to the screen are
        /// discarded.
        /// </summary>
        public GameOptions sectorAssaultOptions;

        public GameObject previewShip;

        /// <summary>
        /// Stays null when previewShip is unset or lacks an OperationsControl. The colour handlers
        /// then update only the options and swatches.
        /// </summary>
        private OperationsControl previewShipOps;

        public LocalizedStringTable menuStringTable;
        
        public Fader fader;

        void OnEnable()
        {
            // Defaults for Campaign are set first, and then getCampaignSettings is called with the
            // sector assault campaign data. The dropdown handlers below overwrite the
            // difficulty-related fields and hubCount afterwards.
            sectorAssaultOptions = new GameOptions();
            sectorAssaultOptions.setDefault(GameType.Campaign);
            sectorAssaultOptions.getCampaignSettings(CampaignPackage.stockCampaigns["campaign/sectorAssault"].campaignData);




            difficultyDropDown.ClearOptions();
            difficultyDropDown.AddOptions(getLocalizedList(difficultyChoices.ToList()));
            // SetValueWithoutNotify selects index 1 ("normal") without raising the change event,
            // so the handler is called directly to apply that difficulty's values and fill the
            // labels.
            difficultyDropDown.SetValueWithoutNotify(1);
            onDifficultyChange(difficultyDropDown.value);


            sectorSizeDropDown.ClearOptions();
            sectorSizeDropDown.AddOptions(getLocalizedList(sectorSizeChoices.ToList()));
            sectorSizeDropDown.SetValueWithoutNotify(1);
            // Same pattern as difficulty: index 1 ("medium") applies hubCount 60.
            onSectorSizeChange(sectorSizeDropDown.value);

            playerColorSelector.CurrentColor = sectorAssaultOptions.playerColor;
            playerStripeColorSelector.CurrentColor = sectorAssaultOptions.playerStripeColor;
            this.playerColorImage.color = sectorAssaultOptions.playerColor;
            this.playerStripeColorImage.color = sectorAssaultOptions.playerStripeColor;

            if (this.previewShip != null)
            {
                previewShipOps = previewShip.GetComponent<OperationsControl>();
                if (previewShipOps != null)
                {
                    // The hull colour is passed first, and the stripe colour fills both of the
                    // remaining parameters.
                    previewShipOps.iff.setFactionColor(sectorAssaultOptions.playerColor, sectorAssaultOptions.playerStripeColor, sectorAssaultOptions.playerStripeColor);
                }
            }
        }


                

        public void launchGame()
        {
            fader.fadeOut(launchGameAfterFade);
        }
        public void launchGameAfterFade()
        {
            Service<SupervisorService>.GetInstance().jumpMatchInit(SupervisorService.GameMode.Manager, GameType.Campaign, sectorAssaultOptions, true, null, CampaignPackage.stockCampaigns["campaign/sectorAssault"].campaignData);
        }

        

        /// <summary>
        /// Maps index 0 to 20, 1 to 60, 2 to 120 and 3 to 240. Any other index falls to default,
        /// which shares case 1, so for example -1 gives 60.
        /// </summary>
        public void onSectorSizeChange(int value)
        {            
            switch(value)
            {
                case 0:
                    sectorAssaultOptions.hubCount = 20;
                break;
                case 1:
                default:
                    sectorAssaultOptions.hubCount = 60;
                    break;
                case 2:
                    sectorAssaultOptions.hubCount = 120;
                    break;
                case 3:
                    sectorAssaultOptions.hubCount = 240;
                    break;
            }
        }

        /// <summary>
        /// Out-of-range indexes fall to the normal preset through default. Example: index 2 sets
        /// starting resources to 10000 and per-location resources to 15000, and the labels read
        /// 10000, 15000, 0.5x, 1x, 0.6x and 1x.
        /// </summary>
        public void onDifficultyChange(int value)
        {
            switch (value)
            {
                case 0:
                    sectorAssaultOptions.difficulty = 0.5f;
                    sectorAssaultOptions.playerStartingValue = 30000;
                    sectorAssaultOptions.resourcesPerLocation = 45000.0f;
                    sectorAssaultOptions.xpRateGainModifier = 1.5f;
                    sectorAssaultOptions.enemyBuildModifier = 0.5f;
                    sectorAssaultOptions.enemyStationBuildModifier = 0.1f;
                    sectorAssaultOptions.enemyMoveModifier = 0.3f;
                break;
                case 1:
                default:
                    sectorAssaultOptions.difficulty = 1.0f;
                    sectorAssaultOptions.playerStartingValue = 15000;
                    sectorAssaultOptions.resourcesPerLocation = 30000.0f;
                    sectorAssaultOptions.xpRateGainModifier = 1.0f;
                    sectorAssaultOptions.enemyBuildModifier = 0.75f;
                    sectorAssaultOptions.enemyStationBuildModifier = 0.4f;
                    sectorAssaultOptions.enemyMoveModifier = 0.5f;
                    break;
                case 2:
                    sectorAssaultOptions.difficulty = 2.0f;
                    sectorAssaultOptions.playerStartingValue = 10000;
                    sectorAssaultOptions.resourcesPerLocation = 15000.0f;
                    sectorAssaultOptions.xpRateGainModifier = 0.5f;
                    sectorAssaultOptions.enemyBuildModifier = 1f;
                    sectorAssaultOptions.enemyStationBuildModifier = 0.6f;
                    sectorAssaultOptions.enemyMoveModifier = 1.0f;
                    break;
            }

            // The labels are rewritten after every change, so they always show the preset just
            // applied.
            this.startingResourcesValue.text = sectorAssaultOptions.playerStartingValue.ToString();
            this.locationResourcesValue.text = sectorAssaultOptions.resourcesPerLocation.ToString();

            this.veterancyRateValue.text = sectorAssaultOptions.xpRateGainModifier.ToString() + "x";
            this.enemyBuildRateValue.text = sectorAssaultOptions.enemyBuildModifier.ToString() + "x";
            this.enemyStationBuildRateValue.text = sectorAssaultOptions.enemyStationBuildModifier.ToString() + "x";
            this.enemyAggressionValue.text = sectorAssaultOptions.enemyMoveModifier.ToString() + "x";

        }
        public void onHullColorChange(Color c)
        {
            // The options, the swatch and the preview ship are updated together, so the preview
            // always uses the stored hull and stripe pair.
            sectorAssaultOptions.playerColor = c;

            this.playerColorImage.color = c;
            if (previewShipOps != null)
            {
                previewShipOps.iff.setFactionColor(sectorAssaultOptions.playerColor, sectorAssaultOptions.playerStripeColor, sectorAssaultOptions.playerStripeColor);
            }
        }
        public void onStripeColorChange(Color c)
        {
            sectorAssaultOptions.playerStripeColor = c;
            this.playerStripeColorImage.color = c;

            if (previewShipOps != null)
            {
                previewShipOps.iff.setFactionColor(sectorAssaultOptions.playerColor, sectorAssaultOptions.playerStripeColor, sectorAssaultOptions.playerStripeColor);
            }
        }

        public void toggleHullColorPicker()
        {
            // Flips the picker's own active state. Its CurrentColor was seeded in OnEnable.
            playerColorSelector.gameObject.SetActive(!playerColorSelector.gameObject.activeSelf);            
        }
        public void toggleStripeColorPicker()
        {
            playerStripeColorSelector.gameObject.SetActive(!playerStripeColorSelector.gameObject.activeSelf);
        }

        /// <summary>
        /// Each key is looked up in the menu string table. A missing entry falls back to the key
        /// itself, so "veryLarge" without an entry is shown as "veryLarge". The output keeps the
        /// input order, which preserves the index mapping.
        /// </summary>
        public List<string> getLocalizedList(List<string> textList)
        {
            List<string> localized = new List<string>();
            for (int i = 0; i < textList.Count; i++)
            {
                StringTableEntry currChoice = menuStringTable.GetTable().GetEntry(textList[i]);
                localized.Add(currChoice != null ? currChoice.LocalizedValue : textList[i]);
            }
            return localized;
        }
    }
}
