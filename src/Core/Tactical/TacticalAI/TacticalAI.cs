/*
 * Decides battle orders for one faction's ships at the battle location. Supervisor events record
 * ships that arrive, leave, are destroyed or are captured. On each AI tick, those records become
 * squads by grouping nearby ships, and each of this faction's squads is sent either to mine or to
 * attack the closest enemy squad it can target and reach. Squads persist between ticks, are tidied
 * after ships go, and old enemy squads are broken up and regrouped. The event subscriptions made
 * in the constructor last until destroy is called.
 */
using System.Collections.Generic;
using System.Linq;
using JALNERO.Core.Events.Args;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Starmap;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Core.Tactical.Ship.AI;
using JALNERO.Data;
using UnityEngine;

namespace JALNERO.Core.Tactical.TacticalAI
{
	public class TacticalAI
	{
		public JALNERO.Data.Faction faction;
		private BattleReportService victoryService;
		private GameState.GameOptions gameOptions;
		public List<Squad> allEnemySquads;
		public List<Squad> allMySquads;
		public List<Squad> newEnemySquads;
		public List<Squad> newMySquads;
		/// <summary>
		/// Scratch lists reused between calls. The lists returned by getMyShips,
		/// getVisibleEnemyShips and shipsByGroup are these same objects, so each call overwrites
		/// what an earlier call returned.
		/// </summary>
		private List<OperationsControl> tempVisibleShips = new List<OperationsControl>();
		private List<OperationsControl> tempMyShips = new List<OperationsControl>();
		private bool firstUpdateComplete;
		private List<OperationsControl> arrivedMyShips;
		private List<OperationsControl> arrivedEnemyShips;
		private bool shipsHaveGone;
		private Ticker aiTicker;
		private Summoner summoner;
		private List<OperationsControl> myShips;
		private float updateDistance;
		private float updateClosestDistance;
		private Squad closestEnemySquad;
		private int updateMyShipValue;
		private int updateEnemyShipValue;
		private float updateValueDifference;
		private List<JALNERO.Data.Faction> visibleFactions;
		private Dictionary<JALNERO.Data.Faction, List<ShipStock>> tempVisibleShipsByFaction;
		private List<ShipStock> tempVisibleShipsOfFaction;
		private IList<ShipStock> shipsAtLocation;
		private OperationsControl startShip;
		private List<OperationsControl> newShips = new List<OperationsControl>();
		private List<OperationsControl> newGroup = new List<OperationsControl>();
		private List<List<OperationsControl>> shipGroups = new List<List<OperationsControl>>();

		public TacticalAI(JALNERO.Data.Faction f, JALNERO.Core.GameState.State state)
		{
			this.faction = f;
			victoryService = Service<BattleReportService>.GetInstance();

			// Only AI-controlled factions get a summoner.
			if (f.isAi)
			{
				summoner = new Summoner(f, victoryService.location, state);
			}

			allMySquads = new List<Squad>();
			allEnemySquads = new List<Squad>();
			newMySquads = new List<Squad>();
			newEnemySquads = new List<Squad>();
			arrivedMyShips = new List<OperationsControl>();
			arrivedEnemyShips = new List<OperationsControl>();
			aiTicker = new Ticker(5f);
			Service<SupervisorService>.GetInstance().events.NewShip += shipAddEventHandler;
			Service<SupervisorService>.GetInstance().events.ShipDestroyed += shipLeaveEventHandler;
			Service<SupervisorService>.GetInstance().events.ShipLeave += shipLeaveEventHandler;
			Service<SupervisorService>.GetInstance().events.ShipCaptured += shipChangeEventHandler;
		}

		/// <summary>
		/// Unsubscribes from the supervisor events when the battle's map is destroyed; while the
		/// subscriptions stand, the supervisor's events keep this instance reachable.
		/// </summary>
		public void destroy()
		{
			Service<SupervisorService>.GetInstance().events.NewShip -= shipAddEventHandler;
			Service<SupervisorService>.GetInstance().events.ShipDestroyed -= shipLeaveEventHandler;
			Service<SupervisorService>.GetInstance().events.ShipLeave -= shipLeaveEventHandler;
			Service<SupervisorService>.GetInstance().events.ShipCaptured -= shipChangeEventHandler;
		}

