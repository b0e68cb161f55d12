/*
 * KeyNames maps KeyCodes to short labels and, when given a localization table, prefers table
 * entries named "key" plus the enum name. The dictionary is both the label table and the gate that
 * decides whether localization is tried at all. Keys missing from it always show their enum name.
 * A second overload looks up an arbitrary translation key and falls back to the key itself.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Tables;

namespace JALNERO.Core.GBInput
{
    public class KeyNames
    {
        /// <summary>
        /// Only keys listed here are ever localized or shortened; any other KeyCode, such as a
        /// function key, is shown by its enum name.
        /// </summary>
        public static Dictionary<KeyCode, string> names = new Dictionary<KeyCode, string>
        {
            // Modifier keys
            { KeyCode.LeftControl, "LCtrl" },
            { KeyCode.RightControl, "RCtrl" },
            { KeyCode.LeftShift, "LShift" },
            { KeyCode.RightShift, "RShift" },
            { KeyCode.LeftAlt, "LAlt" },
            { KeyCode.RightAlt, "RAlt" },

            // Function keys
            { KeyCode.Backspace, "BkSp" },
            { KeyCode.Delete, "Del" },
            { KeyCode.Clear, "Clear" },
            { KeyCode.Return, "Enter" },
            { KeyCode.Pause, "Pause" },
            { KeyCode.Escape, "Esc" },
            { KeyCode.Space, "Space" },

            // Keypad keys
            { KeyCode.Keypad0, "Kp0" },
            { KeyCode.Keypad1, "Kp1" },
            { KeyCode.Keypad2, "Kp2" },
            { KeyCode.Keypad3, "Kp3" },
            { KeyCode.Keypad4, "Kp4" },
            { KeyCode.Keypad5, "Kp5" },
            { KeyCode.Keypad6, "Kp6" },
            { KeyCode.Keypad7, "Kp7" },
            { KeyCode.Keypad8, "Kp8" },
            { KeyCode.Keypad9, "Kp9" },
            { KeyCode.KeypadPeriod, "Kp." },
            { KeyCode.KeypadDivide, "Kp/" },
            { KeyCode.KeypadMultiply, "Kp*" },
            { KeyCode.KeypadMinus, "Kp-" },
            { KeyCode.KeypadPlus, "Kp+" },
            { KeyCode.KeypadEnter, "KpEnt" },
            { KeyCode.KeypadEquals, "Kp=" },

            // Directional keys
            { KeyCode.UpArrow, "Up" },
            { KeyCode.DownArrow, "Down" },
            { KeyCode.LeftArrow, "Left" },
            { KeyCode.RightArrow, "Right" },

            // Editing keys
            { KeyCode.Insert, "Ins" },
            { KeyCode.Home, "Home" },
            { KeyCode.End, "End" },
            { KeyCode.PageUp, "PgUp" },
            { KeyCode.PageDown, "PgDn" },

            // Numbers
            { KeyCode.Alpha0, "0" },
            { KeyCode.Alpha1, "1" },
            { KeyCode.Alpha2, "2" },
            { KeyCode.Alpha3, "3" },
            { KeyCode.Alpha4, "4" },
            { KeyCode.Alpha5, "5" },
            { KeyCode.Alpha6, "6" },
            { KeyCode.Alpha7, "7" },
            { KeyCode.Alpha8, "8" },
            { KeyCode.Alpha9, "9" },

            // Shifted number keys
            { KeyCode.Exclaim, "!" },
            { KeyCode.DoubleQuote, "\"" },
            { KeyCode.Hash, "#" },
            { KeyCode.Dollar, "$" },
            { KeyCode.Percent, "%" },
            { KeyCode.Ampersand, "&" },
            { KeyCode.Quote, "'" },
            { KeyCode.LeftParen, "(" },
            { KeyCode.RightParen, ")" },
            { KeyCode.Asterisk, "*" },
            { KeyCode.Plus, "+" },
            { KeyCode.Comma, "," },
            { KeyCode.Minus, "-" },
            { KeyCode.Period, "." },
            { KeyCode.Slash, "/" },
            { KeyCode.Colon, ":" },
            { KeyCode.Semicolon, ";" },
            { KeyCode.Less, "<" },
            { KeyCode.Greater, ">" },
            { KeyCode.Question, "?" },
            { KeyCode.At, "@" },
            { KeyCode.LeftBracket, "[" },
            { KeyCode.RightBracket, "]" },
            { KeyCode.Backslash, "\\" },
            { KeyCode.Caret, "^" },
            { KeyCode.Underscore, "_" },
            { KeyCode.BackQuote, "`" },

            // Other keys
            { KeyCode.None, "None" }
        };

        /// <summary>
        /// Example with a table: Escape looks up "keyEscape" and returns that entry, or "Esc" if
        /// the entry is missing. Without a table the condition fails even for listed keys, so
        /// Escape returns "Escape", not "Esc".
        /// </summary>
        public static string getName(KeyCode keyCode, LocalizedStringTable controlTranslations = null)
        {
            string returnedKey;
            if(names.TryGetValue(keyCode, out returnedKey) && controlTranslations != null)
            {
                StringTableEntry entry;
                if(keyCode != KeyCode.None)
                {
                    // Entry names are built from the enum name, so the table needs one entry per
                    // listed key, such as "keyLeftShift".
                    entry = controlTranslations.GetTable().GetEntry("key"+keyCode.ToString());
                }
                else
                {
                    // None uses a separate entry name rather than "keyNone".
                    entry = controlTranslations.GetTable().GetEntry("keyNoneChosen");
                }
                if(entry != null)
                {
                    return entry.LocalizedValue;
                }
                return returnedKey;
            }
            return keyCode.ToString();
        }

        /// <summary>
        /// Used for generic labels such as "keyShift". With no table, or no entry for the key, the
        /// translation key itself is returned.
        /// </summary>
        public static string getName(string translationKey, LocalizedStringTable controlTranslations = null)
        {
            if(controlTranslations != null)
            {
                StringTableEntry entry;
                entry = controlTranslations.GetTable().GetEntry(translationKey);

                if(entry != null)
                {
                    return entry.LocalizedValue;
                }
                return translationKey;
            }
            return translationKey;
        }
    }
}
