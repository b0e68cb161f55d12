/*
 * Holds the fitting screen's selection state: the chosen ship and loadout, the selected ship's
 * ports, and separate selected and hovered ports.
 */
using JALNERO.Core.GameState.Stock;
using JALNERO.Data;

namespace JALNERO.UI.CampaignManager
{
	public interface IFittingShipSelectionController
	{
		void setSelectedShip(ShipStock ship);

		ShipStock getSelectedShip();

		void setSelectedLoadout(LoadoutData loadoutData);

		LoadoutData getSelectedLoadout();

		ReplaceMe[] getSelectedShipPorts();

		void setSelectedPort(ReplaceMe port);

		ReplaceMe getSelectedPort();

		void setHoverPort(ReplaceMe port);

		ReplaceMe getHoverPort();
	}
}
