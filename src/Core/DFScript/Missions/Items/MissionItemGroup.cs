/*
 * Creates, places and tracks the ships belonging to one mission item group, and applies group-wide
 * settings to them. create builds one ShipStock per item count into newlyCreatedShips, using
 * presets overlaid on the prefab's default loadout. A spawn method then positions or queues those
 * ships, moves them into createdShips and clears newlyCreatedShips, so each spawn call adds only
 * its own batch. The setters change every created ship. Minimum hull, turret hull, weapon mode,
 * target acquisition range and the standing order are also stored, so later spawns inherit them.
 * exportStateData and importStateData save and restore the group by ship refName.
 */
using UnityEngine;
using System.Collections.Generic;
using JALNERO.Data;
using JALNERO.Core.Tactical.Ship;
using System.Linq;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Starmap;
using JALNERO.Console;
using JALNERO.Core.Tactical;
using JALNERO.Core.Tactical.Ship.AI;
using Utility;
using Cinemachine;
using JALNERO.Core.Supervisor;
using JALNERO.Core.GameState;
using static JALNERO.Data.GameState.StateData.TacticalStateData.MissionStateData;

namespace JALNERO.Core.DFScript.Missions.Items
{
    public class MissionItemGroup {
        private Mission mission;
        public JALNERO.Data.ItemGroupData missionItemGroupData;
        /// <summary>
        /// Every ship the group owns, including adopted existing ships and restored ones.
        /// </summary>
        public List<ShipStock> createdShips;
        /// <summary>
        /// Staging list filled by create and emptied at the end of each spawn call.
        /// </summary>
        public List<ShipStock> newlyCreatedShips;
        private GameState.State state;
        private bool isValidArrivalSystem;
        /// <summary>
        /// Keyed by the item entry itself; each value is the item's preset layered over the default
        /// loadout for its prefab.
        /// </summary>
        private Dictionary<ItemGroupData.ItemData, ShipPresetData> shipPresetsWithDefaults;
        /// <summary>
        /// Copied into each new ship's first jobs at spawn, and given directly to already spawned
        /// ships.
        /// </summary>
        public JobQueueItem standingOrder;
        /// <summary>
        /// Fractions stored by setMinimumHull and setMinimumTurretHull and applied to ships spawned
        /// later.
        /// </summary>
        private float minHull = 0;
        private float minTurretHull = 0;
        private bool weaponBehaviourOverridden;
        public PassiveTargetAcquisitionRange passiveTargetAcquisitionRange;
        public float passiveTargetAcquisitionRangeCustomValue;
        private Tactical.Ship.AI.WeaponBehaviours weaponMode;

        public MissionItemGroup(Mission mission, ItemGroupData data, GameState.State state) {
            this.state = state;
            this.mission = mission;
            this.missionItemGroupData = data;
            createdShips = new List<ShipStock>();
            newlyCreatedShips = new List<ShipStock>();
            updatePresetsToIncludeDefaults();
        }

        /// <summary>
        /// Rebuilds the whole preset map. Dictionary.Add throws ArgumentException if the same item
        /// entry appears twice in the items list.
        /// </summary>
        public void updatePresetsToIncludeDefaults() {
            if (shipPresetsWithDefaults == null) {
                shipPresetsWithDefaults = new Dictionary<ItemGroupData.ItemData, ShipPresetData>();
            } else {
                shipPresetsWithDefaults.Clear();
            }
            for (int i = 0; i < missionItemGroupData.items.Count; i++) {
                shipPresetsWithDefaults.Add(missionItemGroupData.items[i], ShipPresetData.overlay(mission.state.loadoutManager.getDefaultLoadout(missionItemGroupData.items[i].shipPresetData.shipPrefabName).shipPresetData, missionItemGroupData.items[i].shipPresetData));
            }
        }

