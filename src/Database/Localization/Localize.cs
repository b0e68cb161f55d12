/*
 * Loads a per-locale JSON translation file from StreamingAssets/Locale into a static dictionary
 * and answers key lookups with a caller-supplied fallback. init must run before GetText, or every
 * lookup returns its fallback. Three helpers search the locales that are available for a match on
 * identifier, native name or code. A separate path reads entries from a Unity
 * LocalizedStringTable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using JALNERO.Data;
using UnityEngine.Localization.Tables;
using Defective.JSON;

namespace JALNERO.Database.Localization
{
    public class Localize
    {
    	/// <summary>
    	/// Starts empty so GetText is usable before init. init replaces the whole dictionary
    	/// instead of merging into it.
    	/// </summary>
    	private static Dictionary<string, string> translations = new Dictionary<string, string>();

    	public static void init() {
    		translations = loadLocaleTranslations(LocalizationSettings.SelectedLocale);
    	}

    	public static String GetText(string key, string ifNotFound = "")
        {
        	string value;

        	if (translations.TryGetValue(key, out value))
        	{
        		// A key whose stored value is null or empty counts as missing, so the fallback is
        		// returned.
        		if (value != "" && value != null) {
	        		return value;
        		}
        	}

        	return ifNotFound;
        }

        public static Dictionary<string, string> loadLocaleTranslations(Locale locale) {
        	// The file name is built from the string form of the locale identifier, so it has to
        	// match that form exactly.
        	string filepath = Path.Combine(Application.streamingAssetsPath + "/Locale", "translations-" + locale.Identifier.ToString() + ".json");

        	// A missing file yields an empty dictionary instead of an error, so every later lookup
        	// falls back.
        	if (File.Exists(filepath)) {
        		StreamReader reader = new StreamReader(filepath);
        		string inc = reader.ReadToEnd();
				reader.Close();


				Dictionary<string, string> dict = new JSONObject(inc).ToDictionary();
				Dictionary<string, string> dictUni = new Dictionary<string, string>();

				foreach (var item in dict)
				{
					// Every value is passed through convertStringFromJson before it is stored, so
					// callers get converted text and not the raw JSON string.
					dictUni[item.Key] = JALNERO.Data.GameData.convertStringFromJson(item.Value);
				}

				return dictUni;
			}

			return new Dictionary<string, string>();
        }

        /// <summary>
        /// Linear search that logs each comparison and returns the first locale whose identifier
        /// string matches exactly, or null if none does.
        /// </summary>
        public static Locale getLocaleFromIdentifier(string localeIdentifier) {
        	for (int i = 0; i < LocalizationSettings.AvailableLocales.Locales.Count; i++)
        	{
				Debug.Log(LocalizationSettings.AvailableLocales.Locales[i].Identifier.ToString() + " vs " + localeIdentifier);
        		if (LocalizationSettings.AvailableLocales.Locales[i].Identifier.ToString() == localeIdentifier) {
	        		return LocalizationSettings.AvailableLocales.Locales[i];
        		}
        	}

        	return null;
        }

        public static Locale getLocaleFromNativeName(string nativeName) {
        	for (int i = 0; i < LocalizationSettings.AvailableLocales.Locales.Count; i++)
        	{
				Debug.Log(LocalizationSettings.AvailableLocales.Locales[i].Identifier.CultureInfo.NativeName.ToLower() + " vs " + nativeName.ToLower());
        		// Both sides are lower-cased, so the native-name match ignores case. The
        		// identifier and code searches are case-sensitive.
        		if (LocalizationSettings.AvailableLocales.Locales[i].Identifier.CultureInfo.NativeName.ToLower() == nativeName.ToLower()) {
	        		return LocalizationSettings.AvailableLocales.Locales[i];
        		}
        	}

        	return null;
        }

        public static Locale getLocaleFromCode(string code) {
        	for (int i = 0; i < LocalizationSettings.AvailableLocales.Locales.Count; i++)
        	{
				Debug.Log(LocalizationSettings.AvailableLocales.Locales[i].Identifier.Code + " vs " + code);
        		if (LocalizationSettings.AvailableLocales.Locales[i].Identifier.Code == code) {
	        		return LocalizationSettings.AvailableLocales.Locales[i];
        		}
        	}

        	return null;
        }

        /// <summary>
        /// A missing entry returns the key itself unless a non-empty ifUnavailable is given, so the
        /// caller gets visible text either way.
        /// </summary>
        public static string GetTranslatedText(string key, LocalizedStringTable table, string ifUnavailable = "") {
        	var TABLE = table.GetTable();

	        StringTableEntry entry = TABLE.GetEntry(key);
        	if (entry == null) {
        		if (ifUnavailable == "") {
        			return key;
        		}
        		return ifUnavailable;
        	}

	        return entry.LocalizedValue;
        }
    }
}
