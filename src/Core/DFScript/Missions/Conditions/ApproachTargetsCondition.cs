/*
 * Decides whether a mission's target ships have been approached by the ships of a chosen faction
 * or item group, and sets the condition's completion state. activate reads the approach mode and
 * the approaching faction or group from the condition's parameters, so it must run before evaluate
 * or continuousEvaluate. evaluate checks every approaching ship at once. continuousEvaluate checks
 * a rolling slice of them on each ticker tick. Both paths share doEvaluationForShips, which fails
 * the condition when a target is destroyed outside faction mode. Otherwise it completes once any
 * active approacher is within approachDistance of an active target.
 */
using JALNERO.Core.Attributes;
using JALNERO.Data;
using JALNERO.Core.DFScript.Missions.Items;
using JALNERO.Console;
using JALNERO.Data.DFScript;
using System.Collections.Generic;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Starmap;
using System.Collections;
using JALNERO.Core.GameState;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Events.Args;
using JALNERO.Core.Events;

namespace JALNERO.Core.DFScript.Missions.Conditions {
    public class ApproachTargetsCondition : BaseMissionCondition, IMissionCondition {

        /// <summary>
        /// Runtime target lookup in doEvaluationForShips reads missionConditionData.itemGroups, not
        /// this list.
        /// </summary>
        [ExposeInEditor]
        public List<ItemGroupData> itemGroups = new List<ItemGroupData>();

        /// <summary>
        /// The constructor overwrites this from the "approachDistance" parameter; a ship counts
        /// only when strictly closer than this.
        /// </summary>
        [ExposeInEditor]
        [MapsToParameter(0)]
        public float approachDistance;

        [ExposeInEditor]
        [MapsToParameter(1)]
        public ApproachTargetsType approachBy;

        /// <summary>
        /// activate reads the matching parameter by name as an integer faction id.
        /// </summary>
        [ExposeInEditor]
        [MapsToParameter(2)]
        [EditorShowIf("approachBy", ApproachTargetsType.Faction)]
        [ValidationIsRequiredField]
        public JALNERO.Data.Faction approachedByFaction;

        [ExposeInEditor]
        [MapsToParameter(3)]
        [EditorShowIf("approachBy", ApproachTargetsType.ItemGroup)]
        [ValidationIsRequiredField]
        public ItemGroupData approachedByGroup;

        /// <summary>
        /// Created only when condition data is supplied to the constructor.
        /// </summary>
        private Ticker continuousEvaluateTicker;
        private float calculatedDistance;
        private Faction test_approachedByFaction;
        private ApproachTargetsType mode;
        private MissionItemGroup test_approachedByGroup;
        private ShipStock lastDestroyedShip;
        /// <summary>
        /// Start of the next slice of approaching ships that continuousEvaluate checks; it wraps to
        /// 0 when it reaches the list end.
        /// </summary>
        private int shipCheckIndex;

        /// <summary>
        /// float.Parse throws FormatException if the stored distance is not a number.
        /// </summary>
        public ApproachTargetsCondition(Mission mission, DFScriptController.ConditionData missionConditionData) : base(mission, missionConditionData) {
            if (missionConditionData != null) {
                continuousEvaluateTicker = new Ticker(1);
                approachDistance = float.Parse(missionConditionData.parameterData.getValue("approachDistance")); 
            }
        }

        /// <summary>
        /// Checks all approaching ships in one pass; mode and its source are set by activate.
        /// </summary>
        public override void evaluate() {
            IList<ShipStock> approachingShips = null;
            if (mode == ApproachTargetsType.Faction) {
                approachingShips = mission.location.getAllShips(test_approachedByFaction, true);
            } else if (mode == ApproachTargetsType.ItemGroup) {
               approachingShips = getApproachingItemgroupShips();
            }
            doEvaluationForShips(approachingShips);
        }

        /// <summary>
        /// Returns a copy, so the group's own list is not exposed to callers that take ranges from
        /// it.
        /// </summary>
        private IList<ShipStock> getApproachingItemgroupShips() {
           List<ShipStock> s = new List<ShipStock>();
            for (int i = 0; i < test_approachedByGroup.createdShips.Count; i++) {
               s.Add(test_approachedByGroup.createdShips[i]);
            }
            return s;
        }

