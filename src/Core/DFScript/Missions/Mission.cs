/*
 * Runs one scripted mission in a star system, from the moment its data is built into live
 * objectives, triggers, timers, commands and item groups until its rewards are resolved. The
 * constructor builds everything from MissionData, and startMission then subscribes to supervisor
 * events and activates the start-up conditions. After that, update must be called each tick to
 * drive timers, conditions and the command scheduler. Condition-state events feed
 * checkMissionState, which combines the must-complete and must-not-fail sets into one sticky
 * mission result and finalises the battle report. exportStateData and importStateData carry
 * activation, condition, timer, group and scheduler state across saves, and nodeDispatcher routes
 * script outputs to the named element.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using JALNERO.Core.Common;
using JALNERO.Core.Common.DropAwards;
using JALNERO.Core.Common.ItemDrops;
using JALNERO.Core.DFScript.Common;
using JALNERO.Core.DFScript.Missions.Conditions;
using JALNERO.Core.DFScript.Missions.Items;
using JALNERO.Core.Events.Args;
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Starmap;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical;
using JALNERO.Data;
using static JALNERO.Data.DFScript.DFScriptController;
using static JALNERO.Data.GameState.StateData.TacticalStateData;
using JALNERO.UI.Tactical.MissionMessages;

namespace JALNERO.Core.DFScript.Missions {
	public class Mission {
		public VictoryConditionInfo.VictoryCondition victoryCondition;

		public Dictionary<string,IMissionObjective> objectives;
		public Dictionary<string,IMissionTrigger> triggers;
		/// <summary>
		/// Reverse index from each live condition to the refName of the objective or trigger that
		/// owns it.
		/// </summary>
		public Dictionary<IMissionCondition,string> allConditions;
		public Dictionary<string,MissionTimer> missionTimers;
		public Dictionary<string,MissionItemGroup> missionItemGroups;

		/// <summary>
		/// Only objectives added here are counted towards success by checkMissionState; it starts
		/// empty and is filled at runtime or from a save.
		/// </summary>
		public Dictionary<string,IMissionObjective> mustCompleteObjectives;
		/// <summary>
		/// Only objectives added here can fail the whole mission; a failed objective outside this
		/// set has no effect on missionState.
		/// </summary>
		public Dictionary<string,IMissionObjective> mustNotFailObjectives;

		public Dictionary<string,CommandData> missionCommands;
		public MissionData missionData;
		public CommandScheduler commandScheduler;

		/// <summary>
		/// Starts at the enum default and, once it leaves Incomplete, checkMissionState stops
		/// changing it.
		/// </summary>
		public ConditionCompletionState missionState;

		public StarSystem location;
		public StarSystem alliedWormholeDestination;
		public StarSystem enemyWormholeDestination;
		public StarSystem neutralWormholeDestination;
		private BattleReportService battleReportService;

		/// <summary>
		/// Filled with the usable links when the mission is built and replaced wholesale on import;
		/// isEvacDestination checks jump gates against it.
		/// </summary>
		public List<StarSystem> enterableWormholes = new List<StarSystem>();

		public State state;

		/// <summary>
		/// Guards postMissionResolve so that rewards are created once and the cached list is
		/// returned afterwards.
		/// </summary>
		private bool postMissionResolved = false;

		public List<UnboxedDrop> postMissionRewards;

		private FactionStates factions;

		/// <summary>
		/// Cache of assets by name; the first instance loaded under a name is the one returned from
		/// then on.
		/// </summary>
		private Dictionary<string,UnityEngine.Object> loadedAssets = new Dictionary<string, UnityEngine.Object>();
		public AssetBundle missionAssetBundle;

		public Dictionary<string, List<ShipStock>> animationTracks = new Dictionary<string, List<ShipStock>>();

		/// <summary>
		/// Copied from the map clock at the start of each update, so it is only as fresh as the
		/// last tick.
		/// </summary>
		public float missionTime = 0f;

		/// <summary>
		/// Makes startMission and endMission run their subscribe, activate and analytics steps only
		/// once each.
		/// </summary>
		public bool active = false;

		/// <summary>
		/// Construction order matters: item groups exist before the objective and trigger factories
		/// are handed this mission, and the scheduler is created after missionCommands is filled.
		/// </summary>
		public Mission(MissionData missionData, StarSystem location, State state) {
			this.state = state;

			Debug.Log("Starting up mission: "+missionData.displayName);

			mustCompleteObjectives = new Dictionary<string, IMissionObjective>();
			mustNotFailObjectives = new Dictionary<string, IMissionObjective>();
			allConditions = new Dictionary<IMissionCondition, string>();
			this.missionData = missionData;

			ObjectiveFactory objectiveFactory = new ObjectiveFactory();
			TriggerFactory triggerFactory = new TriggerFactory();

			this.location = location;
			// Links whose isUsable is false at construction are never entered here; only a saved
			// game can change the list.
			for(int i = 0; i < location.links.Count; i++) {
				if(location.links[i].isUsable) {
					enterableWormholes.Add(location.links[i]);
				}
			}

			refreshMissionItemGroups();

			objectives = new Dictionary<string, IMissionObjective>();
			for(int i = 0; i < missionData.objectives.Count; i++) {
				// Unspecified fields are filled from the mission's shared conditions pool before
				// the factory builds the objective.
				ConditionInfo.fillUnspecifiedFields(missionData.objectives[i],missionData.getConditionsPool());
				// Objectives are not guarded, so a duplicate refName or a factory exception stops
				// construction of the whole mission.
				objectives.Add(missionData.objectives[i].refName,objectiveFactory.getMissionObjective(this,missionData.objectives[i]));
				allConditions.Add(objectives[missionData.objectives[i].refName].getCondition(),missionData.objectives[i].refName);
			}

			triggers = new Dictionary<string, IMissionTrigger>();
			for(int i = 0; i < missionData.triggers.Count; i++) {
				// A trigger that throws while being built is logged and skipped, so the mission
				// still loads without it; if the exception comes from the allConditions.Add, the
				// trigger stays in triggers with no reverse entry.
				try {
					ConditionInfo.fillUnspecifiedFields(missionData.triggers[i],missionData.getConditionsPool());
					triggers.Add(missionData.triggers[i].refName,triggerFactory.getMissionTrigger(this,missionData.triggers[i]));
					allConditions.Add(triggers[missionData.triggers[i].refName].getCondition(),missionData.triggers[i].refName);
				}
				catch (Exception e) {
					Debug.LogError("Handled exception: "+e.Message);
					continue;
				}
			}

			missionTimers = new Dictionary<string, MissionTimer>();
			for(int i = 0; i < missionData.missionTimers.Count; i++) {
				missionTimers.Add(missionData.missionTimers[i].refName,new MissionTimer(this,missionData.missionTimers[i]));
			}

			missionCommands = new Dictionary<string, CommandData>();
			for(int i = 0; i < missionData.commands.Count; i++) {
				missionCommands.Add(missionData.commands[i].refName,missionData.commands[i]);
			}

			commandScheduler = new CommandScheduler(this);

			battleReportService = Service<BattleReportService>.GetInstance();

			factions = state.factionStates;
		}

		/// <summary>
		/// Returns null for a null name or an unknown name instead of throwing, so callers can pass
		/// optional group names straight through.
		/// </summary>
		public MissionItemGroup GetItemGroupByName(string refName) {
            if (refName == null) return null;
            return missionItemGroups.TryGetValue(refName, out var missionItemGroup) ? missionItemGroup : null;
        }

		/// <summary>
		/// Replaces the dictionary, so groups built earlier are dropped from lookup and a fresh
		/// group is created from each ItemGroupData.
		/// </summary>
		public void refreshMissionItemGroups() {
			missionItemGroups = new Dictionary<string, MissionItemGroup>();
			for(int i = 0; i < missionData.itemGroups.Count; i++) {
				addMissionItemGroup(missionData.itemGroups[i]);
			}
		}

		public void addMissionItemGroup(ItemGroupData missionItemGroup) {
			// A duplicate refName makes Dictionary.Add throw.
			missionItemGroups.Add(missionItemGroup.refName,new MissionItemGroup(this,missionItemGroup,state));
		}

		/// <summary>
		/// Goes to the campaign package every call; when it returns an asset, the value returned
		/// comes from the cache, so it is the instance first stored under that name. A null result
		/// is returned as null and nothing is cached.
		/// </summary>
		public T loadAsset<T>(string assetName) where T : UnityEngine.Object {
			T asstToGet;
			asstToGet = missionData.getCampaignPackage().loadAsset<T>(assetName);
			if (asstToGet != null) {
				if(!loadedAssets.ContainsKey(assetName) && asstToGet != null) {
					loadedAssets.Add(assetName,asstToGet);
				}

				return (T)loadedAssets[assetName];
			}
			else {
				return null;
			}
		}

		public BattleReportService getBattleReportService() {
			return battleReportService;
		}

		/// <summary>
		/// Ships of the local player faction are never destroy targets; otherwise a ship counts if
		/// any active DestroyTargets or DestroyAllFaction objective lists it among its target
		/// ships.
		/// </summary>
		public bool isDestroyTarget(ShipStock ship) {
			if(ship.getFaction() == factions.localPlayerFaction) {
				return false;
			}
			else {
				foreach(KeyValuePair<string,IMissionObjective> kv in objectives) {
					if(kv.Value.isActive() && kv.Value.getCondition() is DestroyTargetsCondition && kv.Value.getCondition().getTargetShips().Contains(ship)) {
						return true;
					}
				}
				foreach(KeyValuePair<string,IMissionObjective> kv in objectives) {
					if(kv.Value.isActive() && kv.Value.getCondition() is DestroyAllFactionCondition && kv.Value.getCondition().getTargetShips().Contains(ship)) {
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Dock-with-item-group objectives count here too, so docking targets are shown as capture
		/// targets; local player ships are excluded first.
		/// </summary>
		public bool isCaptureTarget(ShipStock ship) {
			if(ship.getFaction() == factions.localPlayerFaction) {
				return false;
			}
			else {
				foreach(KeyValuePair<string,IMissionObjective> kv in objectives) {
					if((kv.Value.isActive() && kv.Value.getCondition() is CaptureTargetsCondition) || (kv.Value.isActive() && kv.Value.getCondition() is DockWithItemGroupCondition)) {
						if(kv.Value.getCondition().getTargetShips().Contains(ship)) {
							return true;
						}
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Unlike the destroy and capture checks, there is no faction filter, so the player's own
		/// ships can be protect targets; evac targets also count.
		/// </summary>
		public bool isProtectTarget(ShipStock ship) {
			foreach(KeyValuePair<string,IMissionObjective> kv in objectives) {
				if((kv.Value.isActive() && kv.Value.getCondition() is DefendTargetsCondition) || (kv.Value.isActive() && kv.Value.getCondition() is EvacTargetsCondition)) {
					if(kv.Value.getCondition().getTargetShips().Contains(ship)) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// True when any active ApproachTargets objective lists the ship.
		/// </summary>
		public bool isApproachTarget(ShipStock ship) {
			foreach(KeyValuePair<string,IMissionObjective> kv in objectives) {
				if(kv.Value.isActive()) {
					if(kv.Value.getCondition() is ApproachTargetsCondition) {
						if(kv.Value.getCondition().getTargetShips().Contains(ship)) {
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// True when any active DestroyAllTurrets objective lists the ship among its targets.
		/// </summary>
		public bool isDestroyTurretsTarget(ShipStock ship) {
			foreach(KeyValuePair<string,IMissionObjective> kv in objectives) {
				if(kv.Value.isActive() && kv.Value.getCondition() is DestroyAllTurretsCondition) {
					if(kv.Value.getCondition().getTargetShips().Contains(ship)) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Checks the ship itself rather than the objective's targets: any active Evac objective
		/// makes every jump gate whose ops leads to an enterable wormhole a destination. A gate
		/// with null ops never qualifies.
		/// </summary>
		public bool isEvacDestination(ShipStock ship) {
			foreach(KeyValuePair<string,IMissionObjective> kv in objectives) {
				if(kv.Value.isActive() && kv.Value.getCondition() is EvacTargetsCondition) {
					if(ship.getGameData<ShipData>().isJumpGate) {
						if(ship.ops != null && enterableWormholes.Contains(ship.ops.jumpsTo))
							return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Sorts the links by owner: the last link owned by the player becomes allied and the last
		/// owned by an enemy becomes enemy, while the first unowned link becomes neutral. For links
		/// A (player), B (unowned), C (enemy) the result is A, B, C; with only A owned by the
		/// player all three are A.
		/// </summary>
		public void initialiseWormholeDestinations() {
			// Faction data is read from the supervisor's current match state here, not from the
			// State passed to the constructor.
			var fs = Service<SupervisorService>.GetInstance().match.state.factionStates;
			for(var i = 0; i < location.links.Count; i++) {
				var owners = location.links[i].getOwners();
				// Only the first owner is looked at, so a link with a different owner at index 0
				// is judged by that owner alone.
				if (owners.Count > 0) {
					if (owners[0] == fs.localPlayerFaction) {
						alliedWormholeDestination = location.links[i];
					} else if (fs.factionDataCollection.getEnemies(fs.localPlayerFaction).Contains(owners[0])) {
						enemyWormholeDestination = location.links[i];
					}
				} else {
					if (neutralWormholeDestination == null) {
						neutralWormholeDestination = location.links[i];
					}
				}
			}

			// The fallbacks need at least one link, since links[0] throws on an empty list; after
			// them allied and neutral are never null unless links[0] itself is.
			if (alliedWormholeDestination == null) {
				alliedWormholeDestination = location.links[0];
			}

			if (neutralWormholeDestination == null) {
				neutralWormholeDestination = alliedWormholeDestination;
			}

			if (enemyWormholeDestination == null) {
				if (neutralWormholeDestination != null) {
					enemyWormholeDestination = neutralWormholeDestination;
				}
				else {
					enemyWormholeDestination = location.links[0];
				}
			}
		}

		/// <summary>
		/// Callers should use this only after startMission, because the destinations are null until
		/// initialiseWormholeDestinations runs.
		/// </summary>
		public StarSystem getDestination(CommandWormholeTypes wType) {
			switch(wType) {
				case CommandWormholeTypes.Allied:
					return alliedWormholeDestination;
				case CommandWormholeTypes.Neutral:
					return neutralWormholeDestination;
				case CommandWormholeTypes.Enemy:
					return enemyWormholeDestination;
				default:
					Debug.LogError("Wormhole destination not found");
					return null;
			}
		}
		/// <summary>
		/// Order per tick: clock time, then timers, then active objectives, then active triggers,
		/// then the command scheduler, so conditions see this tick's timer state and commands run
		/// after conditions.
		/// </summary>
		public void update() {
			missionTime = Service<MapClockService>.GetInstance().getMapTime();
			foreach(KeyValuePair<string,MissionTimer> kv in missionTimers) {
				kv.Value.update();
			}

			foreach(KeyValuePair<string,IMissionObjective> kv in objectives) {
				if(kv.Value.isActive()) {
					kv.Value.continuousEvaluate();
				}
			}

			foreach(KeyValuePair<string,IMissionTrigger> kv in triggers) {
				if(kv.Value.isActive()) {
					kv.Value.continuousEvaluate();
				}
			}

			commandScheduler.update();
		}

		/// <summary>
		/// With fromSavedGame set, no condition is activated here, because importStateData has
		/// already activated the saved ones without events.
		/// </summary>
		public void startMission(bool fromSavedGame = false) {
			if (active == false) {
				active = true;

				initialiseWormholeDestinations();

				// Subscribing before activation lets condition-state events raised during
				// activation reach checkMissionState.
				Service<SupervisorService>.GetInstance().events.MissionConditionStateChange += checkMissionState;
				Service<SupervisorService>.GetInstance().events.DockingCompleted += dockingCompletedHandler;

				if(!fromSavedGame) {
					foreach(KeyValuePair<string,IMissionObjective> kv in objectives) {
						if(kv.Value.isActiveAtStart()) {
							kv.Value.activate();
						}
					}

					foreach(KeyValuePair<string,IMissionTrigger> kv in triggers) {
						if(kv.Value.isActiveAtStart()) {
							kv.Value.activate();
						}
					}
				}

                // Analytics is sent only outside the editor and is flushed at once.
                if (!Application.isEditor)
                {
                    string eventName = "missionStart";
                    Dictionary<string, object> para = new Dictionary<string, object>();
                    para.Add("prefabName", missionData.refName);
                    para.Add("displayName", missionData.displayName);
                    para.Add("playerFunds", state.factionStates.getFunds(state.factionStates.localPlayerFaction.factionId));
                    Analytics.CustomEvent(eventName, para);
                    Analytics.FlushEvents();
                }

            }
        }

		/// <summary>
		/// For each docked ops whose ship stock names an item group, e.source is added to that
		/// group; names of unknown groups, and null names (which pass the empty check), resolve to
		/// no group and are ignored.
		/// </summary>
		private void dockingCompletedHandler(object sender, GameEventArgsOps e) {
			for(int i = 0; i < e.ops.Count; i++) {
				if (e.ops[i].databaseShip.shipStock.commandDockingAddToItemGroup != "") {
					var missionItemGroup = GetItemGroupByName(e.ops[i].databaseShip.shipStock.commandDockingAddToItemGroup);
					if (missionItemGroup != null) missionItemGroup.addExistingShip(e.source);
				}
			}
		}

		/// <summary>
		/// Unsubscribing, deactivation and analytics run only on the first call while active, but
		/// group cleanup, clearing the location and restoring hidden ships run on every call.
		/// </summary>
		public void endMission() {
			if(active == true) {
				active = false;

				Service<SupervisorService>.GetInstance().events.MissionConditionStateChange -= checkMissionState;
				Service<SupervisorService>.GetInstance().events.DockingCompleted -= dockingCompletedHandler;

				foreach(KeyValuePair<string,IMissionObjective> kv in objectives) {
					if(kv.Value.isActive()) {
						kv.Value.deactivate();
					}
				}

				foreach(KeyValuePair<string,IMissionTrigger> kv in triggers) {
					if(kv.Value.isActive()) {
						kv.Value.deactivate();
					}
				}

                if (!Application.isEditor)
                {
                    string eventName = "missionEnd";
                    Dictionary<string, object> para = new Dictionary<string, object>();
                    para.Add("prefabName", missionData.refName);
                    para.Add("displayName", missionData.displayName);
                    para.Add("playerFunds", state.factionStates.getFunds(state.factionStates.localPlayerFaction.factionId));
                    Analytics.CustomEvent(eventName, para);
                    Analytics.FlushEvents();
                }
            }

			foreach(KeyValuePair<string,MissionItemGroup> kv in missionItemGroups) {
				kv.Value.cleanUp();
			}

			// Hidden ships are restored after the item groups have cleaned up.
			location.clearMission(this);
			restoreUnpopulatedShips();
		}

		/// <summary>
		/// Each populate mode selects the factions allowed to stay visible: everything keeps all
		/// factions, the asteroid modes keep world and player, and the items-only modes keep the
		/// player alone. The NoStation modes also hide stations of allowed factions.
		/// </summary>
		public void hideUnpopulatedShips() {
			List<Faction> allowedFactions = null;
			switch(missionData.populateMode) {
				case MissionData.PopulateMode.Everything:
					allowedFactions = new List<Faction>(state.factionStates.factionDataCollection.factions);
					break;
				case MissionData.PopulateMode.MissionItemsAndAsteroids:
				case MissionData.PopulateMode.MissionItemsAndAsteroidsNoStation:
					allowedFactions = new List<Faction>(new Faction[]{state.factionStates.worldFaction,state.factionStates.localPlayerFaction});
					break;
				case MissionData.PopulateMode.MissionItemsOnly:
				case MissionData.PopulateMode.MissionItemsOnlyNoStation:
					allowedFactions = new List<Faction>(new Faction[]{state.factionStates.localPlayerFaction});
					break;
			}

			bool noStations = missionData.populateMode == MissionData.PopulateMode.MissionItemsAndAsteroidsNoStation || missionData.populateMode == MissionData.PopulateMode.MissionItemsOnlyNoStation;

			List<ShipStock> ships = location.getAllShips(null,true);
			for(int i = 0; i < ships.Count; i++) {
				// Only Active and Hyperspace ships change status; the HiddenDuringMission variants
				// let restoreUnpopulatedShips know exactly which ones to bring back.
				if(!allowedFactions.Contains(ships[i].getFaction()) || (noStations && ships[i].getGameData<ShipData>().isStation)) {
					switch(ships[i].getStatus()) {
                        case StockItemStatus.Active:
							ships[i].setStatus(StockItemStatus.Active_HiddenDuringMission);
							break;
						case StockItemStatus.Hyperspace:
							ships[i].setStatus(StockItemStatus.Hyperspace_HiddenDuringMission);
							break;
						default:
							break;
					}
				}
			}
		}

		/// <summary>
		/// Reverses hideUnpopulatedShips by mapping each HiddenDuringMission status back to its
		/// plain form; other statuses are left as they are.
		/// </summary>
		public void restoreUnpopulatedShips() {
			List<ShipStock> ships = location.getAllShips(null,true);
			for(int i = 0; i < ships.Count; i++) {
				switch(ships[i].getStatus()) {
                    case StockItemStatus.Active_HiddenDuringMission:
						ships[i].setStatus(StockItemStatus.Active);
						break;
					case StockItemStatus.Hyperspace_HiddenDuringMission:
						ships[i].setStatus(StockItemStatus.Hyperspace);
						break;
					default:
						break;
				}
			}
		}

		/// <summary>
		/// A reward is granted if its objectiveLink is empty or names an objective that is Complete
		/// when this first runs; an unknown link grants nothing. Later calls return the same list
		/// even if objective states have changed since.
		/// </summary>
		public List<UnboxedDrop> postMissionResolve() {
			if (!postMissionResolved) {
				postMissionRewards = new List<UnboxedDrop>();
				for (int i = 0; i < missionData.rewards.Count; i++) {
					if (missionData.rewards[i].objectiveLink == "" || (
							objectives.ContainsKey(missionData.rewards[i].objectiveLink) &&
							objectives[missionData.rewards[i].objectiveLink].getConditionCompletionState() == ConditionCompletionState.Complete)
					   ) {
						postMissionRewards.Add(
							new UnboxedDrop(
								Service<AwardFactory>.GetInstance()
									.create(missionData.rewards[i], location))
						);
					}
				}
				postMissionResolved = true;
			}

			return postMissionRewards;
		}

		/// <summary>
		/// Failed or Complete is final, because evaluation only runs while the mission is
		/// Incomplete.
		/// </summary>
		public void checkMissionState(object sender, MissionConditionArgs missionObjectiveArgs) {
			if(missionState == ConditionCompletionState.Incomplete) {
				var assumedMissionState = ConditionCompletionState.Incomplete;
				int numberOfActiveFailedObjectives = 0;
				// Any active must-not-fail objective that has failed fails the mission at once,
				// before must-complete objectives are looked at.
				foreach(KeyValuePair<string, IMissionObjective> kv in mustNotFailObjectives) {
					if(kv.Value.isActive() && kv.Value.getConditionCompletionState() == ConditionCompletionState.Failed) {
						numberOfActiveFailedObjectives++;
					}
				}
				if(numberOfActiveFailedObjectives > 0) {
					assumedMissionState = ConditionCompletionState.Failed;
				} else {
					int numberOfActiveIncompleteObjectives = 0;
					int numberOfActiveCompletedObjectives = 0;
					int numberOfActiveFailedMustCompleteObjectives = 0;
					foreach(KeyValuePair<string, IMissionObjective> kv in mustCompleteObjectives) {
						// An objective is counted if it is active or already complete, so
						// objectives that completed and then deactivated still count, while
						// inactive incomplete or failed ones are ignored.
						if(kv.Value.isActive() || (kv.Value.getConditionCompletionState() == ConditionCompletionState.Complete)) {
							if(kv.Value.getConditionCompletionState() == ConditionCompletionState.Failed) {
								numberOfActiveFailedMustCompleteObjectives++;
							} else if(kv.Value.getConditionCompletionState() == ConditionCompletionState.Complete) {
								numberOfActiveCompletedObjectives++;
							} else if(kv.Value.getConditionCompletionState() == ConditionCompletionState.Incomplete) {
								numberOfActiveIncompleteObjectives++;
							}
						}
					}
					// Example: A complete and inactive, B active and incomplete gives Incomplete;
					// once B completes it gives Complete. With nothing counted the state stays
					// Incomplete.
					if(numberOfActiveFailedMustCompleteObjectives > 0) {
						assumedMissionState = ConditionCompletionState.Failed;
					} else if(numberOfActiveIncompleteObjectives > 0) {
						assumedMissionState = ConditionCompletionState.Incomplete;
					} else if(numberOfActiveCompletedObjectives > 0 && numberOfActiveIncompleteObjectives == 0 && numberOfActiveFailedMustCompleteObjectives == 0) {
						assumedMissionState = ConditionCompletionState.Complete;
					}
				}
				setMissionState(assumedMissionState);
			}
		}

		/// <summary>
		/// Only a real change fires the supervisor event; any final state also finalises the battle
		/// report, even when the report belongs to a different mission and only an error is logged.
		/// </summary>
		public void setMissionState(ConditionCompletionState newState) {
			if(newState != missionState) {
				missionState = newState;
                Debug.Log("Mission STATE: " + missionState.ToString());
				Service<SupervisorService>.GetInstance().events.FireMissionStateChange(this);
				if(missionState != ConditionCompletionState.Incomplete) {
					if(this != battleReportService.getBattleReport().mission) {
						Debug.LogError("Missions are different: "+missionData.displayName+" v "+battleReportService.getBattleReport().mission.missionData.displayName);
					}
					battleReportService.finaliseBattleReport();
				}
			}
		}

		/// <summary>
		/// Adding re-evaluates at once, so an objective that has already failed or completed can
		/// end the mission straight away. An unknown name throws from the objectives lookup.
		/// </summary>
		public void addToMustCompleteObjectives(string objectiveRefName) {
			if(!mustCompleteObjectives.ContainsKey(objectiveRefName)) {
				mustCompleteObjectives.Add(objectiveRefName,objectives[objectiveRefName]);
				checkMissionState(null,new MissionConditionArgs(){missionCondition = objectives[objectiveRefName]});
			}
		}

		/// <summary>
		/// Removing can end the mission: if the removed objective was the last incomplete one and
		/// others are complete, the re-check gives Complete.
		/// </summary>
		public void removeFromMustCompleteObjectives(string objectiveRefName) {
			if(mustCompleteObjectives.ContainsKey(objectiveRefName)) {
				mustCompleteObjectives.Remove(objectiveRefName);
				checkMissionState(null,new MissionConditionArgs(){missionCondition = objectives[objectiveRefName]});
			}
		}

		/// <summary>
		/// Adding re-evaluates at once, so an objective already active and failed fails the mission
		/// immediately.
		/// </summary>
		public void addToMustNotFailObjectives(string objectiveRefName) {
			if(!mustNotFailObjectives.ContainsKey(objectiveRefName)) {
				mustNotFailObjectives.Add(objectiveRefName,objectives[objectiveRefName]);
				checkMissionState(null,new MissionConditionArgs(){missionCondition = objectives[objectiveRefName]});
			}
		}

		/// <summary>
		/// Unlike the other three methods, this one does not re-run checkMissionState, since
		/// removing a must-not-fail objective cannot on its own decide the mission state.
		/// </summary>
		public void removeFromMustNotFailObjectives(string objectiveRefName) {
			if(mustNotFailObjectives.ContainsKey(objectiveRefName)) {
				mustNotFailObjectives.Remove(objectiveRefName);
			}
		}

		/// <summary>
		/// Unknown group names are skipped; ships held by more than one named group appear once per
		/// group.
		/// </summary>
		public List<ShipStock> getShipsFromItemGroups(List<string> itemGroupRefNames) {
			var shipStocks = new List<ShipStock>();
			for (int i = 0; i < itemGroupRefNames.Count; i++) {
				if (missionItemGroups.ContainsKey(itemGroupRefNames[i])) {
					shipStocks.AddRange(missionItemGroups[itemGroupRefNames[i]].createdShips);
				}
			}
			return shipStocks;
		}

		public List<ShipStock> getShipsFromItemGroups(List<MissionItemGroup> itemGroups) {
			var shipStocks = new List<ShipStock>();
			for (int i = 0; i < itemGroups.Count; i++) {
				shipStocks.AddRange(itemGroups[i].createdShips);
			}
			return shipStocks;
		}

		/// <summary>
		/// Throws KeyNotFoundException if the group name is unknown, unlike GetItemGroupByName.
		/// </summary>
		public bool isInItemGroup(ShipStock ship, string itemGroupRefName) {
			return missionItemGroups[itemGroupRefName].createdShips.Contains(ship) ? true : false;
		}

		/// <summary>
		/// Returns the first group in dictionary order that holds the ship, or null when none does.
		/// </summary>
		public MissionItemGroup getItemGroupForShip(ShipStock ship) {
			foreach (KeyValuePair<string, MissionItemGroup> kv in missionItemGroups) {
				if (kv.Value.createdShips.Contains(ship)) {
					return kv.Value;
				}
			}
			return null;
		}

		/// <summary>
		/// When a cutscene is skipped, the scheduler is advanced by the seconds the cutscene had
		/// left, so timed commands stay in step.
		/// </summary>
		public void cutsceneEnded(CutsceneArgs args) {
			if(args.skipTime) {
				commandScheduler.jumpSeconds(args.secondsRemaining);
			}
		}

		/// <summary>
		/// Each condition state is tagged with its owner's refName so that importStateData can
		/// route it back; objectives and triggers share that name space in the saved list.
		/// </summary>
		public MissionStateData exportStateData() {
			var data = new MissionStateData();

			data.missionTime = missionTime;
			data.missionState = missionState;

			foreach(KeyValuePair<string,IMissionObjective> kv in objectives) {
				if(kv.Value.isActive()) {
					data.activeObjectives.Add(kv.Key);
				}
				var tempConditionState = kv.Value.getConditionState();
				if(tempConditionState != null) {
					tempConditionState.conditionRefName = kv.Key;
					data.missionConditionStateData.Add(tempConditionState);
				}
			}

			foreach(KeyValuePair<string,IMissionTrigger> kv in triggers) {
				if(kv.Value.isActive()) {
					data.activeTriggers.Add(kv.Key);
				}
				var tempConditionState = kv.Value.getConditionState();
				if(tempConditionState != null) {
					tempConditionState.conditionRefName = kv.Key;
					data.missionConditionStateData.Add(tempConditionState);
				}
			}

			foreach(KeyValuePair<string,MissionTimer> kv in missionTimers) {
				data.timers.Add(kv.Value.exportStateData());
			}

			foreach(KeyValuePair<string,IMissionObjective> kv in mustCompleteObjectives) {
				data.mustCompleteObjectives.Add(kv.Key);
			}

			foreach(KeyValuePair<string,IMissionObjective> kv in mustNotFailObjectives) {
				data.mustNotFailObjectives.Add(kv.Key);
			}

			foreach(KeyValuePair<string,MissionItemGroup> kv in missionItemGroups) {
				data.missionItemGroups.Add(kv.Value.exportStateData());
			}

			data.scheduledCommands = commandScheduler.exportStateData();

			for(int i = 0; i < enterableWormholes.Count; i++) {
				data.enterableWormholes.Add(enterableWormholes[i].refName);
			}

			// Needs a MissionMessageManager in the scene, since its result is used without a null
			// check.
			var missionMessageManager = UnityEngine.Object.FindObjectOfType<MissionMessageManager>();
			data.activeMissionMessages = missionMessageManager.exportStateData();


			return data;
		}

		/// <summary>
		/// Expects a freshly built mission: the must-complete and must-not-fail sets must be empty,
		/// because Add throws on duplicate keys, and every saved name must exist in this mission's
		/// data or the lookups throw.
		/// </summary>
		public void importStateData(MissionStateData data) {
			// Setting missionState directly skips setMissionState, so loading fires no
			// state-change event and does not finalise the battle report.
			missionState = data.missionState;

			for(int i = 0; i < data.activeObjectives.Count; i++) {
				// Activating without events keeps restored conditions from firing their usual
				// activation reactions, which already happened before the save.
				objectives[data.activeObjectives[i]].activate(withoutEvents:true);
			}

			for(int i = 0; i < data.activeTriggers.Count; i++) {
				triggers[data.activeTriggers[i]].activate(withoutEvents:true);
			}

			for(int i = 0; i < data.timers.Count; i++) {
				missionTimers[data.timers[i].refName].importStateData(data.timers[i]);
			}

			for(int i = 0; i < data.mustCompleteObjectives.Count; i++) {
				mustCompleteObjectives.Add(data.mustCompleteObjectives[i],objectives[data.mustCompleteObjectives[i]]);
			}

			for(int i = 0; i < data.mustNotFailObjectives.Count; i++) {
				mustNotFailObjectives.Add(data.mustNotFailObjectives[i],objectives[data.mustNotFailObjectives[i]]);
			}

			for(int i = 0; i < data.missionItemGroups.Count; i++) {
				missionItemGroups[data.missionItemGroups[i].refName].importStateData(data.missionItemGroups[i]);
			}

			// Condition states are applied after activation, so saved progress overwrites whatever
			// activation set up; a name found in both objectives and triggers is applied to both.
			for(int i = 0; i < data.missionConditionStateData.Count; i++) {
				if(objectives.ContainsKey(data.missionConditionStateData[i].conditionRefName)) {
					objectives[data.missionConditionStateData[i].conditionRefName].setConditionState(data.missionConditionStateData[i]);
				}
				if(triggers.ContainsKey(data.missionConditionStateData[i].conditionRefName)) {
					triggers[data.missionConditionStateData[i].conditionRefName].setConditionState(data.missionConditionStateData[i]);
				}
			}

			commandScheduler.importStateData(data.scheduledCommands);

			// The saved list replaces the one built from usable links at construction time.
			enterableWormholes.Clear();
			for(int i = 0; i < data.enterableWormholes.Count; i++) {
				enterableWormholes.Add(state.starMap.findByRefName(data.enterableWormholes[i]));
			}
		}

		/// <summary>
		/// The target name is looked up in a fixed order: commands, then objectives, then triggers,
		/// then timers, so a name used by more than one kind reaches only the first. Commands
		/// accept only "execute", the others only "activate" and "deactivate"; anything else is
		/// ignored.
		/// </summary>
		public void nodeDispatcher(Output output) {
			if(missionCommands.ContainsKey(output.targetRefName)) {
				if(output.targetInputName == "execute") {
					commandScheduler.run(missionCommands[output.targetRefName]);
				}
			} else if(objectives.ContainsKey(output.targetRefName)) {
				if(output.targetInputName == "activate") {
					objectives[output.targetRefName].activate();
				} else if(output.targetInputName == "deactivate") {
					objectives[output.targetRefName].deactivate();
				}
			} else if(triggers.ContainsKey(output.targetRefName)) {
				if(output.targetInputName == "activate") {
					triggers[output.targetRefName].activate();
				} else if(output.targetInputName == "deactivate") {
					triggers[output.targetRefName].deactivate();
				}
			} else if(missionTimers.ContainsKey(output.targetRefName)) {
				if(output.targetInputName == "activate") {
					missionTimers[output.targetRefName].activate();
				} else if(output.targetInputName == "deactivate") {
					missionTimers[output.targetRefName].deactivate();
				}
			}


		}
	}
}
