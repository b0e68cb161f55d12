/*
 * Loads the weight class records and indexes them both by prefabName and by WeightClass value.
 * Lookup by enum value falls back step by step when a value has no record.
 */
namespace JALNERO.Data
{
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using JALNERO.Core;

    [System.Serializable]
    public class WeightClassData : GameDataGlobal
    {
        public int xpValue;
        public WeightClass enumName;

        public static Dictionary<string, WeightClassData> list = new Dictionary<string, WeightClassData>();
        public static Dictionary<WeightClass, WeightClassData> listByEnum = new Dictionary<WeightClass, WeightClassData>();

        public static void init()
        {
            foreach (WeightClassData d in GameData.loadAll<WeightClassData>())
            {
                list.Add(d.prefabName, d);
                listByEnum.Add(d.enumName, d);
            }
            // Only logs when some WeightClass value has no record, so later lookups rely on
            // getFromEnum's fallbacks. A repeated enumName already throws in Add above.
            if (listByEnum.Count != System.Enum.GetNames(typeof(WeightClass)).Length) Debug.LogError("Not all WeightClass types are defined");
        }

        /// <summary>
        /// Tries an exact match first, then the Cruiser record, then whichever record the
        /// dictionary yields first. It returns null only when nothing is loaded, for example before
        /// init.
        /// </summary>
        public static WeightClassData getFromEnum(WeightClass wc)
        {
            WeightClassData data;

            if (listByEnum.TryGetValue(wc, out data))
            {
                return data;
            }

            if (listByEnum.ContainsKey(WeightClass.Cruiser))
            {
                return listByEnum[WeightClass.Cruiser];
            }

            if (listByEnum.Count > 0)
            {
                return listByEnum.First().Value;
            }

            return null;
        }
    }
}
