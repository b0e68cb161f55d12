/*
 * Tracks getting ships of one faction into hyperspace, in one of two modes parsed from parameter
 * data in the constructor. In ItemGroups mode it watches that faction's ships in the listed item
 * groups and fails if any of them is destroyed, unless destroyed ships are ignored. In ShipCount
 * mode it counts the faction's non-station ships at the location and needs a set number of them in
 * hyperspace. Destroy and leave events reach itemEventHandler, which filters them by mode and then
 * calls evaluate. countHyperspace persists between calls so that getProgressText can show it.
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
using System;
using JALNERO.Core.DFScript.Missions.Items;

namespace JALNERO.Core.DFScript.Missions.Conditions
{  
    public class EvacTargetsCondition : BaseMissionCondition, IMissionCondition
    {
        [ExposeInEditor, MapsToParameter(0)]
        public EvacTargetsMode evacType;

        [ExposeInEditor, MapsToParameter(1), EditorShowIf("evacType", EvacTargetsMode.ItemGroups), ValidationIsRequiredField]
        public List<ItemGroupData> itemGroups = new List<ItemGroupData>();

        [ExposeInEditor, MapsToParameter(2), EditorShowIf("evacType", EvacTargetsMode.ItemGroups)]
        public bool ignoreDestroyedShips;

        [ExposeInEditor, MapsToParameter(3), EditorShowIf("evacType", EvacTargetsMode.ShipCount), ValidationIsRequiredField]
        public int shipCount = 1;

        [ExposeInEditor, MapsToParameter(4), ValidationIsRequiredField]
        public Faction faction;

        /// <summary>
        /// The mode that was parsed; a missing or unparseable evacType falls back to ItemGroups.
        /// </summary>
        EvacTargetsMode chosenEvacType;
        Faction chosenFaction;
        /// <summary>
        /// The number of ships required in hyperspace for ShipCount mode; it defaults to 1.
        /// </summary>
        int countRequired;
        /// <summary>
        /// The hyperspace count from the last evaluation, reset at the start of each evaluate and
        /// read by getProgressText.
        /// </summary>
        int countHyperspace;
        /// <summary>
        /// The resolved groups for ItemGroups mode; the list stays empty in ShipCount mode or when
        /// the constructor is given no data.
        /// </summary>
        List<MissionItemGroup> targetItemGroups;

        public EvacTargetsCondition(Mission mission, DFScriptController.ConditionData missionConditionData) : base(mission, missionConditionData)
        {
            targetItemGroups = new List<MissionItemGroup>();
            if (missionConditionData != null)
            {
                if (!Enum.TryParse<EvacTargetsMode>(missionConditionData.parameterData.getValue("evacType"), out chosenEvacType))
                {
                    chosenEvacType = EvacTargetsMode.ItemGroups;
                }
                // A missing or non-numeric faction falls back to id 0, which is then looked up
                // like any other id.
                if (!int.TryParse(missionConditionData.parameterData.getValue("faction"), out int factionId))
                {
                    factionId = 0;
                }
                chosenFaction = mission.state.campaignPackage.factionData.getById(factionId);
                if (!int.TryParse(missionConditionData.parameterData.getValue("shipCount"), out countRequired))
                {
                    countRequired = 1;
                }
                if (chosenEvacType == EvacTargetsMode.ItemGroups)
                {
                    // itemGroups is a comma-separated list of group keys. Empty entries, such as
                    // one left by a trailing comma, are skipped, and every other key is looked up
                    // in mission.missionItemGroups.
                    string[] itemGroups = missionConditionData.parameterData.getValue("itemGroups").Split(',');
                    for (int i = 0; i < itemGroups.Length; i++)
                    {
                        if (itemGroups[i] != "")
                        {
                            targetItemGroups.Add(mission.missionItemGroups[itemGroups[i]]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The mission is considered successful if the correct number of ships are in hyperspace and none have been destroyed
        /// </summary>
        public override void evaluate()
        {
            int destroyed = 0;
            countHyperspace = 0;
            int relevantShips = 0;
            if (chosenEvacType == EvacTargetsMode.ItemGroups)
            {
                // This value is read again on each evaluate instead of being cached, and a missing
                // or invalid value means destroyed ships are not ignored.
                if (!bool.TryParse(missionConditionData.parameterData.getValue("ignoreDestroyedShips"), out bool ignoreDestroyedShips))
                {
                    ignoreDestroyedShips = false;
                }

                for (int j = 0; j < targetItemGroups.Count; j++)
                {
                    List<ShipStock> itemGroup = targetItemGroups[j].createdShips;
                    for (int i = 0; i < itemGroup.Count; i++)
                    {
                        // Ships of other factions inside the groups are left out of every count.
                        if (itemGroup[i].getFaction() == chosenFaction)
                        {
                            relevantShips++;
                            // When destroyed ships are ignored, a destroyed ship is still checked
                            // for Hyperspace status, and if it fails that check it simply counts
                            // as relevant.
                            if (itemGroup[i].isDestroyed() && !ignoreDestroyedShips)
                            {
                                destroyed++;
                            }
                            else if (itemGroup[i].getStatus() == StockItemStatus.Hyperspace)
                            {
                                countHyperspace++;
                            }
                        }
                    }
                }
                if (destroyed > 0)
                {
                    setConditionCompletionState(ConditionCompletionState.Failed);
                }
                else if ((ignoreDestroyedShips && countHyperspace > 0) || (!ignoreDestroyedShips && countHyperspace == relevantShips))
                {
                    setConditionCompletionState(ConditionCompletionState.Complete);
                }
                else
                {
                    setConditionCompletionState(ConditionCompletionState.Incomplete);
                }
            }
            else if (chosenEvacType == EvacTargetsMode.ShipCount)
            {
                List<ShipStock> allShips = mission.location.getAllShips(chosenFaction, true);
                for (int j = 0; j < allShips.Count; j++)
                { 
                    // Stations are excluded, so only non-station ships add to relevantShips.
                    if (!allShips[j].getGameData<ShipData>().isStation)
                    {
                        relevantShips++;
                        if (allShips[j].getStatus() == StockItemStatus.Hyperspace)
                        {
                            countHyperspace++;
                        }
                    }     
                }
                Debug.Log("Total targets:" + relevantShips.ToString() + " -- Counthyperspace:" + countHyperspace.ToString() + " -- CountRequired:" + countRequired.ToString());
                // Fails when the counted ships, escaped ones included, cannot reach the required
                // number.
                if (relevantShips < countRequired)
                {
                    setConditionCompletionState(ConditionCompletionState.Failed);
                }
                else if (countHyperspace >= countRequired)
                {
                    setConditionCompletionState(ConditionCompletionState.Complete);
                }
                else
                {
                    setConditionCompletionState(ConditionCompletionState.Incomplete);
                }
            }
        }

        public override void itemEventHandler(object sender, GameEventArgs args)
        {
            bool shouldEvaluate = false;
            if (chosenEvacType == EvacTargetsMode.ItemGroups)
            {
                for (int j = 0; j < targetItemGroups.Count; j++)
                {
                    if (targetItemGroups[j].createdShips.Contains(args.ops.databaseShip.shipStock))
                    {
                        shouldEvaluate = true;
                    }
                }
            }
            else if (chosenEvacType == EvacTargetsMode.ShipCount)
            {
                // In ShipCount mode the progress event fires before evaluate updates
                // countHyperspace.
                if (args.ops.databaseShip.shipStock.getFaction() == chosenFaction)
                {
                    shouldEvaluate = true;
                    Service<SupervisorService>.GetInstance().events.FireMissionConditionProgressChange(this);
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
            Service<SupervisorService>.GetInstance().events.ShipDestroyed += itemEventHandler;
            Service<SupervisorService>.GetInstance().events.ShipLeave += itemEventHandler;
        }

        public override void deactivate()
        {
            onDeactivate();
            Service<SupervisorService>.GetInstance().events.ShipDestroyed -= itemEventHandler;
            Service<SupervisorService>.GetInstance().events.ShipLeave -= itemEventHandler;
        }

        public override IList<ShipStock> getTargetShips()
        {
            // In ShipCount mode this passes the empty targetItemGroups list.
            return mission.getShipsFromItemGroups(targetItemGroups);
        }

        public override string getProgressText()
        {
            if (chosenEvacType == EvacTargetsMode.ShipCount)
            {
                // This reads the editor field shipCount rather than the parsed countRequired that
                // evaluate compares against.
                if (shipCount == 1)
                {
                    return "";
                }
                else
                {
                    return "(" + countHyperspace.ToString() + " / " + shipCount.ToString() + ")";
                }
            }
            return "";
        }
    }
}
