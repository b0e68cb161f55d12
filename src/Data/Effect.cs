/*
 * Holds a set of numeric ship and weapon modifiers that can be folded into a running total with
 * Add and listed for display with getStatTableAsText. Three static dictionaries map field names to
 * display labels, units and bar maximums, and every instance shares them. The constructor fills
 * them once through defineNames. getStatTableAsText walks the public fields by reflection and
 * keeps those that have a label. It then uses fieldToName, fieldUnit, fieldMaximum and getIcon to
 * build each StatData row. getBuff applies the hull or sensor buff to a value named by a field.
 */
using System.Collections.Generic;
using System.Reflection;
using JALNERO.Core;
using JALNERO.Core.Attributes;
using JALNERO.Data;
using JALNERO.Data.Localization;
using JALNERO.UI.Common.BarStats;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

namespace JALNERO.Data
{
    [System.Serializable]
    //the Effect class stores numerical data in a format which allows the application to add and subtract the object's parameters from other effect classes to calculate a final value.
    public class Effect : GameData
    {
        /// <summary>
        /// These three tables are keyed by exact field name. A field missing from fieldToNameRef is
        /// left out of getStatTableAsText, a missing unit becomes an empty string, and a missing
        /// maximum becomes 100.
        /// </summary>
        public static Dictionary<string, string> fieldToNameRef = new Dictionary<string, string>();
        public static Dictionary<string, string> fieldUnitRef = new Dictionary<string, string>();
        public static Dictionary<string, float> fieldMaximumRef = new Dictionary<string, float>();

        public Effect()
        {
            // Only the first construction fills the tables, while fieldToNameRef is still empty.
            // Dictionary.Add throws ArgumentException on a repeated key, so running defineNames a
            // second time on filled tables would throw.
            if (Effect.fieldToNameRef.Count == 0) //a one-time thing
            {
                defineNames();
            }        
        }

        public float duration = 0; //time duration that the effect is valid
        [StatInfo("magazineBuff")]
        public float magazineBuffPercent = 0;
        public int ammoStorageBuffPoints = 0;
        public float capacitorBuffPercent = 0;
        public float reactorBuffPercent = 0;
        public float sensorBuffPercent = 0;
        [StatInfo("hullRegen", "/s")]
        public float hullRegenPerSec = 0;
        [StatInfo("resourceBonus", "", null, "resources-64")]
        public int resourceBonus = 0;
        [StatInfo("researchPoints", "", null, "research")]
        public int researchBonus = 0;
        [StatInfo("protomatterBonus", "", null, "protomatter")]
        public int protomatterBonus = 0;
        public float damage = 0;
        [StatInfo("negateDamage")]
        public float negateDamage = 0; //this 'negates' the amount of damage that the target can receive. if the value is 0.6, that means that 0.6 times the incoming damage is negated.
        /// <summary>
        /// Multiplier fields such as this one default to 1, meaning no change, while the additive
        /// fields above default to 0.
        /// </summary>
        [StatInfo("hullBuff")]
        public float hullBuff = 1;
        [StatInfo("rateOfFire", "", null, "fireRate")]
        public float rateOfFireBuff = 1;
        [StatInfo("reloadTime", "", null, "reloadTime")]
        public float reloadTimeBuff = 1;
        [StatInfo("damage", "", null, "reloadTime")]
        public float damageBuff = 1;
        [StatInfo("accuracy", "", null, "reloadTime")]
        public float accuracyBuff = 1;
        [StatInfo("Speed", "", null, "speed")]
        public float maxSpeedBuff = 1;
        [StatInfo("turnRate", "", null, "angle")]
        public float maxTurnSpeedBuff = 1;

        /// <summary>
        /// In Add, the incoming effect's modifier scales its hullRegenPerSec and damage by weight
        /// class before they are summed.
        /// </summary>
        public Modifier modifier = new Modifier();