        /// <summary>
        /// Every ship of the batch is created, placed, configured and registered. The same
        /// randomSeed always yields the same layout and rotations.
        /// </summary>
        public void spawnAtPosition(Vector3 position, Quaternion rotation, Faction faction, bool takesOrders, float startingHull, CommandPositionTypes positioning, float radius, float noise, bool randomRotation, int randomSeed, string animationTrack, bool missionTemp) {
            create(faction);
            Vector3 spawnPos = new Vector3(position.x, position.y, position.z);
            Quaternion spawnRot = rotation;
            Vector3 baseNoneDirection = rotation * Vector3.left;
            System.Random seeder = null;
            System.Random noiseSeeder = null;
            // Both generators use the same seed, so their sequences start identical.
            if (positioning == CommandPositionTypes.Random || positioning == CommandPositionTypes.RandomRadius || randomRotation) {
                seeder = new System.Random(randomSeed);
            }
            if (noise > 0) {
                noiseSeeder = new System.Random(randomSeed);
            }
            List<Vector3> preCalculatedLocations = null;
            // Circle and VerticalCircle places one point per ship; a single ship sits at the
            // centre instead.
            if (positioning == CommandPositionTypes.Circle) {
                if (newlyCreatedShips.Count > 1) {
                    preCalculatedLocations = JALNERO.UI.Utility.FlatCircle.getCoords(position, radius, new Vector3(0, 0, rotation.eulerAngles.z), newlyCreatedShips.Count, JALNERO.UI.Utility.FlatCircle.Plane.xz);
                } else {
                    preCalculatedLocations = new List<Vector3>() {position};
                }
            } else if (positioning == CommandPositionTypes.VerticalCircle) {
                if (newlyCreatedShips.Count > 1) {
                    preCalculatedLocations = JALNERO.UI.Utility.FlatCircle.getCoords(position, radius, new Vector3(0, rotation.eulerAngles.y, 0), newlyCreatedShips.Count, JALNERO.UI.Utility.FlatCircle.Plane.xy);
                } else {
                    preCalculatedLocations = new List<Vector3>() {position};
                }
            }
            // With a positioning type not handled below, every ship keeps the initial spawn
            // position.
            for (int i = 0; i < newlyCreatedShips.Count; i++) {
                if (positioning == CommandPositionTypes.Random || positioning == CommandPositionTypes.RandomRadius) {
                    spawnPos = new Vector3(position.x, position.y, position.z);
                    // Each axis offset lies in [-2r, 2r), where r is the ship's radius.
                    float ceilingRadius = newlyCreatedShips[i].getGameData<ShipData>().radius * 2;
                    float xOffset = ((float)seeder.NextDouble() - 0.5f) * 2 * ceilingRadius;
                    float yOffset = ((float)seeder.NextDouble() - 0.5f) * 2 * ceilingRadius;
                    float zOffset = ((float)seeder.NextDouble() - 0.5f) * 2 * ceilingRadius;
                    // Random scales the offset by the ship's index, so ship 0 sits exactly at
                    // position. With r = 10, ship 3's x may lie up to 60 away.
                    if (positioning == CommandPositionTypes.Random) {
                        spawnPos.x = position.x + (xOffset * i);
                        spawnPos.y = position.y + (yOffset * i);
                        spawnPos.z = position.z + (zOffset * i);
                    } else {
                        // RandomRadius instead scales every axis by one random factor in [-radius,
                        // radius).
                        float randomRadiusScalar = ((float)seeder.NextDouble() - 0.5f) * 2 * radius;
                        spawnPos.x = position.x + (xOffset * randomRadiusScalar);
                        spawnPos.y = position.y + (yOffset * randomRadiusScalar);
                        spawnPos.z = position.z + (zOffset * randomRadiusScalar);
                    }
                } else if (positioning == CommandPositionTypes.Circle || positioning == CommandPositionTypes.VerticalCircle) {
                    // Noise adds a uniform offset in [-noise, noise) on each axis.
                    spawnPos = preCalculatedLocations[i];
                    if (noise != 0) {
                        spawnPos += new Vector3(((float)noiseSeeder.NextDouble() - 0.5f) * 2 * noise, ((float)noiseSeeder.NextDouble() - 0.5f) * 2 * noise, ((float)noiseSeeder.NextDouble() - 0.5f) * 2 * noise);
                    }
                } else if (positioning == CommandPositionTypes.Line) {
                    // Line spaces ships radius apart along the rotation's left direction, starting
                    // at position.
                    spawnPos = position + (baseNoneDirection * radius * i);
                    if (noise != 0) {
                        spawnPos += new Vector3(((float)noiseSeeder.NextDouble() - 0.5f) * 2 * noise, ((float)noiseSeeder.NextDouble() - 0.5f) * 2 * noise, ((float)noiseSeeder.NextDouble() - 0.5f) * 2 * noise);
                    }
                }
                if (randomRotation) {
                    // Pitch is drawn from [-90, 90) and yaw from [0, 360), since Next excludes its
                    // upper bound.
                    spawnRot = Quaternion.Euler(seeder.Next(-90, 90), seeder.Next(0, 360), 0);
                    
                }
                newlyCreatedShips[i].missionTemporary = missionTemp;
                // Position and rotation are set before the ship is added to the scene.
                newlyCreatedShips[i].setPosition(spawnPos, spawnRot);
                newlyCreatedShips[i].setStatus(StockItemStatus.Active);
                newlyCreatedShips[i].setFaction(faction);
                newlyCreatedShips[i].addToScene(SceneAddMethod.FindPosition);
                newlyCreatedShips[i].allowNewOrders = takesOrders;
                newlyCreatedShips[i].setHullByFraction(startingHull);
                newlyCreatedShips[i].setMinHullByFraction(minHull);
                newlyCreatedShips[i].setMinTurretHullByFraction(minTurretHull);
                newlyCreatedShips[i].setWeaponBehaviour(weaponMode);
                newlyCreatedShips[i].SetPassiveTargetAcquisitionRange(passiveTargetAcquisitionRange, passiveTargetAcquisitionRangeCustomValue);
                // Ships get the group's standing order as a first job before they have operations
                // control.
                applyStandingOrderToUnspawnedShip(newlyCreatedShips[i]);
                createdShips.Add(newlyCreatedShips[i]);
                // An empty track name skips this step. Names are lower-cased, so tracks differing
                // only in case share one list.
                if (animationTrack != "") {
                    animationTrack = animationTrack.ToLower();
                    if (!mission.animationTracks.ContainsKey(animationTrack)) {
                        mission.animationTracks.Add(animationTrack, new List<ShipStock>());
                    }
                    mission.animationTracks[animationTrack].Add(newlyCreatedShips[i]);
                }
            }
            newlyCreatedShips.Clear();
        }

