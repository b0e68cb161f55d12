/*
 * Implements mission conditions that watch game events and decide whether a mission objective or
 * trigger is Incomplete, Complete or Failed. BaseMissionCondition holds the owning mission and the
 * scripted condition data, and it sends every result through setConditionCompletionState. That
 * method raises the supervisor's state-change event and, on Complete or Failed, runs the
 * condition's onComplete or onFail nodes through the mission's node dispatcher. Each subclass's
 * activate calls onActivate and then subscribes handlers to supervisor events, and its deactivate
 * calls onDeactivate and removes the same handlers. Most handlers filter an event down to the
 * ships or conditions the condition cares about and then call evaluate, which recounts from
 * current game state.
 */
using System;
using System.Collections.Generic;
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Events.Args;
using JALNERO.Data;
using JALNERO.Core.Tactical.Map;
using JALNERO.Data.DFScript;

using System.Linq;
using JALNERO.Core.Tactical.Ship;
using static JALNERO.Data.GameState.StateData.TacticalStateData.MissionStateData;
using System.Collections;

using JALNERO.Core.Tactical.Effects;
using JALNERO.Core.Attributes;

namespace JALNERO.Core.DFScript.Missions.Conditions
{
    /// <summary>
    /// Shared state and lifecycle for every condition type; subclasses supply evaluate, activate,
    /// deactivate and getTargetShips, and read their settings from
    /// missionConditionData.parameterData by parameter name.
    /// </summary>
    public abstract class BaseMissionCondition
    {
        /// <summary>
        /// Owning mission; used for item group lookups, node dispatch and, in subclasses, state and
        /// location queries.
        /// </summary>
        public Mission mission;

        /// <summary>
        /// Ships the condition is about; the UI or mission can use these, and subclasses build them
        /// from item groups or live faction queries.
        /// </summary>
        public abstract IList<ShipStock> getTargetShips();

        /// <summary>
        /// Recomputes the state from current game data and reports it only through
        /// setConditionCompletionState.
        /// </summary>
        public abstract void evaluate();
        /// <summary>
        /// Implementations call onActivate first and then subscribe to events; withoutEvents is
        /// passed on so the activation event and nodes can be skipped.
        /// </summary>
        public abstract void activate(bool withoutEvents = false);
        public abstract void deactivate();

        /// <summary>
        /// Returns the stored state, which a persistent trigger never changes away from its
        /// starting value.
        /// </summary>
        public ConditionCompletionState getConditionCompletionState()
        {
            return objectiveState;
        }

        public bool isActiveAtStart() { return missionConditionData.activeAtStart; }

        public bool isActive() { return active; }

        public bool wasActive() { return hasBeenActive; }

        /// <summary>
        /// Scripted definition of this condition: display and reference names, item group names,
        /// parameters and the node lists run on activate, deactivate, complete and fail.
        /// </summary>
        public DFScriptController.ConditionData missionConditionData;


        public BaseMissionCondition(Mission mission, DFScriptController.ConditionData missionConditionData)
        {
            this.mission = mission;
            this.missionConditionData = missionConditionData;
        }

        /// <summary>
        /// Empty by default; only DestroyAllFactionCondition overrides it with a faction filter.
        /// </summary>
        public virtual void factionEventHandler(object sender, GameEventArgs args)
        {

        }
        /// <summary>
        /// Evaluates only when the event's ship is among the created ships of one of this
        /// condition's item groups, so events for unrelated ships cost just the membership scan;
        /// the group lookup is by name and expects every listed group to exist in
        /// missionItemGroups.
        /// </summary>
        public virtual void itemEventHandler(object sender, GameEventArgs args)
        {
            bool BelongsHere = false;
            for (int i = 0; i < missionConditionData.itemGroups.Count; i++)
            {
                string itemGroup = missionConditionData.itemGroups[i];
                if (mission.missionItemGroups[itemGroup].createdShips.Contains(args.ops.databaseShip.shipStock))
                {
                    BelongsHere = true;
                }
            }
            if (BelongsHere)
            {
                evaluate();
            }
        }

        /// <summary>
        /// Does nothing when the new state equals the stored one, so repeated evaluations with an
        /// unchanged result raise no events. For a persistent trigger the stored state is left
        /// unchanged, so each later Complete or Failed result passes this check again and re-fires
        /// the event and the nodes.
        /// </summary>
        public void setConditionCompletionState(ConditionCompletionState newState)
        {
            if (objectiveState != newState)
            {
                bool persist = false;
                // Only TriggerData carries the persistant flag; objectives and other condition
                // data always use persist = false.
                if (missionConditionData is DFScriptController.TriggerData)
                {
                    persist = ((missionConditionData as DFScriptController.TriggerData)).persistant;
                }

                if (persist == false)
                {
                    objectiveState = newState;
                }

                // The event fires before onComplete or onFail, so listeners see the new state
                // while this condition is still active and subscribed.
                Service<SupervisorService>.GetInstance().events.FireMissionConditionStateChange((IMissionCondition)this);
                // Incomplete only raises the event; Complete and Failed also run their node lists
                // and, when not persistent, deactivate the condition.
                if (newState == ConditionCompletionState.Complete )
                {
                    onComplete(persist);
                }
                if (newState == ConditionCompletionState.Failed)
                {
                    onFail(persist);
                }
            }
        }

        

