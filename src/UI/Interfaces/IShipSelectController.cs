/*
 * Selects a ship from loadout data, ship data or a ship stock, and reports the selected data, ship
 * and design.
 */
using JALNERO.Core.GameState.Stock;
using JALNERO.Data;

namespace JALNERO.UI.Interfaces
{
	public interface IShipSelectController
	{
		void selectShip(LoadoutData loadoutData);

		void selectShip(ShipData shipData);

		void selectShip(ShipStock shipStock);

		ShipData getSelectedShipData();

		ShipStock getSelectedShip();

		LoadoutData getSelectedDesign();
	}
}
