/*
 * Completes when the player's current ship selection matches the condition's item groups, either
 * by the ships created for those groups or, in definition mode, by the exact multiset of prefab
 * names the groups define. activate builds the sorted prefab list and reads the mode flag, so
 * evaluate depends on it having run. The selection is read from ShipSelection on every evaluation,
 * driven by ticker polling in continuousEvaluate and by ship-destroyed and ship-leave events
 * routed through the inherited item handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace JALNERO.Core.DFScript.Missions.Conditions
{
    public class SelectItemGroupCondition : BaseMissionCondition, IMissionCondition
    {
        private Ticker continuousEvaluateTicker;
        private List<string> shipDataList;
        private bool useDefinition;


        [Attributes.ExposeInEditor]
        [Attributes.MapsToParameter(0)]
        public bool selectionMustMatchGroupByDefinition;

        [Attributes.ExposeInEditor]
        public List<Data.ItemGroupData> itemGroups = new List<Data.ItemGroupData>();

        public SelectItemGroupCondition(Mission mission, global::JALNERO.Data.DFScript.DFScriptController.ConditionData missionConditionData)
            : base(mission, missionConditionData)
        {
            continuousEvaluateTicker = new Ticker(1f);
        }

        public override void evaluate()
        {
            if (!useDefinition)
            {
                int destroyedCount = 0;
                bool complete = true;

                //get our ships
                List<GameState.Stock.ShipStock> ourShips = new List<GameState.Stock.ShipStock>();
                // Default mode unions the created ships of every item group listed in the
                // condition data.
                for (int a = 0; a < missionConditionData.itemGroups.Count; a++)
                {
                    // Destroyed ships are kept here so they can be counted below.
                    ourShips.AddRange(mission.missionItemGroups[missionConditionData.itemGroups[a]].createdShips.ToList());
                }

                //check to see if any of our ships are yet to be selected
                if (ourShips.Count == 0)
                {
                    complete = false;
                }
                else
                {
                    for (int b = 0; b < ourShips.Count; b++)
                    {
                        // Destroyed ships are exempt, and extra selected ships outside the groups
                        // do not block completion: with 3 ships, 1 destroyed and the other 2
                        // selected, the result is Complete.
                        if (!ourShips[b].isDestroyed() && !ShipSelection.selectedShipOps.Contains(ourShips[b].ops))
                        {
                            complete = false;
                        }

                        if (ourShips[b].isDestroyed())
                        {
                            destroyedCount++;
                        }
                    }
                }

                // Failed once every ship in the groups is destroyed, such as 3 of 3; this is
                // checked before completion, and an empty union never fails.
                if (destroyedCount >= ourShips.Count && destroyedCount > 0)
                {
                    setConditionCompletionState(ConditionCompletionState.Failed);
                }
                else if (complete)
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
                // Compares prefab names of everything selected, so an extra selected ship of any
                // type breaks the match.
                List<string> selectedNames = new List<string>();
                for (int a = 0; a < ShipSelection.selectedShipOps.Count; a++)
                {
                    selectedNames.Add(ShipSelection.selectedShipOps[a].databaseShip.shipData.getPrefabName());
                }
                // Both lists are sorted so SequenceEqual compares counts per prefab regardless of
                // selection order: a definition of A, A, B matches a selection of A, B, A but not
                // A, B or A, A, B, C.
                selectedNames.Sort();

                Debug.Log(selectedNames.Count.ToString() + " vs " + shipDataList.Count.ToString());

                if (selectedNames.SequenceEqual(shipDataList))
                {
                    setConditionCompletionState(ConditionCompletionState.Complete);
                }
                else
                {
                    setConditionCompletionState(ConditionCompletionState.Incomplete);
                }

            }
        }

        public override void activate(bool withoutEvents = false)
        {
            onActivate(withoutEvents);

            Service<Supervisor.SupervisorService>.GetInstance().events.ShipDestroyed += itemEventHandler;
            Service<Supervisor.SupervisorService>.GetInstance().events.ShipLeave += itemEventHandler;

            // Rebuilt on each activation from the definition item groups whose refName is in the
            // condition's list, one entry per counted item.
            shipDataList = new List<string>();
            for (int a = 0; a < mission.missionData.itemGroups.Count; a++)
            {
                for (int b = 0; b < missionConditionData.itemGroups.Count; b++)
                {
                    if (missionConditionData.itemGroups[b] == mission.missionData.itemGroups[a].refName)
                    {
                        for (int c = 0; c < mission.missionData.itemGroups[a].items.Count; c++)
                        {
                            for (int d = 0; d < mission.missionData.itemGroups[a].items[c].count; d++)
                            {
                                shipDataList.Add(mission.missionData.itemGroups[a].items[c].shipPresetData.shipPrefabName);
                            }
                        }
                    }
                }
            }
            shipDataList.Sort();

            // A missing or unparsable flag falls back to the created-ships mode.
            if (!bool.TryParse(missionConditionData.parameterData.getValue("selectionMustMatchGroupByDefinition"), out useDefinition))
            {
                useDefinition = false;
            }
        }

        public override void deactivate()
        {
            onDeactivate();

            Service<Supervisor.SupervisorService>.GetInstance().events.ShipDestroyed -= itemEventHandler;
            Service<Supervisor.SupervisorService>.GetInstance().events.ShipLeave -= itemEventHandler;
        }

        public override void continuousEvaluate()
        {
            // Selection changes are picked up here, on ticks of the ticker created in the
            // constructor.
            if (continuousEvaluateTicker.tick(true))
            {
                evaluate();
            }
        }

        public override IList<GameState.Stock.ShipStock> getTargetShips()
        {
            return mission.getShipsFromItemGroups(missionConditionData.itemGroups);
        }
    }
}