        /// <summary>
        /// Marks the condition active and records that it has ever been active; with withoutEvents
        /// set, the flags still change but no state event is raised and no onActivate nodes run.
        /// </summary>
        public void onActivate( bool withoutEvents = false)
        {
            this.active = true;
            this.hasBeenActive = true;
            UnityEngine.Debug.Log("Activating: " + missionConditionData.displayName);
            if (withoutEvents == false)
            {
                Service<SupervisorService>.GetInstance().events.FireMissionConditionStateChange((IMissionCondition)this);
                for (int i = 0; i < missionConditionData.onActivate.Count; i++)
                {
                    mission.nodeDispatcher(missionConditionData.onActivate[i]);
                }
            }
        }
        /// <summary>
        /// Clears active but leaves hasBeenActive set, then always raises the state event and runs
        /// the onDeactivate nodes.
        /// </summary>
        public void onDeactivate()
        {
            this.active = false;
            Service<SupervisorService>.GetInstance().events.FireMissionConditionStateChange((IMissionCondition)this);
            for (int i = 0; i < missionConditionData.onDeactivate.Count; i++)
            {
                mission.nodeDispatcher(missionConditionData.onDeactivate[i]);
            }
        }

        /// <summary>
        /// Deactivation runs before the onComplete nodes, so handlers are already removed and
        /// onDeactivate nodes have already run when the completion nodes are dispatched.
        /// </summary>
        public void onComplete(bool persist = false)
        {
            if (persist == false)
            {
                deactivate();
            }
            
            for (int i = 0; i < missionConditionData.onComplete.Count; i ++)
            {
                mission.nodeDispatcher(missionConditionData.onComplete[i]);
            }
        }

        /// <summary>
        /// Same order as onComplete: a non-persistent condition is deactivated before its onFail
        /// nodes run.
        /// </summary>
        public void onFail(bool persist = false)
        {
            if (persist == false)
            {
                deactivate();
            }
            for (int i = 0; i < missionConditionData.onFail.Count; i ++)
            {
                mission.nodeDispatcher(missionConditionData.onFail[i]);
            }
        }

        /// <summary>
        /// Called repeatedly from outside; the default does nothing, and CameraActionCondition uses
        /// it for periodic re-evaluation.
        /// </summary>
        public virtual void continuousEvaluate() { }

        /// <summary>
        /// Saved state for conditions that need it; the default null means there is nothing to
        /// store.
        /// </summary>
        public virtual MissionConditionStateData getConditionState() { return null; }
        public virtual void setConditionState(MissionConditionStateData conditionState) { }

        public virtual string getProgressText() { return ""; }



        public string getRefName()
        {
            return missionConditionData.refName;
        }

        /// <summary>
        /// Set by onActivate, cleared by onDeactivate.
        /// </summary>
        protected bool active;
        /// <summary>
        /// Set by onActivate and never cleared here, so it stays true after deactivation.
        /// </summary>
        protected bool hasBeenActive;
        /// <summary>
        /// Only written by setConditionCompletionState, and only for non-persistent data.
        /// </summary>
        protected ConditionCompletionState objectiveState;

    }

    /// <summary>
    /// Completes when the player performs a configured camera action; for item group focus it
    /// checks which ships were focused, either by ship identity or by matching prefab names against
    /// the group definition.
    /// </summary>
    public class CameraActionCondition : BaseMissionCondition, IMissionCondition
    {
        public CameraActionCondition(Mission mission, DFScriptController.ConditionData missionConditionData) : base(mission, missionConditionData)
        {
            // Throttles continuousEvaluate so evaluate runs only when this ticker reports a tick.
            continuousEvaluateTicker = new Ticker(1.0f);
        }

        [ExposeInEditor]
        [MapsToParameter(0)]
        public CameraActionType actionType;

        [ExposeInEditor]
        [EditorShowIf("actionType", CameraActionType.ItemGroupFocus)]
        [MapsToParameter(1)]
        public ItemGroupData focusItemGroups;

        [ExposeInEditor]
        [EditorShowIf("actionType", CameraActionType.ItemGroupFocus)]
        [MapsToParameter(2)]
        public bool selectionMustMatchGroupByDefinition;

