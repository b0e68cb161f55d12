/*
 * Holds a group of ship presets, each with a count, and can expand them into a flat list of
 * presets.
 */
using JALNERO.Data.DFScript;
using JALNERO.Data.Localization;
using System.Collections.Generic;

namespace JALNERO.Data
{
    [Core.Attributes.JSONOutputSkip(new string[] { "prefabName", "tradeCost" })]
    [Core.Attributes.ExposeInEditor(new string[] { "displayName" })]
    [Core.Attributes.LocalizeCancel(new string[] { "displayName" })]
    public class ItemGroupData : GameData
    { 

        public PersistAfterMission persistAfterMission;

        // Repeats each item's preset count times, adding the same preset object each time. For
        // example, items with counts 2 and 1 give three entries, the first two being the same
        // reference. A count of 0 or less adds nothing.
        public List<ShipPresetData> getFullList() {
            List<ShipPresetData> returnedPresets = new List<ShipPresetData>();

            for(int i = 0; i < items.Count; i++) {
                for(int j = 0; j < items[i].count; j++) {
                    returnedPresets.Add(items[i].shipPresetData);
                }
            }

            return returnedPresets;
        }


        public List<ItemData> items = new List<ItemData>();

        // Each new instance gets a fresh GUID string as its default refName.
        public string refName = System.Guid.NewGuid().ToString();


        [Core.Attributes.JSONOutputSkip(new string[] { "prefabName", "displayName", "tradeCost" })]
        public class ItemData : GameData {

            public int factionId = 0;

             // An empty prefab name returns that empty name. Otherwise the ship is looked up by
             // prefab name and its localized display name is returned, with ' x3' appended for a
             // count of 3. A count of 1 or less gives the name alone, and an unknown ship gives
             // 'Unknown'.
             override
             public string ToString()
             {
                 if (shipPresetData.shipPrefabName == "")
                 {
                     return shipPresetData.shipPrefabName;
                 }
                 else
                 {
                     JALNERO.Data.ShipData shipData = JALNERO.Data.GameDataGlobal.find<JALNERO.Data.ShipData>(shipPresetData.shipPrefabName);


                     if (shipData != null)
                     {
                         if(count > 1) {
                              return Database.Localization.Localize.GetText(shipData.getTranslationKey("displayName"), shipData.displayName) + " x" + count;
                         }else{
                             return Database.Localization.Localize.GetText(shipData.getTranslationKey("displayName"), shipData.displayName);
                         }


                     }else {
                         return "Unknown";
                     }
                 }
             }

            public JALNERO.Data.ShipPresetData shipPresetData = new JALNERO.Data.ShipPresetData();
            public int count = 1;
        }
    }
}
