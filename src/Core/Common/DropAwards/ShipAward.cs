/*
 * Drop award that gives the local player a ship built from a preset at a given star system. It is
 * always fulfilled and never reported as new. The icon and localized name are not stored; each
 * call looks up the ShipData by the preset's prefab name.
 */
using JALNERO.Core.Starmap;
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Supervisor;
using JALNERO.Data;
using JALNERO.Database.Localization;
using UnityEngine;

namespace JALNERO.Core.Common.DropAwards
{
    public class ShipAward : IAward
    {
        private bool _isApplied = false;
        private ShipPresetData shipPresetData;
        private StarSystem location;

        public ShipAward(Data.ShipPresetData shipPresetData, StarSystem location)
        {
            this.shipPresetData = shipPresetData;
            this.location = location;
        }

        public bool isFulfilled()
        {
            return true;
        }

        public bool isApplied()
        {
            return _isApplied;
        }

        public void applyAward()
        {
            Faction lpf = Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction;
            // The award does not keep the new ShipStock; it is constructed for the local player's
            // faction at the stored location, using the current match state.
            new ShipStock(shipPresetData, lpf, location, Service<SupervisorService>.GetInstance().match.state);
            Debug.Log("AWARD:" + shipPresetData.shipPrefabName);
            _isApplied = true;
        }

        public Sprite getIcon()
        {
            // Each call repeats the ShipData lookup by prefab name rather than caching the result.
            return GameDataGlobal.find<ShipData>(shipPresetData.shipPrefabName).renderedSprite;
        }

        public string getName()
        {
            return Localize.GetText(GameDataGlobal.find<ShipData>(shipPresetData.shipPrefabName).getTranslationKey("displayName"), GameDataGlobal.find<ShipData>(shipPresetData.shipPrefabName).displayName);
        }

        public string getDescription()
        {
            return "SHIP";
        }

        public bool wasNew()
        {
            return false;
        }
    }
}
