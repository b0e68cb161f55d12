/*
 * Defines a turret type: its weapon, icons, fire mode, pitch limits, port size, combat stats,
 * targeting and localized text. init fills the static list from loaded data. The first constructor
 * call fills four static tables that give stat fields display names, units, bar maxima and a
 * per-second flag. getStatTableAsText uses those tables to turn the listed fields into StatData
 * rows, applies buffs and appends the stats of the turret's weapon effects. The remaining methods
 * expose the turret through the attachable and tech unlock interfaces.
 */
using JALNERO.Core;
using JALNERO.Core.Attributes;
using JALNERO.Database.Localization;
using JALNERO.UI.Common.BarStats;
using JALNERO.UI;
using System.Collections.Generic;
using UnityEngine;
using System.Reflection;

namespace JALNERO.Data
{
    public class TurretData : GameDataLootable, IGameDataAttachable, IGameDataTechUnlock
    {
        public string weaponIntName;
        public string launchFXIntName;
        public Sprite icon;
        public Sprite largeIcon;
        public FireModes fireMode;
        public bool fixedToHull;
        public bool holdFireDefault;
        public float pitchMin;
        public float pitchMax;
        public float pitchLimitMiddle;
        public PortSizes portSize;
        public bool tradeable;
        [StatInfo("armour", "", null, "armour", StatData.StatType.Item)]
        public float hull;
        [StatInfo("rateOfFire", "", null, "fireRate", StatData.StatType.Item)]
        public float fireRate; // This is an inverse value. Eg. 1/2 rounds per second, would be 2 rounds per second.
        [StatInfo("magazineSize", "", null, "magazineSize", StatData.StatType.Item)]
        public float magazineSize;
        [StatInfo("reloadTime", "", null, "reloadTime", StatData.StatType.Item)]
        public float reloadTime;
        [StatInfo("turnRate", "", null, "angle", StatData.StatType.Item)]
        public float turnRate;
        public float powerRequired;
        public float gimbalAngle;
        public TargetShare targetShare;
        public bool lookForSecondaryTargets;
        public List<FlightModes> willTarget = new List<FlightModes>();

        [LocalizedTextField]
        public string description = "";
        //The damage modifier applied to specific armour types - eg. laser is effective against light armour, missiles punch through heavy armour.
        public Modifier modifier = new Modifier();
        //The damage modifier applied to hull scales - eg. lasers are effective against small craft, but not capital ships.
        public ScaleTurret scaleTurret = new ScaleTurret();

        /// <summary>
        /// The tables are static, so they are filled only while still empty; defineNames uses
        /// Dictionary.Add, which throws if the keys already exist.
        /// </summary>
        public TurretData()
        {
            if (fieldToNameRef.Count == 0)  defineNames();            
        }

        public new static Dictionary<string, TurretData> list = new Dictionary<string, TurretData>();

        public static Dictionary<string, string> fieldToNameRef = new Dictionary<string, string>();
        public static Dictionary<string, string> fieldUnitRef = new Dictionary<string, string>();
        public static Dictionary<string, float> fieldMaximumRef = new Dictionary<string, float>();
        public static Dictionary<string, bool> fieldIsPerSecRef = new Dictionary<string, bool>();

        /// <summary>
        /// A repeated prefab name makes Dictionary.Add throw, so init must run only once.
        /// </summary>
        public static void init()
        {
            TurretData[] dataList = GameData.loadAll<TurretData>(null, "").ToArray();
            foreach (TurretData item in dataList)
            {
                list.Add(item.prefabName, item);
            }
        }

        public PortSizes getPortSize()
        {
            return portSize;
        }

        /// <summary>
        /// Builds a new list on each call, in the dictionary's enumeration order.
        /// </summary>
        public static List<TurretData> getTradeableTurrets()
        {
            List<TurretData> output = new List<TurretData>();
            List<TurretData> keys = new List<TurretData>(list.Values);
            for (int i = 0; i < keys.Count; i++)
                if (keys[i].tradeable)
                    output.Add(keys[i]);
            return output;
        }