        /// <summary>
        /// Reads the settings parsed in activate, so it depends on activate having run. With no
        /// focus event stored yet, the item-group-focus branches leave the state unchanged.
        /// </summary>
        public override void evaluate()
        {

            if (liveCameraActionType == CameraActionType.ItemGroupFocus)
            {
                // Identity mode: each ship created for the focus group must be in the last focused
                // set; extra focused ships do not prevent completion.
                if (useDefinition == false)
                {
                    if (lastFocusEventShips != null)
                    {
                        int destroyedCount = 0;
                        
                        // Starts true and is cleared by any group ship missing from the focused
                        // set.
                        bool selectionEquals = true;

                        List<ShipStock> itemGroupShipStock = new List<ShipStock>();
                        itemGroupShipStock.AddRange(mission.missionItemGroups[missionConditionData.parameterData.getValue("focusItemGroups")].createdShips);

                        // An empty group can never be matched, so it reports Incomplete:
                        // destroyedCount is 0, which also skips the failure check.
                        if (itemGroupShipStock.Count == 0)
                        {
                            selectionEquals = false;
                        }

                        for (int i = 0; i < itemGroupShipStock.Count; i++)
                        {
                            if (!lastFocusEventShips.Contains(itemGroupShipStock[i].ops))
                            {
                                selectionEquals = false;
                            }
                            if (itemGroupShipStock[i].isDestroyed())
                            {
                                destroyedCount++;
                            }
                        }

                        // All group ships destroyed means focusing them is no longer possible, so
                        // the condition fails before the selection is checked. For example, with 3
                        // ships and 3 destroyed it fails; with 2 of 3 destroyed and all 3 focused
                        // it completes.
                        if (destroyedCount >= itemGroupShipStock.Count && destroyedCount > 0)
                        {
                            setConditionCompletionState(ConditionCompletionState.Failed);
                            return;
                        }
                        if (selectionEquals)
                        {
                            setConditionCompletionState(ConditionCompletionState.Complete);
                            return;
                        }
                        setConditionCompletionState(ConditionCompletionState.Incomplete);
                        return;
                    }
                }
                else
                {
                    // Definition mode compares a multiset of prefab names instead of specific
                    // ships.
                    if (lastFocusEventShips != null)
                    {
                        List<string> shipStock = new List<string>();
                        for (int i = 0; i < lastFocusEventShips.Count; i++)
                        {
                            shipStock.Add(lastFocusEventShips[i].databaseShip.shipData.getPrefabName());
                        }
                        // Both lists are sorted, so SequenceEqual checks the same names with the
                        // same counts in any focus order. For example, definition items A×2 and
                        // B×1 give [A, A, B]; focusing ships B, A, A also gives [A, A, B] and
                        // completes, while focusing A, B does not.
                        shipStock.Sort();
                        if (shipStock.SequenceEqual(shipDataList))
                        {
                            setConditionCompletionState(ConditionCompletionState.Complete);
                            return;
                        }
                        setConditionCompletionState(ConditionCompletionState.Incomplete);
                        return;
                    }


                }
            }
            else
            {
                // Any other action type completes when the last reported camera action matches the
                // configured one, and otherwise goes back to Incomplete.
                if (liveCameraActionType == lastCameraActionType)
                {
                    setConditionCompletionState(ConditionCompletionState.Complete);
                    return;
                }
                else
                {
                    setConditionCompletionState(ConditionCompletionState.Incomplete);
                }
            }
        }


        /// <summary>
        /// Stores a new list built from the event's ships, so later changes to the event's list do
        /// not affect the stored selection; a null ops list clears the selection, and the action
        /// type is always updated before evaluating.
        /// </summary>
        public void itemMultipleEventHandler(object sender, GameEventArgsCamera args)
        {
            if (args.ops != null)
            {
                this.lastFocusEventShips = new List<OperationsControl>(args.ops);
            }
            else
            {
                this.lastFocusEventShips = null;
            }

            this.lastCameraActionType = args.actionType;
            UnityEngine.Debug.Log(lastCameraActionType);
            evaluate();
        }

        /// <summary>
        /// Subscription comes after onActivate, so camera events raised while the activation nodes
        /// run are not seen by this condition. The cached settings are rebuilt on each activation.
        /// </summary>
        public override void activate(bool withoutEvents = false)
        {
            this.onActivate(withoutEvents);
            Service<SupervisorService>.GetInstance().events.CameraAction += this.itemMultipleEventHandler;

            // Builds the expected prefab names from the mission definition, not from spawned
            // ships: each item's prefab name is added once per its count.
            shipDataList = new List<string>();
            for (int i = 0; i < mission.missionData.itemGroups.Count; i++)
            {
                // Only the definition whose refName equals the focusItemGroups parameter
                // contributes.
                if (missionConditionData.parameterData.getValue("focusItemGroups") == mission.missionData.itemGroups[i].refName)
                {
                    for (int j = 0; j < mission.missionData.itemGroups[i].items.Count; j++)
                    {
                        for (int k = 0; k < mission.missionData.itemGroups[i].items[j].count; k++)
                        {
                            shipDataList.Add(mission.missionData.itemGroups[i].items[j].shipPresetData.shipPrefabName);
                        }
                    }
                }
            }
            // Sorted once here so evaluate only has to sort the focused side.
            shipDataList.Sort();

            // Enum.Parse needs the parameter to name a CameraActionType member; an unknown or
            // missing name throws and stops activation partway through.
            liveCameraActionType = (CameraActionType)System.Enum.Parse(typeof(CameraActionType), missionConditionData.parameterData.getValue("actionType"));

            // A missing or unparsable value means identity matching is used.
            if (!System.Boolean.TryParse(missionConditionData.parameterData.getValue("selectionMustMatchGroupByDefinition"), out useDefinition))
            {
                useDefinition = false;
            }
        }
        public override void deactivate()
        {
            this.onDeactivate();
            Service<SupervisorService>.GetInstance().events.CameraAction -= this.itemMultipleEventHandler;
        }

