/*
 * Loads the veterancy ranks and maps a unit's experience to the highest rank it has reached.
 */
namespace JALNERO.Data
{
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    [System.Serializable]
    public class VeterancyData : GameDataGlobal
    {
        public int xpRequired;
        public Effect effect = new Effect();
        public int rankIndex;

        public static Dictionary<string, VeterancyData> list = new Dictionary<string, VeterancyData>();
        public static List<VeterancyData> byXpAscending = new List<VeterancyData>();

        /// <summary>
        /// Run once before getRankFromXp; a rerun or a repeated prefabName makes Add throw.
        /// </summary>
        public static void init()
        {
            foreach (VeterancyData d in GameData.loadAll<VeterancyData>())
            {
                list.Add(d.prefabName, d);
            }

            byXpAscending = (from x in list orderby x.Value.xpRequired select x).Select(kp => kp.Value).ToList();
        }

        public static VeterancyData getRankFromXp(float unitXp)
        {
            // With thresholds 0, 100 and 250 and unitXp 180, TakeWhile keeps 0 and 100, so the 100
            // rank is returned. Last throws if no threshold is at or below unitXp.
            return byXpAscending.TakeWhile(x => x.xpRequired <= unitXp).Last();
        }
    }
}
