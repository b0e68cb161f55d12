/*
 * Holds a set of strategic bonuses, one field per stat, each tagged by a StatInfo attribute that
 * names the stat, its unit and its icon. Add folds another effect into this one. The two
 * reflection methods search the public members for those tags. getSignificantField returns the tag
 * of the field with the largest absolute value. getSignificantFieldValue returns the absolute
 * value of the field whose tag carries a given stat name.
 */
using JALNERO.Core.Attributes;
using JALNERO.UI.Common.BarStats;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace JALNERO.Data
{
    [System.Serializable]
    public class StrategicEffect : GameData
    {
        [StatInfo("resourcesProduced", "", null, "resources-64", StatData.StatType.Item)]
        public int resourceBonus;

        [StatInfo("resourcesExtracted", "", null, "resources-64", StatData.StatType.Item)]
        public int resourceExtract;

        [StatInfo("researchPoints", "", null, "research", StatData.StatType.Item)]
        public int researchBonus;

        [StatInfo("protomatterBonus", "", null, "protomatter", StatData.StatType.Item)]
        public int protomatterBonus;

        [StatInfo("constructionSpeedIncrease", "%", null, "crew", StatData.StatType.Item)]
        public float buildSpeedBuff;

        [StatInfo("resourceProductionIncrease", "%", null, "resources-64", StatData.StatType.Item)]
        public float resourceProductionBuff;

        [StatInfo("researchIncrease", "%", null, "research", StatData.StatType.Item)]
        public float researchProductionBuff;

        [StatInfo("protomatterProductionIncrease", "%", null, "protomatter", StatData.StatType.Item)]
        public float protomatterProductionBuff;

        [StatInfo("starmapScanRange", "tAU", null, "sensors", StatData.StatType.Item)]
        public int starmapScanRange;

        [StatInfo("shipRepairRate", "", null, "repair", StatData.StatType.Item)]
        public float shipRepairRate;

        [StatInfo("power", "", null, "power", StatData.StatType.Item)]
        public int powerNetwork;

        [StatInfo("fallbackProductionRate", "", null, "resources-64", StatData.StatType.Item)]
        public float fallbackProductivity;

        /// <summary>
        /// Mutates this instance in place. The listed fields are summed, except shipRepairRate,
        /// which keeps the larger of the two: 0.5 combined with 0.8 gives 0.8, not 1.3.
        /// </summary>
        public void Add(StrategicEffect b) {
            resourceBonus += b.resourceBonus;
            researchBonus += b.researchBonus;
            protomatterBonus += b.protomatterBonus;
            buildSpeedBuff += b.buildSpeedBuff;
            resourceProductionBuff += b.resourceProductionBuff;
            starmapScanRange += b.starmapScanRange;
            shipRepairRate = Mathf.Max(shipRepairRate, b.shipRepairRate); // Should be the highest of the bunch
            powerNetwork += b.powerNetwork;            
        }

        /// <summary>
        /// Matches on statName only and returns the value of the first tagged member with that
        /// name; the value is made positive, so researchBonus -3 gives 3.
        /// </summary>
        public float getSignificantFieldValue(StatInfoAttribute forAttribute)
        {
            System.Type type = GetType();
            MemberInfo[] memberInfo = type.GetMembers();
            
            // Loop thru each field ----------------------
            for (int i = 0; i < memberInfo.Length; i++)
            {
                // loop thru each field's attributes -----------
                object[] attributes = memberInfo[i].GetCustomAttributes(true);
                foreach (var attr in attributes)
                {
                    StatInfoAttribute statAttr = attr as StatInfoAttribute;
                    if (statAttr != null)
                    {
                        if (statAttr.statName == forAttribute.statName)
                        {
                            // The cast assumes the tagged member is a field, which holds for every
                            // StatInfo tag in this class.
                            FieldInfo fieldInfo = (FieldInfo)memberInfo[i];
                            object val = fieldInfo.GetValue(this);

                            // Fields that are neither float nor int count as 0.
                            float thisVal = 0f;
                            if (fieldInfo.FieldType == typeof(float))
                                thisVal = Mathf.Abs((float)val);
                            else if (fieldInfo.FieldType == typeof(int))
                                thisVal = Mathf.Abs((int)val);

                            return thisVal;
                        }
                    }
                }                
            }

            // Didn't find the attribute you were looking for? Just return 0f, since it's like the attr is 0f for this fx obj.
            return 0f;
        }

        /// <summary>
        /// The first tagged member seen becomes the starting answer even at 0. Later members
        /// replace it only when strictly larger, so ties go to the earlier member in reflection
        /// order, which .NET does not guarantee. With all values zero, the result is the tag of the
        /// first tagged member found. Units are ignored: buildSpeedBuff 10, a percentage, outranks
        /// resourceBonus 5.
        /// </summary>
        public StatInfoAttribute getSignificantField()
        {
            System.Type type = GetType();
            MemberInfo[] memberInfo = type.GetMembers();
            List<StatData> knownValues = new List<StatData>();

            StatInfoAttribute statAttr;
            StatInfoAttribute output = null;
            
            float biggestNumber = 0;

            // Loop thru each field ----------------------
            for (int i = 0; i < memberInfo.Length; i++)
            {
                // loop thru each field's attributes -----------
                object[] attributes = memberInfo[i].GetCustomAttributes(true);
                foreach (var attr in attributes)
                {
                    statAttr = attr as StatInfoAttribute;
                    if (statAttr != null)
                    {
                        FieldInfo fieldInfo = (FieldInfo)memberInfo[i];
                        object val = fieldInfo.GetValue(this);

                        float thisVal = 0f;
                        // Absolute values let a negative bonus rank by its size, so -12 outranks
                        // 8.
                        if (fieldInfo.FieldType == typeof(float))
                            thisVal = Mathf.Abs((float)val);
                        else if (fieldInfo.FieldType == typeof(int))
                            thisVal = Mathf.Abs((int)val);
                        
                        if (output == null || biggestNumber < thisVal)
                        {
                            output = statAttr;
                            biggestNumber = thisVal;
                        }
                    }
                }
            }
            
            return output;
        }        
    }    
}
