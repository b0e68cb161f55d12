// Stand-in for the Unity Localization package's UnityEngine.Localization.Settings (LocalizationSettings, locales provider,
// SystemLocaleSelector) (not the package's code). Initialization completes at once; the available locales are the
// game's default locale, British English (en-GB).
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.Localization.Settings
{
    public interface ILocalesProvider
    {
        List<Locale> Locales { get; }
    }

    internal class LocalesProvider : ILocalesProvider
    {
        public List<Locale> Locales { get; } = new List<Locale>();
    }

    public class LocalizationSettings : ScriptableObject
    {
        private static readonly LocalizationSettings instance = new LocalizationSettings();
        private static readonly LocalesProvider locales = CreateLocales();
        private static Locale selected;

        private static LocalesProvider CreateLocales()
        {
            LocalesProvider provider = new LocalesProvider();
            provider.Locales.Add(Locale.CreateLocale("en-GB"));
            return provider;
        }

        public static ILocalesProvider AvailableLocales { get { return locales; } }

        public static AsyncOperationHandle<LocalizationSettings> InitializationOperation
        {
            get { return AsyncOperationHandle<LocalizationSettings>.Completed(instance); }
        }

        public static event Action<Locale> SelectedLocaleChanged;

        public static Locale SelectedLocale
        {
            get
            {
                // Unity runs the configured list of startup selectors. This stub asks only the
                // system culture selector, then falls back to the first available locale, which is
                // en-GB.
                if (selected == null) selected = new SystemLocaleSelector().GetStartupLocale(locales) ?? (locales.Locales.Count > 0 ? locales.Locales[0] : null);
                return selected;
            }
            set
            {
                if (selected == value) return;
                selected = value;
                SelectedLocaleChanged?.Invoke(value);
            }
        }

        public static AsyncOperationHandle<Locale> SelectedLocaleAsync
        {
            get { return AsyncOperationHandle<Locale>.Completed(SelectedLocale); }
        }
    }

    // Picks the available locale that matches the system's user-interface culture, or its parent culture.
    public class SystemLocaleSelector
    {
        public Locale GetStartupLocale(ILocalesProvider availableLocales)
        {
            for (CultureInfo culture = CultureInfo.CurrentUICulture; culture != null && culture.Name != ""; culture = culture.Parent)
            {
                foreach (Locale locale in availableLocales.Locales)
                    if (string.Equals(locale.Identifier.Code, culture.Name, StringComparison.OrdinalIgnoreCase))
                        return locale;
            }
            return null;
        }
    }
}
