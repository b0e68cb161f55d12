/*
 * Tracks a mission condition that completes when some ship of the source item group has no
 * launched fighter groups, or has a launched group that is docking back with it. GeneralOrderGiven
 * events reach itemSingleGroupEventHandler, which re-evaluates only when an ordered unit was
 * launched from a source ship. activate and deactivate add and remove that one handler.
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
    public class ItemGroupDockingFightersCondition : BaseMissionCondition, IMissionCondition
    {
        [ExposeInEditor, MapsToParameter(0)]
        public ItemGroupData sourceItemGroup;
        List<ShipStock> sourceShips = new List<ShipStock>();
        List<ShipStock> targetShips = new List<ShipStock>();

        public ItemGroupDockingFightersCondition(Mission mission, DFScriptController.ConditionData missionConditionData) : base(mission, missionConditionData)
        {
            
        }

        public override void evaluate()
        {
            int broken = 0;
            sourceShips = mission.missionItemGroups[missionConditionData.parameterData.getValue("sourceItemGroup")].createdShips;
            bool missionSuccess = false;
            // One qualifying source ship is enough, and ships without ops are skipped.
            for (int i = 0; i < sourceShips.Count; i++)
            {
                if (sourceShips[i].ops != null)
                {
                    // A source ship with no launched groups counts as success straight away.
                    if (sourceShips[i].ops.hangar.hangarGroupLaunched.Count == 0)
                    {
                        missionSuccess = true;
                    }
                    else
                    {
                        for (int l = 0; l < sourceShips[i].ops.hangar.hangarGroupLaunched.Count; l++)
                        {
                            // isDocking receives the carrier's own ops, so the check is whether
                            // the launched group is docking with the ship it came from.
                            if (sourceShips[i].ops.hangar.hangarGroupLaunched[l].aiControl.isDocking(sourceShips[i].ops))
                            {
                                missionSuccess = true;
                            }
                        }
                    }
                }
            }
            if (broken > 0 && broken >= sourceShips.Count)
            {
                setConditionCompletionState(ConditionCompletionState.Failed);
            }
            else if (missionSuccess)
            {
                setConditionCompletionState(ConditionCompletionState.Complete);
            }
            else
            {
                setConditionCompletionState(ConditionCompletionState.Incomplete);
            }
        }

        public void itemSingleGroupEventHandler(object sender, GameEventArgsOrderInfo args)
        {
            sourceShips = mission.missionItemGroups[missionConditionData.parameterData.getValue("sourceItemGroup")].createdShips;
            bool shouldEvaluate = false;
            for (int i = 0; i < args.selectedOps.Count; i++)
            {
                // launchedFrom is checked for null before its ship is read, and units not launched
                // from a source ship do not trigger an evaluation.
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
            Service<SupervisorService>.GetInstance().events.GeneralOrderGiven += itemSingleGroupEventHandler;
        }

        public override void deactivate()
        {
            onDeactivate();
            Service<SupervisorService>.GetInstance().events.GeneralOrderGiven -= itemSingleGroupEventHandler;
        }

        public override IList<ShipStock> getTargetShips()
        {
            // Target ships come from missionConditionData.itemGroups, not from the sourceItemGroup
            // parameter.
            return mission.getShipsFromItemGroups(missionConditionData.itemGroups);
        }
    }
}
