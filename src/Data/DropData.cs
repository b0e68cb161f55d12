using JALNERO.Core.Attributes;
using JALNERO.Core.Common.ItemDrops;
using JALNERO.Data;
using JALNERO.Data.Localization;
using JALNERO.UI.Common.BarStats;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using static UnityEngine.EventSystems.EventTrigger;

namespace JALNERO.Data
{
    //this data is used by a drop point to generate random items
    public class DropData: GameData
    {
        //the chance of an item dropping on any given visit to a drop point. Setting it to 0.5 means 50% chance, 1f means 100% chance (guaranteed when visiting the drop point)
        public float chance = 0;
        /// <summary>
        /// Type and rarity are handed to ItemDropFactory, which picks the item once the chance roll
        /// succeeds.
        /// </summary>
        public ItemDropFactory.Type type;
        public ItemDropFactory.Rarity rarity;
    }
}
