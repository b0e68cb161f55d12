/*
 * Tracks docking with the ships of one item group, named by the itemGroupToDockWith parameter. The
 * constructor reads its settings from the parameter data and falls back to field defaults.
 * DockingCompleted events reach itemMultipleEventHandler, which records each distinct target
 * docked by the docking faction in completedDockings. Destroy and leave events only re-run
 * evaluate for target ships. evaluate fails when too many targets are destroyed, or when a foreign
 * docking happened and failing on it is enabled, and completes once enough dockings are recorded.
 * Only completedDockings is saved and restored, keyed by ship refName.
 */
using UnityEngine;
using static JALNERO.Data.GameState.StateData.TacticalStateData;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Supervisor;
using JALNERO;
using JALNERO.Data;
using JALNERO.Data.DFScript;
using JALNERO.Core;
using System.Collections.Generic;
using JALNERO.Core.Attributes;
using System.Linq;
using JALNERO.Core.Events.Args;

namespace JALNERO.Core.DFScript.Missions.Conditions
{  
    public class DockWithItemGroupCondition : BaseMissionCondition, IMissionCondition
    {
        [ExposeInEditor, MapsToParameter(0), ValidationIsRequiredField]
        public ItemGroupData itemGroupToDockWith;
        [ExposeInEditor, MapsToParameter(1)]
        public Faction dockingFaction;

        /// <summary>
        /// 0 to 1 value that defines what fraction of ships in the target group must be docked with
        /// </summary>
        [ExposeInEditor, MapsToParameter(2)]
        public float fractionRequired = 1f;
        /// <summary>
        /// Reassigned from the item group's createdShips on each evaluate and docking event, so it
        /// acts only as a cached reference to that list.
        /// </summary>
        List<ShipStock> targetShips = new List<ShipStock>();
        /// <summary>
        /// Distinct target ships docked by the docking faction; its count drives completion and the
        /// progress text, and it is the only state that gets persisted.
        /// </summary>
        List<ShipStock> completedDockings = new List<ShipStock>();
        [ExposeInEditor, MapsToParameter(3)]
        public bool failOnOtherDocking;
        /// <summary>
        /// Set when a ship outside the docking faction docks with a target; no code in this class
        /// resets it, so once failing on it is enabled the condition stays failed.
        /// </summary>
        private bool otherDockingOccurred;
        private bool test_failOnOtherDocking;
        private Faction test_dockingFaction;
        /// <summary>
        /// The fraction that getMinimumRequired actually uses; the public fractionRequired field
        /// serves only as its fallback.
        /// </summary>
        float fractionRequiredFromParameter = 1f;

        public DockWithItemGroupCondition(Mission mission, DFScriptController.ConditionData missionConditionData) : base(mission, missionConditionData)
        {
            if (missionConditionData != null)
            {
                // Field initializers have already run at this point, so the fallbacks are
                // fractionRequired 1 and failOnOtherDocking false.
                if (!float.TryParse(missionConditionData.parameterData.getValue("fractionRequired"), out fractionRequiredFromParameter))
                {
                    fractionRequiredFromParameter = fractionRequired;
                }
                if (!bool.TryParse(missionConditionData.parameterData.getValue("failOnOtherDocking"), out test_failOnOtherDocking))
                {
                    test_failOnOtherDocking = failOnOtherDocking;
                }
                // approachByFaction holds a faction id. Without a parseable id, the first active
                // faction whose uniqueType is Player is used, and First throws if there is no such
                // faction.
                if (int.TryParse(missionConditionData.parameterData.getValue("approachByFaction"), out int factionId))
                {
                    test_dockingFaction = mission.state.campaignPackage.factionData.getById(factionId);
                }
                else
                {
                    test_dockingFaction = mission.state.campaignPackage.factionData.getActiveFactions().Where(x => x.uniqueType == FactionUniqueType.Player).First();
                }
                
            }
        }

        public override void evaluate()
        {
            int broken = 0;
            int totalShips = 0;
            targetShips = mission.missionItemGroups[missionConditionData.parameterData.getValue("itemGroupToDockWith")].createdShips;
            for (int c = 0; c < targetShips.Count; c++)
            {
                totalShips++;
                if (targetShips[c].isDestroyed())
                {
                    broken++;
                }
            }
            // Example: 5 targets at fraction 0.6 need RoundToInt(3.0) = 3 dockings, so failure
            // needs more than floor(5 - 3) = 2 destroyed ships. Failure is checked before
            // completion, so a foreign docking fails the condition even when enough dockings are
            // recorded.
            if (broken > Mathf.Floor(targetShips.Count - getMinimumRequired()) || (otherDockingOccurred && test_failOnOtherDocking))
            {
                setConditionCompletionState(ConditionCompletionState.Failed);
            }
            else if (completedDockings.Count >= getMinimumRequired())
            {
                setConditionCompletionState(ConditionCompletionState.Complete);
            }
            else
            {
                setConditionCompletionState(ConditionCompletionState.Incomplete);
            }
        }

