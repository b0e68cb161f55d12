/*
 * Keeps an ordered list of pending ship builds for one shipyard. Only the front item advances each
 * update, and items whose count has reached zero are dropped. Adding, reordering and removals fire
 * a build-queue change event for the shipyard. Finished ships go into one fleet chosen at
 * construction, which is saved by reference name and looked up again on import; disposal disbands
 * that fleet if it holds no ships.
 */
using System.Collections.Generic;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Events;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Starmap;
using JALNERO.Data;
using static JALNERO.Data.GameState.StateData.TacticalStateData;
using UnityEngine;

namespace JALNERO.Core.Tactical.ShipBuild
{
	public class BuildQueue : GameState.IGameState<BuildManagerStateData.BuildQueueStateData>
	{
		public List<BuildQueueItem> buildQueueItems;
		public StarFleet buildQueueFleet;
		public ShipStock shipStock;
		public Match gs;
		public Match match;
		private List<BuildQueueItem> itemsToRemove = new List<BuildQueueItem>();

		public BuildQueue(ShipStock shipStock)
		{
			this.match = Service<SupervisorService>.GetInstance().match;
			this.shipStock = shipStock;
			buildQueueItems = new List<BuildQueueItem>();
			gs = Service<SupervisorService>.GetInstance().match;
			
			// When the local player is allied with the shipyard's faction, builds go to a fleet of
			// the local player's faction; otherwise they go to the shipyard's own faction.
			if (match.state.factionStates.localPlayerFaction.hasAlly(shipStock.getFaction().factionId))
			{
				buildQueueFleet = match.state.getTacticalSystem().getFleet(match.state.factionStates.localPlayerFaction, StockItemStatus.Null); 
			}
			else
			{
				buildQueueFleet = match.state.getTacticalSystem().getFleet(shipStock.getFaction(), StockItemStatus.Null);
			}
		}

		/// <summary>
		/// Merges only with the last item. With a queue of A then B, adding B again raises B's
		/// count to 2, while adding A appends a third item instead of merging into the first. A
		/// match needs both the same prefab name and an equal loadout.
		/// </summary>
		public void addItem(LoadoutData loadoutData)
		{
			var foundMatch = false;

			// Add to a preexisting item which makes this ship type
			if (buildQueueItems.Count > 0)
			{
				if (buildQueueItems[buildQueueItems.Count - 1].shipData.prefabName ==
				    loadoutData.shipPresetData.shipPrefabName &&
				    buildQueueItems[buildQueueItems.Count - 1].loadoutData == loadoutData)
				{
					buildQueueItems[buildQueueItems.Count - 1].addCount();
					foundMatch = true;
				}
			}

			// Create a new item which makes this ship type
			if (foundMatch == false)
			{
				var bqItem = new BuildQueueItem(loadoutData, this);
				buildQueueItems.Add(bqItem);
			}

			Service<GameEvents>.GetInstance().FireBuildQueueChange(this.shipStock);
		}

		/// <summary>
		/// Moves the item to the front so update advances it next; the item keeps the cash already
		/// spent on it.
		/// </summary>
		public void bringToTop(BuildQueueItem item)
		{
			buildQueueItems.Remove(item);
			buildQueueItems.Insert(0, item);
			Service<GameEvents>.GetInstance().FireBuildQueueChange(this.shipStock);
		}

		public bool isCurrentItem(BuildQueueItem item)
		{
			if (buildQueueItems.Count > 0)
			{
				if (buildQueueItems[0] == item)
				{
					return true;
				}
			}

			return false;
		}

		public BuildManagerStateData.BuildQueueStateData exportStateData()
		{
			var bqsd = new BuildManagerStateData.BuildQueueStateData();
			bqsd.buildQueueFleet = buildQueueFleet.getRefName();

			for (int i = 0; i < buildQueueItems.Count; i++)
			{
				bqsd.buildQueueItemStateData.Add(buildQueueItems[i].exportStateData());
			}

			return bqsd;
		}

		/// <summary>
		/// Items are appended to whatever the list already holds. Each one is rebuilt from its
		/// saved loadout and then overwritten with the saved progress and count.
		/// </summary>
		public void importStateData(BuildManagerStateData.BuildQueueStateData bqsd)
		{
			this.buildQueueFleet = StarFleet.findByRefName(match.state.getTacticalSystem().getFleets(null, true, true), bqsd.buildQueueFleet);

			for (int i = 0; i < bqsd.buildQueueItemStateData.Count; i++)
			{
				var bqi = new BuildQueueItem(bqsd.buildQueueItemStateData[i].loadoutData, this);
				bqi.importStateData(bqsd.buildQueueItemStateData[i]);
				buildQueueItems.Add(bqi);
			}
		}

		/// <summary>
		/// Only the front item is advanced, but every item with a zero count is removed, including
		/// cancelled ones further back. Removal waits until the scan is done, so the list is not
		/// changed while it is being read.
		/// </summary>
		public void update()
		{
			if (buildQueueItems.Count > 0)
			{
				itemsToRemove.Clear();
				buildQueueItems[0].update();

				for (int i = 0; i < buildQueueItems.Count; i++)
				{
					if (buildQueueItems[i].isFinished())
					{
						itemsToRemove.Add(buildQueueItems[i]);
					}
				}

				for (int i = 0; i < itemsToRemove.Count; i++)
				{
					buildQueueItems.Remove(itemsToRemove[i]);
				}

				if (itemsToRemove.Count > 0)
				{
					Service<GameEvents>.GetInstance().FireBuildQueueChange(this.shipStock);
				}
			}
		}

		internal void Dispose()
		{
			if (buildQueueFleet.ships.Count == 0)
			{
				buildQueueFleet.disband();
			}
		}
	}
}