        /// <summary>
        /// Lets a plain camera action be noticed without waiting for the next camera event.
        /// </summary>
        public override void continuousEvaluate()
        {

            if (this.continuousEvaluateTicker.tick(true))
            {
                this.evaluate();
            }
        }

        /// <summary>
        /// Uses the condition's itemGroups, not the focusItemGroups parameter that evaluate checks.
        /// </summary>
        public override IList<ShipStock> getTargetShips()
        {
            return mission.getShipsFromItemGroups(missionConditionData.itemGroups);
        }
        private Ticker continuousEvaluateTicker;

        /// <summary>
        /// Sorted prefab names expected for definition mode; filled by activate.
        /// </summary>
        private List<string> shipDataList;
        /// <summary>
        /// Ships from the most recent camera event; null until an event with ships arrives or after
        /// an event without ships.
        /// </summary>
        private List<OperationsControl> lastFocusEventShips;
        /// <summary>
        /// Action type of the most recent camera event.
        /// </summary>
        private CameraActionType lastCameraActionType;

        /// <summary>
        /// Configured action type parsed from parameters in activate.
        /// </summary>
        private CameraActionType liveCameraActionType;

        /// <summary>
        /// True when focus is matched by prefab names rather than by specific ships.
        /// </summary>
        private bool useDefinition;
    }

    /// <summary>
    /// Completes when every ship in the condition's item groups belongs to the local player's
    /// faction, and fails as soon as any of them is destroyed.
    /// </summary>
    public class CaptureTargetsCondition : BaseMissionCondition, IMissionCondition
    {
        public CaptureTargetsCondition(Mission mission, DFScriptController.ConditionData missionConditionData) : base(mission, missionConditionData)
        {

        }

        [ExposeInEditor]
        public List<ItemGroupData> itemGroups = new List<ItemGroupData>();

        private GameState.State state;

        /// <summary>
        /// Counts over all created ships of all listed groups. For example, 4 targets with 4 owned
        /// by the player complete; 4 with 3 owned stay Incomplete; any destroyed target fails
        /// first. With no created ships the totals are both 0, so the condition completes.
        /// </summary>
        public override void evaluate()
        {
            FactionStates factionStates = mission.state.factionStates;

            int playerShips = 0;
            int destroyedShips = 0;
            int targetShipsTotal = 0;

            for (int i = 0; i < missionConditionData.itemGroups.Count; i++)
            {
                List<ShipStock> shipStocks = mission.missionItemGroups[missionConditionData.itemGroups[i]].createdShips;
                for (int j = 0; j < shipStocks.Count; j++)
                {
                    targetShipsTotal++;
                    if (shipStocks[j].isDestroyed())
                    {
                        destroyedShips++;
                    }
                    // Faction objects are compared by reference equality unless Faction overrides
                    // the operator.
                    if (shipStocks[j].getFaction() == factionStates.localPlayerFaction)
                    {
                        playerShips++;
                    }
                }
            }

            // Failure is checked before completion, so a destroyed target fails the condition even
            // if every other target was captured.
            if (destroyedShips > 0)
            {
                setConditionCompletionState(ConditionCompletionState.Failed);
                return;
            }

            if (playerShips == targetShipsTotal)
            {
                setConditionCompletionState(ConditionCompletionState.Complete);
                return;
            }

            setConditionCompletionState(ConditionCompletionState.Incomplete);
        }
        /// <summary>
        /// Leaving and capture events can change ownership or presence, so all three events trigger
        /// a recount through the base item group filter.
        /// </summary>
        public override void activate(bool withoutEvents = false)
        {
            this.onActivate(withoutEvents);
            Service<SupervisorService>.GetInstance().events.ShipDestroyed += this.itemEventHandler;
            Service<SupervisorService>.GetInstance().events.ShipCaptured += this.itemEventHandler;
            Service<SupervisorService>.GetInstance().events.ShipLeave += this.itemEventHandler;
        }
        public override void deactivate()
        {
            this.onDeactivate();
            Service<SupervisorService>.GetInstance().events.ShipDestroyed -= this.itemEventHandler;
            Service<SupervisorService>.GetInstance().events.ShipCaptured -= this.itemEventHandler;
            Service<SupervisorService>.GetInstance().events.ShipLeave -= this.itemEventHandler;
        }

        /// <summary>
        /// The same item groups that evaluate counts.
        /// </summary>
        public override IList<ShipStock> getTargetShips()
        {
            return mission.getShipsFromItemGroups(missionConditionData.itemGroups);
        }
    }

    /// <summary>
    /// Completes once any ship of the source group is ordered to capture a target from the other
    /// group, and fails when every target has been destroyed.
    /// </summary>
    public class CapturingItemGroupCondition : BaseMissionCondition, IMissionCondition
    {
        public CapturingItemGroupCondition(Mission mission, DFScriptController.ConditionData missionConditionData) : base(mission, missionConditionData)
        {

        }