        /// <summary>
        /// Queues the batch to jump in from a wormhole rather than placing it in the scene; nothing
        /// is created when the mission's system has no links.
        /// </summary>
        public void spawnFromLocationWormhole(StarSystem location, Faction faction, bool takesOrders, float startingHull, bool missionTemp) {
            if (mission.location.links.Count == 0) {
                Service<ConsoleController>.GetInstance().logWarning("Unable to spawn ship from chosen wormhole, there are no wormholes.");
                return;
            }
            create(faction);
            isValidArrivalSystem = false;
            // The requested source system is valid only if one of its links names the mission's
            // system.
            for (int i = 0; i < location.links.Count; i++) {
                Debug.Log(location.links[i].refName+" vs "+mission.location.refName);
                if (location.links[i].refName == mission.location.refName) {
                    isValidArrivalSystem = true;
                }
            }
            if (!isValidArrivalSystem) {
                Service<ConsoleController>.GetInstance().logWarning("Arrival system was not valid, finding an alternative...");
                // First fallback: the campaign's starting-fleet origin, used only if it is linked
                // to the mission's system.
                for (int i = 0; i < mission.location.links.Count; i++) {
                    if (mission.location.links[i].refName == mission.missionData.getCampaignPackage().campaignData.startingFleetArrivedFrom) {
                        isValidArrivalSystem = true;
                        location = mission.state.starMap.findByRefName(mission.missionData.getCampaignPackage().campaignData.startingFleetArrivedFrom);
                    }
                }
                if(isValidArrivalSystem){
                    Service<ConsoleController>.GetInstance().logWarning("Unable to spawn ship from chosen wormhole, using campaign setting.");
                }
            }
            // Last fallback: the mission system's first link.
            if (!isValidArrivalSystem && mission.location.links.Count > 0) {
                location = mission.location.links[0];
                Service<ConsoleController>.GetInstance().logWarning("Unable to spawn ship from chosen wormhole or campaign setting fallback, using first available wormhole.");
            }
            Debug.Log(location);
            for (int i = 0; i < newlyCreatedShips.Count; i++) {
                newlyCreatedShips[i].missionTemporary = missionTemp;
                // Ships are left in hyperspace with a queued jump and their source system set.
                newlyCreatedShips[i].setStatus(StockItemStatus.Hyperspace);
                newlyCreatedShips[i].arrivedFrom = location;
                newlyCreatedShips[i].jumpQueued = true;
                newlyCreatedShips[i].setFaction(faction);
                newlyCreatedShips[i].allowNewOrders = takesOrders;
                newlyCreatedShips[i].setHullByFraction(startingHull);
                newlyCreatedShips[i].setMinHullByFraction(minHull);
                newlyCreatedShips[i].setMinTurretHullByFraction(minTurretHull);
                newlyCreatedShips[i].setWeaponBehaviour(weaponMode);
                newlyCreatedShips[i].SetPassiveTargetAcquisitionRange(passiveTargetAcquisitionRange, passiveTargetAcquisitionRangeCustomValue);
                applyStandingOrderToUnspawnedShip(newlyCreatedShips[i]);
                createdShips.Add(newlyCreatedShips[i]);
            }
            newlyCreatedShips.Clear();
        }

