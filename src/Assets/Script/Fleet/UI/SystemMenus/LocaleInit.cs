/*
 * Keeps the Unity Localization setup and the game's own Localize system in step at startup and
 * whenever the selected locale changes. On the first enable, it either waits in a coroutine for
 * the localization system to finish initialising or goes straight to choosing the locale from
 * saved options. Later locale changes rerun the wait-and-refresh coroutine. Each refresh
 * reinitialises Localize and copies the translated "newFleet" string into
 * StarFleet.defaultNewFleetName, falling back to "New fleet" when the table has no such entry.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

using JALNERO;
using JALNERO.Data;
using JALNERO.Sys;

using UnityEngine.Localization.Tables;
using JALNERO.Database.Localization;
using JALNERO.Core.Starmap;

namespace Assets.Script.Fleet.UI.SystemMenus
{
    public class LocaleInit : MonoBehaviour
    {
        public LocalizedStringTable strategicStrings;

        /// <summary>
        /// Static and shared by all instances, so only an enable that finds it false takes the
        /// first-load path.
        /// </summary>
        public static bool firstPreloadComplete=false;

        void OnEnable()
        {
            LocalizationSettings.SelectedLocaleChanged += SelectedLocaleChanged;
            
            if (!firstPreloadComplete)
            {
                if (!UnityEngine.Localization.Settings.LocalizationSettings.InitializationOperation.IsDone)
                {
                    StartCoroutine(firstPreload());
                }
                else
                {
                    SelectedLanguageLoad();
                }

                // Set at once, before the coroutine finishes, so a second enable during the wait
                // does not start another first load.
                firstPreloadComplete = true;
            }
        }

        void OnDisable()
        {
            LocalizationSettings.SelectedLocaleChanged -= SelectedLocaleChanged;
        }

        void SelectedLocaleChanged(Locale locale)
        {
            Debug.Log("Language change");

            // Each locale change starts its own wait-and-refresh coroutine.
            StartCoroutine(Preload(locale));
        }

        private IEnumerator<object> firstPreload()
        {
            // Runs Preload as a nested coroutine and continues only after it has finished.
            yield return Preload(null);

            SelectedLanguageLoad();
        }

        private IEnumerator<object> Preload(Locale locale)
        {
            var init = UnityEngine.Localization.Settings.LocalizationSettings.InitializationOperation;

            // Polls once per frame until initialisation is done; the do-while runs at least once
            // even if it is already complete, and the locale is used only in this progress log.
            do
            {
                if (locale == null)
                {
                    locale = UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocaleAsync.Result;
                }

                Debug.Log(string.Format("{0} {1}%", locale?.Identifier.CultureInfo.NativeName, init.PercentComplete * 100));
                yield return null;
            }
            while (!init.IsDone);

            //At this point the localisation system is setup and can be used to find translations

            if (init.Status == UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationStatus.Failed)
                Debug.LogError(init.OperationException.ToString());


            
            //Init local localisation system
            JALNERO.Database.Localization.Localize.init();

            StringTableEntry ste = strategicStrings.GetTable().GetEntry("newFleet");
            if (ste==null)
            {
                StarFleet.defaultNewFleetName = "New fleet";
            }
            else
            {
                StarFleet.defaultNewFleetName = ste.LocalizedValue;
            }
        }

        void SelectedLanguageLoad()
        {
            Locale currentLocale=null;

            OptionsService optS = Service<OptionsService>.GetInstance();

            // An empty saved locale means none was stored, so the system locale selector picks one
            // from the available locales.
            if(Service<SystemService>.GetInstance().allowLanguageChoice())
            {
                if(optS.systemOptions.locale == "")
                {
                    currentLocale = new SystemLocaleSelector().GetStartupLocale(UnityEngine.Localization.Settings.LocalizationSettings.AvailableLocales);
                }
                else
                {
                    currentLocale = Localize.getLocaleFromCode(optS.systemOptions.locale);
                }

                if(currentLocale!=null && currentLocale != UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocale)
                {
                    UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocale = currentLocale;
                }
                else if(currentLocale==null)
                {
                    // A saved or system locale that cannot be resolved falls back to British
                    // English.
                    UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocale = Localize.getLocaleFromIdentifier("English (United Kingdom)(en-GB)");
                }
            }
            else
            {
                // With language choice disabled, the locale is fixed to British English whatever
                // the saved options say.
                UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocale = Localize.getLocaleFromIdentifier("English (United Kingdom)(en-GB)");
            }


            //Init local localisation system again with appropriate language
            JALNERO.Database.Localization.Localize.init();

            StringTableEntry ste = strategicStrings.GetTable().GetEntry("newFleet");
            if (ste == null)
            {
                StarFleet.defaultNewFleetName = "New fleet";
            }
            else
            {
                StarFleet.defaultNewFleetName = ste.LocalizedValue;
            }
        }
    }
}