        /// <summary>
        /// Parameters are read by name at evaluation time, so these editor fields describe the
        /// parameters but are not read by the code below.
        /// </summary>
        [ExposeInEditor]
        [MapsToParameter(0)]
        public ItemGroupData sourceItemGroup;
        [ExposeInEditor]
        [MapsToParameter(1)]
        public ItemGroupData itemGroupToBeCaptured;

        /// <summary>
        /// These hold references to the mission's own createdShips lists, not copies, and are
        /// reassigned on every evaluate and every capture order.
        /// </summary>
        List<ShipStock> sourceShips = new List<ShipStock>();
        List<ShipStock> targetShips = new List<ShipStock>();

            

        /// <summary>
        /// Looks up both groups by name for each call, so ships created after activation are
        /// included.
        /// </summary>
        public override void evaluate()
        {
            int destroyedCount = 0; 

            //Bind this to a variable so we don't keep looking up the dictionary
            sourceShips = mission.missionItemGroups[missionConditionData.parameterData.getValue("sourceItemGroup")].createdShips;
            targetShips = mission.missionItemGroups[missionConditionData.parameterData.getValue("itemGroupToBeCaptured")].createdShips;

            bool isCapturing = false;

            // Source ships without ops are skipped entirely and do not reset or add to the
            // destroyed count.
            for (int j = 0; j < sourceShips.Count; j++)
            {
                if (sourceShips[j].ops != null)
                {
                    destroyedCount = 0;
                    for (int k = 0; k < targetShips.Count; k++)
                    {
                        // This count restarts for each source ship that has ops, so it holds each
                        // destroyed target once; the comparison below reads it against the target
                        // count.
                        if (targetShips[k].isDestroyed())
                        {
                            destroyedCount++;
                            continue;
                        }
                        // Destroyed targets are skipped by the continue above, so capture is only
                        // checked against live targets; any single source-target pair is enough.
                        if (sourceShips[j].ops.aiControl.isCapturing(targetShips[k].ops))
                        {
                            isCapturing = true;
                        }
                    }
                }                
            }

            // With no source ship having ops, destroyedCount stays 0 and the condition cannot
            // fail. For example, 2 targets both destroyed give destroyedCount 2 ≥ 2 and the
            // condition fails; 1 of 2 destroyed does not fail.
            if(destroyedCount > 0)
            {
                if (destroyedCount >= targetShips.Count)
                {
                    setConditionCompletionState(ConditionCompletionState.Failed);
                    return;
                }
            }

            // With an empty target group nothing can be captured, so the result is Incomplete.
            if (isCapturing)
            {
                setConditionCompletionState(ConditionCompletionState.Complete);
                return;
            }
            else
            {
                setConditionCompletionState(ConditionCompletionState.Incomplete);
            }
        }

        /// <summary>
        /// Only capture orders that include at least one ship of the source group trigger an
        /// evaluation; the group list is re-read first so newly created source ships count.
        /// </summary>
        public void itemMultipleEventHandler(object sender, GameEventArgsOrderInfo args)
        {
            sourceShips = mission.missionItemGroups[missionConditionData.parameterData.getValue("sourceItemGroup")].createdShips;

            bool BelongsHere = false;

            for (int i = 0; i < args.selectedOps.Count; i++)
            {
                if (sourceShips.Contains(args.selectedOps[i].databaseShip.shipStock))
                {
                    BelongsHere = true;
                }
            }
            
            if (BelongsHere)
            {
                evaluate();
            }
        }

        /// <summary>
        /// Reacts only to capture orders; destroyed targets are noticed at the next capture order.
        /// </summary>
        public override void activate(bool withoutEvents = false)
        {
            this.onActivate(withoutEvents);
            Service<SupervisorService>.GetInstance().events.CaptureOrderGiven += this.itemMultipleEventHandler;
        }
        public override void deactivate()
        {
            this.onDeactivate();
            Service<SupervisorService>.GetInstance().events.CaptureOrderGiven -= this.itemMultipleEventHandler;

        }

        public override IList<ShipStock> getTargetShips()
        {
            return mission.getShipsFromItemGroups(missionConditionData.itemGroups);
        }
    }

    /// <summary>
    /// Completes when listed objectives and triggers are resolved, meaning in any state other than
    /// Incomplete, so a failed objective counts as resolved too. With "any" set one resolved entry
    /// is enough; otherwise all must be resolved.
    /// </summary>
    public class ConditionResolvedCondition : BaseMissionCondition, IMissionCondition
    {
        /// <summary>
        /// Parses the reference names once at construction. Splitting on commas with empty entries
        /// removed turns "a,,b" into [a, b], but spaces are kept, so "a, b" yields "a" and " b". A
        /// missing parameter gives an empty array.
        /// </summary>
        public ConditionResolvedCondition(Mission mission, DFScriptController.ConditionData missionConditionData) : base(mission, missionConditionData)
        {

            if (missionConditionData != null)
            {
                objectivesParam = missionConditionData.parameterData.getValue("missionObjectives");
                if (objectivesParam != null)
                {
                    objectivesParamSplit = objectivesParam.Split(',', StringSplitOptions.RemoveEmptyEntries);
                }
                else
                {
                    objectivesParamSplit = new string[0];
                }

                triggersParam = missionConditionData.parameterData.getValue("missionTriggers");
                if (triggersParam != null)
                {
                    triggersParamSplit = triggersParam.Split(',', StringSplitOptions.RemoveEmptyEntries);
                }
                else
                {
                    triggersParamSplit = new string[0];
                }

                if (!System.Boolean.TryParse(missionConditionData.parameterData.getValue("any"), out requiresAny))
                {
                    requiresAny = false;
                }
            }


        }