        /// <summary>
        /// Counts destroyed targets and approacher-target pairs closer than approachDistance, then
        /// sets the state; one approacher near two targets counts twice.
        /// </summary>
        private void doEvaluationForShips(IList<ShipStock> approachingShips) {
            int approachCount = 0;
            int destroyedTargetCount = 0;
            List<ShipStock> targetShips = new List<ShipStock>();
            for (int q = 0; q < missionConditionData.itemGroups.Count; q++) {
                targetShips.AddRange(mission.missionItemGroups[missionConditionData.itemGroups[q]].createdShips);
            }
            for (int h = 0; h < targetShips.Count; h++) {
                if (targetShips[h].isDestroyed()) {
                    destroyedTargetCount++;
                }
                if (targetShips[h].getStatus() == StockItemStatus.Active) {
                    for (int i = 0; i < approachingShips.Count; i++) {
                        // Ships that are themselves targets never count as approachers, for
                        // example when the approaching faction owns the targets.
                        if (!targetShips.Contains(approachingShips[i]) && approachingShips[i].getStatus() == StockItemStatus.Active) {
                            calculatedDistance = UnityEngine.Vector3.Distance(targetShips[h].position, approachingShips[i].position);
                            if (calculatedDistance < approachDistance) {
                                UnityEngine.Debug.Log("Apprached by:" + approachingShips[i].getPrefabName() + " " + calculatedDistance + " vs " + approachDistance);
                                approachCount++;
                            }
                        }
                    }
                }
            }
            // Failure is checked first, so a destroyed target outweighs any approach; in Faction
            // mode destroyed targets are ignored.
            if (destroyedTargetCount > 0 && mode != ApproachTargetsType.Faction) {
                setConditionCompletionState(ConditionCompletionState.Failed);
            } else if (approachCount > 0) {
                setConditionCompletionState(ConditionCompletionState.Complete);
                UnityEngine.Debug.Log("APPROACH COMPLETE");
            } else {
                setConditionCompletionState(ConditionCompletionState.Incomplete);
            }
        }

       

        /// <summary>
        /// Subscribes the base handler to ship destroyed and leave events; deactivate removes the
        /// same handlers.
        /// </summary>
        public override void activate(bool withoutEvents = false) {
            onActivate(withoutEvents);
            Service<SupervisorService>.GetInstance().events.ShipDestroyed += itemEventHandler;
            Service<SupervisorService>.GetInstance().events.ShipLeave += itemEventHandler;
            mode = (ApproachTargetsType)System.Enum.Parse(typeof(ApproachTargetsType), missionConditionData.parameterData.getValue("approachBy"));
            if (mode == ApproachTargetsType.Faction) {
                int factionID;
                // A missing or non-numeric faction parameter falls back to the local player's
                // faction.
                if (!int.TryParse(missionConditionData.parameterData.getValue("approachedByFaction"), out factionID)) {
                    factionID = mission.state.factionStates.localPlayerFaction.factionId;
                }
                test_approachedByFaction = mission.state.campaignPackage.factionData.getById(factionID);
            } else {
                // An unknown group name leaves the approaching group unset.
                if (mission.missionItemGroups.ContainsKey(missionConditionData.parameterData.getValue("approachedByGroup"))) {
                    test_approachedByGroup = mission.missionItemGroups[missionConditionData.parameterData.getValue("approachedByGroup")];
                }
            }
        }

        public override void deactivate() {
            onDeactivate();
            Service<SupervisorService>.GetInstance().events.ShipDestroyed -= itemEventHandler;
            Service<SupervisorService>.GetInstance().events.ShipLeave -= itemEventHandler;
        }

        /// <summary>
        /// Spreads the distance checks over ticks instead of checking every approacher each time.
        /// </summary>
        public override void continuousEvaluate() {
            if (continuousEvaluateTicker.tick(true)) {

                List<ShipStock> approachingShips = null;
                if (mode == ApproachTargetsType.Faction) {
                    approachingShips = mission.location.getAllShips(test_approachedByFaction, true);
                } else if (mode == ApproachTargetsType.ItemGroup) {
                    approachingShips = new List<ShipStock>(getApproachingItemgroupShips());
                }
                // With no approaching ships nothing is evaluated and the previous state stays.
                if (approachingShips.Count > 0) {
                    if (shipCheckIndex >= approachingShips.Count) {
                        shipCheckIndex = 0;
                    }
                    // Slice size is a third of the approachers, rounded up, capped at 20. With 10
                    // ships it is 4: slices 0–3, 4–7, then shortCount is 10-(8+4) = -2, so 8–9;
                    // the next tick wraps to 0.
                    int numberOfShipsToCheck = UnityEngine.Mathf.Min(20, UnityEngine.Mathf.CeilToInt(approachingShips.Count / 3.0f));
                    int shortCount = (approachingShips.Count - (shipCheckIndex + numberOfShipsToCheck));
                    if (shortCount < 0) {
                        numberOfShipsToCheck += shortCount;
                    }
                    // Each slice sets the state from its own ships only, overwriting the result of
                    // the previous slice.
                    doEvaluationForShips(approachingShips.GetRange(shipCheckIndex, numberOfShipsToCheck));
                    shipCheckIndex += numberOfShipsToCheck;
                }
            }
        }

        /// <summary>
        /// Targets come from the condition data's item groups via the mission.
        /// </summary>
        public override IList<ShipStock> getTargetShips() {
            return mission.getShipsFromItemGroups(missionConditionData.itemGroups);
        }
    }
}
