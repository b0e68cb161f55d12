/*
 * Plain record of a fleet: its name, owning faction id, current and previous location, station and
 * AI flags, retreat state and path data, with no behaviour of its own.
 */
using JALNERO.Core;
using JALNERO.Core.Attributes;

namespace JALNERO.Data
{
    [JSONOutputSkip("prefabName", "displayName", "tradeCost")]
    public class StarFleetData : GameData
    {
        public string name = "New fleet";
        public bool showInList = true;
        public int factionId;
        public string refName = "";
        public string location = "";
        public string previousLocation = "";
        public bool isStationFleet;
        public bool ai_aggressive;
        public bool ai_stationGuard;
        public bool retreating;
        public PathData pathData = new PathData();
    }
}