        /// <summary>
        /// The editor fields document the parameters; the constructor reads the parameters by name
        /// and these fields are not used by the code below.
        /// </summary>
        [ExposeInEditor]
        [DustFleetEditorDoc("The objectives that must be resolved.")]
        [MapsToParameter(0)]
        [ValidationIsRequiredField]
        [EditorFieldName("Objectives")]
        public List<DFScriptController.ObjectiveData> missionObjectives;


        [ExposeInEditor]
        [DustFleetEditorDoc("The triggers that must be resolved.")]
        [MapsToParameter(1)]
        [ValidationIsRequiredField]
        [EditorFieldName("Objectives")]
        public List<DFScriptController.TriggerData> missionTriggers;

        [ExposeInEditor]
        [DustFleetEditorDoc("Tick to pass if any one condition is resolved.")]
        [MapsToParameter(2)]
        [ValidationIsRequiredField]
        [EditorFieldName("Objectives")]
        public bool any;

        private string objectivesParam;
        private string triggersParam;
        private string[] objectivesParamSplit;
        private string[] triggersParamSplit;
        private bool requiresAny;

        /// <summary>
        /// Names of listed conditions seen leaving Incomplete; only used for saving and restoring
        /// state, since evaluate reads live states instead.
        /// </summary>
        public List<string> resolvedConditions = new List<string>();

        /// <summary>
        /// Reads current states straight from mission.objectives and mission.triggers by name, so
        /// each listed name must exist there. It only ever sets Complete: when the rule is not met
        /// the state is left as it was.
        /// </summary>
        public override void evaluate()
        {
            UnityEngine.Debug.Log("EVALUATING CONDITIONSRESOLVED");
            bool hasIncomplete = false;
            bool hasComplete = false;

            for (int i = 0; i < objectivesParamSplit.Length; i++)
            {
                    if(mission.objectives[(objectivesParamSplit[i])].getConditionCompletionState() == ConditionCompletionState.Incomplete)
                    {
                        hasIncomplete = true;
                    }
                    else
                    {
                        hasComplete = true;
                    }
            }

            for (int i = 0; i < triggersParamSplit.Length; i++)
            {
                if (mission.triggers[(triggersParamSplit[i])].getConditionCompletionState() == ConditionCompletionState.Incomplete)
                {
                    hasIncomplete = true;
                }
                else
                {
                    hasComplete = true;
                }
            }

            // For example, with o1 Complete and o2 Incomplete, "any" completes while "all" changes
            // nothing. With no names listed at all, "all" completes because nothing is incomplete,
            // while "any" never completes.
            if (requiresAny)
            {
                if (hasComplete)
                {
                    setConditionCompletionState(ConditionCompletionState.Complete);
                    return;
                }
            }
            else
            {
                if(!hasIncomplete)
                {
                    setConditionCompletionState(ConditionCompletionState.Complete);
                }
            }
        }

        /// <summary>
        /// Reacts to state changes of the listed conditions only. It records each resolved name
        /// once, then evaluates even when the change was back to Incomplete.
        /// </summary>
        private void missionConditionStateChangeEventHandler(object sender, MissionConditionArgs e)
        {
            if (objectivesParamSplit.Contains(e.missionCondition.getRefName()) || triggersParamSplit.Contains(e.missionCondition.getRefName()))
            {
                if (!resolvedConditions.Contains(e.missionCondition.getRefName()) && e.missionCondition.getConditionCompletionState() != ConditionCompletionState.Incomplete)
                {
                    resolvedConditions.Add(e.missionCondition.getRefName());
                }

                evaluate();
            }
        }

        /// <summary>
        /// Evaluates immediately so conditions already resolved before activation complete this one
        /// without waiting for another state change. Completing here deactivates it again at once.
        /// </summary>
        public override void activate(bool withoutEvents = false)
        {
            this.onActivate(withoutEvents);

            Service<SupervisorService>.GetInstance().events.MissionConditionStateChange += missionConditionStateChangeEventHandler;
            evaluate();
        }
        public override void deactivate()
        {
            this.onDeactivate();
            Service<SupervisorService>.GetInstance().events.MissionConditionStateChange -= missionConditionStateChangeEventHandler;
        }

        public override IList<ShipStock> getTargetShips()
        {
            return new List<ShipStock>();
        }

        /// <summary>
        /// Builds a new list of the resolved names for saving.
        /// </summary>
        public override MissionConditionStateData getConditionState()
        {
            MissionConditionStateData conditionStateData = new MissionConditionStateData();
            conditionStateData.stateDataStr = new List<string>();
            for (int i = 0; i < resolvedConditions.Count; i++)
            {
                conditionStateData.stateDataStr.Add(resolvedConditions[i]);
            }
            return conditionStateData;
        }

