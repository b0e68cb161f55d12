/*
 * Awake builds two TextMeshPro strings once, from the input names listed in GBInputNames: a row of
 * inline sprite tags for the bound keys, and a label. Each name is looked up first among the
 * manager's bindings and then among its aliases. The first name decides two things for the whole
 * row: which sprite asset is used (mouse or keyboard), and whether a summary name replaces the
 * joined display names. Sprite names come from the key's KeyCode name, with some keys renamed.
 * Bindings registered after Awake are not reflected.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace JALNERO.Core.GBInput
{
    public class ControlDisplay : MonoBehaviour
    {
        /// <summary>
        /// Keys into the manager's bindings or aliases, shown left to right; the first entry
        /// decides the sprite asset and whether the summary label is used.
        /// </summary>
        public string[] GBInputNames;
        public TextMeshProUGUI keysText;
        public TextMeshProUGUI nameText;
        public TMP_SpriteAsset keys;
        public TMP_SpriteAsset mouse;

        void Awake()
        {
            string keysString = "";
            string nameString = "";

            string spriteName = "";

            // These are the manager's live dictionaries, so the lookups below see every binding
            // and alias registered so far.
            Dictionary<string, GBInput> bindings = GBInputManager.getBindings();
            Dictionary<string, GBInputAlias> aliases = GBInputManager.getAliases();

            GBInput binding = null;
            GBInputAlias bindingAlias = null;

            bool useSummary = false;

            for(int i = 0; i < GBInputNames.Length; i++)
            {
                if(bindings.ContainsKey(GBInputNames[i]))
                {
                    binding = bindings[GBInputNames[i]];
                    bindingAlias = null;
                }
                else if(aliases.ContainsKey(GBInputNames[i]))
                {
                    binding = aliases[GBInputNames[i]].aliasFor;
                    bindingAlias = aliases[GBInputNames[i]];
                }

                if(binding != null)
                {
                    // Only the first entry picks the sprite asset, so the sprites for every later
                    // entry must exist in that same asset.
                    if(i == 0)
                    {
                        // A non-empty summary name on the first binding switches the label to that
                        // summary; the per-entry display names are then not collected.
                        if(binding.getSummaryName() != "")
                        {
                            useSummary = true;
                        }
                        if(binding.keyCode.ToString().StartsWith("Mouse"))
                        {
                            keysText.spriteAsset = mouse;
                        }
                        else
                        {
                            keysText.spriteAsset = keys;
                        }
                    }
                    // A single space separates consecutive sprite tags; no leading space is added
                    // before the first one.
                    if(i > 0)
                    {
                        keysString += " ";
                    }

                    spriteName = binding.keyCode.ToString();
                    // Maps the enum name to a sprite name in the asset, for example Mouse0 becomes
                    // "LeftClick" and Escape becomes "Esc". Any key not listed keeps its enum
                    // name, for example Space stays "Space".
                    switch(binding.keyCode.ToString())
                    {
                        case "Mouse0":
                        {
                            spriteName = "LeftClick";
                            break;
                        }
                        case "Mouse1":
                        {
                            spriteName = "RightClick";
                            break;
                        }
                        case "Mouse2":
                        {
                            spriteName = "MiddleClick";
                            break;
                        }
                        case "LeftShift":
                        case "RightShift":
                        {
                            spriteName = "Shift";
                            break;
                        }
                        case "LControl":
                        case "RControl":
                        {
                            spriteName = "Ctrl";
                            break;
                        }
                        case "Greater":
                        {
                            spriteName = "GreaterThan";
                            break;
                        }
                        case "Less":
                        {
                            spriteName = "LessThan";
                            break;
                        }
                        case "Period":
                        {
                            spriteName = "Punctuation";
                            break;
                        }
                        case "Escape":
                        {
                            spriteName = "Esc";
                            break;
                        }
                    }

                    // TextMeshPro inline sprite tag, resolved against keysText.spriteAsset.
                    keysString += "<sprite name=\"" + spriteName + "\">";

                    if(!useSummary)
                    {
                        // An alias's own display name wins over the binding's; display names are
                        // appended with no separator.
                        if(bindingAlias != null)
                        {
                            nameString += bindingAlias.getDisplayName();
                        }
                        else
                        {
                            nameString += binding.getDisplayName();
                        }
                    }
                }
            }

            // The summary text is read from the binding resolved last in the loop.
            if(useSummary)
            {
                nameString = binding.getSummaryName();
            }

            keysText.text = keysString;
            nameText.text = nameString;
        }
    }
}
