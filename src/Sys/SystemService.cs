/*
 * Performs one-time game startup. boot is guarded by bootComplete, so later calls do nothing. It
 * fixes the thread culture to en-GB, runs each static data initialiser in a fixed order, then
 * creates, loads and activates the system options against the audio mixer. The service also
 * exposes the demo and language-choice flags and the campaign folder lists allowed in demo and
 * production.
 */
using JALNERO.Data;
using JALNERO.Inputs;
using System;
using System.Globalization;
using System.Threading;
using UnityEngine;

namespace JALNERO.Sys {

    public class SystemService : Service<SystemService> {

        bool bootComplete;
        private bool demoMode;
        private bool languageChoiceEnable = true;

        public string[] allowedDemoCampaignFolders = { "official-prelude", "official-title-screen", "ia-station-defence" };
        public string[] allowedProductionCampaignFolders = { "official-prelude", "official-story", "official-title-screen", "ia-station-defence", "official-sector-assault", "scenario-test" };

        public void boot() {
            if (bootComplete == false) {
                // demoMode is set to false on the first boot, so runAsDemo reports false
                // afterwards.
                demoMode = false;
                Debug.Log("DUST FLEET");
                Debug.Log("Version " + Application.version);
                Debug.Log("Booting...");

                // Formatting and parsing on this thread then use en-GB conventions, such as '.' as
                // the decimal separator, whatever the player's system locale is. Other threads are
                // not affected.
                Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("en-GB");

                WeightClassData.init();
                PortSizeData.init();
                VeterancyData.init();
                TurretData.init();
                ShipData.init();
                WeaponData.init();
                ModuleData.init();
                SpaceData.init();
                CampaignPackage.init();
                LocationEffect.init();
                Core.Tactical.TacticalAI.AITools.init();
                Inputs.InputInit.init();
                Core.GBInput.GBInputManager.init();

                OptionsService os = OptionsService.GetInstance();
                // A fresh SystemOptions replaces any earlier one. load runs before activate
                // applies the options to the mixer, and this all happens after the data
                // initialisers.
                os.systemOptions = new Core.SystemOptions();
                os.systemOptions.load();
                os.systemOptions.activate(os.getAudioMixer());

                Debug.Log("Boot complete. Have a nice day.");
                bootComplete = true;
            }
        }

        public bool runAsDemo() {
            return demoMode;
        }

        public bool allowLanguageChoice() {
            return languageChoiceEnable;
        }
    }
}
