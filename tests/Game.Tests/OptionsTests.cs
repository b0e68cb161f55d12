using System.IO;
using JALNERO;
using JALNERO.Console;
using JALNERO.Core;
using JALNERO.Sys;
using JALNERO.UI.SystemMenus;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static Player.Scenes;

namespace Game.Tests
{
    public class OptionsTests
    {
        [Fact]
        public void OptionsAppliedInTheMenuAreSavedAndLoaded()
        {
            OptionsController options = openOptions();
            options.musicVolumeChange(0.25f);
            options.qualityPresetChange(0);
            options.shadowChange(1);
            options.vSyncChange(3);
            options.applyOptions();

            SystemOptions loaded = new SystemOptions();
            loaded.load();
            Assert.Equal(0.25f, loaded.musicVolume);
            Assert.Equal(-1, loaded.qualitySettingPreset);
            Assert.Equal(1, loaded.shadowMode);
            Assert.Equal(3, loaded.vSyncCount);
            Assert.Equal(ShadowQuality.HardOnly, QualitySettings.shadows);
        }

        [Fact]
        public void ReopeningOptionsKeepsTheSettingsNotChangedThere()
        {
            OptionsController options = openOptions();
            options.qualityPresetChange(0);
            options.vSyncChange(3);
            options.titleMusicVolumeChange(0.3f);
            options.applyOptions();

            options.gameObject.SetActive(false);
            options.gameObject.SetActive(true);
            options.uiVolumeChange(0.5f);
            options.applyOptions();

            SystemOptions applied = Service<OptionsService>.GetInstance().systemOptions;
            Assert.Equal(0.5f, applied.uiVolume);
            Assert.Equal(3, applied.vSyncCount);
            Assert.Equal(0.3f, applied.titleMusicVolume);
        }

        [Fact]
        public void BrokenSettingsSectionsFallBackToDefaultsAndKeepTheRest()
        {
            openOptions();
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "settings.cfg"),
                "{\"gfxQuality\":{\"qualitySettingPreset\":-1,\"masterTextureLimit\":2},\"sound\":{\"overallVolume\":0.4}}");

            SystemOptions loaded = new SystemOptions();
            loaded.load();

            Assert.Equal(new SystemOptions().screenWidth, loaded.screenWidth);
            Assert.Equal(-1, loaded.qualitySettingPreset);
            Assert.Equal(2, loaded.masterTextureLimit);
            Assert.Equal(2, loaded.shadowMode);
            Assert.Equal(0.4f, loaded.overallVolume);
            Assert.Equal(0.8f, loaded.ambientVolume);
            Assert.Contains(Service<ConsoleController>.GetInstance().log, l => l.Contains("Error reading resolution settings"));
        }

        /// The main menu in a settings folder of its own, with fresh options and the options screen opened.
        static OptionsController openOptions()
        {
            Host.SetPersistentDataPath(Path.Combine(Path.GetTempPath(), "tb-options-" + System.Guid.NewGuid().ToString("N")));
            GameStart.mainMenu();
            Service<OptionsService>.GetInstance().systemOptions = new SystemOptions();

            GameObject menuObject = new GameObject("System Menu");
            menuObject.SetActive(false);
            SystemMenuController menu = menuObject.AddComponent<SystemMenuController>();
            menu.operatingMode = SystemMenuController.OperatingMode.HomeScreen;

            GameObject go = new GameObject("Options");
            go.SetActive(false);
            OptionsController o = go.AddComponent<OptionsController>();
            o.systemMenuController = menu;
            o.controlsStringTable = new LocalizedStringTable();
            o.menuStringTable = new LocalizedStringTable();
            o.bindingCategoryTemplate = child(go, "Category");
            o.bindingCategoryTemplate.AddComponent<Text>();
            o.bindingItemTemplate = child(go, "Binding");
            BindingItem item = o.bindingItemTemplate.AddComponent<BindingItem>();
            item.optionsController = o;
            item.bindingName = child(item.gameObject, "Name").AddComponent<Text>();
            item.binding1 = child(item.gameObject, "Primary").AddComponent<Text>();
            item.binding2 = child(item.gameObject, "Secondary").AddComponent<Text>();
            o.languageLockedInfo = child(go, "Language Locked");
            o.gameOptionsTab = child(go, "Game Tab");
            o.customOptionsContainer = child(go, "Custom");
            o.languagesDropDown = child(go, "Language").AddComponent<Dropdown>();
            o.resolutionDropDown = child(go, "Resolution").AddComponent<Dropdown>();
            o.qualityPresetDropDown = child(go, "Quality").AddComponent<Dropdown>();
            o.vSyncDropDown = child(go, "VSync").AddComponent<Dropdown>();
            o.textureResolutionDropDown = child(go, "Textures").AddComponent<Dropdown>();
            o.antiAliasingDropDown = child(go, "Anti Aliasing").AddComponent<Dropdown>();
            o.shadowModeDropDown = child(go, "Shadows").AddComponent<Dropdown>();
            o.shadowResolutionDropDown = child(go, "Shadow Resolution").AddComponent<Dropdown>();
            o.overallVolumeSlider = child(go, "Overall").AddComponent<Slider>();
            o.soundFXVolumeSlider = child(go, "Effects").AddComponent<Slider>();
            o.messageVoiceVolumeSlider = child(go, "Message Voice").AddComponent<Slider>();
            o.unitVoiceVolumeSlider = child(go, "Unit Voice").AddComponent<Slider>();
            o.musicVolumeSlider = child(go, "Music").AddComponent<Slider>();
            o.titleMusicVolumeSlider = child(go, "Title Music").AddComponent<Slider>();
            o.ambientVolumeSlider = child(go, "Ambience").AddComponent<Slider>();
            o.uiVolumeSlider = child(go, "UI").AddComponent<Slider>();
            go.SetActive(true);
            return o;
        }
    }
}
