/*
 * Holds settings that override a launch: player resources, the starting fleet and tech, the start
 * system and the system the fleet arrived from, and ships to place in named star systems. isValid
 * checks the start settings against a starmap.
 */
using JALNERO.Core.Attributes;
using static JALNERO.Data.GameState.StateData;
using System.Collections.Generic;

namespace JALNERO.Data.DFEditor
{
    [JSONOutputSkip("prefabName", "tradeCost", "displayName")]
    public class LaunchOverridesData : GameData
    {
        public int playerResources = -1;
        public string startLocationSystem = "";
        public ItemGroupData playerStartingFleet = new ItemGroupData();
        public List<TechFactionData> startingTech = new List<TechFactionData>();
        public List<StarSystemOverrideData> starSystemOverrides = new List<StarSystemOverrideData>();
        public string startingFleetArrivedFrom = "";

        public bool isValid(StarmapData starmapData)
        {
            // The settings are valid only when the start system is found in the starmap and lists
            // startingFleetArrivedFrom among its links.
            StarmapData.StarSystemData startSystem = starmapData.findStarSystem(startLocationSystem);
            return startSystem != null && startSystem.links.Contains(startingFleetArrivedFrom);
        }

        [JSONOutputSkip("prefabName", "tradeCost", "displayName")]
        public class StarSystemOverrideData : GameData
        {
            public string starSystem = "";
            public List<ShipPresetData> populateItems = new List<ShipPresetData>();
            public int populateItemsOwnerId = 0;
        }
    }
}
