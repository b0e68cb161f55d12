/*
 * Holds a ship's stock together with one module's data. The class does nothing beyond storing
 * both.
 */
using JALNERO.Core.GameState.Stock;
using JALNERO.Data;

namespace JALNERO.Core.Tactical.Ship
{
    [System.Serializable]
	public class ModuleController
	{
		private ShipStock shipStock;

		public ModuleData moduleData;

		public ModuleController(ShipStock shipStock, ModuleData moduleData)
		{
			this.shipStock = shipStock;
			this.moduleData = moduleData;
		}
	}
}
