/*
 * Multipliers per weight class, each defaulting to 1, plus overrides for specific ships. The
 * weight-class getter, setter and list find the field by lowercasing the enum member's name, so
 * each WeightClass member needs a matching float field; for example a member named Cruiser reads
 * cruiser.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using JALNERO.Core;
using UnityEngine;

namespace JALNERO.Data
{
    public class Modifier : GameData
    {
        public float station = 1;
        public float carrier = 1;
        public float cruiser = 1;
        public float frigate = 1;
        public float corvette = 1;
        public float fighter = 1;
        public float missile = 1;
        public float projectile = 1;
        public float turret = 1;
        public float huge = 1;
        public List<VsShipData> vsShipDatas = new List<VsShipData>();

        /// <summary>
        /// A single shared static instance, so a change made through DefaultModifier is seen by
        /// every caller that uses it.
        /// </summary>
        public static Modifier DefaultModifier = new Modifier();
        public float getModifier(WeightClass weightClass)
        {
            // An enum member with no matching lowercase field makes GetField return null and this
            // call throw.
            return (float)GetType().GetField(weightClass.ToString().ToLower()).GetValue(this);
        }

        //Overload that looks at whether or not this Modifier overrides any specific ship.
        public float getModifier(ShipData shipData)
        {
            // Only vsShipDatas is consulted: the first entry with this ship's prefab name wins,
            // and a null ship or no match gives 1, not the weight-class value.
            if (shipData != null)
            {
                //Loop over vsShipData array to see if this ShipType has an override
                for (int i = 0; i < vsShipDatas.Count; i++)
                {
                    if (vsShipDatas[i].shipPrefabName == shipData.getPrefabName())
                    {
                        return vsShipDatas[i].value;
                    }
                }
            }
            return 1;
        }

        public void setModifier(WeightClass weightClass, float value)
        {
            GetType().GetField(weightClass.ToString().ToLower()).SetValue(this, value);
        }

        public Dictionary<WeightClass, float> getModifierList(float threshold = 0)
        {
            Dictionary<WeightClass, float> modList = new Dictionary<WeightClass, float>();

            var values = Enum.GetValues(typeof(WeightClass));
            foreach (WeightClass v in values)
            {
                float value = (float)GetType().GetField(v.ToString().ToLower()).GetValue(this);
                
                // Keeps values at or above threshold; with the default 0 every non-negative
                // multiplier is listed, while with 1.5 a class left at 1 is dropped.
                if (value >= threshold)
                {
                    modList.Add(v, value);
                }
            }

            return modList;
        }
        
        public class VsShipData :GameData
        {
            public String shipPrefabName = "";
            public float value = 1;
        }
    }
}
