/*
 * Takes a new build's ShipData and reports the carrier and slot id.
 */
using JALNERO.Core.GameState.Stock;
using JALNERO.Data;

namespace JALNERO.UI.Common.FighterBuildList
{
	public interface IHangerItemBuildController
	{
		void setNewBuild(ShipData shipData);

		ShipStock getCarrier();
		
		int getSlotId();

	}
}