        /// <summary>
        /// Folds effect b into this one in place. Plain amounts are summed. Multipliers stack by
        /// adding their distance from 1, so hullBuff 1.1 plus b.hullBuff 1.2 gives 1.3 rather than
        /// 1.32. hullRegenPerSec and damage are first scaled by b's modifier for the given weight
        /// class. Fields not listed here, such as duration, researchBonus and protomatterBonus,
        /// keep this effect's own values.
        /// </summary>
        public void Add(Effect b, WeightClass weightClass)
        {
            magazineBuffPercent += b.magazineBuffPercent;
            ammoStorageBuffPoints += b.ammoStorageBuffPoints;
            capacitorBuffPercent += b.capacitorBuffPercent;
            reactorBuffPercent += b.reactorBuffPercent;
            hullBuff += (b.hullBuff-1);
            sensorBuffPercent += b.sensorBuffPercent;
            rateOfFireBuff += (b.rateOfFireBuff - 1);
            reloadTimeBuff += (b.reloadTimeBuff - 1); 
            damageBuff += (b.damageBuff - 1);
            accuracyBuff += (b.accuracyBuff - 1);
            hullRegenPerSec += b.hullRegenPerSec * b.modifier.getModifier(weightClass);
            maxSpeedBuff += (b.maxSpeedBuff - 1); 
            maxTurnSpeedBuff += (b.maxTurnSpeedBuff - 1);
            resourceBonus += b.resourceBonus; 
            damage += b.damage * b.modifier.getModifier(weightClass);
            // Damage negation does not stack: the larger value is kept, so 0.3 and 0.6 give 0.6.
            negateDamage = Mathf.Max(negateDamage, b.negateDamage);
        }

        /// <summary>
        /// Builds one StatData row per labelled public instance field. Each value is turned into
        /// text and parsed back as a float to test for zero. With excludeZero true, zero fields are
        /// dropped, but multipliers at their neutral 1 are still listed. For example,
        /// sensorBuffPercent 25 gives the row "Sensor range" with text "25%" and maximum 200.
        /// </summary>
        public List<StatData> getStatTableAsText(bool excludeZero = true)
        {
            List<StatData> stats = new List<StatData>();
            var fields = this.GetType().GetFields();
            foreach (var field in fields)
            {
                // GetFields also returns public static fields, so the IsStatic test keeps the
                // lookup tables out. Only labelled names pass, so researchBonus and
                // protomatterBonus never appear.
                if (Effect.fieldToNameRef.ContainsKey(field.Name) && !field.IsStatic && field.GetValue(this) != null)
                {
                    if (float.Parse(field.GetValue(this).ToString()) != 0 || !excludeZero)
                    {
                        string f = fieldToName(field);
                        var statData = new StatData();
                        statData.name = f;
                        statData.icon = getIcon(field.Name);
                        statData.stringValue = field.GetValue(this) + fieldUnit(field);
                        statData.maximum = fieldMaximum(field);
                        stats.Add(statData);
                    }
                }
            }
            return stats;
        }

        /// <summary>
        /// Falls back to the raw field name when no label is defined for it.
        /// </summary>
        public string fieldToName(FieldInfo field)
        {
            string result = field.Name;

            if (fieldToNameRef.ContainsKey(field.Name))
            {
                result = fieldToNameRef[field.Name];
            }

            return result;

        }

        /// <summary>
        /// Fields without a listed unit get an empty suffix, so their value is shown bare.
        /// </summary>
        public string fieldUnit(FieldInfo field)
        {
            string result = "";

            if (fieldUnitRef.ContainsKey(field.Name))
            {
                result = fieldUnitRef[field.Name];
            }

            return result;
        }

        /// <summary>
        /// Icons come from UIController.effectIcons, keyed by the field name; null is returned when
        /// none is registered.
        /// </summary>
        public Sprite getIcon(string attributeName)
        {
            if (JALNERO.UI.UIController.effectIcons.ContainsKey(attributeName))
            {
                return JALNERO.UI.UIController.effectIcons[attributeName];
            }

            return null;
        }