        /// <summary>
        /// Builds count ships per item. If an item was added after the presets were built, the map
        /// is rebuilt before use.
        /// </summary>
        private void create(Faction faction) {
            for (int i = 0; i < missionItemGroupData.items.Count; i++) {
                for (int j = 0; j < missionItemGroupData.items[i].count; j++) {
                    if (!shipPresetsWithDefaults.ContainsKey(missionItemGroupData.items[i])) {
                        updatePresetsToIncludeDefaults();
                    }
                    ShipStock created = new ShipStock(shipPresetsWithDefaults[missionItemGroupData.items[i]], faction, mission.location, state, "", false);
                    newlyCreatedShips.Add(created);
                }
            }
        }

        /// <summary>
        /// Adopts a ship already in play; adding the same ship twice keeps one entry.
        /// </summary>
        public void addExistingShip(OperationsControl existingShip) {
            if (!createdShips.Contains(existingShip.databaseShip.shipStock)) {
                createdShips.Add(existingShip.databaseShip.shipStock);
            }
        }

        /// <summary>
        /// Sets each spawned hull to be destroyed at a random time between now and period seconds
        /// of mission time. Ships without operations control or a hull are skipped.
        /// </summary>
        public void destroy(float period) {
            List<OperationsControl> ops = getCreatedShipOps();
            for (int i = 0; i < ops.Count; i++) {
                Hull hullObj = ops[i].getHullObject();
                if (hullObj != null) {
                    hullObj.destroyAt = mission.missionTime + UnityEngine.Random.Range(0f, period);
                }
            }
        }

        /// <summary>
        /// Erases only mission-temporary ships and clears every label; the list itself is kept.
        /// </summary>
        public void cleanUp() {
            for (int i = 0; i < createdShips.Count; i++) {
                if (createdShips[i].missionTemporary) {
                    createdShips[i].erase();
                }
                createdShips[i].uiLabel = "";
            }
        }

        public void editorCleanUp() {
            for (int i = 0; i < createdShips.Count; i++) {
                if (createdShips[i].ops != null) {
                    createdShips[i].ops.doDestroy();
                } else {
                    Debug.Log("No ops for " + createdShips[i].getGameData<ShipData>().displayName);
                }
            }
        }

        public void setHangarMode(HangarLaunchMode newMode) {
            for (int i = 0; i < createdShips.Count; i++) {
                createdShips[i].setHangarLaunchMode(newMode);
            }
        }

        public void setDockingMode(CommandDockingModes newMode) {
            for (int i = 0; i < createdShips.Count; i++) {
                createdShips[i].setDockingMode(newMode);
            }
        }

        public void SetLabel(string newLabel) {
            for (int i = 0; i < createdShips.Count; i++) {
                createdShips[i].uiLabel = newLabel;
            }
        }

        /// <summary>
        /// Stored as well as applied, so ships spawned later get the same minimum.
        /// </summary>
        public void setMinimumHull(float minHull) {
            for (int i = 0; i < createdShips.Count; i++) {
                createdShips[i].setMinHullByFraction(minHull);
            }
            this.minHull = minHull;
        }

        public void setMinimumTurretHull(float minHull) {
            for (int i = 0; i < createdShips.Count; i++) {
                createdShips[i].setMinTurretHullByFraction(minHull);
            }
            this.minTurretHull = minHull;
        }

        /// <summary>
        /// A null target group is passed on as an empty group name.
        /// </summary>
        public void setDockingMode(CommandDockingModes newMode, float dockingTime, MissionItemGroup addToGroup) {
            for (int i = 0; i < createdShips.Count; i++) {
                createdShips[i].setDockingMode(newMode, dockingTime, addToGroup != null ? addToGroup.missionItemGroupData.refName : "");
            }
        }

