/*
 * Supplies a list of ShipData for a ship hull list.
 */
using System.Collections.Generic;
using JALNERO.Data;

namespace JALNERO.UI.CampaignManager.Components.ShipHullList
{
	interface IShipHullListDataSource
	{
		List<ShipData> getData();
	}
}
