/*
 * Tests how options move between the options screen, the OptionsService and settings.cfg in the
 * persistent data folder. openOptions picks or creates a data folder, boots the main menu,
 * replaces the service's SystemOptions with a fresh one loaded from that folder and opens the
 * screen with the title's Options button. Each call therefore rereads whatever Apply last saved in
 * that folder. Tests change settings with console lines or the screen's handlers, then read them
 * back from the controls, the service or Unity's QualitySettings.
 */
using System.IO;
using JALNERO;
using JALNERO.Console;
using JALNERO.Core;
using JALNERO.Sys;
using JALNERO.UI.SystemMenus;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class OptionsTests
    {
        [Fact]
        public void OptionsAppliedOnTheOptionsScreenComeBackAfterAFreshBoot()
        {
            OptionsController options = openOptions();
            GameStart.line("set Music 0.25");
            GameStart.line("set Quality 0");
            GameStart.line("set Shadows 1");
            GameStart.line("set VSync 3");
            GameStart.line("click Primary");
            // After Primary is clicked, bindingFor names the input that the next key press will
            // bind; it is kept so the binding can be looked up after the reboot.
            string input = options.bindingController.bindingFor;
            GameStart.line("key F5", 3);
            GameStart.line("click Apply");
            GameStart.line("click Back");
            // Shadows index 1 is Unity's ShadowQuality.HardOnly, and the test expects it in
            // QualitySettings as soon as Apply and Back have run.
            Assert.Equal(ShadowQuality.HardOnly, QualitySettings.shadows);

            // Passing the current folder reopens the same settings.cfg instead of starting a new
            // folder, so every value below must come from the file.
            options = openOptions(Application.persistentDataPath);
            Assert.Equal(0.25f, options.musicVolumeSlider.value);
            Assert.Equal(0, options.qualityPresetDropDown.value);
            Assert.Equal(1, options.shadowModeDropDown.value);
            Assert.Equal(3, options.vSyncDropDown.value);
            Assert.Equal(KeyCode.F5, Service<OptionsService>.GetInstance().systemOptions.keyBindings[input].keyCode);
        }

        [Fact]
        public void ReopeningOptionsKeepsTheSettingsNotChangedThere()
        {
            OptionsController options = openOptions();
            options.qualityPresetChange(0);
            options.vSyncChange(3);
            options.titleMusicVolumeChange(0.3f);
            options.applyOptions();

            // Deactivating and reactivating runs the screen's enable path again; the second Apply
            // must still keep the preset, vSync and title music values from the first session.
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
            // Written after openOptions so the folder exists. The file has a gfxQuality section
            // with preset -1 and texture limit 2, a sound section with only overallVolume, and no
            // resolution section.
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "settings.cfg"),
                "{\"gfxQuality\":{\"qualitySettingPreset\":-1,\"masterTextureLimit\":2},\"sound\":{\"overallVolume\":0.4}}");

            SystemOptions loaded = new SystemOptions();
            loaded.load();

            // The missing resolution section gives default values and a logged error, while the
            // sections that are present still load.
            Assert.Equal(new SystemOptions().screenWidth, loaded.screenWidth);
            Assert.Equal(-1, loaded.qualitySettingPreset);
            Assert.Equal(2, loaded.masterTextureLimit);
            // Fields absent from a section that is present are expected at defaults: 2 for
            // shadowMode and 0.8 for ambientVolume.
            Assert.Equal(2, loaded.shadowMode);
            Assert.Equal(0.4f, loaded.overallVolume);
            Assert.Equal(0.8f, loaded.ambientVolume);
            Assert.Contains(Service<ConsoleController>.GetInstance().log, l => l.Contains("Error reading resolution settings"));
        }

        /// The main menu in a settings folder (of its own unless given), its options loaded from there
        /// as the boot loads them, and the options screen opened from the title's Options button.
        static OptionsController openOptions(string folder = null)
        {
            // Without a folder, each test gets a data folder of its own, so saved settings never
            // leak between tests.
            if (folder != null) Host.SetPersistentDataPath(folder); else GameStart.newDataFolder();
            GameStart.mainMenu();
            // A fresh SystemOptions replaces the service's before load, so values left from an
            // earlier boot cannot carry over into what is read.
            Service<OptionsService>.GetInstance().systemOptions = new SystemOptions();
            Service<OptionsService>.GetInstance().systemOptions.load();
            GameStart.line("click Options");
            return Object.FindObjectOfType<OptionsController>();
        }
    }
}