        public void setDockingMode(CommandDockingModes newMode, string missionItemGroup, float dockingTime) {
            for (int i = 0; i < createdShips.Count; i++) {
                createdShips[i].setDockingMode(newMode, missionItemGroup, dockingTime);
            }
        }

        public void setDockingMode(CommandDockingModes newMode, ShipData shipType, float dockingTime, MissionItemGroup addToGroup) {
            for (int i = 0; i < createdShips.Count; i++) {
                createdShips[i].setDockingMode(newMode, shipType, dockingTime, addToGroup != null ? addToGroup.missionItemGroupData.refName : "");
            }
        }

        public void setMovementOverride(CommandMovementOverride newMode) {
            for (int i = 0; i < createdShips.Count; i++) {
                createdShips[i].setMovementOverride(newMode);
            }
        }

        /// <summary>
        /// Stored for later spawns as well as applied to current ships.
        /// </summary>
        public void setPassiveTargetAcquisitionRange(PassiveTargetAcquisitionRange newMode, float customValue) {
            this.passiveTargetAcquisitionRange = newMode;
            this.passiveTargetAcquisitionRangeCustomValue = customValue;
            for (int i = 0; i < createdShips.Count; i++) {
                createdShips[i].SetPassiveTargetAcquisitionRange(newMode, customValue);
            }
        }

        /// <summary>
        /// The flag is only saved in state data; spawn methods apply weaponMode whether or not it
        /// is set.
        /// </summary>
        public void setWeaponBehaviour(Tactical.Ship.AI.WeaponBehaviours newMode) {
            weaponBehaviourOverridden = true;
            weaponMode = newMode;
            createdShips.ForEach(x => x.setWeaponBehaviour(newMode));
        }

        /// <summary>
        /// Not stored: ships spawned later take takesOrders from their spawn call instead.
        /// </summary>
        public void setAllowNewOrders(bool allowNewOrders) {
            for (int i = 0; i < createdShips.Count; i++) {
                createdShips[i].allowNewOrders = allowNewOrders;
            }
        }

        /// <summary>
        /// MoveToPosition aims at the average position of all targets; other jobs take the targets
        /// as given, and get none when the list is null.
        /// </summary>
        public void setStandingOrder(List<GameObject> targets, Job job) {
            standingOrder = new JobQueueItem(job, null);
            standingOrder.isMissionOrder = true;
            if (job == Job.MoveToPosition) {
                standingOrder.setTargetFixed(global::Utility.VectorAverage.get(targets.Select(x => x.transform.position).ToList()),2f);
            } else {
                if (targets != null) {
                    standingOrder.setTargets(targets);
                }
            }
            
            applyStandingOrderToExistingShips();
        }

        public void setStandingOrder(JobQueueItem job) {
            standingOrder = job;
            standingOrder.isMissionOrder = true;
            applyStandingOrderToExistingShips();
        }

        public void rechargeModules() {
            List<ModuleStock> modules = new List<ModuleStock>();
            for (int i = 0; i < createdShips.Count; i++) {
                modules = createdShips[i].getAllAttached<ModuleStock>().Values.ToList();
                for (int j = 0; j < modules.Count; j++) {
                    modules[j].setToCharged();
                }
            }
        }

        /// <summary>
        /// Ships not yet spawned receive a copy as a first job; ships with operations control get
        /// the order directly.
        /// </summary>
        private void applyStandingOrderToExistingShips() {
            if (standingOrder != null) {
                for (int i = 0; i < createdShips.Count; i++) {
                    if (createdShips[i].ops == null) {
                        applyStandingOrderToUnspawnedShip(createdShips[i]);
                    }
                }
                Tactical.TacticalAI.Orders.giveMissionScriptOrder(getCreatedShipOps(), standingOrder, true);
            }
        }

        private void applyStandingOrderToUnspawnedShip(ShipStock spawnedShip) {
            if (standingOrder != null) {
                spawnedShip.firstJobs = new List<JobQueueItem>();
                spawnedShip.firstJobs.Add(standingOrder.clone());
            }
        }

        /// <summary>
        /// Affects only ships with operations control, and resets their AI after the change.
        /// </summary>
        public void setFaction(Faction newFaction) {
            List<OperationsControl> ops = getOps();
            for (int i = 0; i < ops.Count; i++) {
                ops[i].iff.setFaction(newFaction, true, true);
                ops[i].aiControl.reset();
            }
        }

