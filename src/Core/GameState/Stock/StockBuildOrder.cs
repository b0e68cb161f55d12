/*
 * A build order kept as game data: ship prefab name, loadout name, preset data and the turn its
 * current unit started. The names listed in JSONOutputSkip are left out of JSON output. State is
 * set by the constructor or by hydrate and is read by resetTurnStart.
 */
using JALNERO.Core.Attributes;
using JALNERO.Data;

namespace JALNERO.Core.GameState.Stock
{
    [JSONOutputSkip("prefabName", "displayName", "tradeCost")]
    public class StockBuildOrder : GameData
    {
        public ShipPresetData shipPresetData;
        public string buildItemPrefabName = "";
        public string loadoutRefName = "";
        public int currentBuildStartedTurn;
        private State state;

        public StockBuildOrder(string itemPrefabName, string loadoutRefName, ShipPresetData presetDataCopy, State state)
        {
            buildItemPrefabName = itemPrefabName;
            this.loadoutRefName = loadoutRefName;
            this.state = state;
            this.shipPresetData = presetDataCopy;
            // An empty prefab name means no order, so the start turn is not read from state.
            if (itemPrefabName != "")
            {
                resetTurnStart();
            }
        }

        public void hydrate(State state)
        {
            this.state = state;
        }

        public void resetTurnStart()
        {
            currentBuildStartedTurn = state.turn;
        }

        public ShipData getBuildShipData()
        {
            return GameDataGlobal.find<ShipData>(buildItemPrefabName);
        }

        public ShipPresetData getShipPresetData()
        {
            return shipPresetData;
        }
    }
}