        /// <summary>
        /// Mathf.RoundToInt rounds .5 to the nearest even number: 3 ships at 0.5 give 1.5, which
        /// becomes 2, and 5 ships at 0.5 give 2.5, which also becomes 2. A fraction of 0 or an
        /// empty group gives 0, and evaluate then completes with no dockings at all.
        /// </summary>
        private int getMinimumRequired()
        {
            return Mathf.RoundToInt(mission.missionItemGroups[missionConditionData.parameterData.getValue("itemGroupToDockWith")].createdShips.Count * fractionRequiredFromParameter);
        }

        /// <summary>
        /// Serves both destroy and leave events. It re-evaluates only for ships in the target
        /// group, and it can move the state toward Failed but never records a docking.
        /// </summary>
        public override void itemEventHandler(object sender, GameEventArgs args)
        {
            bool shouldEvaluate = false;
            
            List<ShipStock> itemGroupStock = mission.missionItemGroups[missionConditionData.parameterData.getValue("itemGroupToDockWith")].createdShips;
            if (itemGroupStock.Contains(args.ops.databaseShip.shipStock))
            {
                shouldEvaluate = true;
            } 
            if (shouldEvaluate)
            {
                evaluate();
            }
        }

        public void itemMultipleEventHandler(object sender, GameEventArgsOps args)
        {
            targetShips = mission.missionItemGroups[missionConditionData.parameterData.getValue("itemGroupToDockWith")].createdShips;
            bool shouldEvaluate = false;
            // A docking whose source is not of the docking faction is recorded as a foreign
            // docking when it involves a ship of the target group.
            if (args.source.databaseShip.shipStock.getFaction() == test_dockingFaction)
            {
                // Every op in the event that is a target ship is counted, so one docking event can
                // record several targets.
                for (int i = 0; i < args.ops.Count; i++)
                {
                    if (targetShips.Contains(args.ops[i].databaseShip.shipStock))
                    {
                        // Docking with the same target again is not counted twice and fires no
                        // progress event.
                        if (!completedDockings.Contains(args.ops[i].databaseShip.shipStock))
                        {
                            completedDockings.Add(args.ops[i].databaseShip.shipStock);
                            Service<SupervisorService>.GetInstance().events.FireMissionConditionProgressChange(this);
                        }
                        shouldEvaluate = true;
                    } 
                }
            }
            else
            {
                for (int i = 0; i < args.ops.Count; i++)
                {
                    if (targetShips.Contains(args.ops[i].databaseShip.shipStock))
                    {
                        otherDockingOccurred = true;
                        shouldEvaluate = true;
                    }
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
            // The three subscriptions here must match the three removals in deactivate.
            Service<SupervisorService>.GetInstance().events.DockingCompleted += itemMultipleEventHandler;
            Service<SupervisorService>.GetInstance().events.ShipDestroyed += itemEventHandler;
            Service<SupervisorService>.GetInstance().events.ShipLeave += itemEventHandler;
        }

        public override void deactivate()
        {
            onDeactivate();
            Service<SupervisorService>.GetInstance().events.DockingCompleted -= itemMultipleEventHandler;
            Service<SupervisorService>.GetInstance().events.ShipDestroyed -= itemEventHandler;
            Service<SupervisorService>.GetInstance().events.ShipLeave -= itemEventHandler;
        }

        public override IList<ShipStock> getTargetShips()
        {
            return mission.missionItemGroups[missionConditionData.parameterData.getValue("itemGroupToDockWith")].createdShips;
        }

        public override string getProgressText()
        {
            // A single required docking shows no counter; otherwise the text looks like (2 / 3).
            if (getMinimumRequired() == 1)
            {
                return "";
            }
            else
            {
                return "(" + completedDockings.Count.ToString() + " / " + getMinimumRequired().ToString() + ")";
            }
        }

        public override MissionStateData.MissionConditionStateData getConditionState()
        {
            // Only the ship refNames are saved; otherDockingOccurred is not part of the saved
            // state.
            MissionStateData.MissionConditionStateData missionCondition = new MissionStateData.MissionConditionStateData();
            missionCondition.stateDataStr = new List<string>();
            for (int i = 0; i < completedDockings.Count; i++)
            {
                missionCondition.stateDataStr.Add(completedDockings[i].refName);
            }
            return missionCondition;
        }

        public override void setConditionState(MissionStateData.MissionConditionStateData conditionState)
        {
            // The list is cleared first so that a restore replaces the old entries instead of
            // appending to them. Names that no longer resolve to a ship are logged and dropped,
            // which lowers the docking count.
            completedDockings.Clear();
            ShipStock shipStock = null;
            for (int i = 0; i < conditionState.stateDataStr.Count; i++)
            {
                shipStock = ShipStock.findByRefName(conditionState.stateDataStr[i]);
                if (shipStock != null)
                {
                    completedDockings.Add(shipStock);
                }
                else
                {
                    Debug.LogWarning("Unable to find shipstock with guid: " + conditionState.stateDataStr[i]);
                }
            }
        }
    }
}
