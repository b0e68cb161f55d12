/*
 * Resolves a battle at a star system without the tactical layer. The ships present are grouped by
 * faction, and each faction then fires into every hostile faction's weakest ships for a fixed
 * number of rounds. The faction with the most non-station hull left is declared the winner. Ships
 * brought to zero hull are destroyed and recorded in the battle report from BattleReportService,
 * which is initialised before the fighting and finalised at the end. doIt drives the whole
 * sequence, and the other methods work on its faction-to-ships dictionary.
 */
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Starmap;
using JALNERO.Core.Tactical;
using JALNERO.Core.DFScript;
using JALNERO.Data;
using JALNERO.UI.CampaignManager;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace JALNERO.Core.Campaign
{
	public class AutoBattle
	{
		StarSystem location;
		
		public AutoBattle(StarSystem location)
		{
			this.location = location;
		}

		public BattleReport doIt()
		{
			
			// Groups the stock of every ship at the location by its faction.
			Dictionary<Faction, List<ShipStock>> shipsByFaction = ShipStock.organiseByFaction(ShipStock.getStock(location.anyShips),true);
			Dictionary<Faction, List<ShipStock>> byFactionWeakestFirst = new Dictionary<Faction, List<ShipStock>>();
			
			foreach (var item in shipsByFaction)
			{
				// Each faction's list is sorted by hull, weakest first.
				byFactionWeakestFirst.Add(item.Key, item.Value.OrderBy(o => o.getHull()).ToList());
			}
			// The report must be initialised for this location's mission before it is fetched; the
			// same report instance collects destroyed and surviving ships until it is finalised
			// below.
			Service<BattleReportService>.GetInstance().init(location.getPlayableMission(), location);
			BattleReport battleReport = Service<BattleReportService>.GetInstance().getBattleReport();
			battleReport.autoBattle = true;
			
			foreach (var item in byFactionWeakestFirst)
			{
				Debug.Log(item.Key.name);
				for (int i = 0; i < item.Value.Count; i++)
				{
					Debug.Log(item.Value[i].getGameData<ShipData>().displayName + " a:" + item.Value[i].getDps() + " d:" + item.Value[i].getHull());

				}
			}

			// Rounds never stop early; once a side has no ship with hull above zero, fireOnShips
			// finds no target there and later rounds change nothing for it.
			int maxLoops = 10000;
			for (int loop = 0; loop < maxLoops; loop++)
			{
				// Each faction fires once per round at every faction it counts as an enemy, in
				// dictionary order, so earlier factions lower hulls before later ones shoot.
				foreach (var item in byFactionWeakestFirst) //turn for each faction
				{
					List<ShipStock> firing = item.Value;
					foreach (var enemy in byFactionWeakestFirst)
					{
						if (item.Key.hasEnemy(enemy.Key.factionId))
						{
							List<ShipStock> receiving = enemy.Value;
							fireOnShips(battleReport, firing, receiving);
						}
					}
				}

				//clean up destroyed ships
				foreach (var item in byFactionWeakestFirst)
				{
					for (int i = 0; i < item.Value.Count; i++)
					{
						// The isDestroyed guard keeps a ship that stays at zero hull from being
						// destroyed and reported again in later rounds.
						if (!item.Value[i].isDestroyed() && item.Value[i].getHull() <= 0)
						{
							item.Value[i].destroy();
							battleReport.addDestroyedShip(item.Value[i]);
						}
					}
				}
			}
			// Sorting by remaining hull, highest first, puts the winner in the first entry.
			Dictionary<Faction, float> hullStrengths = (from entry in getHullStrengths(byFactionWeakestFirst) orderby entry.Value descending select entry).ToDictionary(item => item.Key, item => item.Value);
			UnityEngine.Debug.Log("Final hull strength of winner: " + hullStrengths.First().Key.name + " " + hullStrengths.First().Value);
			Faction winner = hullStrengths.First().Key;
			cleanUpShips(battleReport, winner, byFactionWeakestFirst);
			
			Debug.Log(winner.name);
			Debug.Log(location.starMap.state.factionStates.localPlayerFaction.name);
			// A winner allied to the local player also counts as a player victory.
			if (winner == location.starMap.state.factionStates.localPlayerFaction || location.starMap.state.factionStates.localPlayerFaction.hasAlly(winner.factionId))
			{
				battleReport.mission.setMissionState(ConditionCompletionState.Complete);
			}
			else
			{
				battleReport.mission.setMissionState(ConditionCompletionState.Failed);
			}
			Service<BattleReportService>.GetInstance().finaliseBattleReport();
			return battleReport;
		}

		/// <summary>
		/// Each firing ship gets firepower of dps times 10 and spends it down the receivers from
		/// smallest hull up, skipping those already at zero. For example, 50 firepower against
		/// hulls 20 and 40 zeroes the first (30 left) and leaves the second at 10; unused firepower
		/// is not passed on to the next firing ship.
		/// </summary>
		public void fireOnShips(BattleReport br, List<ShipStock> firingShips, List<ShipStock> receivingShips)
		{
			for (int i = 0; i < firingShips.Count; i++)
			{
				bool done = false;
				if (br.isDestroyed(firingShips[i])) //destroyed, skip it
				{
					done = true;
				}

				if (!done)
				{
					float firepower = firingShips[i].getDps() * 10;
					// Re-sorted for every firing ship because earlier shots have changed the
					// hulls.
					List<ShipStock> receivingShipsOrdered = receivingShips.OrderBy(x => x.getHull()).ToList();
					for (int e = 0; e < receivingShipsOrdered.Count; e++)
					{
						if (!done && receivingShipsOrdered[e].getHull() > 0)
						{
							// Firepower exactly equal to the hull takes the else branch, which
							// also leaves the hull and the firepower at 0.
							if (firepower > receivingShipsOrdered[e].getHull()) //destroy ship and move to next
							{
								firepower -= receivingShipsOrdered[e].getHull();
								receivingShipsOrdered[e].setHull(0);
							}
							else //reducing hull but not destroyed
							{
								receivingShipsOrdered[e].setHull(receivingShipsOrdered[e].getHull() - firepower);
								firepower = 0;
							}
							if (firepower <= 0)
							{
								done = true;
							}
						}
					}
					done = true;
				}
			}
		}

		/// <summary>
		/// Sums the hull of each faction's non-station ships; ships at zero hull add nothing, and a
		/// faction with only stations scores 0.
		/// </summary>
		public Dictionary<Faction, float> getHullStrengths(Dictionary<Faction, List<ShipStock>> ships)
		{
			Dictionary<Faction, float> hullStrengths = new Dictionary<Faction, float>();
			foreach (var item in ships)
			{
				List<ShipStock> factionShips = ShipStock.orderByStrongestHullFirst(item.Value);
				hullStrengths.Add(item.Key, 0);
				for (int i = 0; i < factionShips.Count; i++)
				{
					if (!factionShips[i].getGameData<ShipData>().isStation)
					{
						hullStrengths[item.Key] += factionShips[i].getHull();
					}
				}
			}
			return hullStrengths;
		}

		/// <summary>
		/// The winner's remaining ships are reported as survivors, while every other faction's
		/// remaining ships are destroyed and reported, including the winner's allies.
		/// </summary>
		public void cleanUpShips(BattleReport br, Faction winners,Dictionary<Faction, List<ShipStock>> shipsByFaction)
		{
			foreach (var shipsInFaction in shipsByFaction)
			{
				if (shipsInFaction.Key == winners)
				{
					for (int i = 0; i < shipsInFaction.Value.Count; i++)
					{
						if (!shipsInFaction.Value[i].isDestroyed())
						{
							br.addSurvivingShip(shipsInFaction.Value[i]);
						}
					}
				}
				else
				{
					for (int i = 0; i < shipsInFaction.Value.Count; i++)
					{
						if (!shipsInFaction.Value[i].isDestroyed())
						{
							shipsInFaction.Value[i].destroy();
							br.addDestroyedShip(shipsInFaction.Value[i]);
						}
					}
				}
			}
		}
	}
}
