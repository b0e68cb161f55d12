/*
 * A GBInput holds one named binding with up to two alternative keys, each with its own list of
 * required modifier keys, plus a category and display and summary names. Its setters return the
 * instance, so calls can be chained after GBInputManager.set. getKeySafe is the held-key check
 * used by the manager's get and modifier logic. getInputAsString formats a binding for display
 * through KeyNames. When asked for the combined form, it folds left/right modifier pairs into one
 * generic localized name.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using JALNERO.Extensions.String;
using UnityEngine.Localization;
using UnityEngine.Localization.Tables;

namespace JALNERO.Core.GBInput
{
    public class GBInput
    {
        public static List<KeyCode> allowedModifiers = new List<KeyCode>{ KeyCode.LeftControl, KeyCode.RightControl, KeyCode.LeftShift, KeyCode.RightShift, KeyCode.LeftAlt, KeyCode.RightAlt };
        public static List<KeyCode> ignoredKeys = new List<KeyCode>{ KeyCode.AltGr };

        /// <summary>
        /// Name the binding is registered under in GBInputManager; also the fallback source for
        /// getDisplayName.
        /// </summary>
        public string inputType;
        public KeyCode keyCode;
        public string category = "";
        /// <summary>
        /// Modifiers that must be held together with keyCode; modifiers2 plays the same role for
        /// keyCode2. An empty list means no modifier is required.
        /// </summary>
        public List<KeyCode> modifiers;
        public KeyCode keyCode2;
        public List<KeyCode> modifiers2;
        public string displayName = "";
        public string summaryName = "";
        public bool hasActiveHoldState;

        public GBInput(string inputType, KeyCode keyCode, KeyCode keyCode2 = KeyCode.None)
        {
            this.inputType = inputType;
            this.keyCode = keyCode;
            this.keyCode2 = keyCode2;
            modifiers = new List<KeyCode>();
            modifiers2 = new List<KeyCode>();
        }

        /// <summary>
        /// An empty category is stored as "Uncategorised", which is what GBInputManager.set assigns
        /// to new bindings.
        /// </summary>
        public GBInput setCategory(string newCategory)
        {
            if(newCategory == "")
            {
                newCategory = "Uncategorised";
            }
            category = newCategory;
            return this;
        }

        public GBInput setDisplayName(string newName)
        {
            displayName = newName;
            return this;
        }

        /// <summary>
        /// Without an explicit display name, the name is derived from inputType by the
        /// CamelCaseToTitleCase extension.
        /// </summary>
        public string getDisplayName()
        {
            if(displayName != "")
            {
                return displayName;
            }
            return inputType.CamelCaseToTitleCase();
        }

        public GBInput setSummaryName(string newName)
        {
            summaryName = newName;
            return this;
        }

        public string getSummaryName()
        {
            return summaryName;
        }

        public static bool getKeySafe(KeyCode key)
        {
            if(key == KeyCode.LeftControl)
            { // AltGr reports LeftControl + RightAlt, so LeftControl only counts while RightAlt is not held
                return Input.GetKey(KeyCode.LeftControl) && !Input.GetKey(KeyCode.RightAlt);
            }
            else
            {
                return Input.GetKey(key);
            }
        }

        /// <summary>
        /// index -1 asks for one combined string for both keys, 0 for the primary and 1 for the
        /// secondary. Any other index returns null.
        /// </summary>
        public string getInputAsString(int index, LocalizedStringTable controlTranslations)
        {
            string binding = null;
            if(index == -1)
            {
                bool sameKeybinds = true;
                // The combined form applies only when both keys are the same and both modifier
                // lists have the same length; otherwise it falls back to the primary key alone.
                if(keyCode != keyCode2 || modifiers.Count != modifiers2.Count)
                {
                    sameKeybinds = false;
                }

                if(!sameKeybinds)
                {
                    index = 0;
                }
            }

            if(index == -1)
            {
                binding = "";
                // Walks both modifier lists in parallel, which is safe because their counts are
                // equal here. Example: modifiers [LeftShift] and modifiers2 [RightShift], both on
                // key S, produce the localized "keyShift" text + " + " + the name for S. Identical
                // modifiers at a position fall through to the specific key name.
                for(int i = 0; i < modifiers.Count; i++)
                {
                    if(modifiers[i] == KeyCode.LeftShift || modifiers2[i] == KeyCode.LeftShift)
                    {
                        if(modifiers[i] == KeyCode.RightShift || modifiers2[i] == KeyCode.RightShift)
                        { // localize "Shift"
                            if(modifiers[i] != modifiers2[i])
                            {
                                binding += KeyNames.getName("keyShift", controlTranslations) + " + ";
                                continue;
                            }
                        }
                    }
                    if(modifiers[i] == KeyCode.LeftControl || modifiers2[i] == KeyCode.LeftControl)
                    {
                        if(modifiers[i] == KeyCode.RightControl || modifiers2[i] == KeyCode.RightControl)
                        { // localize "Ctrl"
                            if(modifiers[i] != modifiers2[i])
                            {
                                binding += KeyNames.getName("keyControl", controlTranslations) + " + ";
                                continue;
                            }
                        }
                    }
                    if(modifiers[i] == KeyCode.LeftAlt || modifiers2[i] == KeyCode.LeftAlt)
                    {
                        if(modifiers[i] == KeyCode.RightAlt || modifiers2[i] == KeyCode.RightAlt)
                        { // localize "Alt"
                            if(modifiers[i] != modifiers2[i])
                            {
                                binding += KeyNames.getName("keyAlt", controlTranslations) + " + ";
                                continue;
                            }
                        }
                    }
                    binding += KeyNames.getName(modifiers[i], controlTranslations) + " + ";
                }
                binding += KeyNames.getName(keyCode, controlTranslations);
            }
            else if(index == 0)
            {
                // Modifiers are listed in stored order, each followed by " + ", and then the key.
                // Example: [LeftControl] with S gives the names for LeftControl and S joined as "X
                // + Y".
                binding = "";
                for(int i = 0; i < modifiers.Count; i++)
                {
                    binding += KeyNames.getName(modifiers[i], controlTranslations) + " + ";
                }
                binding += KeyNames.getName(keyCode, controlTranslations);
            }
            else if(index == 1)
            {
                binding = "";
                for(int i = 0; i < modifiers2.Count; i++)
                {
                    binding += KeyNames.getName(modifiers2[i], controlTranslations) + " + ";
                }
                binding += KeyNames.getName(keyCode2, controlTranslations);
            }
            return binding;
        }

        public void setHasActiveHoldState(bool newVal)
        {
            hasActiveHoldState = newVal;
        }

        /// <summary>
        /// Copies the key codes and category, but assigns the same modifier list objects rather
        /// than new lists. Display name, summary name and hold state are not copied.
        /// </summary>
        public GBInput(GBInput original)
        {
            inputType = original.inputType;
            keyCode = original.keyCode;
            keyCode2 = original.keyCode2;
            modifiers = original.modifiers;
            modifiers2 = original.modifiers2;
            category = original.category;
        }

        /// <summary>
        /// Copies the list, so later changes to the caller's list do not affect this binding.
        /// </summary>
        public void setModifiers(List<KeyCode> modifiers)
        {
            this.modifiers = new List<KeyCode>(modifiers);
        }

        public void setModifiers2(List<KeyCode> modifiers)
        {
            modifiers2 = new List<KeyCode>(modifiers);
        }
    }
}