        /// <summary>
        /// Replaces the resolved names with the saved ones; conditionState and its string list must
        /// be non-null.
        /// </summary>
        public override void setConditionState(MissionConditionStateData conditionState)
        {
            resolvedConditions.Clear();
            for (int i = 0; i < conditionState.stateDataStr.Count; i++)
            {
                resolvedConditions.Add(conditionState.stateDataStr[i]);
            }
        }
    }

    /// <summary>
    /// Completes when every ship in the condition's item groups has reached hyperspace, and fails
    /// when any of them is destroyed.
    /// </summary>
    public class DefendTargetsCondition : BaseMissionCondition, IMissionCondition
    {
        public DefendTargetsCondition(Mission mission, DFScriptController.ConditionData missionConditionData) : base(mission, missionConditionData)
        {

        }
        [ExposeInEditor]
        public List<ItemGroupData> itemGroups = new List<ItemGroupData>();

        /// <summary>
        /// Destroyed ships are not also counted as in hyperspace. For example, 3 ships with 2 in
        /// hyperspace and 1 still present stay Incomplete; all 3 in hyperspace complete; 1
        /// destroyed fails. Empty groups give 0 == 0 and complete.
        /// </summary>
        public override void evaluate()
        {
            int destroyedCount = 0;
            int hsCount = 0;
            int totalCount = 0;
            for (int i = 0; i < missionConditionData.itemGroups.Count; i++)
            {
                UnityEngine.Debug.Log("EVAL: " + missionConditionData.itemGroups[i]);
                List<ShipStock> shipStocks = mission.missionItemGroups[missionConditionData.itemGroups[i]].createdShips;
                for (int j = 0; j < shipStocks.Count; j++)
                {
                    totalCount++;
                    if (shipStocks[j].isDestroyed())
                    {
                        destroyedCount++;
                    }
                    else if(shipStocks[j].getStatus() == StockItemStatus.Hyperspace)
                    {
                        hsCount++;
                    }
                }
            }

            if (destroyedCount > 0)
            {
                setConditionCompletionState(ConditionCompletionState.Failed);
                return;
            }

            if(hsCount == totalCount)
            {
                setConditionCompletionState(ConditionCompletionState.Complete);
                return;
            }

            setConditionCompletionState(ConditionCompletionState.Incomplete);
        }
        /// <summary>
        /// Destruction and leaving are the two events that can change these counts.
        /// </summary>
        public override void activate(bool withoutEvents = false)
        {
            this.onActivate(withoutEvents);
            Service<SupervisorService>.GetInstance().events.ShipDestroyed += this.itemEventHandler;
            Service<SupervisorService>.GetInstance().events.ShipLeave += this.itemEventHandler;
        }
        public override void deactivate()
        {
            this.onDeactivate();
            Service<SupervisorService>.GetInstance().events.ShipDestroyed -= this.itemEventHandler;
            Service<SupervisorService>.GetInstance().events.ShipLeave -= this.itemEventHandler;
        }

        public override IList<ShipStock> getTargetShips()
        {
            return mission.getShipsFromItemGroups(missionConditionData.itemGroups);
        }
    }

    /// <summary>
    /// Completes when no non-fighter ship of the configured faction remains among the location's
    /// active enemy ships; it never reports Incomplete or Failed.
    /// </summary>
    public class DestroyAllFactionCondition : BaseMissionCondition, IMissionCondition
    {
        /// <summary>
        /// The faction parameter must hold an integer id; Int32.Parse throws on anything else, and
        /// the id is resolved through the campaign package's faction data.
        /// </summary>
        public DestroyAllFactionCondition(Mission mission, DFScriptController.ConditionData missionConditionData) : base(mission, missionConditionData)
        {
            if (missionConditionData != null)
            {
                faction = (mission.state.campaignPackage.factionData.getById(System.Int32.Parse(missionConditionData.parameterData.getValue("faction"))));
            }
        }
        [ExposeInEditor]
        [MapsToParameter(0)]
        public Faction faction;
        
        /// <summary>
        /// Counts live, non-fighter ships of the faction; while any remain the state is left
        /// unchanged.
        /// </summary>
        public override void evaluate()
        {

            IList<ShipStock> enemyShipsToBeDestroyed = ShipStock.getStock(mission.location.activeEnemyShips).Where(x => x.getGameData<ShipData>().weightClass != WeightClass.Fighter && x.getFaction().factionId == this.faction.factionId).ToList();

            if (enemyShipsToBeDestroyed.Count == 0)
            {
                setConditionCompletionState(ConditionCompletionState.Complete);
                return;
            }
        }

        /// <summary>
        /// Only destruction or leaving of a ship of this faction triggers a recount.
        /// </summary>
        public override void factionEventHandler(object sender, GameEventArgs args)
        {
            bool BelongsHere = false;
            if (args.ops.databaseShip.shipStock.getFaction().factionId == this.faction.factionId)
            {
                BelongsHere = true;
            }
            if (BelongsHere)
            {
                evaluate();
            }
        }