        public void defineNames()
        {
            //naming the parameters so that the function 'getStatTableAsText' can loop through the effect classes and output the stats in an understandable format.
            fieldToNameRef.Add("magazineBuffPercent", "Magazine size");
            fieldToNameRef.Add("ammoStorageBuffPoints", "Ammo storage");
            fieldToNameRef.Add("capacitorBuffPercent", "Capacitor");
            fieldToNameRef.Add("reactorBuffPercent", "Reactor output");
            fieldToNameRef.Add("hullBuff", "Hull");
            fieldToNameRef.Add("hullRegenPerSec", "Hull regeneration");
            fieldToNameRef.Add("sensorBuffPercent", "Sensor range");
            fieldToNameRef.Add("damage",  "Damage");
            fieldToNameRef.Add("rateOfFireBuff", "Rate of fire");
            // These entries use the key "reloadTimeBuff", so they apply only to a field
            // with exactly that name.
            fieldToNameRef.Add("reloadTimeBuff", "Reload time");
            fieldToNameRef.Add("duration", "Effect duration");
            fieldToNameRef.Add("negateDamage", "Damage negated");
            fieldToNameRef.Add("maxSpeedBuff", "Speed");
            fieldToNameRef.Add("maxTurnSpeedBuff", "Turn rate");
            fieldToNameRef.Add("resourceBonus", "Resources provided");

            fieldUnitRef.Add("magazineBuffPercent", "%");
            fieldUnitRef.Add("ammoStorageBuffPoints", "");
            fieldUnitRef.Add("capacitorBuffPercent", "%");
            fieldUnitRef.Add("reactorBuffPercent", "%");
            fieldUnitRef.Add("hullBuff", "%");
            fieldUnitRef.Add("hullRegenPerSec", "/s");
            fieldUnitRef.Add("sensorBuffPercent", "%");
            fieldUnitRef.Add("damage", "");
            fieldUnitRef.Add("rateOfFireBuff", "");
            fieldUnitRef.Add("reloadTimeBuff", "%");
            fieldUnitRef.Add("duration", "s");
            fieldUnitRef.Add("negateDamage", "");
            fieldUnitRef.Add("maxSpeedBuff", "");
            fieldUnitRef.Add("maxTurnSpeedBuff", "");
            fieldUnitRef.Add("resourceBonus", "/turn");

            fieldMaximumRef.Add("magazineBuffPercent", 200);
            fieldMaximumRef.Add("ammoStorageBuffPoints", 200000);
            fieldMaximumRef.Add("capacitorBuffPercent", 200);
            fieldMaximumRef.Add("reactorBuffPercent", 200);
            fieldMaximumRef.Add("hullBuff", 200);
            fieldMaximumRef.Add("hullRegenPerSec", 500);
            fieldMaximumRef.Add("sensorBuffPercent", 200);
            fieldMaximumRef.Add("damage", 2000);
            fieldMaximumRef.Add("rateOfFireBuff", 5);
            fieldMaximumRef.Add("reloadTimeBuff", 200);
            fieldMaximumRef.Add("duration", 10);
            fieldMaximumRef.Add("negateDamage", 1);
            fieldMaximumRef.Add("maxSpeedBuff", 2);
            fieldMaximumRef.Add("maxTurnSpeedBuff", 2);
            fieldMaximumRef.Add("resourceBonus", 2000);
        }

        //return the value of any buffs applied to a field
        public float getBuff(FieldInfo field, float value)
        {
            // Only the names "hull" and "starmapScanRange" are handled, and any other field
            // returns 0. A hull of 100 with hullBuff 1.2 gives 120. A scan range of 400 with
            // sensorBuffPercent 25 gives 400 * 0.25 = 100.
            switch (field.Name)
            {
                case "hull":
                    return (value) * this.hullBuff;
                case "starmapScanRange":
                    return (value) * (sensorBuffPercent / 100);
            }
            return 0;
        }

        //return the maximum value shown for an attribute
        public float fieldMaximum(FieldInfo field)
        {
            // Fields with no entry in fieldMaximumRef get a display maximum of 100.
            float result = 100;
            if (fieldMaximumRef.ContainsKey(field.Name))
            {
                result = fieldMaximumRef[field.Name];
            }
            return result;
        }
    }
}
