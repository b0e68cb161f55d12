/*
 * Owns one shipyard's build queue and passes each update on to it, keeping the shipyard's
 * buildable ship list beside that queue. The queue is built from the same shipyard in the
 * constructor, and saving or loading goes through the queue's own export and import.
 */
using System.Collections.Generic;
using System.Linq;
using JALNERO.Data;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Supervisor;

namespace JALNERO.Core.Tactical.ShipBuild
{
	public class BuildManager : GameState.IGameState<JALNERO.Data.GameState.StateData.TacticalStateData.BuildManagerStateData>
	{
		public List<BuildData> shipYardData;
		public BuildQueue buildQueue;
		public ShipStock shipyard;

		public BuildManager(ShipStock shipyard)
		{
			this.shipyard = shipyard;
			shipYardData = shipyard.shipyard.getBuildData();
			buildQueue = new BuildQueue(shipyard);
		}

		public void update()
		{
			buildQueue.update();
		}

		/// <summary>
		/// Collects each distinct weight class in the order it first appears; an empty list gives
		/// an empty result.
		/// </summary>
		public List<WeightClass> getWeightClasses(List<BuildData> bdList)
		{
			var wcs = new List<WeightClass>();

			for (int i = 0; i < bdList.Count; i++)
			{
				if (wcs.Contains(bdList[i].weightClass) == false)
				{
					wcs.Add(bdList[i].weightClass);
				}
			}

			return wcs;
		}

		public JALNERO.Data.GameState.StateData.TacticalStateData.BuildManagerStateData exportStateData()
		{
			return new JALNERO.Data.GameState.StateData.TacticalStateData.BuildManagerStateData()
			{
				buildQueue = buildQueue.exportStateData(),
				shipyard = this.shipyard.refName,
			};
		}

		/// <summary>
		/// Only the queue is reloaded here; the shipyard itself comes from the constructor.
		/// </summary>
		public void importStateData(JALNERO.Data.GameState.StateData.TacticalStateData.BuildManagerStateData bmsd)
		{
			buildQueue.importStateData(bmsd.buildQueue);
		}

		public void Dispose()
		{
			buildQueue.Dispose();
		}
	}
}