		/// <summary>
		/// A captured ship counts both as an arrival, sorted by its current faction, and as a
		/// departure, so existing squads get tidied on the next tick.
		/// </summary>
		private void shipChangeEventHandler(object sender, GameEventArgs e)
		{
			shipAddEventHandler(sender, e);
			shipLeaveEventHandler(sender, e);
		}

		private void shipLeaveEventHandler(object sender, GameEventArgs e)
		{
			shipsHaveGone = true;
		}

		/// <summary>
		/// Ships that are neither mine nor hostile are ignored. My ships pass through isMyShip, so
		/// fighters, stations and unselectable ships are not queued.
		/// </summary>
		private void shipAddEventHandler(object sender, GameEventArgs e)
		{
			// If this is my ship, then my squad composition has changed - add this ship to my list queue
			if (isMyShip(e.ops.databaseShip.shipStock))
			{
				arrivedMyShips.Add(e.ops);
			}
			else if (isEnemyShip(e.ops.databaseShip.shipStock))
			{
				arrivedEnemyShips.Add(e.ops);
			}
		}

		public void update()
		{
			summoner.update();

			// Everything below runs only on ticks of aiTicker, not on every update.
			if (aiTicker.tick())
			{
				// Squads are tidied only if some ship has left since the last tick.
				if (shipsHaveGone)
				{
					for (int i = 0; i < allMySquads.Count; i++)
					{
						allMySquads[i].tidy();
					}

					for (int j = 0; j < allEnemySquads.Count; j++)
					{
						allEnemySquads[j].tidy();
					}

					shipsHaveGone = false;
				}

				// Old squads - may want to replace enemy squads once they reach a certain age
				var oldSquadId = -1;
				// Picks the first enemy squad whose age exceeds 30. That squad is dropped and the
				// arrival list is replaced by its members, so at most one old squad per tick is
				// regrouped from current positions.
				for (int i = 0; i < allEnemySquads.Count; i++)
				{
					if (oldSquadId == -1 && allEnemySquads[i].getAge() > 30)
					{
						oldSquadId = i;
					}
				}

				if (oldSquadId > -1)
				{
					arrivedEnemyShips = allEnemySquads[oldSquadId].members;
					allEnemySquads.RemoveAt(oldSquadId);
				}

				newMySquads.Clear();
				newEnemySquads.Clear();

				// The first tick groups every ship present; later ticks group only ships that
				// arrived since, so ships already in squads are not grouped again.
				if (!firstUpdateComplete)
				{
					newMySquads = AITools.createSquads(shipsByGroup(getMyShips(), true));
					newEnemySquads = AITools.createSquads(shipsByGroup(getVisibleEnemyShips()));
					arrivedMyShips.Clear();
					arrivedEnemyShips.Clear();
					firstUpdateComplete = true;
				}
				else
				{
					// Squads where I have new ships that have flown to the ai's location
					if (arrivedMyShips.Count > 0)
					{
						newMySquads = AITools.createSquads(shipsByGroup(arrivedMyShips, true));
						arrivedMyShips.Clear();
					}

					// Squads where enemy ships have recently arrived
					if (arrivedEnemyShips.Count > 0)
					{
						newEnemySquads = AITools.createSquads(shipsByGroup(arrivedEnemyShips));
						arrivedEnemyShips.Clear();
					}
				}

				if (newEnemySquads.Count > 0)
				{
					allEnemySquads.AddRange(newEnemySquads);
				}

				// New squads get orders without checking their current targets, while existing
				// squads skip an attack on an enemy squad they already target. New squads join the
				// list only afterwards, so no squad is ordered twice in one tick.
				giveSquadOrders(newMySquads);
				giveSquadOrders(allMySquads, true);
				allMySquads.AddRange(newMySquads);

				updateMyShipValue = getCreditValueOfMyShips();
				updateEnemyShipValue = getCreditValueOfEnemyShips();

				// My value minus the enemy's, with an extra 20% of the enemy value as a margin.
				// 1000 of mine against 500 enemy gives 1000 - 500 - 100 = 400.
				updateValueDifference = updateMyShipValue - updateEnemyShipValue - (updateEnemyShipValue * 0.2f);
			}
		}

