/*
 * Tracks a mission condition that completes once every ship created for the condition data's item
 * groups is destroyed or belongs to the local player's faction. activate hooks the inherited
 * itemEventHandler to ship-destroyed and ship-captured events, so each such event can lead to a
 * call of evaluate. deactivate removes those same two handlers, so activate and deactivate are
 * expected to be called in pairs. evaluate sets only Complete or Incomplete, never Failed.
 */
using UnityEngine;
using static JALNERO.Data.GameState.StateData.TacticalStateData;
using JALNERO.Core.GameState;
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
    public class DestroyTargetsCondition : BaseMissionCondition, IMissionCondition
    {
        [ExposeInEditor]
        public List<ItemGroupData> itemGroups = new List<ItemGroupData>();

        public DestroyTargetsCondition(Mission mission, DFScriptController.ConditionData missionConditionData) : base(mission, missionConditionData)
        {
            
        }

        /// <summary>
        /// The condition is complete once every ship in the item groups is destroyed or belongs to the local player
        /// </summary>
        public override void evaluate()
        {
            // A target now owned by the local player counts toward destroyed, so a captured target
            // is treated like a destroyed one.
            int destroyed = 0;
            int totalShips = 0;
            FactionStates factionStates = mission.state.factionStates;
            // Item group keys come from missionConditionData.itemGroups, not from the
            // editor-exposed itemGroups field, and each key is looked up in
            // mission.missionItemGroups.
            for (int j = 0; j < missionConditionData.itemGroups.Count; j++)
            {
                List<ShipStock> itemGroup = mission.missionItemGroups[missionConditionData.itemGroups[j]].createdShips;
                for (int i = 0; i < itemGroup.Count; i++)
                {
                    totalShips++;
                    if (itemGroup[i].isDestroyed() || itemGroup[i].getFaction() == factionStates.localPlayerFaction)
                    {
                        destroyed++;
                    }
                }
            }
            Debug.Log("Evaluating destroyed ships: " + destroyed.ToString() + " destroyed / " + totalShips.ToString() + "total");
            // With no created ships, 0 >= 0 holds and the condition completes at once; with 3 of 4
            // targets gone, 3 >= 4 is false and it stays Incomplete.
            if (destroyed >= totalShips)
            {
                setConditionCompletionState(ConditionCompletionState.Complete);
            }
            else
            {
                setConditionCompletionState(ConditionCompletionState.Incomplete);
            }
        }

        public override void activate(bool withoutEvents = false)
        {
            onActivate(withoutEvents);
            Service<SupervisorService>.GetInstance().events.ShipDestroyed += itemEventHandler;
            // Captures are listened to because a faction change can move a target into the
            // destroyed count.
            Service<SupervisorService>.GetInstance().events.ShipCaptured += itemEventHandler;
        }

        public override void deactivate()
        {
            onDeactivate();
            Service<SupervisorService>.GetInstance().events.ShipDestroyed -= itemEventHandler;
            Service<SupervisorService>.GetInstance().events.ShipCaptured -= itemEventHandler;
        }

        public override IList<ShipStock> getTargetShips()
        {
            return mission.getShipsFromItemGroups(missionConditionData.itemGroups);
        }
    }
}
