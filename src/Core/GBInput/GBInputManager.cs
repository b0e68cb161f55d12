/*
 * GBInputManager is a static registry of bindings keyed by name, together with aliases, per-input
 * press histories, and category sets that switch groups of bindings off. The get, getDown, getUp,
 * getDoubleUp and getTripleUp queries return false for a binding whose category is disabled.
 * Otherwise they check the key, then its modifier set through areModifiersCorrect. That check also
 * rejects an unmodified binding while a modified binding on the same key is satisfied. getUp
 * records release times that the double and triple checks read, and it can swallow one later
 * release of a hold-state binding used as a modifier. Queries on names never passed to set throw
 * KeyNotFoundException.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace JALNERO.Core.GBInput
{
    public class GBInputManager
    {
        public static bool isOverGUI = false;
        static Dictionary<string, GBInput> inputs = new Dictionary<string, GBInput>();
        static Dictionary<string, GBInputAlias> inputAliases = new Dictionary<string, GBInputAlias>();
        static Dictionary<string, PressTime> pressTimes = new Dictionary<string, PressTime>();

        public static float doubleClickTime = 0.5f;
        /// <summary>
        /// Largest gap in seconds between consecutive recorded releases that PressTime still counts
        /// as a double or triple press.
        /// </summary>
        public static float doublePressTime = 0.5f;
        public static int boundingBoxDistance = 5;
        static Dictionary<KeyCode, Vector2> clickPositions = new Dictionary<KeyCode, Vector2>();
        static Dictionary<KeyCode, float> clickTimes = new Dictionary<KeyCode, float>();

        /// <summary>
        /// Built on first use by getModifiers and then reused.
        /// </summary>
        static List<KeyCode> modifiers = null;

        /// <summary>
        /// At most one input is dampened at a time; a later dampen call replaces
        /// dampenResponseInput.
        /// </summary>
        static bool dampenResponse = false;
        static string dampenResponseInput;

        /// <summary>
        /// Maps a set name to its category names. Toggling a set adds or removes its categories in
        /// disabledCategories. A category that belongs to several sets takes the state of whichever
        /// set was toggled last.
        /// </summary>
        static Dictionary<string, List<string>> categorySets = new Dictionary<string, List<string>>();
        static List<string> disabledCategories = new List<string>();
        static string defaultCategorySet = "";

        /// <summary>
        /// Clears only the bindings; aliases, press histories and category sets are kept.
        /// </summary>
        public static void reset()
        {
            inputs.Clear();
        }

        /// <summary>
        /// Dictionary.Add throws if the set name already exists. When several sets are created with
        /// isDefault, the last one becomes the default.
        /// </summary>
        public static void createCategorySet(string setName, bool isDefault = false)
        {
            categorySets.Add(setName, new List<string>());
            if(isDefault)
            {
                defaultCategorySet = setName;
            }
        }

        /// <summary>
        /// The set must already exist, otherwise the indexer throws KeyNotFoundException.
        /// </summary>
        public static void addCategoryToSet(string setName, string categoryName)
        {
            categorySets[setName].Add(categoryName);
        }

        public static void setCategorySetEnabled(string setName, bool enabled)
        {
            List<string> categoryNames = categorySets[setName];
            if(enabled)
            {
                for(int i = 0; i < categoryNames.Count; i++)
                {
                    if(disabledCategories.Contains(categoryNames[i]))
                    {
                        disabledCategories.Remove(categoryNames[i]);
                    }
                }
            }
            else
            {
                // Adds without duplicates, so a single enable call fully re-enables each category.
                for(int i = 0; i < categoryNames.Count; i++)
                {
                    if(!disabledCategories.Contains(categoryNames[i]))
                    {
                        disabledCategories.Add(categoryNames[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Needs a set created with isDefault; otherwise it looks up the set named by the empty
        /// default name.
        /// </summary>
        public static void enableDefaultCategorySet()
        {
            setCategorySetEnabled(defaultCategorySet, true);
        }

        public static bool isCategoryEnabled(string categoryName)
        {
            return !disabledCategories.Contains(categoryName);
        }

        public static bool isInputEnabled(string inputType)
        {
            return isCategoryEnabled(inputs[inputType].category);
        }

        /// <summary>
        /// Returns the live dictionary rather than a copy, so callers see later registrations and
        /// any change they make affects the manager.
        /// </summary>
        public static Dictionary<string, GBInputAlias> getAliases()
        {
            return inputAliases;
        }

        public static Dictionary<string, GBInput> getBindings()
        {
            return inputs;
        }

        public static List<KeyCode> getModifiers()
        {
            if(modifiers == null)
            {
                modifiers = new List<KeyCode>{
                    KeyCode.LeftAlt,
                    KeyCode.LeftControl,
                    KeyCode.LeftShift,
                    KeyCode.RightAlt,
                    KeyCode.RightControl,
                    KeyCode.RightShift
                };
            }
            return modifiers;
        }

        /// <summary>
        /// Uses Dictionary.Add, so a second call throws on the existing mouse keys; call it once.
        /// </summary>
        public static void init()
        {
            clickPositions.Add(KeyCode.Mouse0, Vector2.zero);
            clickPositions.Add(KeyCode.Mouse1, Vector2.zero);
            clickPositions.Add(KeyCode.Mouse2, Vector2.zero);
            clickTimes.Add(KeyCode.Mouse0, 0f);
            clickTimes.Add(KeyCode.Mouse1, 0f);
            clickTimes.Add(KeyCode.Mouse2, 0f);
        }

        /// <summary>
        /// Dictionary.Add throws for a duplicate alias name. The alias stores the GBInput object
        /// registered at this moment.
        /// </summary>
        public static GBInputAlias set(string name, GBInput forInput)
        {
            inputAliases.Add(name, new GBInputAlias(forInput));
            return inputAliases[name];
        }

        /// <summary>
        /// Rebinding an existing name replaces the GBInput object but carries over its hold state,
        /// category, display name and summary name. Modifier lists are applied only when non-empty,
        /// so rebinding with null leaves the new binding with no modifiers. Each name gets one
        /// PressTime, created on first registration and kept across rebinds.
        /// </summary>
        public static GBInput set(string inputType, KeyCode code1, List<KeyCode> modifiers = null, KeyCode code2 = KeyCode.None, List<KeyCode> modifiers2 = null)
        {
            if(inputs.ContainsKey(inputType))
            {
                bool wasActive = inputs[inputType].hasActiveHoldState;
                string keepCategory = inputs[inputType].category;
                string keepDisplayName = inputs[inputType].displayName;
                string keepSummaryName = inputs[inputType].summaryName;
                inputs[inputType] = new GBInput(inputType, code1, code2);
                inputs[inputType].setHasActiveHoldState(wasActive);
                inputs[inputType].setCategory(keepCategory);
                inputs[inputType].setDisplayName(keepDisplayName);
                inputs[inputType].setSummaryName(keepSummaryName);
            }
            else
            {
                inputs.Add(inputType, new GBInput(inputType, code1, code2));
                inputs[inputType].setCategory("");
            }
            if(modifiers != null && modifiers.Count > 0)
            {
                inputs[inputType].setModifiers(modifiers);
            }
            if(modifiers2 != null && modifiers2.Count > 0)
            {
                inputs[inputType].setModifiers2(modifiers2);
            }
            if(!pressTimes.ContainsKey(inputType))
            {
                pressTimes.Add(inputType, new PressTime());
            }
            return inputs[inputType];
        }

        public static void setHasActiveHoldState(string inputType, bool hasActiveHoldState = false)
        {
            inputs[inputType].setHasActiveHoldState(hasActiveHoldState);
        }

        /// <summary>
        /// After a release on the given set (1 = primary, anything else = secondary), checks every
        /// hold-state binding. If its primary or secondary key is one of the released set's
        /// modifiers, that binding becomes the dampened input; when several match, the last one
        /// enumerated wins. Example: a hold-state binding on LeftShift and another binding
        /// LeftShift + Mouse0. Releasing the second marks the first, so the Shift binding's next
        /// getUp returns false.
        /// </summary>
        public static void dampenInputsUsingModifierKeys(string inputType, int set)
        {
            List<KeyCode> modifiers;
            GBInput input = inputs[inputType];
            if(set == 1)
            {
                modifiers = input.modifiers;
            }
            else
            {
                modifiers = input.modifiers2;
            }

            foreach(KeyValuePair<string, GBInput> entry in inputs)
            {
                if(entry.Value.hasActiveHoldState)
                {
                    for(int i = 0; i < modifiers.Count; i++)
                    {
                        if(entry.Value.keyCode == modifiers[i] || entry.Value.keyCode2 == modifiers[i])
                        {
                            dampenResponse = true;
                            dampenResponseInput = entry.Key;
                        }
                    }
                }
            }
        }

        public static bool isDampened(string inputType)
        {
            return dampenResponse && dampenResponseInput == inputType;
        }

        public static void clearDampen()
        {
            dampenResponse = false;
        }

        /// <summary>
        /// True while either key is held together with its own modifier set. Both keys go through
        /// getKeySafe, so LeftControl does not count while RightAlt is held.
        /// </summary>
        public static bool get(string inputType)
        {
            GBInput input = inputs[inputType];
            if(!isCategoryEnabled(input.category)) return false;

            bool first = GBInput.getKeySafe(input.keyCode);
            if(first)
            {
                first = areModifiersCorrect(inputType, 1);
            }

            bool second = GBInput.getKeySafe(input.keyCode2);
            if(second)
            {
                second = areModifiersCorrect(inputType, 2);
            }

            return first || second;
        }

        /// <summary>
        /// Same as get but on the press edge. The main keys are read with Input.GetKeyDown
        /// directly, while modifiers still go through getKeySafe.
        /// </summary>
        public static bool getDown(string inputType)
        {
            GBInput input = inputs[inputType];
            if(!isCategoryEnabled(input.category)) return false;

            bool first = Input.GetKeyDown(input.keyCode);
            bool second = Input.GetKeyDown(input.keyCode2);
            bool firstMatch = false;
            if(first)
            {
                firstMatch = areModifiersCorrect(inputType, 1);
            }
            bool secondMatch = false;
            if(second)
            {
                secondMatch = areModifiersCorrect(inputType, 2);
            }

            return ((first && firstMatch) || (second && secondMatch));
        }

        /// <summary>
        /// Release edge. A successful release is either swallowed (if this input was dampened) or
        /// recorded for double and triple detection, and it may dampen a hold-state binding. When
        /// both keys are released in the same frame, the primary set's modifiers drive the
        /// dampening.
        /// </summary>
        public static bool getUp(string inputType)
        {
            GBInput input = inputs[inputType];
            if(!isCategoryEnabled(input.category)) return false;

            bool first = Input.GetKeyUp(input.keyCode) && areModifiersCorrect(inputType, 1);
            bool second = Input.GetKeyUp(input.keyCode2) && areModifiersCorrect(inputType, 2);
            bool which = first || second;

            if(which)
            {
                // Consuming the release also clears the dampen flag and skips recordPress, so the
                // swallowed release does not count toward a double press.
                if(isDampened(inputType))
                {
                    which = false;
                    clearDampen();
                }
                else
                {
                    pressTimes[inputType].recordPress();
                    if(first)
                    {
                        dampenInputsUsingModifierKeys(inputType, 1);
                    }
                    else if(second)
                    {
                        dampenInputsUsingModifierKeys(inputType, 2);
                    }
                }
            }

            return which;
        }

        /// <summary>
        /// Reads only the history written by getUp, so it can be true only in a frame in which
        /// getUp already recorded a release for this input.
        /// </summary>
        public static bool getDoubleUp(string inputType)
        {
            GBInput input = inputs[inputType];
            if(!isCategoryEnabled(input.category)) return false;
            PressTime pressTime = pressTimes[inputType];
            return pressTime.doublePress();
        }

        public static bool getTripleUp(string inputType)
        {
            GBInput input = inputs[inputType];
            if(!isCategoryEnabled(input.category)) return false;
            PressTime pressTime = pressTimes[inputType];
            return pressTime.triplePress();
        }

        /// <summary>
        /// set 1 checks the primary key's modifiers; any other value checks the secondary's. With
        /// modifiers listed, all must be held; extra held modifiers are not rejected. With none
        /// listed, two scans reject this binding whenever a more specific binding currently
        /// applies.
        /// </summary>
        public static bool areModifiersCorrect(string inputType, int set)
        {
            GBInput input = inputs[inputType];
            List<KeyCode> modifiers;

            if(set == 1)
            {
                modifiers = input.modifiers;
            }
            else
            {
                modifiers = input.modifiers2;
            }

            if(modifiers.Count > 0)
            {
                bool one = false;
                for(int i = 0; i < modifiers.Count; i++)
                {
                    if(!GBInput.getKeySafe(modifiers[i]))
                    {
                        one = true;
                    }
                }
                return !one;
            }
            else
            {
                // First scan: if another binding on the same key in the same slot has all its
                // modifiers held, it takes precedence. Example: with C and Ctrl+C both bound,
                // holding Ctrl makes the plain C binding fail. The binding's own entry is skipped
                // by the Count check, because its list is empty.
                foreach(KeyValuePair<string, GBInput> entry in inputs)
                {
                    if((set == 1 && entry.Value.keyCode == input.keyCode)
                    || (set == 2 && entry.Value.keyCode2 == input.keyCode2))
                    {
                        List<KeyCode> otherModifiers;
                        if(set == 1)
                        {
                            otherModifiers = entry.Value.modifiers;
                        }
                        else
                        {
                            otherModifiers = entry.Value.modifiers2;
                        }
                        if(otherModifiers.Count > 0)
                        {
                            bool one = true;
                            for(int i = 0; i < otherModifiers.Count; i++)
                            {
                                if(!GBInput.getKeySafe(otherModifiers[i]))
                                {
                                    one = false;
                                }
                            }
                            if(one)
                            {
                                return false;
                            }
                        }
                    }
                }
                // Second scan: if this binding's key is a modifier of another binding whose key
                // and all its modifiers are held, it takes precedence. Example: a plain LeftShift
                // binding fails while LeftShift + Mouse0 is fully held.
                foreach(KeyValuePair<string, GBInput> entry in inputs)
                {
                    if((set == 1 && entry.Value.modifiers.Contains(input.keyCode) && GBInput.getKeySafe(entry.Value.keyCode))
                    || (set == 2 && entry.Value.modifiers2.Contains(input.keyCode2) && GBInput.getKeySafe(entry.Value.keyCode2)))
                    {
                        List<KeyCode> otherModifiers;
                        if(set == 1)
                        {
                            otherModifiers = entry.Value.modifiers;
                        }
                        else
                        {
                            otherModifiers = entry.Value.modifiers2;
                        }
                        if(otherModifiers.Count > 0)
                        {
                            bool one = true;
                            for(int i = 0; i < otherModifiers.Count; i++)
                            {
                                if(!GBInput.getKeySafe(otherModifiers[i]))
                                {
                                    one = false;
                                }
                            }
                            if(one)
                            {
                                return false;
                            }
                        }
                    }
                }
                return true;
            }
        }
    }
}
