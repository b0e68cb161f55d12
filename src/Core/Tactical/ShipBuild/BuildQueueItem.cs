/*
 * One queue entry that builds a count of identical ships from one loadout by paying the preset
 * cost gradually from the local player's funds. The pay rate comes from the ship's build time and
 * the shipyard multiplier. Once the spent cash reaches the cost, a ship is made, put into the
 * queue's fleet in hyperspace and offered for deployment. The queue removes the entry when its
 * count hits zero.
 */
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Starmap;
using JALNERO.Core.Supervisor;
using JALNERO.Data;
using static JALNERO.Data.GameState.StateData.TacticalStateData;
using UnityEngine;

namespace JALNERO.Core.Tactical.ShipBuild
{
	public class BuildQueueItem : GameState.IGameState<BuildManagerStateData.BuildQueueStateData.BuildQueueItemStateData>
	{
		public ShipData shipData;
		public LoadoutData loadoutData;
		public float cashSpent;
		public int buildCount;
		public BuildQueue buildQueue;
		public Match match;
		private LoadoutManager loadoutManager;

		public BuildQueueItem(LoadoutData loadoutData, BuildQueue buildQueue)
		{
			this.match = Service<SupervisorService>.GetInstance().match;
			this.loadoutData = loadoutData;
			shipData = JALNERO.Data.GameDataGlobal.find<ShipData>(loadoutData.shipPresetData.shipPrefabName);
			this.buildQueue = buildQueue;
			buildCount = 1;
			loadoutManager = Service<SupervisorService>.GetInstance().match.state.loadoutManager;
		}

		public void addCount()
		{
			this.buildCount++;
		}

		/// <summary>
		/// The refund happens only when the count reaches zero. Cancelling one of two ships keeps
		/// the spent cash for the remaining one, while cancelling the last returns the floor of the
		/// spent cash to the local player.
		/// </summary>
		public void cancel()
		{
			this.buildCount--;
			if (this.buildCount == 0)
			{
				this.buildQueue.gs.state.factionStates.addToFunds(this.buildQueue.gs.state.factionStates.localPlayerFaction.factionId,
					Mathf.FloorToInt(this.cashSpent), false);
				this.cashSpent = 0;
			}	
		}

		public void bringToTop()
		{
			this.buildQueue.bringToTop(this);
		}

		public bool isCurrentItem()
		{
			return this.buildQueue.isCurrentItem(this);
		}


		public void update()
		{
		
			if (buildCount > 0)
			{
				int cost = loadoutManager.getPresetCost(loadoutData.shipPresetData);
				// The cost is spread over the build time divided by the shipyard multiplier, then
				// scaled by frame time. A cost of 1000, build time 50 and multiplier 2 gives 1000
				// / 25 = 40 per second.
				float cashSpend = (cost / (shipData.buildTime / buildQueue.shipStock.shipyard.getBuildMultipleTimeHere())) * Time.deltaTime;
				
				// Clamping to the remaining cost makes cashSpent land exactly on the cost instead
				// of passing it.
				float proposedSpend = cost - cashSpent;
				if(cashSpend > proposedSpend)
				{
					cashSpend = proposedSpend;
				}
				
				
				// Funds must strictly exceed this frame's spend, or no progress is made this
				// frame. The charge adds back the floor of the old total and subtracts the floor
				// of the new one, so only whole units leave the funds. Going from 10.7 to 11.3
				// refunds 10 and charges 11, a net charge of 1.
				if(this.buildQueue.gs.state.factionStates.getFunds(this.buildQueue.gs.state.factionStates.localPlayerFaction.factionId) > cashSpend)
				{
					this.buildQueue.gs.state.factionStates.addToFunds(this.buildQueue.gs.state.factionStates.localPlayerFaction.factionId,
						Mathf.FloorToInt(this.cashSpent), false);
					this.cashSpent += cashSpend;
					this.buildQueue.gs.state.factionStates.addToFunds(this.buildQueue.gs.state.factionStates.localPlayerFaction.factionId,
						0 - Mathf.FloorToInt(this.cashSpent), false);
				}

				// Subtracting the cost carries any remainder over to the next ship in the count.
				if (this.cashSpent >= cost)
				{
					this.cashSpent -= cost;
					this.buildCount--;
					ShipStock ss;

					if (match.state.factionStates.localPlayerFaction.hasAlly(buildQueue.shipStock.getFaction().factionId))
					{
						ss = new ShipStock(loadoutData, match.state.factionStates.localPlayerFaction, match.state.getTacticalSystem(), this.match.state);
					}
					else
					{
						ss = new ShipStock(loadoutData, this.buildQueue.shipStock.getFaction(), match.state.getTacticalSystem(), this.match.state);
					}

					ss.setStatus(StockItemStatus.Hyperspace);
					ss.arrivedFrom = this.buildQueue.shipStock.getLocation();
					this.buildQueue.buildQueueFleet.add(ss);
					Debug.Log("BUILT TO FLEET: " + this.buildQueue.buildQueueFleet.location.name + " " + this.buildQueue.buildQueueFleet.getFaction().name);
					Service<SupervisorService>.GetInstance().events.FireDeployQueueAddRequest(ss);
				}
			}
		}

		/// <summary>
		/// Fraction of the current ship paid for; for example, 250 spent of 1000 gives 0.25.
		/// </summary>
		public float getCompletionAmount()
		{
			return (cashSpent / loadoutManager.getPresetCost(loadoutData.shipPresetData));
		}

		public bool isFinished()
		{
			return buildCount == 0;
		}

		public BuildManagerStateData.BuildQueueStateData.BuildQueueItemStateData exportStateData()
		{
			return new BuildManagerStateData.BuildQueueStateData.BuildQueueItemStateData()
			{
				shipData = shipData.getPrefabName(),
				loadoutData = loadoutData,
				cashSpent = cashSpent,
				buildCount = this.buildCount,
			};
		}

		/// <summary>
		/// shipData is looked up from the saved prefab name and replaces the one the constructor
		/// found from the loadout.
		/// </summary>
		public void importStateData(BuildManagerStateData.BuildQueueStateData.BuildQueueItemStateData bqisd)
		{
			this.shipData = JALNERO.Data.GameDataGlobal.find<ShipData>(bqisd.shipData);
			this.loadoutData = bqisd.loadoutData;
			this.cashSpent = bqisd.cashSpent;
			this.buildCount = bqisd.buildCount;
		}
	}
}
