/*
 * Applies purchases and build orders to the shared game State given to the constructor. Each
 * operation charges the faction by passing a negated cost to addToFunds, then creates or orders
 * stock. A ship purchase places a ship straight into a fleet. A build order goes to a shipyard
 * and, with instant build on, delivers every ship at once and raises the new-ship notification and
 * event for the local player. An attachable purchase creates turret or module stock and fits it to
 * a ship port.
 */
using JALNERO.Core;
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.GameState.Stock.Interfaces;
using JALNERO.Core.Starmap;
using JALNERO.Core.Supervisor;

namespace JALNERO.Database.Stock.Manager
{
	public class Transactions
	{
		private State state;

		public Transactions(State state)
		{
			this.state = state;
		}

		public void doShipPurchase(JALNERO.Data.ShipData item,
								   JALNERO.Data.Faction f,
								   StarSystem location, StarFleet targetFleet = null)
		{
			// The ship is created Active, and its tradeCost is deducted in the same call.
			ShipStock shipStock = new ShipStock(item.prefabName, f, location, state);
			shipStock.setStatus(StockItemStatus.Active);
			state.factionStates.addToFunds(f.factionId, 0 - item.tradeCost);

			// With no fleet given, the ship joins the faction's active fleet at the purchase
			// location.
			if (targetFleet == null)
			{
				location.getFleet(f, StockItemStatus.Active).add(shipStock);
			}
			else
			{
				targetFleet.add(shipStock);
			}
		}

		public void doShipBuild(JALNERO.Data.ShipData itemToBuild,
								JALNERO.Data.LoadoutData loadout,
								JALNERO.Core.GameState.Stock.Interfaces.IShipyard shipyard,
								 int count,
								 bool includeLoadoutCost)
		{
			int orderCost;
			// For example, a preset cost of 500 and a count of 3 charge 1500; otherwise the hull's
			// tradeCost times the count is charged. The charge is made up front, before the order
			// is set.
			if (includeLoadoutCost)
			{
				orderCost = state.loadoutManager.getPresetCost(loadout.shipPresetData) * count;
			}
			else
			{
				orderCost = itemToBuild.tradeCost * count;
			}

			state.factionStates.addToFunds(shipyard.getFaction().factionId,
										   0 - orderCost);
			
			// The order must be set before the instant-build loop, because completeBuildProgress
			// and updateBuildOrder both work on it.
			shipyard.setBuildOrder(itemToBuild.prefabName, loadout, count);
			// With instant build (a skirmish) the ordered ships are delivered at once, the local
			// player's raising what a delivery raises.
			if (state.gameOptions.instantBuild)
			{
				for (int i = 0; i < count; i++)
				{
					// Each pass completes one ship. updateBuildOrder may return null, which is
					// skipped.
					shipyard.completeBuildProgress();
					ShipStock builtShip = shipyard.updateBuildOrder();
					if (builtShip != null && builtShip.getFaction() == state.factionStates.localPlayerFaction)
					{
						new JALNERO.Core.Campaign.Notifications.Notification(builtShip.getFaction(), builtShip.getLocation(), JALNERO.Core.Campaign.Notifications.NotificationController.NotificationType.ShipBuilt, state, null, builtShip);
						Service<SupervisorService>.GetInstance().events.FireStarmapNewShip(builtShip);
					}
				}
			}
			UnityEngine.Debug.Log("Firing shipyard build start");
			// Fired in both modes, and with instant build only after every ship has been
			// delivered.
			Service<SupervisorService>.GetInstance().events.FireShipyardBuildStart(shipyard);
		}

		public StockItemAttachable doAttachablePurchase(JALNERO.Data.IGameDataAttachable itemData,
														ShipStock target, 
														int portNumber,
														bool charge = true,
														float costMultiplier = 1f)
		{
			StockItemAttachable itemStock;
			// A null item charges nothing and still reaches the attach step with null stock.
			if (itemData == null)
			{
				if (charge)
				{
					int costOfItem = 0;
					state.factionStates.addToFunds(target.getFaction().factionId,
												   0 - costOfItem);
				}
				itemStock = null;
			}
			else if (itemData.GetType() == typeof(JALNERO.Data.TurretData))
			{
				if (charge)
				{
					// The cost is scaled and rounded to an int; for example, a tradeCost of 150 at
					// a multiplier of 0.5 charges 75.
					int costOfItem = UnityEngine.Mathf.RoundToInt(((JALNERO.Data.TurretData) itemData).tradeCost * costMultiplier);
					state.factionStates.addToFunds(target.getFaction().factionId,
												   0 - costOfItem);
				}
				itemStock = new TurretStock(((JALNERO.Data.TurretData) itemData).prefabName,
											  target.getFaction(), state);
				itemStock.setStatus(StockItemStatus.Storage);
			}
			else
			{
				if (charge)
				{
					int costOfItem = UnityEngine.Mathf.RoundToInt(((JALNERO.Data.ModuleData) itemData).tradeCost * costMultiplier);
					state.factionStates.addToFunds(target.getFaction().factionId,
												   0 - costOfItem);
				}
				itemStock = new ModuleStock(((JALNERO.Data.ModuleData) itemData).prefabName,
											  target.getFaction(), state);
				itemStock.setStatus(StockItemStatus.Storage);
			}

			// A paid fit goes through attachItemWithRefund with the same multiplier. A free fit
			// clears the port and then attaches directly.
			if (charge)
			{
				target.attachItemWithRefund(itemStock, portNumber, costMultiplier);
			}
			else
			{
				target.clearPort(portNumber);
				target.attachItem(itemStock, portNumber);
			}

			return itemStock;
		}
	}
}
