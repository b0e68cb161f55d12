/*
 * Tracks a mission condition that completes when a fighter group launched from a ship in the
 * source item group is attacking the turrets of a surviving ship in the target item group. It
 * fails once every target ship is destroyed. Both groups are resolved from parameter data on each
 * evaluation. activate hooks itemMultipleEventHandler to attack orders, and that handler
 * re-evaluates only when an ordered unit was launched from a source ship. deactivate removes the
 * handler again.
 */
using UnityEngine;
using static JALNERO.Data.GameState.StateData.TacticalStateData;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Supervisor;
using JALNERO.Core;
using JALNERO.Core.Attributes;
using JALNERO.Data;
using System.Collections.Generic;
using JALNERO.Core.Events.Args;
using JALNERO.Data.DFScript;

namespace JALNERO.Core.DFScript.Missions.Conditions
{  
    public class FightersAttackingItemGroupTurretsCondition : BaseMissionCondition, IMissionCondition
    {
        [ExposeInEditor, MapsToParameter(0)]
        public ItemGroupData sourceItemGroup;
        [ExposeInEditor, MapsToParameter(1)]
        public ItemGroupData itemGroupToBeAttacked;
        List<ShipStock> sourceShips = new List<ShipStock>();
        List<ShipStock> targetShips = new List<ShipStock>();

        public FightersAttackingItemGroupTurretsCondition(Mission mission, DFScriptController.ConditionData missionConditionData) : base(mission, missionConditionData)
        {
            
        }

        public override void evaluate()
        {
            int broken = 0;
            sourceShips = mission.missionItemGroups[missionConditionData.parameterData.getValue("sourceItemGroup")].createdShips;
            targetShips = mission.missionItemGroups[missionConditionData.parameterData.getValue("itemGroupToBeAttacked")].createdShips;
            bool missionSuccess = false;
            for (int j = 0; j < targetShips.Count; j++)
            {
                if (targetShips[j].isDestroyed())
                {
                    broken++;
                }
                else
                {
                    // Only surviving targets are checked, and source ships without ops are
                    // skipped; any single attacking launched group is enough for success.
                    for (int i = 0; i < sourceShips.Count; i++)
                    {
                        if (sourceShips[i].ops != null)
                        {
                            for (int h = 0; h < sourceShips[i].ops.hangar.hangarGroupLaunched.Count; h++)
                            {
                                if (sourceShips[i].ops.hangar.hangarGroupLaunched[h].aiControl.isAttackingTurrets(targetShips[j].ops))
                                {
                                    missionSuccess = true;
                                }
                            }
                        }
                    }
                }
            }
            // The broken > 0 test stops an empty target group from failing, since 0 >= 0 would
            // hold otherwise. Because failure is checked before success, 2 targets that are both
            // destroyed give Failed.
            if (broken > 0 && broken >= targetShips.Count)
            {
                Debug.Log(broken);
                setConditionCompletionState(ConditionCompletionState.Failed);
            }
            else if (missionSuccess)
            {
                Debug.Log("OK");
                setConditionCompletionState(ConditionCompletionState.Complete);
            }
            else
            {
                Debug.Log("DUNNO");
                setConditionCompletionState(ConditionCompletionState.Incomplete);
            }
        }

        public void itemMultipleEventHandler(object sender, GameEventArgsOrderInfo args)
        {
            sourceShips = mission.missionItemGroups[missionConditionData.parameterData.getValue("sourceItemGroup")].createdShips;
            bool shouldEvaluate = false;
            for (int i = 0; i < args.selectedOps.Count; i++)
            {
                // Units with no launchedFrom are ignored, and evaluate runs only once however many
                // matching units the order contains.
                if (args.selectedOps[i].launchedFrom != null && sourceShips.Contains(args.selectedOps[i].launchedFrom.databaseShip.shipStock))
                {
                    shouldEvaluate = true;
                } 
            }
            if (shouldEvaluate)
            {
                evaluate();
            }
        }

        public override void activate(bool withoutEvents = false)
        {
            onActivate(withoutEvents);
            Service<SupervisorService>.GetInstance().events.AttackOrderGiven += itemMultipleEventHandler;
        }

        public override void deactivate()
        {
            onDeactivate();
            Service<SupervisorService>.GetInstance().events.AttackOrderGiven -= itemMultipleEventHandler;
        }

        public override IList<ShipStock> getTargetShips()
        {
            // Target ships come from missionConditionData.itemGroups, not from the sourceItemGroup
            // or itemGroupToBeAttacked parameters.
            return mission.getShipsFromItemGroups(missionConditionData.itemGroups);
        }
    }
}