        /// <summary>
        /// Has no faction check, so every capture triggers a recount.
        /// </summary>
        public void factionCaptureEventHandler(object sender, GameEventArgs args)
        {
            evaluate();
        }

        /// <summary>
        /// Capture events use the unfiltered handler, while destruction and leaving use the faction
        /// filter.
        /// </summary>
        public override void activate(bool withoutEvents = false)
        {
            this.onActivate(withoutEvents);
            Service<SupervisorService>.GetInstance().events.ShipDestroyed += this.factionEventHandler;
            Service<SupervisorService>.GetInstance().events.ShipLeave += this.factionEventHandler;
            Service<SupervisorService>.GetInstance().events.ShipCaptured += this.factionCaptureEventHandler;
        }
        public override void deactivate()
        {
            this.onDeactivate();
            Service<SupervisorService>.GetInstance().events.ShipDestroyed -= this.factionEventHandler;
            Service<SupervisorService>.GetInstance().events.ShipLeave -= this.factionEventHandler;
            Service<SupervisorService>.GetInstance().events.ShipCaptured -= this.factionCaptureEventHandler;
        }

        /// <summary>
        /// Same query as evaluate, so the targets shown are exactly the ships still blocking
        /// completion.
        /// </summary>
        public override IList<ShipStock> getTargetShips()
        {
            IList<ShipStock> enemyShipsToBeDestroyed = ShipStock.getStock(mission.location.activeEnemyShips).Where(x => x.getGameData<ShipData>().weightClass != WeightClass.Fighter && x.getFaction().factionId == this.faction.factionId).ToList();

            return enemyShipsToBeDestroyed;
        }
    }

    /// <summary>
    /// Completes when the non-player ships in the condition's item groups have no attached turrets
    /// left, and fails if any ship in those groups is destroyed.
    /// </summary>
    public class DestroyAllTurretsCondition : BaseMissionCondition, IMissionCondition
    {
        public DestroyAllTurretsCondition(Mission mission, DFScriptController.ConditionData missionConditionData) : base(mission, missionConditionData)
        {

        }

        [ExposeInEditor]
        public List<ItemGroupData> itemGroups = new List<ItemGroupData>();

        /// <summary>
        /// Ships of the local player's faction add no turrets, so capturing a ship removes its
        /// turrets from the count. Destruction of any listed ship, whatever its faction, fails the
        /// condition before turrets are checked.
        /// </summary>
        public override void evaluate()
        {
            int destroyedCount = 0;
            int turretCount = 0;
            FactionStates factionStates = mission.state.factionStates;
            for (int i = 0; i < missionConditionData.itemGroups.Count; i++)
            {
                List<ShipStock> shipStocks = mission.missionItemGroups[missionConditionData.itemGroups[i]].createdShips;
                for (int j = 0; j < shipStocks.Count; j++)
                {
                    if (shipStocks[j].getFaction() != factionStates.localPlayerFaction)
                    {
                        turretCount += shipStocks[j].getAllAttached<TurretStock>().Count;
                    }
                    if (shipStocks[j].isDestroyed())
                    {
                        destroyedCount++;
                    }
                }
            }

            if (destroyedCount > 0)
            {
                setConditionCompletionState(ConditionCompletionState.Failed);
                return;
            }

            // For example, two enemy ships reporting 3 and 1 attached turrets give 4 and stay
            // Incomplete; if both then report 0, or both are captured, the count is 0 and the
            // condition completes.
            if (turretCount == 0)
            {
                setConditionCompletionState(ConditionCompletionState.Complete);
                return;
            }

            setConditionCompletionState(ConditionCompletionState.Incomplete);
        }
        
        /// <summary>
        /// Turret destruction is passed to the item group filter too, so it only triggers a recount
        /// when the event's ship is in one of the condition's groups.
        /// </summary>
        public override void activate(bool withoutEvents = false)
        {   
            this.onActivate(withoutEvents);
            Service<SupervisorService>.GetInstance().events.ShipDestroyed += this.itemEventHandler;
            Service<SupervisorService>.GetInstance().events.ShipLeave += this.itemEventHandler;
            Service<SupervisorService>.GetInstance().events.TurretDestroyed += this.itemEventHandler;
            Service<SupervisorService>.GetInstance().events.ShipCaptured += this.itemEventHandler;
        }
        public override void deactivate()
        {
            this.onDeactivate();
            Service<SupervisorService>.GetInstance().events.ShipDestroyed -= this.itemEventHandler;
            Service<SupervisorService>.GetInstance().events.ShipLeave -= this.itemEventHandler;
            Service<SupervisorService>.GetInstance().events.TurretDestroyed -= this.itemEventHandler;
            Service<SupervisorService>.GetInstance().events.ShipCaptured -= this.itemEventHandler;
        }

        /// <summary>
        /// The same item groups whose turrets evaluate counts.
        /// </summary>
        public override IList<ShipStock> getTargetShips()
        {
            return mission.getShipsFromItemGroups(missionConditionData.itemGroups);
        }
    }
}