        /// <summary>
        /// Only instance fields named in fieldToNameRef become rows: tradeCost, hull, fireRate,
        /// magazineSize, reloadTime and powerRequired. excludeZero drops rows whose value is 0, and
        /// buffs may be null.
        /// </summary>
        public List<StatData> getStatTableAsText(bool excludeZero = true, List<Effect> buffs = null)
        {
            List<StatData> output = new List<StatData>();
            if (buffs == null) buffs = new List<Effect>();
            FieldInfo[] fields = GetType().GetFields();
            for (int i = 0; i < fields.Length; i++)
            {
                if (fieldToNameRef.ContainsKey(fields[i].Name) && fields[i].IsStatic == false)
                {
                    if (fields[i].GetValue(this) != null)
                    {
                        // The value is read as text and parsed, so int and float fields are tested
                        // alike.
                        if (float.Parse(fields[i].GetValue(this).ToString()) != 0 || excludeZero == false)
                        {
                            string name = fieldToName(fields[i]);
                            StatData newStat = new StatData();
                            newStat.name = name;
                            // The icon is looked up by the raw field name, such as fireRate, not
                            // by its display name.
                            newStat.icon = getIcon(fields[i].Name);
                            float val = System.Convert.ToSingle(fields[i].GetValue(this));
                            // Per-second fields are stored as seconds between shots: fireRate 0.5
                            // is shown as 1 / 0.5 = 2, with the unit "/sec".
                            if (fieldIsPerSec(fields[i])) val = 1f / val;
                            float buff = 0;
                            float buffAdd = 0;
                            float buffMul = 0;
                            // Each buff receives the field and the already inverted value, and the
                            // results are added together.
                            for (int j = 0; j < buffs.Count; j++) buff += buffs[j].getBuff(fields[i], val);
                            float total = val + buff;
                            newStat.value = total;
                            newStat.maximum = fieldMaximum(fields[i]);
                            newStat.change = buffAdd + buffMul;
                            // Example: reloadTime 1.5 with no buffs gives value 1.5, maximum 20
                            // and the text "1.5s".
                            newStat.stringValue = (total + newStat.change).ToString() + fieldUnit(fields[i]);
                            output.Add(newStat);
                        }
                    }
                }
            }

            // The weapon's self and target effect rows follow the turret rows, always with zero
            // values left out whatever excludeZero says.
            WeaponData weapon = GameDataGlobal.find<WeaponData>(weaponIntName);

            List<StatData> toMe = weapon.effectToSelf.getStatTableAsText(true);
            List<StatData> toEnemy = weapon.effectToOther.getStatTableAsText(true);
            output.AddRange(toMe);
            output.AddRange(toEnemy);
            return output;
        }

        public void defineNames()
        {
            fieldToNameRef.Add("tradeCost", "Cost");
            fieldToNameRef.Add("hull", "Hull");
            fieldToNameRef.Add("fireRate", "Fire rate");
            fieldToNameRef.Add("magazineSize", "Magazine size");
            fieldToNameRef.Add("reloadTime", "Reload time");
            fieldToNameRef.Add("powerRequired", "Power required");

            fieldUnitRef.Add("tradeCost", "");
            fieldUnitRef.Add("hull", "");
            fieldUnitRef.Add("fireRate", "/sec");
            fieldUnitRef.Add("magazineSize", "");
            fieldUnitRef.Add("reloadTime", "s");
            fieldUnitRef.Add("powerRequired", "GW");

            fieldMaximumRef.Add("tradeCost", 10000);
            fieldMaximumRef.Add("hull", 2000);
            fieldMaximumRef.Add("fireRate", 20);
            fieldMaximumRef.Add("magazineSize", 100);
            fieldMaximumRef.Add("reloadTime", 20);
            fieldMaximumRef.Add("powerRequired", 1000);

            fieldIsPerSecRef.Add("fireRate", true);
        }

        public Sprite getIcon(string attributeName)
        {
            return UIController.effectIcons[attributeName];
        }

        public string fieldToName(FieldInfo field)
        {
            string output = field.Name;
            if (fieldToNameRef.ContainsKey(field.Name) == true)
                output = fieldToNameRef[field.Name];
            return output;
        }

        public string fieldUnit(FieldInfo field)
        {
            string output = "";
            if (fieldUnitRef.ContainsKey(field.Name) == true)
                output = fieldUnitRef[field.Name];
            return output;
        }

        /// <summary>
        /// Fields without an entry get a maximum of 100.
        /// </summary>
        public float fieldMaximum(FieldInfo field)
        {
            float output = 100f;
            if (fieldMaximumRef.ContainsKey(field.Name) == true)
                output = fieldMaximumRef[field.Name];
            return output;
        }

        /// <summary>
        /// Only the presence of a key counts; the stored bool is not read.
        /// </summary>
        public bool fieldIsPerSec(FieldInfo field)
        {
            if (fieldIsPerSecRef.ContainsKey(field.Name) == true)
                return true;
            return false;

        }

        /// <summary>
        /// IGameDataAttachable
        /// </summary>
        public string getPrefabName()
        {
            return prefabName;
        }

        /// <summary>
        /// Turrets report no module type and are never for stations.
        /// </summary>
        public PortModuleTypes getModuleType()
        {
            return PortModuleTypes.None;
        }

        public bool forStation()
        {
            return false;
        }

        public Sprite getIcon()
        {
            return largeIcon;
        }

        /// <summary>
        /// Looks up the localized name under this turret's displayName key and passes displayName
        /// as the base text; getDescription does the same for description.
        /// </summary>
        public string getDisplayName()
        {
            return Localize.GetText(getTranslationKey("displayName"), displayName);
        }

        public bool getVisibleOnTechTree()
        {
            return true;
        }

        public string getDescription()
        {
            return Localize.GetText(getTranslationKey("description"), description);
        }
    }
}