		/// <summary>
		/// Members on a mission order are left out of each squad's orders. A squad whose first
		/// remaining member can mine is sent to mine unless all its members already are. Otherwise
		/// it attacks the nearest enemy squad, if that squad has a flight mode this squad can
		/// target and lies within acquisition range; an infinite range always passes.
		/// </summary>
		private void giveSquadOrders(List<Squad> mySquads, bool checkExistingOrders = false)
		{
			List<OperationsControl> mySquadOps = new List<OperationsControl>();

			for (int i = 0; i < mySquads.Count; i++)
			{
				mySquadOps.Clear();

				// Check existing ships doing ai control, override squad membership if so
				for (int j = 0; j < mySquads[i].members.Count; j++)
				{
					if (mySquads[i].members[j].aiControl.activeGC != null && mySquads[i].members[j].aiControl.activeGC.jobQueueItem.isMissionOrder)
					{
						Debug.Log("On mission order");
						// No Override action
					}

					if ((mySquads[i].members[j].aiControl.activeGC != null && !mySquads[i].members[j].aiControl.activeGC.jobQueueItem.isMissionOrder) ||
					    mySquads[i].members[j].aiControl.activeGC == null)
					{
						mySquadOps.Add(mySquads[i].members[j]);
					}
				}

				closestEnemySquad = null;
				updateClosestDistance = 0f;

				if (mySquadOps.Count > 0 && mySquadOps[0].databaseShip.shipData.canMine)
				{
					if (!isSquadAlreadyMining(mySquads[i]))
					{
						Orders.giveMineNearestOrder(mySquads[i].members);
					}
				}
				else
				{
					if (allEnemySquads.Count > 0)
					{
						for (int j = 0; j < allEnemySquads.Count; j++)
						{
							updateDistance = Vector3.Distance(allEnemySquads[j].getPosition(), mySquads[i].getPosition());

							if (closestEnemySquad == null || updateClosestDistance > updateDistance)
							{
								closestEnemySquad = allEnemySquads[j];
								updateClosestDistance = updateDistance;
							}
						}

						if (closestEnemySquad != null)
						{
							if (!checkExistingOrders || !isSquadAlreadyEngaging(mySquads[i], closestEnemySquad))
							{
								if (targetSquadIsSuitable(mySquads[i], closestEnemySquad) == true)
								{
									// Hull-suitable launched fighters join the attack on the enemy
									// ships, while turret-suitable ones get every turret of the
									// enemy squad as part targets.
									if (float.IsInfinity(mySquads[i].getAcquisitionRange()) || updateClosestDistance <= mySquads[i].getAcquisitionRange())
									{
										Orders.giveOrders(mySquadOps, closestEnemySquad.memberGameObjects, Job.Attack);
										Orders.giveOrders(mySquads[i].getSquadLaunchedFighters(AIControl.FighterSuitability.Hull),
											closestEnemySquad.memberGameObjects, Job.Attack);

										List<ITargettablePart> partTargets = new List<ITargettablePart>();

										for (int j = 0; j < closestEnemySquad.members.Count; j++)
										{
											partTargets.AddRange(closestEnemySquad.members[j].assembler.getTurrets());
										}

										Orders.givePartOrders(mySquads[i].getSquadLaunchedFighters(AIControl.FighterSuitability.Turret),
											partTargets, Job.AttackPart);
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Pools every flight mode the squad can target and returns true as soon as one enemy
		/// member has one of them; an empty squad on either side gives false.
		/// </summary>
		private bool targetSquadIsSuitable(Squad squad, Squad closestEnemySquad)
		{
			List<FlightModes> fm = new List<FlightModes>();

			for (int i = 0; i < squad.members.Count; i++)
			{
				fm.AddRange(squad.members[i].databaseShip.shipData.canTarget);
			}

			// Distinct list, so the list only includes unique enums
			fm = fm.Distinct().ToList();

			for (int i = 0; i < closestEnemySquad.members.Count; i++)
			{
				if (fm.Contains(closestEnemySquad.members[i].shipData.flightMode))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// True if any member's active job lists any of the enemy squad's game objects among its
		/// targets.
		/// </summary>
		private bool isSquadAlreadyEngaging(Squad mySquad, Squad enemySquad)
		{
			for (int i = 0; i < mySquad.members.Count; i++)
			{
				for (int j = 0; j < enemySquad.memberGameObjects.Count; j++)
				{
					if (mySquad.members[i].aiControl.activeGC != null &&
					    mySquad.members[i].aiControl.activeGC.jobQueueItem.targets.Contains(enemySquad.memberGameObjects[j]))
					{
						return true;
					}
				}
			}

			return false;
		}
		
		/// <summary>
		/// True only when every member's active job is mining, dropping off resources or moving to
		/// a position. One member without a job makes it false, and an empty squad gives true.
		/// </summary>
		private bool isSquadAlreadyMining(Squad mySquad)
		{
			for (int i = 0; i < mySquad.members.Count; i++)
			{
				if (mySquad.members[i].aiControl.activeGC == null
				    || (mySquad.members[i].aiControl.activeGC.jobQueueItem.job != Job.Mine
				    && mySquad.members[i].aiControl.activeGC.jobQueueItem.job != Job.ResourceDropoff
				    && mySquad.members[i].aiControl.activeGC.jobQueueItem.job != Job.MoveToPosition))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Keeps ships of factions hostile to this one that can be passively targeted and are not
		/// undercover.
		/// </summary>
		public List<OperationsControl> getVisibleEnemyShips()
		{
			var visibleShipsByFaction = ShipStock.organiseByFaction(ShipStock.getStock(victoryService.location.activeShips), true);
			visibleFactions = new List<JALNERO.Data.Faction>(visibleShipsByFaction.Keys);
			tempVisibleShips.Clear();

			for (int i = 0; i < visibleFactions.Count; i++)
			{
				if (faction.hasEnemy(visibleFactions[i].factionId) == true)
				{
					tempVisibleShipsOfFaction = visibleShipsByFaction[visibleFactions[i]];

					for (int j = 0; j < tempVisibleShipsOfFaction.Count; j++)
					{
						if (tempVisibleShipsOfFaction[j].getGameData<ShipData>().canBePassivelyTargetted &&
						    tempVisibleShipsOfFaction[j].getGameData<ShipData>().isUndercover == false)
						{
							tempVisibleShips.Add(tempVisibleShipsOfFaction[j].ops);
						}
					}
				}
			}

			return tempVisibleShips;
		}

		/// <summary>
		/// Sums the credit value of hostile capital ships, stations included;
		/// getCreditValueOfMyShips leaves stations out.
		/// </summary>
		public int getCreditValueOfEnemyShips()
		{
			var visibleShipsByFaction = ShipStock.organiseByFaction(ShipStock.getStock(victoryService.location.activeShips), true);
			var ff = new List<JALNERO.Data.Faction>(visibleShipsByFaction.Keys);
			var score = 0;

			for (int i = 0; i < ff.Count; i++)
			{
				if (faction.hasEnemy(ff[i].factionId))
				{
					for (int j = 0; j < visibleShipsByFaction[ff[i]].Count; j++)
					{
						if (visibleShipsByFaction[ff[i]][j].getGameData<ShipData>().flightMode == FlightModes.CapitalShip)
						{
							score += ShipStock.getCreditValue(visibleShipsByFaction[ff[i]][j]);
						}
					}
				}
			}

			return score;
		}

		public int getCreditValueOfMyShips()
		{
			var visibleShipsByFaction = ShipStock.organiseByFaction(ShipStock.getStock(victoryService.location.activeShips), true);
			var ff = new List<JALNERO.Data.Faction>(visibleShipsByFaction.Keys);
			int score = 0;

			for (int i = 0; i < ff.Count; i++)
			{
				if (faction == ff[i])
				{
					for (int j = 0; j < visibleShipsByFaction[ff[i]].Count; j++)
					{
						if (visibleShipsByFaction[ff[i]][j].getGameData<ShipData>().flightMode == FlightModes.CapitalShip && !visibleShipsByFaction[ff[i]][j].getGameData<ShipData>().isStation)
						{
							score += ShipStock.getCreditValue(visibleShipsByFaction[ff[i]][j]);
						}
					}
				}
			}

			return score;
		}

		/// <summary>
		/// Ships that pass isMyShip but have no ops are logged and skipped, so the list holds only
		/// entries with ops.
		/// </summary>
		public List<OperationsControl> getMyShips()
		{
			shipsAtLocation = ShipStock.getStock(victoryService.location.activeShips);
			tempMyShips.Clear();

			for (int i = 0; i < shipsAtLocation.Count; i++)
			{
				if (isMyShip(shipsAtLocation[i]))
				{
					if (shipsAtLocation[i].ops == null)
					{
						Debug.LogWarning(shipsAtLocation[i].getGameData<ShipData>().prefabName + " is null ops");
					}
					else
					{
						tempMyShips.Add(shipsAtLocation[i].ops);
					}
				}
			}

			return tempMyShips;
		}

		/// <summary>
		/// Fighters, stations and unselectable ships are excluded even when they belong to this
		/// faction.
		/// </summary>
		private bool isMyShip(ShipStock ship)
		{
			return ship.getGameData<ShipData>().weightClass != WeightClass.Fighter &&
			       ship.getFaction() == this.faction &&
			       !ship.getGameData<ShipData>().isStation &&
			       ship.getGameData<ShipData>().isSelectable;
		}

		/// <summary>
		/// Hostility is checked from the other ship's faction toward this one.
		/// </summary>
		private bool isEnemyShip(ShipStock ship)
		{
			return ship.getFaction().hasEnemy(faction.factionId);
		}

		/// <summary>
		/// Groups ships by chaining: a ship joins a group if it is within 400 of any ship already
		/// in it, so a group can be wider than 400. With A at 0, B at 300 and C at 650 on a line, A
		/// reaches B and B reaches C, which gives one group of three. The input list is emptied in
		/// the process. When miners are separated, all of them form one group first regardless of
		/// position, even when that group is empty.
		/// </summary>
		public List<List<OperationsControl>> shipsByGroup(List<OperationsControl> ships, bool seperateMiningShips = false)
		{
			var sepRad = 400f;
			shipGroups.Clear();

			if (seperateMiningShips)
			{
				// Miners must be seperated out
				var groudShips = ships.Where(item => item.databaseShip.shipData.canMine).ToList();
				ships.RemoveAll(item => item.databaseShip.shipData.canMine);
				shipGroups.Add(groudShips);
			}

			while (ships.Count > 0)
			{
				startShip = ships[0];
				ships.Remove(startShip);
				newShips.Clear();
				newShips.Add(startShip);
				newGroup = new List<OperationsControl>();

				while (newShips.Count > 0)
				{
					for (int i = 0; i < ships.Count; i++)
					{
						if (Vector3.Distance(newShips[0].transform.position, ships[i].transform.position) < sepRad)
						{
							newShips.Add(ships[i]);
						}
					}

					newGroup.Add(newShips[0]);
					newShips.RemoveAt(0);

					for (int i = 0; i < newShips.Count; i++)
					{
						ships.Remove(newShips[i]);
					}
				}

				shipGroups.Add(newGroup);
			}

			return shipGroups;
		}
	}
}
