/*
 * Holds the ship selection shared by the shipyard screens as a hull and a loadout. Each selectShip
 * overload resolves both values from its input, then fires ShipyardShipSelectionChange so
 * listeners such as ShipyardController can read them back through the getters.
 */
using JALNERO.Core.Events.Args;
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.GameState.Stock.Interfaces;
using JALNERO.Core.Supervisor;
using JALNERO.Data;
using JALNERO.UI.Interfaces;
using UnityEngine;

namespace JALNERO.UI.CampaignManager.Shipyard
{
    public class ShipyardUIService : Service<ShipyardUIService>, IShipSelectController
    {
        /// <summary>
        /// Selecting by hull data or by an existing ship uses that hull's default loadout;
        /// selecting by loadout looks the hull up by the loadout's prefab name instead.
        /// </summary>
        public void selectShip(ShipData shipData)
        {
            selectedLoadoutData = SupervisorService.GetInstance().match.state.loadoutManager.getDefaultLoadout(shipData.getPrefabName());
            selectedShipData = shipData;
            SupervisorService.GetInstance().events.FireShipyardShipSelectionChange();
        }

        public void selectShip(ShipStock shipStock)
        {
            selectedLoadoutData = SupervisorService.GetInstance().match.state.loadoutManager.getDefaultLoadout(shipStock.getGameData<ShipData>().getPrefabName());
            selectedShipData = shipStock.getGameData<ShipData>();
            SupervisorService.GetInstance().events.FireShipyardShipSelectionChange();
        }

        public void selectShip(LoadoutData loadoutData)
        {
            Debug.Log("Selecting ship...");
            selectedLoadoutData = loadoutData;
            selectedShipData = GameDataGlobal.find<ShipData>(loadoutData.shipPresetData.shipPrefabName);
            SupervisorService.GetInstance().events.FireShipyardShipSelectionChange();
        }

        private LoadoutData selectedLoadoutData;
        private ShipData selectedShipData;

        public LoadoutData getSelectedDesign()
        {
            return selectedLoadoutData;
        }

        public ShipData getSelectedShipData()
        {
            return selectedShipData;
        }

        public ShipStock getSelectedShip()
        {
            return null;
        }
    }
}
