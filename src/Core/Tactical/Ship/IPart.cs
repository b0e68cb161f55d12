/*
 * Part initialised from a StockItemAttachable and exposing its GameData.
 */
using JALNERO.Core.GameState.Stock;
using JALNERO.Data;

namespace JALNERO.Core.Tactical.Ship
{
	interface IPart
	{
		void initialisePart(StockItemAttachable stockItemAttachable);

		GameData getData();
	}
}
