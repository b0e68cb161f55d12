/*
 * Fills a tooltip's loadout name and its module, weapon and icon lists from either a ShipStock or
 * a LoadoutData passed in as an object.
 */
using JALNERO.Core.Supervisor;
using JALNERO.Data;
using JALNERO.UI.Tactical.ShipList.Ship;
using JALNERO.Core.GameState.Stock;

using UnityEngine;

using TMPro;

namespace JALNERO.Core.Common.UI {
    interface IAcceptsData {
        /// <summary>
        /// The default body does nothing, so an implementer without its own init ignores the data.
        /// </summary>
        public void init(object initData) {
        }
    }

    public class ShipInfoTooltip : MonoBehaviour, IAcceptsData {
        public TextMeshProUGUI loadoutName;

        public ModuleList moduleList;
        public WeaponList weaponList;

        public IconList iconList;
        
        ShipStock shipStock;
        LoadoutData loadoutData;

        /// <summary>
        /// Dispatches on the runtime type, and any other object, including null, leaves the tooltip
        /// unchanged. For a ShipStock the hull comes from its game data; for a LoadoutData it comes
        /// from getShipData.
        /// </summary>
        public void init(object data) {
            var state = Service<SupervisorService>.GetInstance().match.state;

            if (data is ShipStock) {
                shipStock = (ShipStock)data;
                loadoutName.text = state.loadoutManager.getName(shipStock.loadoutData, shipStock.getGameData<ShipData>());

                moduleList.init(shipStock);
                weaponList.init(shipStock);
                iconList.init(shipStock);
            } else if (data is LoadoutData) {
                loadoutData = (LoadoutData)data;

                loadoutName.text = state.loadoutManager.getName(loadoutData, loadoutData.getShipData());
                moduleList.init(loadoutData);
                weaponList.init(loadoutData);
                iconList.init(loadoutData);
            }
        }
    }
}
