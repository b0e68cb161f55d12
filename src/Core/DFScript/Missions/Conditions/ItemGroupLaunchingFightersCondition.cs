/*
 * Completes once any ship created for the source item group is launching fighters or still has
 * launched fighter groups, and otherwise stays incomplete. The group is named by the
 * "sourceItemGroup" parameter, whose value keys the mission's item groups. activate subscribes to
 * the supervisor's LaunchStart event and deactivate removes the same handler, so the two must stay
 * paired. Each LaunchStart from a ship in the group triggers a fresh evaluate over the whole
 * group.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace JALNERO.Core.DFScript.Missions.Conditions
{
    /// <summary>
    /// Condition which checks if any ship in an item group is launching fighters
    /// </summary>
    public class ItemGroupLaunchingFightersCondition : BaseMissionCondition, IMissionCondition
    {
        [Attributes.ExposeInEditor]
        [Attributes.MapsToParameter(0)]
        public Data.ItemGroupData sourceItemGroup;

        List<GameState.Stock.ShipStock> sourceShips = new List<GameState.Stock.ShipStock>();
        List<GameState.Stock.ShipStock> targetShips = new List<GameState.Stock.ShipStock>();

        public ItemGroupLaunchingFightersCondition(Mission mission, global::JALNERO.Data.DFScript.DFScriptController.ConditionData missionConditionData)
            : base(mission, missionConditionData)
        {
        }

        public override void evaluate()
        {
            int destroyedCount = 0;

            // Re-read on every call so ships created for the group since the last evaluation are
            // included.
            sourceShips = mission.missionItemGroups[missionConditionData.parameterData.getValue("sourceItemGroup")].createdShips;

            bool launching = false;

            for (int a = 0; a < sourceShips.Count; a++)
            {
                // Ships without ops are skipped, so a group whose ships all lack ops evaluates as
                // Incomplete.
                if (sourceShips[a].ops != null)
                {
                    // The second test keeps the condition Complete after a launch sequence ends
                    // while a launched hangar group is still recorded; a carrier with two groups
                    // out counts even when isLaunching is false.
                    if (sourceShips[a].ops.hangar.isLaunching() || sourceShips[a].ops.hangar.hangarGroupLaunched.Count > 0)
                    {
                        launching = true;
                    }
                }
            }

            if (destroyedCount > 0 && destroyedCount >= sourceShips.Count)
            {
                setConditionCompletionState(ConditionCompletionState.Failed);
            }
            else if (launching)
            {
                setConditionCompletionState(ConditionCompletionState.Complete);
            }
            else
            {
                setConditionCompletionState(ConditionCompletionState.Incomplete);
            }
        }

        public void itemSingleGroupEventHandler(object sender, Events.Args.GameEventArgs args)
        {
            // Fetched again here because the event may come from a ship created after the last
            // evaluation.
            sourceShips = mission.missionItemGroups[missionConditionData.parameterData.getValue("sourceItemGroup")].createdShips;

            bool us = false;

            // Events whose ship is not in the source group are ignored without evaluating.
            if (sourceShips.Contains(args.ops.databaseShip.shipStock))
            {
                us = true;
            }

            if (us)
            {
                evaluate();
            }
        }

        public override void activate(bool withoutEvents = false)
        {
            onActivate(withoutEvents);

            Service<Supervisor.SupervisorService>.GetInstance().events.LaunchStart += itemSingleGroupEventHandler;
        }

        public override void deactivate()
        {
            onDeactivate();
            Service<Supervisor.SupervisorService>.GetInstance().events.LaunchStart -= itemSingleGroupEventHandler;
        }

        public override IList<GameState.Stock.ShipStock> getTargetShips()
        {
            return mission.getShipsFromItemGroups(missionConditionData.itemGroups);
        }
    }
}
