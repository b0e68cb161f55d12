/*
 * Lootable, tech-unlockable module definition: the port type and size it fits, its ability, power
 * need and fitting flags. init loads all modules into the static list keyed by prefab name, and
 * getTradeableModules filters that list. The get methods expose fields for the IGameDataAttachable
 * and IGameDataTechUnlock interfaces, passing the display name and description through
 * localization.
 */
using System;
using System.Collections.Generic;
using JALNERO.Core;
using JALNERO.Core.Attributes;
using UnityEngine;

namespace JALNERO.Data
{
    public class ModuleData : GameDataLootable, IGameDataAttachable, IGameDataTechUnlock
    {
       
        public PortModuleTypes moduleType = PortModuleTypes.None;
        public Trigger trigger;
        [StatUnpack("")]
        public AbilityData ability = new AbilityData();
        public PortSizes portSize;
        public float powerRequired = 0.0f;
        public bool station = false;
        public bool tradeable = true;
        public bool canBeRemoved = true;
        public bool canBeFitted = true;
        public Sprite icon;

        public List<BuildData> BuildData = new List<BuildData>();
        
        [LocalizedTextField]
        public string description = "";

        public enum Trigger
        {
            Unset,
            Timer,
            Manual
        }

        #region Global Database Functions
        
        public static void init()
        {
            List<ModuleData> allData = (List<ModuleData>)loadAll<ModuleData>();

            for (int i = 0; i < allData.Count; i++)
            {
                // Dictionary.Add throws on a duplicate prefabName, so two entries with one name,
                // or a second init call, make loading fail.
                list.Add(allData[i].prefabName, allData[i]);
            }
        }

        public PortSizes getPortSize()
        {
            return portSize;
        }

        public static Dictionary<String, ModuleData> list = new Dictionary<string, ModuleData>();

        public static List<ModuleData> getTradeableModules()
        {
            List<ModuleData> temp = new List<ModuleData>();

            // Works on a copy of the values and keeps tradeable modules in the dictionary's
            // enumeration order.
            List<ModuleData> mods = new List<ModuleData>(list.Values);

            for (int i = 0; i < mods.Count; i++)
            {
                if (mods[i].tradeable)
                {
                    temp.Add(mods[i]);
                }
            }

            return temp;
        }
        #endregion

        public string getPrefabName()
        {
            return prefabName;
        }

        public PortModuleTypes getModuleType()
        {
            return moduleType;
        }

        public bool forStation()
        {
            return station;
        }

        public Sprite getIcon()
        {
            return icon;
        }

        public string getDisplayName()
        {
            // Looks up the displayName translation key, passing the stored displayName as the
            // second argument.
            return Database.Localization.Localize.GetText(getTranslationKey("displayName"), displayName);
        }

        public bool getVisibleOnTechTree()
        {
            return true;// there cant be modules that never appear in the tech tree 
        }

        public string getDescription()
        {
            // Same lookup as getDisplayName, but for the description field.
            return Database.Localization.Localize.GetText(getTranslationKey("description"), description);
        }
    }
}
