/*
 * Runs one ship's AI. Orders waiting in a JobQueue are turned, one at a time, into a
 * GoalCollection. Each goal in that collection is interpreted into a job, a move action, an attack
 * action and a formation assignment on State, and the Pather and Metrics are refreshed while the
 * ship works toward it. update is called repeatedly, with tickers pacing its periodic work. Each
 * call tidies up after destroyed targets, checks whether the active goal is complete, fetches the
 * next goal or queued job, lets an idle squadron leader scan for targets, advances move-action
 * state machines such as attack runs and docking queues, and runs hangar launch, recall and
 * replacement. setToIdle and tidyUpJob release what a finished job held (dock clearances, queue
 * slots, ignored collisions) before clearing state, and cached values such as targetPoint and the
 * destination point are invalidated explicitly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JALNERO;
using JALNERO.Core;
using JALNERO.Core.DFScript.Missions;
using JALNERO.Core.DFScript.Missions.Items;
using JALNERO.Core.Events;
using JALNERO.Core.Events.Args;
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Core.Tactical.Ship.AI;
using JALNERO.Core.Tactical.Ship.AI.Pathing;
using JALNERO.Core.Tactical.Ship.Formations;
using JALNERO.Core.Tactical.TacticalAI;
using JALNERO.Data;
using static JALNERO.Data.GameState.ShipStateData.ShipTacticalStateData;
using UnityEngine;

namespace JALNERO.Core.Tactical.Ship.AI {
	[Serializable]
	public class AIControl :  JALNERO.Core.GameState.IGameState<JALNERO.Data.GameState.ShipStateData.ShipTacticalStateData.AIStateData>
	{
		/// <summary>
		/// Turns on the Debug.Log tracing of goal fetching, completion and current job in update
		/// and related methods.
		/// </summary>
		public bool outputStateInfo = false;
		public JobQueue jobQueue;
		public State state;
		public GoalCollection activeGC;
		/// <summary>
		/// Fallback returned by getManeouverBehaviour whenever state.maneouverBehaviourOverride is
		/// Unset.
		/// </summary>
		private ManeouverBehaviours AIManeouverBehaviour;
		public Pather pather;
		public Metrics metrics;
		/// <summary>
		/// Holds the result of getDestinationPoint until clearDestinationPointCache marks it stale;
		/// nothing else in this class invalidates it.
		/// </summary>
		private Vector3 destinationPointCache = Vector3.zero;
		private bool destinationPointCacheValid = false;

		public Vector3 position = Vector3.zero;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 snapPositionInterpolateOffset = Vector3.zero;

		public FlightCharacteristics flightCharacteristics;
		/// <summary>
		/// Child object of the ship created in the constructor; destroy() removes it.
		/// </summary>
		public GameObject marker;
		/// <summary>
		/// Cleared by setToIdle, so any exclusions added for one job do not carry into the next.
		/// </summary>
		public List<GameObject> AIObstacleExclude = new List<GameObject>();
		public OperationsControl ops;
		public GameEvents events;
		public Ticker pathUpdateTicker;
		public Ticker enemyScanTicker;
		public Ticker hangarTicker;

		/// <summary>
		/// Read only in the constructor to derive the path-update interval, so changing it later
		/// does not retime pathUpdateTicker.
		/// </summary>
		public float recalculatePathEveryDistance = 100.0f;

		public AIControl(OperationsControl ops, JALNERO.Core.Events.GameEvents events)
		{
			// Path refresh interval is the time taken to cover recalculatePathEveryDistance at
			// full speed, e.g. 100 / 50 speed = 2, while 100 / 1000 = 0.1 is raised to the 0.2
			// floor below.
			float ticker = recalculatePathEveryDistance / ops.shipData.flightCharacteristics.movementSpeed;

			// A zero result falls back to 5; any negative result is caught by the 0.2 floor
			// instead.
			if (ticker == 0f)
			{
				ticker = 5.0f;
			}
			else if (ticker < 0.2f)
			{
				ticker = 0.2f;
			}

			pathUpdateTicker = new Ticker(ticker);
			enemyScanTicker = new Ticker(1.0f);
			hangarTicker = new Ticker(2.0f);
			marker = new GameObject("AI Marker");
			marker.transform.parent = ops.gameObject.transform;
			this.ops = ops;
			this.events = events;
			jobQueue = new JobQueue(this);
			state = new State(this);
			// setToIdle runs here before pather and activeGC exist, which is why setToIdle and
			// tidyUpJob guard both against null.
			setToIdle();
			pather = new Pather(ops, this);
			activeGC = new GoalCollection(ops);
			metrics = new Metrics(ops, this);
		}

		~AIControl()
		{

		}

		public void clearDestinationPointCache()
		{
			destinationPointCacheValid = false;
		}

		bool shipsWereDestroyed = false;
		List<OperationsControl> recentlyDestroyedShips = new List<OperationsControl>();
		/// <summary>
		/// Only records the destroyed ship; the target check is deferred to shipRemovedTidyer on
		/// the next update, so the event itself never changes goals.
		/// </summary>
		private void shipRemovedHandler(object sender, GameEventArgs e)
		{
			shipsWereDestroyed = true;
			recentlyDestroyedShips.Add(e.ops);
		}

		/// <summary>
		/// Runs a completion check for each recently destroyed ship that is one of the current
		/// job's targets, then clears the flag and the list so the same deaths are not processed
		/// again.
		/// </summary>
		private void shipRemovedTidyer()
		{

			HashSet<OperationsControl> targetOps = getAllTargetsOps();
			for (int i = 0; i < recentlyDestroyedShips.Count; i++)
			{
				if (targetOps.Contains(recentlyDestroyedShips[i]))
				{
					resetIfComplete(true);
				}
			}

			shipsWereDestroyed = false;
			recentlyDestroyedShips.Clear();
		}

		private OperationsControl recentFireFrom;
		/// <summary>
		/// If the shooter was launched from another ship and this ship was not itself launched, the
		/// launching ship is remembered instead of the shooter. findTarget then adds this ship to
		/// its enemy candidates and ignores the range limit for it.
		/// </summary>
		public void takeFireFrom(OperationsControl firing)
		{
			if (firing.launchedFrom != null && ops.launchedFrom == null)
			{
				recentFireFrom = firing.launchedFrom;
			}
			else
			{
				recentFireFrom = firing;
			}
		}

		public JobQueueItem getJobQueueItem()
		{
			if (activeGC != null)
			{
				return activeGC.jobQueueItem;
			}

			return null;
		}

		public GameObject targetPoint;
		/// <summary>
		/// Returns null when there is no goal collection or no active goal, so callers must handle
		/// that.
		/// </summary>
		public GameObject getSingleTarget()
		{
			if (activeGC == null || activeGC.activeGoal == null)
			{
				return null;
			}

			return activeGC.activeGoal.singleTarget;
		}

		public OperationsControl getSingleTargetOps()
		{
			if (activeGC == null || activeGC.activeGoal == null)
			{
				return null;
			}

			return activeGC.activeGoal.singleTargetOps;
		}

		/// <summary>
		/// Resolves the target point once and caches it in targetPoint; setToIdle and
		/// resetIfComplete clear the cache, and until then the same point is returned even if the
		/// ship has moved closer to another point.
		/// </summary>
		public GameObject GetSingleTargetPoint()
		{
			if (targetPoint != null)
			{
				return targetPoint;
			}

			OperationsControl singleTargetOps = getSingleTargetOps();

			if (singleTargetOps == null)
			{
				return null;
			}

			targetPoint = singleTargetOps.GetClosestTargetPoint(ops.myTransform.position);

			return targetPoint;
		}

		public ITargettablePart getTargettedPart()
		{
			if (activeGC == null || activeGC.activeGoal == null)
			{
				return null;
			}

			return activeGC.activeGoal.targettedPart;
		}

		/// <summary>
		/// A specifically targeted part wins over the whole-ship target point.
		/// </summary>
		public GameObject getSpecificTarget()
		{
			if (getTargettedPart() != null)
			{
				return getTargettedPart().getGameObject();
			}
			return GetSingleTargetPoint();
		}

		/// <summary>
		/// Ships of the local player's faction hold station, and only Corvette or heavier ones
		/// also rotate. Every other faction manoeuvres freely. findTarget uses this to choose its
		/// range rule.
		/// </summary>
		public ManeouverBehaviours getAutoManeouverBehaviour()
		{
			ManeouverBehaviours newBehaviour;

			if (ops.databaseShip.shipStock.getFaction() == Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction)
			{
				if (ops.databaseShip.shipData.weightClass <= WeightClass.Corvette)
				{
					newBehaviour = ManeouverBehaviours.HoldStationAndRotate;
				}
				else
				{
					newBehaviour = ManeouverBehaviours.HoldStation;
				}
				
			}
			else
			{
				newBehaviour = ManeouverBehaviours.Maneouver;
			}

			return newBehaviour;
		}

		/// <summary>
		/// Idle means both nothing queued and State reporting readiness; either one alone is not
		/// enough.
		/// </summary>
		public bool isIdle()
		{
			if (jobQueue.isEmpty() && state.readyForTask())
			{
				return true;
			}

			return false;
		}

		public bool goalCollectionEmpty()
		{
			if (activeGC == null || activeGC.goals.Count == 0)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Assumes activeGC is set and still holds goals; update only calls this after
		/// goalCollectionEmpty returned false.
		/// </summary>
		public void getNextGoal()
		{
			Goal goal = activeGC.getNewGoal();
			interpretGoal(goal);
		}

		/// <summary>
		/// Assumes the queue is not empty. A job with no action team gets a team of just this ship,
		/// because getFormationFromOrder and getMoveModeFromOrder call actionTeam.getLeader()
		/// without a null check.
		/// </summary>
		public void getNextGoalCollection()
		{
			JobQueueItem jobQueueItem = jobQueue.getNext();

			if (jobQueueItem.actionTeam == null)
			{
				jobQueueItem.actionTeam = new ActionTeam(new List<OperationsControl> { ops });
			}

			activeGC = new GoalCollection(jobQueueItem, ops);
		}

		public void setUpState()
		{

		}

		/// <summary>
		/// True only when this ship leads its own squadron, no member of that squadron still has
		/// ammunition, and no stock squadron member has a jump queued. For example, three members
		/// with one still armed gives false. An empty member list counts as all out.
		/// </summary>
		public bool formationAmmoExhausted()
		{
			if (ops.formationNode.isAssignedToOwnFormation(FormationType.Squadron))
			{
				bool allOut = true;
				List<OperationsControl> members = ops.formationNode.getAssignedFormation(FormationType.Squadron).ships;
				for (int i = 0; i < members.Count; i++)
				{
					// Once allOut is false it stays false, so the remaining iterations change
					// nothing.
					if (allOut && !members[i].ammoExhausted())
					{
						allOut = false;
						continue;
					}
				}

				if (ops.databaseShip.shipStock.squadron != null)
				{
					for (int i = 0; i < ops.databaseShip.shipStock.squadron.members.Count; i++)
					{
						if (ops.databaseShip.shipStock.squadron.members[i].jumpQueued == true)
						{
							allOut = false;
						}
					}
				}

				return allOut;
			}

			return false;
		}

		/// <summary>
		/// Assumes activeGC is not null. When the active goal reports completion, setToIdle runs
		/// before purgeActiveGoal so that tidyUpJob can still read the finished goal's targets and
		/// parts while releasing them.
		/// </summary>
		private void resetIfComplete(bool fromEvent = false)
		{
			if (activeGC.activeGoal != null && activeGC.activeGoal.checkSubCompletion(ops))
			{
				if (outputStateInfo)
				{
					Debug.Log("COMPLETE" + ops.unitPrefabInfo.prefabName);
				}

				setToIdle();
				activeGC.purgeActiveGoal();

				//this is a problem, subjob much delay this, so could be getting called after goal is set
				// but a necessary evil for now, as if we've got points set for attack cache, this has to be reset

				targetPoint = null;
			}
		}

		/// <summary>
		/// Searches only the items JobQueue.getAll returns, comparing each Attack order's target
		/// set with the given ship; isCapturing and isDocking do the same for their own jobs.
		/// </summary>
		public bool isAttacking(OperationsControl targetOps)
		{
			JobQueueItem[] allOrders = jobQueue.getAll().ToArray();
			for (int i = 0; i < allOrders.Length; i++)
			{
				if (allOrders[i].job == Job.Attack && allOrders[i].targetOps.Contains(targetOps))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Only the owner of the first targeted part in each AttackPart order is compared with the
		/// given ship.
		/// </summary>
		public bool isAttackingTurrets(OperationsControl targetOps)
		{
			JobQueueItem[] allOrders = jobQueue.getAll().ToArray();
			for (int i = 0; i < allOrders.Length; i++)
			{

				if (allOrders[i].targettedParts.Count > 0)
				{
					if (allOrders[i].job == Job.AttackPart && allOrders[i].targettedParts[0].getOps() == targetOps && allOrders[i].targettedParts.Count > 0)
					{
						return true;
					}
				}

			}

			return false;
		}

		public bool isCapturing(OperationsControl targetOps)
		{
			JobQueueItem[] allOrders = jobQueue.getAll().ToArray();
			for (int i = 0; i < allOrders.Length; i++)
			{
				if (allOrders[i].job == Job.Capture && allOrders[i].targetOps.Contains(targetOps))
				{
					return true;
				}
			}

			return false;
		}

		public bool isMining()
		{
			JobQueueItem[] allOrders = jobQueue.getAll().ToArray();
			for (int i = 0; i < allOrders.Length; i++)
			{
				if (allOrders[i].job == Job.Mine)
				{
					return true;
				}
			}

			return false;
		}

		public bool isDocking(OperationsControl targetOps)
		{
			JobQueueItem[] allOrders = jobQueue.getAll().ToArray();
			for (int i = 0; i < allOrders.Length; i++)
			{
				if (allOrders[i].job == Job.Dock && allOrders[i].targetOps.Contains(targetOps))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Matches MoveToPosition orders whose target point lies within the order's radius of the
		/// given ship's current position. For example, a point 30 units from the ship with radius
		/// 50 counts, and so does a ship that has since moved into such a radius.
		/// </summary>
		public bool isIntercepting(OperationsControl targetOps)
		{
			JobQueueItem[] allOrders = jobQueue.getAll().ToArray();
			for (int i = 0; i < allOrders.Length; i++)
			{
				if (allOrders[i].job == Job.MoveToPosition && Vector3.Distance(targetOps.transform.position, allOrders[i].targetPosition) <= allOrders[i].targetPositionRadius)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Performs one step of the AI. Steps run in order: destroyed-target tidy, completion
		/// check, then either a goal or job fetch or an autonomous target scan, then metrics,
		/// preemption, path upkeep, move-action update and hangar handling. forcePath rebuilds the
		/// path this call regardless of the ticker.
		/// </summary>
		public void update(bool forcePath = false)
		{
			if (shipsWereDestroyed)
			{
				shipRemovedTidyer();
			}

			resetIfComplete();

			//get a new batch of goals, or move on to the next job
			if (activeGC.activeGoal == null && (!goalCollectionEmpty() || !jobQueue.isEmpty()))
			{
				if (!goalCollectionEmpty())
				{
					if (outputStateInfo)
					{
						Debug.Log("FETCHING NEXT GOAL" + ops.unitPrefabInfo.prefabName);
					}

					setToIdle();
					getNextGoal();

					if (activeGC.activeGoal != null)
					{
						if (activeGC.activeGoal.isValid())
						{
							// The path is built only for a goal that reports itself valid;
							// otherwise the ship holds its idle state until a later update.
							pather.createAIPath();
							metrics.update();
						}
					}
				}
				else
				{
					if (!jobQueue.isEmpty())
					{
						if (outputStateInfo)
						{
							Debug.Log("FETCHING NEXT QUEUED JOB" + ops.unitPrefabInfo.prefabName);
						}

						setToIdle();
						// Replaces the collection without picking a goal from it, so a later
						// update pass, with activeGoal null and goals present, performs the fetch.
						getNextGoalCollection();
						if (outputStateInfo)
						{
							Debug.Log(activeGC.goals.Count);
						}

						pather.createAIPath();
						metrics.update();
					}
				}
			}
			//find a new target
			else if (isIdle() && ops.formationNode.isAssignedToOwnFormation(FormationType.Squadron))
			{
				if (enemyScanTicker.tick(false))
				{
					OperationsControl target = null;
					// No scan while weapons are set to hold fire or while an animation override
					// controls the turrets.
					if (ops.databaseShip.shipStock.getWeaponBehaviour() != WeaponBehaviours.HoldFire)
					{
						if (!ops.animationOverridesActive || ops.animationOverrides.turretAnimation == AnimationOverrides.TurretAnimationMode.GameControlled)
						{
							if (ops.databaseShip.shipStock.canAttack())
							{
								target = findTarget(ops.databaseShip.shipData.canTarget, null, true, ops.getTargetAcquisitionRange());
							}
							else if (ops.databaseShip.shipStock.canRepair())
							{
								target = findTarget(ops.databaseShip.shipData.canTarget, null, false, ops.getTargetAcquisitionRange());
							}
							else if (ops.databaseShip.shipStock.hasHangar())
							{
								target = findTarget(ops.databaseShip.shipData.canTarget, null, true, ops.getTargetAcquisitionRange());
							}
						}
					}

					if (target != null)
					{
						// The order type follows the target's relationship: a faction hostile to
						// this ship gets Attack, and anything else (the friendly repair case) gets
						// RepairHull.
						if (target.databaseShip.shipStock.getFaction().hasEnemy(ops.iff.faction.factionId))
						{
							Orders.giveOrders(ops.formationNode.getMyFormation(FormationType.Squadron).getOpsMembers(), new List<GameObject> { target.gameObject }, Job.Attack, true, false, false);
						}
						else
						{
							Orders.giveOrders(ops.formationNode.getMyFormation(FormationType.Squadron).getOpsMembers(), new List<GameObject> { target.gameObject }, Job.RepairHull, true, false, false);
						}
					}
				}
			}

			//update everything else
			metrics.update();

			if (activeGC.activeGoal != null)
			{
				// Preemption may drop or replace the active goal, so the null check is repeated
				// before the completion test below.
				activeGC.activeGoal.checkSubPreempt();
			}

			if (activeGC.activeGoal != null)
			{
				if (!activeGC.activeGoal.checkSubCompletion(ops))
				{
					// Path rebuilds are paced by pathUpdateTicker, while checkAIPath and
					// updateMoveAction run on every update for an unfinished goal.
					if (pathUpdateTicker.tick(false) || forcePath)
					{
						pather.createAIPath();
					}
					if (forcePath)
					{
						metrics.update();
					}

					pather.checkAIPath();

					updateMoveAction();

					if (outputStateInfo)
					{
						Debug.Log(activeGC.jobQueueItem.job);
					}
				}
			}


			// Hangar handling runs only for ships with hangar capacity, at most once per
			// hangarTicker period.
			if (ops.databaseShip.shipData.hangerCapacity > 0)
			{

				if (hangarTicker.tick(true))
				{
					// Launch and recall decisions apply only while the current goal has a target
					// ship and an attack action is set.
					if (ops.aiControl.state.goal != null && ops.aiControl.state.goal.singleTargetOps != null && ops.aiControl.state.attackAction != AttackActions.None)
					{
						if (ops.databaseShip.shipStock.hangarLaunchMode == HangarLaunchMode.WhenFull)
						{
							if (ops.hangar.hangarsFullAndReady())
							{
								ops.hangar.launch();
							}
						}
						else if (ops.databaseShip.shipStock.hangarLaunchMode == HangarLaunchMode.WhenReady)
						{
							if (ops.hangar.hangarsAnyReady())
							{
								ops.hangar.launch();
							}
						}
						else if (ops.databaseShip.shipStock.hangarLaunchMode == HangarLaunchMode.Recall)
						{
							// In Recall mode, a dock-on-this-ship order for the whole launched
							// group is issued once for each launched squadron leader not already
							// docking, so one tick can issue it several times.
							List<ShipStock> launchedLeaders = ops.hangar.getLaunchedSquadronLeaders();
							for (int i = 0; i < launchedLeaders.Count; i++)
							{
								if (launchedLeaders[i].ops.aiControl.state.job != Job.Dock)
								{
									Orders.giveOrders(ops.hangar.hangarGroupLaunched, new List<GameObject> { ops.gameObject }, Job.Dock, true, true, false);
								}
							}
						}
					}

					// AI-controlled factions replace lost fighters. Each hangar slot's expected
					// ShipData is matched to a different existing squadron leader, and the first
					// slot left unmatched is rebuilt.
					if (ops.databaseShip.shipStock.getFaction().isAi)
					{
						List<ShipStock> squadronLeaders = ops.hangar.getSquadronLeaders();
						if (squadronLeaders.Count < ops.databaseShip.shipData.hangerCapacity)
						{
							Debug.Log("Missing fighters - building replacement: " + ops.hangar.hangarGroupAll.Count + " vs " + ops.databaseShip.shipData.hangerCapacity);
							ShipData[] expected = ops.databaseShip.shipStock.hangarAssignment.getSlots();
							List<int> used = new List<int>();
							bool found = false;
							bool built = false;
							// For example, slots [A, A, B] with leaders [A, B] go as follows. Slot
							// 0 takes leader 0, and slot 1 finds no unused A, so an A is built.
							// Slot 2 is skipped because built is set, so at most one squadron is
							// built per tick.
							for (int i = 0; i < expected.Length; i++)
							{
								if (!built)
								{
									found = false;
									for (int ii = 0; ii < squadronLeaders.Count; ii++)
									{
										// The used list keeps one leader from satisfying two slots
										// of the same type.
										if (!used.Contains(ii) && squadronLeaders[ii].getGameData<ShipData>() == expected[i])
										{
											used.Add(ii);
											found = true;
											break;
										}
									}

									if (!found)
									{
										Debug.Log(ops);
										Debug.Log(ops.hangar);
										Debug.Log(expected[i]);
										// Building requires a location for the ship stock; without
										// one the slot is logged and left for a later tick.
										if (ops.databaseShip.shipStock.getLocation() != null)
										{
											ops.hangar.buildNewSquadron(expected[i].prefabName);
											built = true;

											Debug.Log("Building replacement for slot " + i);

										}
										else
										{
											Debug.Log("Aborted fighter build (" + i + "), I have no location - I'm probably exploding");
										}
									}
								}
							}
						}
					}
				}
			}
		}

		public void destroy()
		{
			GameObject.Destroy(marker);
		}

		/// <summary>
		/// Resolves the destination once per cache invalidation. It uses the next waypoint first,
		/// then the job's target position for ToPosition moves, and otherwise the ship's current
		/// position, so a ship with no path and no position order holds where it is.
		/// </summary>
		public Vector3 getDestinationPoint()
		{
			MoveActions moveAction = state.moveAction;

			if (!destinationPointCacheValid)
			{
				Waypoint nextWaypoint = pather.getNextWaypoint(false);

				if (nextWaypoint != null)
				{
					destinationPointCache = nextWaypoint.getPosition();
				}
				else if (moveAction == MoveActions.ToPosition)
				{
					destinationPointCache = activeGC.jobQueueItem.targetPosition;
				}
				else
				{
					destinationPointCache = ops.transform.position;
				}

				destinationPointCacheValid = true;
			}

			return destinationPointCache;
		}

		/// <summary>
		/// Not cached, unlike the point. With no waypoint, the ship's current rotation is returned
		/// whatever the move action.
		/// </summary>
		public Quaternion getDestinationRotation()
		{
			Waypoint nextWaypoint = pather.getNextWaypoint(false);

			if (nextWaypoint != null)
			{
				return nextWaypoint.getRotation();
			}
			else if (state.moveAction == MoveActions.ToPosition)
			{

				return ops.transform.rotation;
			}

			return ops.transform.rotation;
		}

		/// <summary>
		/// Every rule is checked and any failure rejects the order, so a capture order is refused
		/// if even one target disallows it. Jobs other than Dock, Capture and Mine are always
		/// accepted.
		/// </summary>
		public bool canAcceptOrder(JobQueueItem order)
		{
			bool acceptable = true;

			if (order.job == Job.Dock && !ops.isDockable())
			{
				acceptable = false;
			}

			if (order.job == Job.Capture)
			{
				if (!ops.databaseShip.shipData.canCapture)
				{
					acceptable = false;
				}

				// Each target's command docking mode decides capture: None always refuses,
				// SpecificType needs this ship's data to be the named type, and SpecificGroup
				// needs this ship to belong to a mission group with the matching refName. An empty
				// target set leaves only the canCapture check.
				foreach (OperationsControl targetOps in order.targetOps)
				{
					if (targetOps.databaseShip.shipStock.commandDockingMode == CommandDockingModes.None)
					{
						acceptable = false;
					}
					else if (targetOps.databaseShip.shipStock.commandDockingMode == CommandDockingModes.SpecificType)
					{
						if (ops.databaseShip.shipData != targetOps.databaseShip.shipStock.commandDockingShipType)
						{
							acceptable = false;
						}
					}
					else if (targetOps.databaseShip.shipStock.commandDockingMode == CommandDockingModes.SpecificGroup)
					{
						MissionItemGroup myGroup = ops.missionInfo.getMissionGroupRefName();
						if (myGroup == null)
						{
							acceptable = false;
						}
						else if (myGroup.missionItemGroupData.refName != targetOps.databaseShip.shipStock.commandDockingItemGroup)
						{
							acceptable = false;
						}
					}
				}
			}

			if (order.job == Job.Mine)
			{
				if (!ops.databaseShip.shipData.canMine)
				{
					acceptable = false;
				}
			}

			return acceptable;
		}

		private void initFromOps(OperationsControl ops)
		{
			flightCharacteristics = ops.databaseShip.shipData.flightCharacteristics;
		}

		/// <summary>
		/// The flight mode check uses this ship's own canTarget list. forRepair additionally
		/// rejects targets whose hull is already fully repaired, so idle repair ships do not keep
		/// choosing healthy allies.
		/// </summary>
		public bool targetAllowed(OperationsControl potentialTarget, bool forRepair = false)
		{
			if (!ops.databaseShip.shipData.canTarget.Contains(potentialTarget.shipData.flightMode))
			{
				return false;
			}

			if (forRepair && potentialTarget.databaseShip.shipStock.isHullRepaired())
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns the nearest candidate that passes every filter, or null. Candidates must have a
		/// hull not marked for death and be neither undercover nor passively untargettable. They
		/// must then pass either this ship's targetAllowed (no turret) or the turret's
		/// availability, permission and hittability checks.
		/// </summary>
		public OperationsControl findTarget(List<FlightModes> targetTypes, IShipWeaponController forTurret = null, bool enemies = true, float limitToRange = Mathf.Infinity, GameObject fromShip = null)
		{
			Faction faction = ops.iff.faction;

			IList<OperationsControl> targets;
			// When scanning enemies, the ship that most recently fired on this one is appended if
			// its faction is hostile, even if the faction lookup did not return it.
			if (enemies)
			{
				targets = IFFManager.getEnemyFactionOps(faction);
				if (recentFireFrom != null && ops.databaseShip.shipStock.getFaction().hasEnemy(recentFireFrom.databaseShip.shipStock.getFaction().factionId))
				{
					targets.Add(recentFireFrom);
				}
			}
			else
			{
				targets = IFFManager.getFactionOps(faction, true);
			}

			OperationsControl shipTarget = null;
			bool foundValue = false;
			float targetCloseness = 0f;

			// The range rule depends on the faction-based behaviour from
			// getAutoManeouverBehaviour, not on any override in State.
			ManeouverBehaviours myCurrentBehaviour = getAutoManeouverBehaviour();


			Vector3 originPoint = ops.myTransform.position;

			// fromShip moves the measuring point for the manoeuvring rule only; the hold-station
			// rule always measures from this ship.
			if (fromShip != null)
			{
				originPoint = fromShip.transform.position;
			}

			if (targets.Count > 0)
			{

				for (int iii = 0; iii < targets.Count; iii++)
				{

					OperationsControl option = targets[iii];
					Hull optionHull = option.getHullObject();

					// Only the turret hittability check uses this point, which shadows the
					// targetPoint field.
					GameObject targetPoint = option.GetClosestTargetPoint(originPoint);

					if (option.myTransform == null)
					{
						Debug.Log(option.databaseShip.shipStock.refName);
						Debug.Log(option.transform);
					}

					if (optionHull != null)
					{


						if (!optionHull.markedForDeath)
						{
							if (!option.databaseShip.shipData.isUndercover && option.databaseShip.shipData.canBePassivelyTargetted == true)
							{

								if ((forTurret == null && targetAllowed(option, !enemies)) || (forTurret != null && forTurret.isAvailableToTarget(option) && forTurret.targetAllowed(option, null) && forTurret.targetHittable(targetPoint)))
								{
									if (ops.hasDebugOutput())
									{
										Debug.Log(option.shipData.prefabName);
									}
									if (myCurrentBehaviour == ManeouverBehaviours.Maneouver)
									{
										float distance = Vector3.Distance(option.myTransform.position, originPoint);

										// Manoeuvring ships accept candidates within limitToRange,
										// any candidate when the limit is infinite, and the recent
										// attacker at any range. For example, with limit 200,
										// candidates at 300 and 150 leave the one at 150.
										if (distance <= limitToRange || float.IsInfinity(limitToRange) || recentFireFrom == option)
										{

											if (foundValue)
											{
												// The comparison is strict, so of two equally
												// distant candidates the first one in the list is
												// kept.
												if (distance < targetCloseness)
												{
													targetCloseness = distance;
													shipTarget = option;
													foundValue = true;
												}
											}
											else
											{
												targetCloseness = distance;
												shipTarget = option;
												foundValue = true;
											}
										}
									}
									else if (myCurrentBehaviour == ManeouverBehaviours.HoldStation || myCurrentBehaviour == ManeouverBehaviours.HoldStationAndRotate)
									{
										float distance = Vector3.Distance(option.myTransform.position, ops.myTransform.position);
										// Station-holding ships ignore limitToRange and accept
										// only what their weapons can already reach, again keeping
										// the nearest.
										if (distance <= ops.getMaxWeaponsRange())
										{
											if (shipTarget != null)
											{
												if (distance < targetCloseness)
												{
													targetCloseness = distance;
													shipTarget = option;
												}
											}
											else
											{
												targetCloseness = distance;
												shipTarget = option;
											}
										}
									}

								}
							}
						}
					}
				}
			}

			return shipTarget;
		}

		/// <summary>
		/// A per-order override in State, set from the job item in interpretGoal and cleared by
		/// setStop and setToIdle, takes precedence over the stored behaviour.
		/// </summary>
		public ManeouverBehaviours getManeouverBehaviour()
		{
			if (state.maneouverBehaviourOverride != ManeouverBehaviours.Unset)
			{
				return state.maneouverBehaviourOverride;
			}

			return AIManeouverBehaviour;
		}

		public void setManeouverBehaviour(ManeouverBehaviours mb)
		{
			AIManeouverBehaviour = mb;
		}

		public WeaponBehaviours getWeaponBehaviour()
		{
			return ops.databaseShip.shipStock.getWeaponBehaviour();
		}

		public void setWeaponBehaviour(WeaponBehaviours wb)
		{
			// The behaviour lives on the ship stock, so it is only written when a database ship is
			// present.
			if (ops.databaseShip != null)
			{
				ops.databaseShip.shipStock.setWeaponBehaviour(wb);
			}
		}

		public enum SubsystemPriorities
		{
			Hull,
			Turrets,
			HeavyTurrets,
			LightTurrets,
			AntiFighterTurrets,
			AntiCapitalTurrets
		}

		public SubsystemPriorities AISubsystemPriority = SubsystemPriorities.Hull;

		public static string subsystemTargetPriorityToString(SubsystemPriorities sType)
		{
			return sType.ToString();
		}

		/// <summary>
		/// Enum.Parse throws for a name that is not a member, so only strings produced by
		/// subsystemTargetPriorityToString round-trip.
		/// </summary>
		public static SubsystemPriorities subsystemTargetPriorityFromString(string name)
		{
			return (SubsystemPriorities) Enum.Parse(typeof(SubsystemPriorities), name);
		}

		public enum EnemyPriorities
		{
			Any,
			Fighter,
			CapitalShip
		}

		public EnemyPriorities AIEnemyPriority = EnemyPriorities.Any;

		public enum FighterSuitability
		{
			Hull,
			Turret,
			Fighter,
			Any
		}

		public SubsystemPriorities getSubsystemPriority()
		{
			return AISubsystemPriority;
		}

		public void setSubsystemPriority(SubsystemPriorities sp)
		{
			AISubsystemPriority = sp;
		}

		public EnemyPriorities getEnemyPriority()
		{
			return AIEnemyPriority;
		}

		public void setEnemyPriority(EnemyPriorities ep)
		{
			AIEnemyPriority = ep;
		}

		public static string enemyPriorityToString(EnemyPriorities eType)
		{
			return eType.ToString();
		}

		/// <summary>
		/// Like the subsystem parser, this throws for names that are not EnemyPriorities members.
		/// </summary>
		public static EnemyPriorities enemyPriorityFromString(string name)
		{
			return (EnemyPriorities) Enum.Parse(typeof(EnemyPriorities), name);
		}

		/// <summary>
		/// Stops movement and attacking and drops the override, but leaves the job, goal and queue
		/// untouched.
		/// </summary>
		public void setStop()
		{
			state.moveAction = MoveActions.None;
			state.attackAction = AttackActions.None;
			state.maneouverBehaviourOverride = ManeouverBehaviours.Unset;
		}

		public void setMove(MoveActions moveMode)
		{
			state.moveAction = moveMode;
		}

		/// <summary>
		/// For these jobs a ship that is not the action team leader first follows its formation
		/// (move Formation) rather than acting alone; see getFormationFromOrder and
		/// getMoveModeFromOrder.
		/// </summary>
		public static List<Job> initiallyUseFormationFor = new List<Job>
		{
			Job.Attack,
			Job.AttackPart,
			Job.MoveToPosition
		};

		/// <summary>
		/// Copies another ship's orders into this queue and joins each copied item's action team.
		/// The flag passed to jobQueue.add is true only for the first item added, which is the
		/// other ship's active job when there is one and the backup queue is not used. Clearing
		/// activeGoal afterwards makes the next update fetch work from the inherited queue.
		/// </summary>
		public void inheritStatus(OperationsControl otherOps, bool useBackupQueue = false)
		{
			JobQueueItem[] convertedJobQueue;
			if (useBackupQueue)
			{
				convertedJobQueue = otherOps.aiControl.jobQueue.getBackup();
			}
			else
			{
				convertedJobQueue = otherOps.aiControl.jobQueue.getAll().ToArray();
			}

			bool setActive = false;
			if (otherOps.aiControl.activeGC.activeGoal != null && !useBackupQueue)
			{
				//use this method instead so we can take formation instructions as well
				jobQueue.add(otherOps.aiControl.activeGC.jobQueueItem, true);
				if (otherOps.aiControl.activeGC.jobQueueItem.actionTeam != null)
				{
					otherOps.aiControl.activeGC.jobQueueItem.actionTeam.add(ops);
				}

				setActive = true;
			}

			for (int i = 0; i < convertedJobQueue.Length; i++)
			{
				jobQueue.add(convertedJobQueue[i], !setActive);

				if (convertedJobQueue[i].actionTeam != null)
				{
					convertedJobQueue[i].actionTeam.add(ops);
				}

				setActive = true;
			}

			activeGC.activeGoal = null;
		}

		/// <summary>
		/// Does nothing while the current job item exists and is undeletable; in every other case
		/// it releases the job and resets state. A leader of its own squadron stops, while a ship
		/// inside someone else's squadron falls back to following its formation, and the ship is
		/// given its own Formation holding only itself.
		/// </summary>
		public void setToIdle()
		{
			//this checks to see if the first item in the jobqueue was assigned by the player, in which case we start performing subjob behaviours

			if (activeGC != null && activeGC.jobQueueItem != null && !activeGC.jobQueueItem.undeletable || (activeGC == null || activeGC.jobQueueItem == null))
			{
				// Runs before state.job is cleared, because tidyUpJob switches on the job being
				// abandoned.
				tidyUpJob();

				targetPoint = null;

				AIObstacleExclude.Clear();

				state.job = Job.None;

				if (ops.formationNode != null)
				{
					if (ops.formationNode.isAssignedToOwnFormation(FormationType.Squadron))
					{
						state.moveAction = MoveActions.None;
					}
					else
					{
						state.moveAction = MoveActions.Formation;
					}

					if (!ops.formationNode.isAssignedToOwnFormation(FormationType.Formation))
					{
						ops.formationNode.assignToOwn(FormationType.Formation);
					}

					if (ops.formationNode.getMyFormation(FormationType.Formation).ships.Count > 1)
					{
						Debug.Log("Removing other ships...");
						ops.formationNode.getMyFormation(FormationType.Formation).removeOtherShips();
					}
				}

				state.attackAction = AttackActions.None;
				state.maneouverBehaviourOverride = ManeouverBehaviours.Unset;

				ops.clearTurretTargets();

				if (pather != null)
					pather.waypoints.Clear();

			}
		}

		/// <summary>
		/// Unlike setToIdle alone, this also empties the queue and leaves the current action team,
		/// though a team tied to an undeletable item is kept.
		/// </summary>
		public void reset()
		{

			setToIdle();
			jobQueue.clear();
			if (activeGC != null)
			{
				if (activeGC.jobQueueItem.actionTeam != null)
				{
					if (!activeGC.jobQueueItem.undeletable)
					{
						activeGC.jobQueueItem.actionTeam.remove(ops);
					}
				}
			}
		}

		/// <summary>
		/// Releases what the current job holds. It removes this ship from a surface dock point's
		/// queue if the targeted part is one, then undoes job-specific reservations by state.job.
		/// Capture, Mine and ResourceDropoff end by calling continueMining on every path.
		/// </summary>
		public void tidyUpJob()
		{
			//this is a stupid bug that prevents the null reference exception I get if I amke someone reach a dockpoint while being told to dock.
			if (activeGC != null && activeGC.activeGoal != null && activeGC.activeGoal.targettedPart != null && !activeGC.activeGoal.targettedPart.Equals(null))
			{
				SurfaceDockPoint p = activeGC.activeGoal.targettedPart.getGameObject().GetComponent<SurfaceDockPoint>();
				if (p != null)
				{
					p.removeFromQueue(ops);
				}
			}

			switch (state.job)
			{

				case (Job.Capture):
				case (Job.Mine):
				case (Job.ResourceDropoff):

					if (activeGC.activeGoal.singleTargetOps != null)
					{
						//We need to delete or update docking clearance
						//clear the charging points if the target ship's been reminded it will dock
						if (activeGC.activeGoal.targettedPart != null)
						{
							// The clearance cancelled matches the job: Pad for capture, DrillSite
							// for mining (which also stops the drill effect) and ResourceReceive
							// for dropoff.
							SurfaceDockPoint.PointType pointType = SurfaceDockPoint.PointType.Pad;
							if (state.job == Job.Mine)
							{
								pointType = SurfaceDockPoint.PointType.DrillSite;
								ops.surfaceDock.getAirlock(SurfaceDockPoint.PointType.Drill).deactivateFX();
							}
							else if (state.job == Job.ResourceDropoff)
							{
								pointType = SurfaceDockPoint.PointType.ResourceReceive;
							}

							SurfaceDockPoint targetPoint = activeGC.activeGoal.targettedPart.getGameObject().GetComponent<SurfaceDockPoint>();
							targetPoint.ops.surfaceDock.cancelDockingClearance(ops, pointType);

							// A ship still within 100 units of the target gets an undeletable
							// UnDockSurface job, with avoidance off and a team of only itself, so
							// it backs off the surface before doing anything else.
							if (metrics.distanceToTarget < 100.0f)
							{
								JobQueueItem undockSurface = new JobQueueItem(Job.UnDockSurface);

								undockSurface.setTargettedParts(new List<ITargettablePart> { activeGC.activeGoal.targettedPart });

								undockSurface.setUndeletable(true);
								undockSurface.setAvoidance(false);
								undockSurface.actionTeam = new ActionTeam(new List<OperationsControl> { ops });
								jobQueue.add(undockSurface, false);
							}

							continueMining(state.job);
						}
						else
						{
							Debug.LogWarning("Could not cancel docking clearance - SurfaceDockPoint not found");
							continueMining(state.job);
						}
					}
					else
					{
						Debug.LogWarning("Could not cancel docking clearance - AITarget was null. Might have been destroyed.");
						continueMining(state.job);
					}

					break;


				case (Job.Dock):
					// Leaving a dock job restores the squadron's Delta shape and re-enables
					// collisions with the target ship.
					if (ops.formationNode.isAssignedToOwnFormation(FormationType.Squadron))
					{
						ops.formationNode.getMyFormation(FormationType.Squadron).setShape(FormationShapes.Delta);
					}

					if (activeGC.activeGoal.singleTargetOps != null)
					{
						ops.ignoreCollisionsWith(activeGC.activeGoal.singleTargetOps, false);
					}

					break;


				case (Job.Jump):

					//Unreserve the space there
					if (activeGC.activeGoal.singleTargetOps != null)
					{
						// Gives up this ship's slot in the target's wormhole exit queue.
						activeGC.activeGoal.singleTargetOps.wormholeTraffic.exitTraffic.removeFromQueue(ops);
					}

					break;


				case (Job.Launch):
					break;

				case (Job.Formation):
					break;

				case (Job.FormationShapeSet):
					break;

				case (Job.UnDockSurface):
					break;
			}
		}

		/// <summary>
		/// Keeps mining ships cycling. For a cancelled Mine job, a ship holding 40 of 100 ore with
		/// a mineable nearby mines again, a full ship drops off, and an empty ship with nothing
		/// nearby gets no order. A cancelled dropoff always starts mining; other jobs issue
		/// nothing.
		/// </summary>
		public void continueMining(Job jobBeingCancelled)
		{
			if (jobBeingCancelled == Job.Mine)
			{
				if (ops.databaseShip.shipStock.getOre() < ops.shipData.oreStorage && ops.mining.getNearestMineable(false) != null)
				{
					Orders.giveMineNearestOrder(new List<OperationsControl> { ops }, false, true, true);
				}
				else if (ops.databaseShip.shipStock.getOre() > 0)
				{
					Orders.giveResourceDropoffNearestOrder(new List<OperationsControl> { ops }, false, true, true);
				}
			}
			else if (jobBeingCancelled == Job.ResourceDropoff)
			{
				Orders.giveMineNearestOrder(new List<OperationsControl> { ops }, false, true, true);
			}
		}

		/// <summary>
		/// Turns a goal into concrete state: job, override, avoidance, move mode, attack action and
		/// formation assignment, then a fresh path if the goal is valid. Move mode and formation
		/// are both worked out before any formation changes below.
		/// </summary>
		public void interpretGoal(Goal goal)
		{
			state.goal = goal;
			GoalCollection goalCollection = goal.getGoalCollection();
			state.job = goalCollection.jobQueueItem.job;
			state.maneouverBehaviourOverride = goalCollection.jobQueueItem.maneouverBehaviourOverride;
			pather.avoidance = goal.getGoalCollection().jobQueueItem.avoidance;
			MoveActions moveMode = getMoveModeFromOrder(goalCollection);
			Formation formation = getFormationFromOrder(goalCollection);
			FormationType formationType = goalCollection.jobQueueItem.formationType;
			FormationShapes formationShape = goalCollection.jobQueueItem.formationShape;
			ActionTeam actionTeam = getJobQueueItem().actionTeam;

			//if we haven't got a formation, set it to the lowest formatioin we are assigned to, as many AI moves will just happen in there,
			//in the case of squadrnos it'll remain at squadron level
			if (formation == null)
			{
				formation = ops.formationNode.getLowestFormationAssignment();
				formationType = formation.formationType;
			}

			setMove(moveMode);

			//If formations got reassigned, deleted etc., we need to sort out the attack action, then the move mode
			if (goalCollection.jobQueueItem.aiAttackAction == AttackActions.Attack)
			{
				state.moveAction = moveMode;
				state.attackAction = AttackActions.Attack;
			}
			else
			{
				state.attackAction = AttackActions.None;
			}

			switch (moveMode)
			{
				case MoveActions.ToPosition:
					ops.formationNode.getMyFormation(formationType).setShape(formationShape);
					ops.formationNode.getMyFormation(formationType).figureOutBestPositions();

					break;

				case MoveActions.Intercept:
					OperationsControl singleTargetOps = goal.singleTargetOps;
					if (singleTargetOps != null)
					{
						if (singleTargetOps.databaseShip.shipData.isJumpGate)
						{
							ops.formationNode.assignToOwn(FormationType.Formation);
						}
						else
						{
							FormationNode attackedNode = singleTargetOps.formationNode;

							// When intercepting a ship of the local player's faction, this ship
							// joins the Formation owned by that target's squadron leader.
							if (singleTargetOps.iff.faction == Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction)
							{
								ops.formationNode.assignTo(attackedNode.getSquadronLeader().getAssignedFormation(FormationType.Formation));
							}
						}
					}

					break;

				case MoveActions.Formation:

					if (formation.getOwner() == null)
					{
						Debug.Log("Formation with null owner: " + formation.formationType);
					}
					ops.formationNode.assignTo(formation);

					break;

				case MoveActions.FormationShapeSet:
					ops.formationNode.getMyFormation(formationType).setShape(formationShape);
					break;

			}

			// For non-formation moves the ship must own a Formation sized for the action team.
			// requireMembers may return a formation that needs a new home, and its owner is moved
			// into the group formation this ship was following, if any.
			if (moveMode != MoveActions.Formation)
			{
				Formation tempFormation = null;
				if (!ops.formationNode.isAssignedToOwnFormation(FormationType.GroupFormation))
				{
					tempFormation = ops.formationNode.getAssignedFormation(FormationType.GroupFormation);
				}

				if (ops.formationNode.isAssignedToOwnFormation(FormationType.Formation))
				{
					Formation needFormation = ops.formationNode.getMyFormation(FormationType.Formation).requireMembers(actionTeam);
					if (needFormation != null && tempFormation != null)
					{
						needFormation.getOwner().formationNode.assignTo(tempFormation);
					}
				}
				else
				{

					ops.formationNode.assignToOwn(FormationType.Formation);
					ops.formationNode.assignToOwn(FormationType.GroupFormation);
				}

				ops.formationNode.getMyFormation(FormationType.Formation).figureOutBestPositions();
			}
			else
			{
				ops.formationNode.getAssignedFormation(FormationType.Formation).figureOutBestPositions();
			}


			// The old path is discarded on every new goal, even an invalid one, so no stale
			// waypoints carry over.
			pather.reset();
			if (goal.isValid())
			{
				pather.createAIPath();
			}
		}

		/// <summary>
		/// Uses the job item's formation, except for two cases. A leader, or any ship on a job
		/// outside initiallyUseFormationFor, doing FormationShapeSet uses its own formation of the
		/// requested type. A follower on a listed job uses the leader's own Formation if it leads a
		/// squadron, and otherwise the squadron it is assigned to.
		/// </summary>
		public Formation getFormationFromOrder(GoalCollection goalCollection)
		{
			Formation thisFormation = getJobQueueItem().formation;

			if (goalCollection.jobQueueItem.actionTeam.getLeader() == ops || !initiallyUseFormationFor.Contains(goalCollection.jobQueueItem.job))
			{
				switch (goalCollection.jobQueueItem.job)
				{
					case Job.None:
						break;

					case Job.Attack:
					case Job.AttackPart:
					case Job.Intercept:
					case Job.MoveToPosition:
					case Job.Dock:
					case Job.Launch:
					case Job.Jump:
					case Job.Capture:
					case Job.Formation:
					case Job.UnDockSurface:
					case Job.Mine:
					case Job.ResourceDropoff:
						break;

					case Job.FormationShapeSet:
						FormationType formationType = getJobQueueItem().formationType;
						thisFormation = ops.formationNode.getMyFormation(formationType);

						break;
				}
			}
			else
			{
				if (ops.formationNode.isAssignedToOwnFormation(FormationType.Squadron))
				{
					if (outputStateInfo)
					{
						Debug.Log("Action team leader (" + goalCollection.jobQueueItem.job + "):" + goalCollection.jobQueueItem.actionTeam.getLeader());
					}
					thisFormation = goalCollection.jobQueueItem.actionTeam.getLeader().formationNode.getMyFormation(FormationType.Formation);
				}
				else
				{
					thisFormation = ops.formationNode.getAssignedFormation(FormationType.Squadron);
				}
			}

			return thisFormation;
		}

		/// <summary>
		/// Followers on jobs in initiallyUseFormationFor always get Formation. Otherwise an attack
		/// order swaps in the ship's default attack method, and the chosen move may itself be
		/// downgraded to Formation or cause this ship to take ownership of formations it will need.
		/// </summary>
		public MoveActions getMoveModeFromOrder(GoalCollection goalCollection)
		{
			MoveActions thisMove = goalCollection.jobQueueItem.aiMoveAction;

			if (goalCollection.jobQueueItem.actionTeam.getLeader() == ops || !initiallyUseFormationFor.Contains(goalCollection.jobQueueItem.job))
			{
				if (goalCollection.jobQueueItem.aiAttackAction == AttackActions.Attack)
				{
					thisMove = ops.databaseShip.shipData.defaultAttackMethod;
				}

				switch (thisMove)
				{

					case MoveActions.None:
						break;
					case MoveActions.Formation:
						break;

					case MoveActions.ToPosition:
						if (!ops.formationNode.isAssignedToOwnFormation(FormationType.GroupFormation))
						{
							ops.formationNode.assignToOwn(FormationType.GroupFormation);
						}
						break;

					case MoveActions.AttackOrbit:
					case MoveActions.AttackRun:
					case MoveActions.AttackRunDecay:
					case MoveActions.AttackHoming:
					case MoveActions.AttackRanged:

						// For attack moves, a ship inside someone else's squadron follows it, and
						// a squadron leader is made to own its Formation and GroupFormation so it
						// can manoeuvre independently.
						if (ops.formationNode.isAssignedToOwnFormations())
						{

							if (ops.databaseShip.shipStock.getPrefabName() == "Prefabs/Units/Ships/gghyperspacebomber")
							{
								Debug.Log("I am assigned to all my own formations somehow!");
							}
						}
						else if (!ops.formationNode.isAssignedToOwnFormation(FormationType.Squadron))
						{
							thisMove = MoveActions.Formation;
						}
						else if (!ops.formationNode.isAssignedToOwnFormation(FormationType.Formation))
						{
							ops.formationNode.assignToOwn(FormationType.Formation);
							ops.formationNode.assignToOwn(FormationType.GroupFormation);
						}
						else if (!ops.formationNode.isAssignedToOwnFormation(FormationType.GroupFormation))
						{
							ops.formationNode.assignToOwn(FormationType.GroupFormation);
						}


						break;

					case MoveActions.DockHangar:
					case MoveActions.DockHangarQueue:
					case MoveActions.DockSurfaceQueue:
					case MoveActions.JumpOutQueue:
					case MoveActions.Intercept:

						// Docking, jump queuing and intercepting are done per squadron, so a ship
						// that does not lead its own squadron follows its formation instead.
						if (!ops.formationNode.isAssignedToOwnFormation(FormationType.Squadron))
						{
							thisMove = MoveActions.Formation;
						}


						break;

					case MoveActions.DockSurface:

						if (!ops.formationNode.isAssignedToOwnFormation(FormationType.Formation))
						{
							ops.formationNode.assignToOwn(FormationType.Formation);
						}

						break;
				}
			}
			else
			{
				thisMove = MoveActions.Formation;
			}

			if (ops.databaseShip.shipStock.getPrefabName() == "Prefabs/Units/Ships/gghyperspacebomber")
			{
				Debug.Log(thisMove);
			}

			return thisMove;
		}

		public List<GameObject> getAllTargets()
		{
			if (activeGC != null)
			{
				return getJobQueueItem().getExistingTargets();
			}
			else
			{
				return new List<GameObject>();
			}
		}

		/// <summary>
		/// Shared empty set returned when there is no goal collection; callers must not add to it.
		/// </summary>
		HashSet<OperationsControl> emptyOpsList = new HashSet<OperationsControl>();
		public HashSet<OperationsControl> getAllTargetsOps()
		{
			if (activeGC != null)
			{
				return getJobQueueItem().targetOps;
			}
			else
			{
				return emptyOpsList;
			}
		}

		/// <summary>
		/// Advances move actions that change on their own as the ship progresses; only the
		/// formation break-out below runs without a path.
		/// </summary>
		private void updateMoveAction()
		{


			Waypoint lastWaypoint = pather.getLastAIPath();

			//we enter the formation if we've been told to stop attacking. Basically, this prevents us from staying inside squadrons if we're idling to the side
			if (ops.formationNode.isAssignedToOwnFormation(FormationType.Squadron) && !ops.formationNode.isAssignedToOwnFormation(FormationType.Formation))
			{
				float myDistToEngage;

				if (state.job == Job.Attack)
				{
					myDistToEngage = Vector3.Distance(ops.transform.position, getSingleTarget().transform.position);
				}
				else if (state.job == Job.AttackPart)
				{
					myDistToEngage = Vector3.Distance(ops.transform.position, getTargettedPart().getOps().transform.position);
				}
				else
				{
					myDistToEngage = 0;
				}

				if (state.job == Job.Attack || state.job == Job.AttackPart)
				{


					if (myDistToEngage < ops.getMaxEngagementRange() * 1.5f)
					{
						// The member list is copied first because assignToOwn changes the
						// formation's ship list during the loop.
						List<OperationsControl> members = new List<OperationsControl>(ops.formationNode.getAssignedFormation(FormationType.Formation).ships);
						for (int i = 0; i < members.Count; i++)
						{
							members[i].formationNode.assignToOwn(FormationType.Formation);
							members[i].aiControl.state.moveAction = members[i].databaseShip.shipData.defaultAttackMethod;
						}
					}
				}
			}

			if (lastWaypoint != null)
			{
				switch (state.moveAction)
				{


					case MoveActions.JumpOut:
						break;

					case MoveActions.Intercept:
						break;

					case MoveActions.AttackHoming:
					case MoveActions.AttackRanged:
						break;

					case MoveActions.AttackRun:

						// An attack run turns into its decay phase once the raycast distance drops
						// below the smaller of radius × 15 + turn distance and half the engagement
						// range. For example, radius 10, turn 50 and range 600 give min(200, 300)
						// = 200. Switching re-plans the path.
						if (metrics.distanceToAITargetRaycast < Mathf.Min(ops.radius * 15 + metrics.turnDistance, ops.getMaxEngagementRange() / 2))
						{
							state.moveAction = MoveActions.AttackRunDecay;
							pather.reset();
							pather.createAIPath();
						}
						break;

					case MoveActions.AttackRunDecay:

						// Within 40 units of the target the decay phase goes back to a fresh
						// attack run.
						if (metrics.distanceToTarget < 40.0f)
						{
							state.moveAction = MoveActions.AttackRun;
							pather.reset();
							pather.createAIPath();
						}

						break;

					case MoveActions.DockHangarQueue:

						// Hangar docking begins only when this ship is first in the point's queue,
						// the point is ready and the ship is within two radii; its squadron then
						// takes the Crocodile shape.
						if (getSingleTargetOps().hangar.getDockingQueuePosition(getTargettedPart().getGameObject(), ops) == 0)
						{
							if (getSingleTargetOps().hangar.getDockingPointReady(getTargettedPart().getGameObject().transform))
							{
								if (metrics.distanceToTarget < ops.radius * 2)
								{
									state.moveAction = MoveActions.DockHangar;

									if (ops.formationNode.isAssignedToOwnFormation(FormationType.Squadron))
									{
										ops.formationNode.getMyFormation(FormationType.Squadron).setShape(FormationShapes.Crocodile);
									}
								}
							}
						}

						break;

					case MoveActions.DockSurfaceQueue:
						SurfaceDockPoint dockPoint = null;

						//This reserves the airlock, though anyone can use it
						dockPoint = (SurfaceDockPoint) getTargettedPart();

						// The cast above assumes the targeted part is a SurfaceDockPoint. Reaching
						// the front of its queue switches to surface docking and marks the point
						// as used by this ship.
						if (getTargettedPart() != null)
						{
							if (dockPoint.getQueuePosition(ops) == 0)
							{
								state.moveAction = MoveActions.DockSurface;
								dockPoint.inUseBy = ops;
							}
						}

						break;

					case MoveActions.JumpOutQueue:

						// From 20 radii out the squadron closes into Crocodile shape. The jump
						// itself needs the ship within 2 radii, aligned within 5 degrees, and
						// placed in jump position by the exit traffic.
						if (metrics.distanceToTarget < ops.radius * 20)
						{
							if (ops.formationNode.isAssignedToOwnFormation(FormationType.Squadron))
							{
								if (ops.formationNode.getMyFormation(FormationType.Squadron).shape != FormationShapes.Crocodile)
								{
									ops.formationNode.getMyFormation(FormationType.Squadron).setShape(FormationShapes.Crocodile);
								}
							}
						}

						if (activeGC.activeGoal.singleTargetOps != null)
						{
							if (metrics.distanceToTarget < ops.radius * 2)
							{
								if (metrics.angleToMatchTarget < 5f)
								{
									if (activeGC.activeGoal.singleTargetOps.wormholeTraffic.exitTraffic.inJumpPosition(ops))
									{
										state.moveAction = MoveActions.JumpOut;
										Debug.Log("I'm done queuing");
									}
								}
							}
						}


						break;

				}
			}


		}

		/// <summary>
		/// Exports State, the queue and the active goal collection together; activeGC must not be
		/// null here.
		/// </summary>
		public AIStateData exportStateData()
		{
			AIStateData asd = new AIStateData();
			asd.aiState = state.exportStateData();
			asd.jobQueueStateData = jobQueue.exportStateData();
			asd.goalCollectionStateData = activeGC.exportStateData();

			return asd;
		}

		/// <summary>
		/// Imports into the existing State, queue and goal collection objects rather than creating
		/// new ones, so the constructor must have run first.
		/// </summary>
		public void importStateData(AIStateData asd)
		{
			state.importStateData(asd.aiState);
			jobQueue.importStateData(asd.jobQueueStateData);

			activeGC.importStateData(asd.goalCollectionStateData);
		}
	}
}
