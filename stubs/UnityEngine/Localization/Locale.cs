// Stand-in for the Unity Localization package's UnityEngine.Localization.Locale and LocaleIdentifier (not the package's code).
using System;
using System.Globalization;

namespace UnityEngine.Localization
{
    [Serializable]
    public struct LocaleIdentifier
    {
        private readonly string code;

        public LocaleIdentifier(string code) { this.code = code; }

        public string Code { get { return code; } }

        public CultureInfo CultureInfo
        {
            get
            {
                if (string.IsNullOrEmpty(code)) return null;
                try { return CultureInfo.GetCultureInfo(code); }
                catch (CultureNotFoundException) { return null; }
            }
        }

        // Written as the English name of the culture followed by its code, e.g. "English (United Kingdom)(en-GB)".
        public override string ToString()
        {
            CultureInfo culture = CultureInfo;
            return (culture != null ? culture.EnglishName : "Custom") + "(" + code + ")";
        }
    }

    public class Locale : ScriptableObject
    {
        public LocaleIdentifier Identifier { get; private set; }

        internal static Locale CreateLocale(string code)
        {
            Locale locale = new Locale();
            locale.Identifier = new LocaleIdentifier(code);
            locale.name = locale.Identifier.ToString();
            return locale;
        }

        public override string ToString() { return name; }
    }
}
