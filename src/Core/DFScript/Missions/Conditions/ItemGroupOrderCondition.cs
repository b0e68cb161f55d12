/*
 * Checks whether ships of a source item group are carrying out a given kind of order: intercepting
 * or attacking a target item group, mining, or otherwise moving to a position. The order kind, the
 * source-matching mode and the definition-based prefab list are all set up in activate, so
 * evaluate relies on activate having run first. Evaluation is triggered by move, attack and
 * general order events, by new ships, and by polling through continuousEvaluate on ticker ticks,
 * so changes that raise none of those events are still seen. Each pass sets Complete, Incomplete
 * or, for interception only, Failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace JALNERO.Core.DFScript.Missions.Conditions
{
    /// <summary>
    /// Condition which checks if the source item group have received an order to to a target item group.
    /// </summary>
    public class ItemGroupOrderCondition : BaseMissionCondition, IMissionCondition
    {
        [Attributes.ExposeInEditor]
        [Attributes.MapsToParameter(0)]
        public Data.ItemGroupData sourceItemGroup;

        [Attributes.ExposeInEditor]
        [Attributes.MapsToParameter(1)]
        public bool sourceMustMatchGroupByDefinition;

        [Attributes.ExposeInEditor]
        [Attributes.MapsToParameter(2)]
        public ConditionOrderType orderType;

        [Attributes.ExposeInEditor]
        [Attributes.MapsToParameter(3)]
        [Attributes.EditorShowIf("orderType", ConditionOrderType.Intercept)]
        public Data.ItemGroupData itemGroupToBeIntercepted;

        [Attributes.ExposeInEditor]
        [Attributes.MapsToParameter(4)]
        [Attributes.EditorShowIf("orderType", ConditionOrderType.Attack)]
        public Data.ItemGroupData itemGroupToBeAttacked;


        /// <summary>
        /// Parsed from the "orderType" parameter in activate; any value other than Intercept,
        /// Attack or Drill is handled as a move-to-position check.
        /// </summary>
        private ConditionOrderType orderTypeCheck;
        /// <summary>
        /// Prefab names from the source group's definition, one entry per counted item: an item of
        /// prefab A with count 2 and one of B with count 1 gives A, A, B.
        /// </summary>
        private List<string> sourceShipDataList;
        /// <summary>
        /// When true, source ships are found by prefab name across the location instead of by the
        /// group's created ships.
        /// </summary>
        private bool useDefinition;
        private Ticker continuousEvaluateTicker;

        List<GameState.Stock.ShipStock> sourceShips = new List<GameState.Stock.ShipStock>();
        List<GameState.Stock.ShipStock> targetShips = new List<GameState.Stock.ShipStock>();

        public ItemGroupOrderCondition(Mission mission, global::JALNERO.Data.DFScript.DFScriptController.ConditionData missionConditionData)
            : base(mission, missionConditionData)
        {
            // continuousEvaluate calls evaluate only when this ticker reports a tick.
            continuousEvaluateTicker = new Ticker(1f);
        }

        public override void evaluate()
        {
            int destroyedCount = 0;

            if (!useDefinition)
            {
                // Default mode: exactly the ships the mission created for the named source group.
                sourceShips = mission.missionItemGroups[missionConditionData.parameterData.getValue("sourceItemGroup")].createdShips;
            }
            else
            {
                // Definition mode takes every ship returned for the world faction at the location
                // whose prefab name is in the list, so any ship of a matching type counts, not
                // only those created for the group, and the per-prefab counts in the list do not
                // limit how many match.
                sourceShips = mission.location.getAllShips(mission.state.factionStates.worldFaction, false).Where(x => sourceShipDataList.Contains(x.getGameData<Data.ShipData>().getPrefabName())).ToList();

                Debug.Log("SOURCESHIPS:" + sourceShips.Count);
            }

            if (orderTypeCheck == ConditionOrderType.Intercept)
            {
                bool orderObserved = false;

                // destroyedCount is reset for each source ship that has ops, so each target ship
                // is counted at most once when compared against the target count below.
                targetShips = mission.missionItemGroups[missionConditionData.parameterData.getValue("itemGroupToBeIntercepted")].createdShips;


                // Ships without ops are skipped; if no source ship has ops, destroyedCount stays 0
                // and the Failed branch cannot be reached.
                for (int a = 0; a < sourceShips.Count; a++)
                {
                    if (sourceShips[a].ops != null)
                    {
                        destroyedCount = 0;
                        // Destroyed targets are counted instead of tested, so isIntercepting is
                        // only asked about targets still alive.
                        for (int b = 0; b < targetShips.Count; b++)
                        {
                            if (targetShips[b].isDestroyed())
                            {
                                destroyedCount++;
                            }
                            else if (sourceShips[a].ops.aiControl.isIntercepting(targetShips[b].ops))
                            {
                                orderObserved = true;
                            }
                        }
                    }
                }

                // Failed needs at least one destroyed target and all of them destroyed: 3 of 3
                // destroyed fails, while 2 of 3 leaves the result to orderObserved; an empty
                // target group never fails.
                if (destroyedCount > 0 && destroyedCount >= targetShips.Count)
                {
                    setConditionCompletionState(ConditionCompletionState.Failed);
                }
                else if (orderObserved)
                {
                    setConditionCompletionState(ConditionCompletionState.Complete);
                }
                else
                {
                    setConditionCompletionState(ConditionCompletionState.Incomplete);
                }
            }
            else if (orderTypeCheck == ConditionOrderType.Attack)
            {
                bool orderObserved = false;

                // This branch also counts destroyed targets but has no Failed outcome; only
                // whether any source ship is attacking a living target decides the state.
                targetShips = mission.missionItemGroups[missionConditionData.parameterData.getValue("itemGroupToBeAttacked")].createdShips;

                // Counts source ships that have ops and only gates the logging below.
                int srcShips = 0;

                for (int a = 0; a < sourceShips.Count; a++)
                {
                    if (sourceShips[a].ops != null)
                    {
                        srcShips++;
                        destroyedCount = 0;

                        for (int b = 0; b < targetShips.Count; b++)
                        {
                            if (targetShips[b].isDestroyed())
                            {
                                destroyedCount++;
                            }
                            else if (sourceShips[a].ops.aiControl.isAttacking(targetShips[b].ops))
                            {
                                orderObserved = true;
                            }
                        }
                    }
                }

                if (srcShips > 0)
                {
                    Debug.Log("EVAL ATTACK: " + orderObserved);
                    Debug.Log("Source ship count: " + sourceShips.Count);
                    Debug.Log("Dest: " + destroyedCount);
                    Debug.Log("Total: " + targetShips.Count);
                }

                if (orderObserved)
                {
                    setConditionCompletionState(ConditionCompletionState.Complete);
                }
                else
                {
                    setConditionCompletionState(ConditionCompletionState.Incomplete);
                }
            }

            else if (orderTypeCheck == ConditionOrderType.Drill)
            {
                bool orderObserved = false;

                // Completes when any source ship with ops reports isMining; no target group is
                // involved.
                for (int a = 0; a < sourceShips.Count; a++)
                {
                    if (sourceShips[a].ops != null)
                    {
                        if (sourceShips[a].ops.aiControl.isMining())
                        {
                            orderObserved = true;
                        }
                    }
                }

                if (orderObserved)
                {
                    setConditionCompletionState(ConditionCompletionState.Complete);
                }
                else
                {
                    setConditionCompletionState(ConditionCompletionState.Incomplete);
                }
            }
            else
            {
                // Fallback for every other order type: completes when any source ship with ops has
                // the MoveToPosition job.
                bool orderObserved = false;

                Debug.Log(sourceShips.Count);

                for (int a = 0; a < sourceShips.Count; a++)
                {
                    if (sourceShips[a].ops != null)
                    {
                        if (sourceShips[a].ops.aiControl.state.job == Tactical.Ship.AI.Job.MoveToPosition)
                        {
                            orderObserved = true;
                        }
                        Debug.Log(sourceShips[a].ops.aiControl.state.job);
                    }
                }

                if (orderObserved)
                {
                    setConditionCompletionState(ConditionCompletionState.Complete);
                }
                else
                {
                    setConditionCompletionState(ConditionCompletionState.Incomplete);
                }
            }

        }

        /// <summary>
        /// The order details in the event are not inspected; any order event triggers a full
        /// re-evaluation.
        /// </summary>
        public void itemMultipleEventHandler(object sender, Events.Args.GameEventArgsOrderInfo args)
        {
            evaluate();
        }

        /// <summary>
        /// New ships trigger evaluation so ships created for the source or target groups are taken
        /// into account.
        /// </summary>
        public override void itemEventHandler(object sender, Events.Args.GameEventArgs args)
        {
            evaluate();
        }

        public override void activate(bool withoutEvents = false)
        {
            onActivate(withoutEvents);

            // Enum.Parse throws if the parameter holds no valid ConditionOrderType name, so a bad
            // value fails at activation rather than during evaluation.
            orderTypeCheck = (ConditionOrderType)Enum.Parse(typeof(ConditionOrderType), missionConditionData.parameterData.getValue("orderType"));
            Service<Supervisor.SupervisorService>.GetInstance().events.MoveOrderGiven += itemMultipleEventHandler;
            Service<Supervisor.SupervisorService>.GetInstance().events.AttackOrderGiven += itemMultipleEventHandler;
            Service<Supervisor.SupervisorService>.GetInstance().events.GeneralOrderGiven += itemMultipleEventHandler;
            Service<Supervisor.SupervisorService>.GetInstance().events.NewShip += itemEventHandler;

            // Rebuilt on every activation; only definition item groups whose refName equals the
            // source group parameter contribute.
            sourceShipDataList = new List<string>();
            for (int a = 0; a < mission.missionData.itemGroups.Count; a++)
            {
                if (missionConditionData.parameterData.getValue("sourceItemGroup") == mission.missionData.itemGroups[a].refName)
                {
                    for (int b = 0; b < mission.missionData.itemGroups[a].items.Count; b++)
                    {
                        for (int c = 0; c < mission.missionData.itemGroups[a].items[b].count; c++)
                        {
                            sourceShipDataList.Add(mission.missionData.itemGroups[a].items[b].shipPresetData.shipPrefabName);
                        }
                    }
                }
            }
            sourceShipDataList.Sort();

            // A missing or unparsable value selects the default group-based mode.
            if (!bool.TryParse(missionConditionData.parameterData.getValue("sourceMustMatchGroupByDefinition"), out useDefinition))
            {
                useDefinition = false;
            }
        }

        public override void deactivate()
        {
            onDeactivate();
            // Each removal mirrors an addition in activate so these handlers stop firing after
            // deactivation.
            Service<Supervisor.SupervisorService>.GetInstance().events.MoveOrderGiven -= itemMultipleEventHandler;
            Service<Supervisor.SupervisorService>.GetInstance().events.AttackOrderGiven -= itemMultipleEventHandler;
            Service<Supervisor.SupervisorService>.GetInstance().events.GeneralOrderGiven -= itemMultipleEventHandler;
            Service<Supervisor.SupervisorService>.GetInstance().events.NewShip -= itemEventHandler;
        }

        public override IList<GameState.Stock.ShipStock> getTargetShips()
        {
            // Collects ships from the condition data's item group list, not from the source or
            // target parameters.
            return mission.getShipsFromItemGroups(missionConditionData.itemGroups);
        }

        public override void continuousEvaluate()
        {
            // Polled evaluation happens only on ticks of the ticker created in the constructor.
            if (continuousEvaluateTicker.tick(true))
            {
                evaluate();
            }
        }
    }
}
