using System.Collections.Generic;

namespace JALNERO.Core.Tactical.Map
{
	using Extensions;
	using GameState.Stock;
    using UnityEngine;

    /// <summary>
    /// Assigns each NPC ship a spawn point of interest through passes with falling priority: miners
    /// to mining sites, then ships to stations or hostile wormholes, then all remaining ships.
    /// </summary>
    public class NpcPositioner
    {
		/// <summary>
		/// Both lists are modified in place. The home station is removed from ships, and
		/// pointsOfInterest is rotated.
		/// </summary>
		public void positionShips(List<ShipStock> ships, List<PointOfInterest> pointsOfInterest)
        {
			// Nothing is assigned if either list is empty, so no ship gets a spawn point of
			// interest.
			if(ships.Count > 0 && pointsOfInterest.Count > 0)
            {
				// Assumes every ship in the list shares the first ship's faction and location.
				Data.Faction faction = ships[0].getFaction();

				// Find home station

				ShipStock homeStation = ships[0].getLocation().getStation(faction);

				if(homeStation != null)
                {
					ships.Remove(homeStation);
				}

				// --------------------------------------------------------

				// First pass: miners
				// Get groupings

				Dictionary<PointOfInterest, List<ShipStock>> assignments = new Dictionary<PointOfInterest, List<ShipStock>>();

				for (int j = 0; j < pointsOfInterest.Count; j++)
				{
					assignments.Add(pointsOfInterest[j], new List<ShipStock>());
				}
				

				var shipCopy = new List<ShipStock>(ships);
				var assignedShips = new List<ShipStock>();

				for (int i = 0; i < shipCopy.Count; i++)
                {
					var s = shipCopy[i];
					for (int j = 0; j < pointsOfInterest.Count; j++)
					{
						// 1. If we have a mining point of interest and ship is miner, assign
						if (pointsOfInterest[j].interestType == PointOfInterest.InterestType.Mining && 
							!assignedShips.Contains(s) &&
							s.getGameData<Data.ShipData>().canMine)
						{
							// Each ship is assigned at most once, to the first matching point in
							// the current rotation.
							assignments[pointsOfInterest[j]].Add(s);
							assignedShips.Add(s);
						}
					}
					// Move to top of points of interest so they are attended to before others
					pointsOfInterest.MoveToTop(pointsOfInterest.Count - 1);
				}

				shipCopy.CullList(assignedShips);
				assignedShips.Clear();

				for (int i = 0; i < shipCopy.Count; i++)
                {
					var s = shipCopy[i];
					for (int j = 0; j < pointsOfInterest.Count; j++)
					{
						// 2. If we have a departure point, assign
						if ((pointsOfInterest[j].interestType == PointOfInterest.InterestType.FriendlyStation || pointsOfInterest[j].interestType == PointOfInterest.InterestType.HostileWormhole)
							&& !assignedShips.Contains(s))
						{
							assignments[pointsOfInterest[j]].Add(s);
							assignedShips.Add(s);
						}
					}
					// Move to top of points of interest so they are attended to before others
					pointsOfInterest.MoveToTop(pointsOfInterest.Count - 1);
					// Throws if the point's item is null, so every point needs a ship stock.
					Debug.Log(pointsOfInterest[0].item.getGameData<Data.ShipData>().displayName + " " + pointsOfInterest[0].item.position.ToString());
				}

				Debug.Log(assignedShips.Count);

				shipCopy.CullList(assignedShips);
				assignedShips.Clear();

				for (int i = 0; i < shipCopy.Count; i++)
				{
					var s = shipCopy[i];
					for (int j = 0; j < pointsOfInterest.Count; j++)
					{
						// 3. Assign each to the first available point of interest
						if (!assignedShips.Contains(s))
						{
							assignments[pointsOfInterest[j]].Add(s);
							assignedShips.Add(s);
						}
					}
					// Move to top of points of interest so they are attended to before others
					pointsOfInterest.MoveToTop(pointsOfInterest.Count - 1);
				}

				shipCopy.CullList(assignedShips);
				assignedShips.Clear();

				for (int j = 0; j < pointsOfInterest.Count; j++)
				{
					PointOfInterest p = pointsOfInterest[j];
					var assignedShipList = assignments[p];
					// 4. Apply matching spawn points to ships with assigned destinations
					for (int i = 0; i < assignedShipList.Count; i++)
					{
						// Each ship keeps only the point from its first assignment, because
						// assignedShips prevents a second match within a pass and assigned ships
						// are culled between passes.
						assignedShipList[i].spawnPointOfInterest = p;
					}
				}
			}
        }
	}
}