        public void setHullByFraction(float fraction) {
            for (int i = 0; i < createdShips.Count; i++) {
                createdShips[i].setHullByFraction(fraction);
            }
        }

        public void setTurretsHullByFraction(float fraction) {
            for (int i = 0; i < createdShips.Count; i++) {
                createdShips[i].setTurretsHullByFraction(fraction);
            }
        }

        public void SetHudSprite(bool visible) {
            for (int i = 0; i < createdShips.Count; i++) {
                createdShips[i].SetHudSprite(visible);
            }
        }

        /// <summary>
        /// Skips ships that have no operations control yet.
        /// </summary>
        public List<JALNERO.Core.Tactical.Ship.OperationsControl> getOps(){
            List<JALNERO.Core.Tactical.Ship.OperationsControl> ops = new List<JALNERO.Core.Tactical.Ship.OperationsControl>();
            for (int i = 0; i < createdShips.Count; i++) {
                if(createdShips[i].ops!=null){
                    ops.Add(createdShips[i].ops);
                }
            }
            return ops;
        }

        /// <summary>
        /// Skips ships whose game object has not been created.
        /// </summary>
        public List<GameObject> getGameObjects() {
            List<GameObject> ops = new List<GameObject>();
            for (int i = 0; i < createdShips.Count; i++) {
                if (createdShips[i].createdGameObject != null) {
                    ops.Add(createdShips[i].createdGameObject);
                }
            }
            return ops;
        }

        public List<JALNERO.Core.Tactical.Ship.OperationsControl> getCreatedShipOps(){
            List<JALNERO.Core.Tactical.Ship.OperationsControl> createdShipOps = new List<JALNERO.Core.Tactical.Ship.OperationsControl>();
            for (int i = 0; i < createdShips.Count; i++) {
                if(createdShips[i].ops!=null){
                    createdShipOps.Add(createdShips[i].ops);
                }
            }
            return createdShipOps;
        }

        /// <summary>
        /// Ships are saved by refName. A missing standing order is saved as a Job.None entry, which
        /// importStateData reads back as null.
        /// </summary>
        public MissionItemGroupStateData exportStateData() {
            MissionItemGroupStateData migsd = new MissionItemGroupStateData();
            migsd.refName = missionItemGroupData.refName;
            migsd.createdShips = new List<string>();
            for (int i = 0; i < createdShips.Count; i++) {
                migsd.createdShips.Add(createdShips[i].refName);
            }
            if (standingOrder != null) {
                migsd.standingOrder = standingOrder.exportStateData();
            } else {
                migsd.standingOrder = new JALNERO.Data.GameState.ShipStateData.ShipTacticalStateData.AIStateData.JobQueueStateData.JobQueueItemStateData() { job = Job.None };
            }
            migsd.minHull = minHull;
            migsd.minTurretHull = minTurretHull;
            migsd.weaponBehaviourOverridden = weaponBehaviourOverridden;
            migsd.weaponMode = weaponMode;
            migsd.passiveTargetAcquisitionRange = passiveTargetAcquisitionRange;
            migsd.passiveTargetAcquisitionRangeCustomValue = passiveTargetAcquisitionRangeCustomValue;
            return migsd;
        }

        /// <summary>
        /// Appends restored ships to the current list. A refName with no matching ship is logged
        /// and skipped.
        /// </summary>
        public void importStateData(MissionItemGroupStateData migsd){
            ShipStock createdShip = null;
            for (int i = 0; i < migsd.createdShips.Count; i++) {
                createdShip = ShipStock.findByRefName(migsd.createdShips[i]);
                if(createdShip != null){
                    createdShips.Add(createdShip);
                }else{
                    Debug.LogWarning("Unable to find shipstock with guid: "+migsd.createdShips[i]);
                }
            }

            if (migsd.standingOrder.job != Job.None) {
                standingOrder = new JobQueueItem(Job.None, null);
                standingOrder.importStateData(migsd.standingOrder);
            } else {
                standingOrder = null;
            }
            minHull = migsd.minHull;
            minTurretHull = migsd.minTurretHull;
            weaponBehaviourOverridden = migsd.weaponBehaviourOverridden;
            weaponMode = migsd.weaponMode;
            passiveTargetAcquisitionRange = migsd.passiveTargetAcquisitionRange;
            passiveTargetAcquisitionRangeCustomValue = migsd.passiveTargetAcquisitionRangeCustomValue;
            
        }
    }
}
