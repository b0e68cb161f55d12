/*
 * Tracks one ship module's ability through charging, an activation delay and firing during a
 * tactical battle. The timing lives on the ModuleStock in map-clock time. activate stamps both
 * activateTime and chargeStartTime. update, called every frame, fires the ability once the
 * initialise delay has passed. launch applies an ability by spawning ships, granting a temporary
 * buff with resource bonuses, and playing pooled particle effects. While the carrier's own effect
 * is active, update also pulses a secondary radius ability onto nearby ships chosen by weight
 * class and faction, paced by Unity's Time.time rather than the map clock.
 */
using System.Collections.Generic;
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Core.Tactical.Ship.AI;
using JALNERO.Data;
using JALNERO.UI.Tactical.TacticalNotifications;
using UnityEngine;
using static JALNERO.Core.GameState.Stock.ShipStock;
using static JALNERO.Data.AbilityData;

namespace JALNERO.Core.Tactical
{
    public class AbilityTracker
    {
        public AbilityData ability;
        public Starmap.StarSystem location;
        public bool enabled = true;
        /// <summary>
        /// Job given at activation; launch hands each spawned ship its own clone of it, followed by
        /// a jump back to location.
        /// </summary>
        public JobQueueItem jobQueueItem;
        public Sprite icon;
        private Match match;
        private MapClockService mapClockService;
        private Common.ObjectPool oPool;
        private List<Transform> vfxSpawnPoints;
        /// <summary>
        /// These scratch references are reassigned on every VFX spawn in launch and carry nothing
        /// between calls.
        /// </summary>
        private ParticleSystem tempParticleVar;
        private ParticleSystem.MainModule tempParticleMainVar;
        private ParticleSystem.ShapeModule tempParticleShapeVar;
        private GameObject tempAbilityVfxVar;
        public GameState.Stock.ModuleStock moduleStock;
        /// <summary>
        /// Time.time of the last radius pulse; activate sets it to minus the pulse duration so that
        /// the first check in update passes.
        /// </summary>
        private float radiusEffectLastFired;
        private List<GameState.Stock.ShipStock> foundNearbyShips;
        private bool applyEffect;

        public AbilityTracker(GameState.Stock.ModuleStock moduleWithability, Starmap.StarSystem location)
        {
            this.location = location;
            moduleStock = moduleWithability;
            ability = moduleWithability.getGameData<ModuleData>().ability;
            icon = moduleWithability.getGameData<ModuleData>().icon;
            oPool = Service<Core.Common.ObjectPool>.GetInstance();
            match = Service<SupervisorService>.GetInstance().match;
            mapClockService = MapClockService.GetInstance();
            // A stored activateTime or chargeStartTime later than the current map time (for
            // example a chargeStartTime of 500 while the clock reads 120) makes the module reset
            // its ability timer before any percentage is computed.
            if (this.moduleStock.activateTime > mapClockService.getMapTime() || this.moduleStock.chargeStartTime > mapClockService.getMapTime())
            {
                moduleStock.resetAbilityTimer();
            }
        }

        /// <summary>
        /// Returns the fraction of chargeTime elapsed since chargeStartTime, capped at 1 but not
        /// floored. With chargeTime 60 and chargeStartTime 100, map time 130 gives 1 - (160 - 130)
        /// / 60 = 0.5, and at map time 200 the raw 1.67 is capped to 1.
        /// </summary>
        public float getChargePercentage()
        {
            float rebornAt = ability.chargeTime + moduleStock.chargeStartTime;
            return Mathf.Min(1f - (((rebornAt) - mapClockService.getMapTime()) / ability.chargeTime), 1);
        }

        /// <summary>
        /// Uses the same formula over initialiseDelay from activateTime: with a delay of 5 and
        /// activateTime 100, map time 103 gives 1 - (105 - 103) / 5 = 0.6. update fires the ability
        /// once this reaches 1.
        /// </summary>
        public float getActivatePercentage()
        {
            float activateTime = ability.initialiseDelay + moduleStock.activateTime;
            return Mathf.Min(1f - (((activateTime) - mapClockService.getMapTime()) / ability.initialiseDelay), 1);
        }

        /// <summary>
        /// True only strictly after the full charge time; at exactly chargeStartTime + chargeTime
        /// it is still false.
        /// </summary>
        public bool isReady()
        {
            return (ability.chargeTime + moduleStock.chargeStartTime) < mapClockService.getMapTime();
        }

        public bool isEnabled()
        {
            return enabled;
        }

        public bool isActivating()
        {
            return moduleStock.activating;
        }

        /// <summary>
        /// Both stamps take the same map time, so recharging starts together with the activation
        /// delay rather than after the ability fires.
        /// </summary>
        public void activate(JobQueueItem newJob = null)
        {
            this.moduleStock.activateTime = mapClockService.getMapTime();
            moduleStock.activating = true;
            this.moduleStock.chargeStartTime = mapClockService.getMapTime();
            // With the last pulse set to minus the duration, radiusEffectLastFired < Time.time -
            // duration holds for any positive Time.time, so the next eligible update pulses at
            // once.
            if (ability.radiusAbility != null) radiusEffectLastFired = -ability.radiusAbility.duration;
            if (newJob != null)
            {
                jobQueueItem = newJob;
                // The stored job gets a fresh ActionTeam built from null; the jump job created in
                // launch reuses that same team.
                newJob.actionTeam = new ActionTeam(null);
            }
        }

        public void update()
        {
            // Fires once per activation: activating is cleared right after launch, so later frames
            // skip this block until activate is called again.
            if (isActivating() && getActivatePercentage() >= 1)
            {
                Faction f = moduleStock.getAttachedShip().getFaction();
                // The activation cost comes out of the carrier faction's funds when the ability
                // fires, not when activate is called; the total is read and then written back.
                match.state.factionStates.setFunds(f.factionId, match.state.factionStates.getFunds(f.factionId) - ability.activationCost);
                launch(ability, moduleStock.getAttachedShip());
                moduleStock.activating = false;
            }

            // A radius pulse needs all of the following: the ability has an effect, the module
            // sits on a ship, that effect is active on the ship, a radius ability exists, the
            // faction filter is not None, and more than the radius ability's duration has passed
            // in Time.time since the last pulse.
            if (ability.effect != null && moduleStock.getAttachedShip() != null && moduleStock.getAttachedShip().getSystems().effectActive(ability.effect) && ability.radiusAbility != null && ability.radiusSelectFaction != RadiusSelectFaction.None && radiusEffectLastFired < Time.time - ability.radiusAbility.duration)
            {
                // Ships are searched within ability.radius around the carrier; the list can
                // include the carrier itself, which the Self rules below handle.
                foundNearbyShips = GameState.Stock.Item.Ship.Positioner.getAtPosition(moduleStock.getAttachedShip().position, ability.radius);
                for (int i = 0; i < foundNearbyShips.Count; i++)
                {
                    applyEffect = false;
                    // Ships already under the radius effect are skipped, and so is every ship when
                    // the radius ability has no effect.
                    if (ability.radiusAbility.effect != null && !foundNearbyShips[i].getSystems().effectActive(ability.radiusAbility.effect))
                    {
                        // An empty weight list accepts every weight class.
                        if (ability.radiusSelectWeight.Count == 0 || ability.radiusSelectWeight.Contains(foundNearbyShips[i].getGameData<ShipData>().weightClass))
                        {
                            // For the carrier itself only All, AlliesAndSelf and EnemiesAndSelf
                            // apply; plain Allies or Enemies never select it, because the branch
                            // below requires a different ship.
                            if (ability.radiusSelectFaction == RadiusSelectFaction.All) applyEffect = true;
                            else if ((ability.radiusSelectFaction == RadiusSelectFaction.AlliesAndSelf || ability.radiusSelectFaction == RadiusSelectFaction.EnemiesAndSelf) && moduleStock.getAttachedShip() == foundNearbyShips[i]) applyEffect = true;
                            else if (moduleStock.getAttachedShip() != foundNearbyShips[i])
                            {
                                // Allies covers the carrier's own faction and the factions it
                                // lists as allies; Enemies covers only the factions it lists as
                                // enemies.
                                if ((ability.radiusSelectFaction == RadiusSelectFaction.Allies || ability.radiusSelectFaction == RadiusSelectFaction.AlliesAndSelf) && (moduleStock.getAttachedShip().getFaction() == foundNearbyShips[i].getFaction() || moduleStock.getAttachedShip().getFaction().hasAlly(foundNearbyShips[i].getFaction().factionId)))
                                {
                                    applyEffect = true;
                                }
                                if ((ability.radiusSelectFaction == RadiusSelectFaction.Enemies || ability.radiusSelectFaction == RadiusSelectFaction.EnemiesAndSelf) && moduleStock.getAttachedShip().getFaction().hasEnemy(foundNearbyShips[i].getFaction().factionId))
                                {
                                    applyEffect = true;
                                }
                            }
                            if (applyEffect) launch(ability.radiusAbility, foundNearbyShips[i]);
                        }

                    }
                }

                // The pulse time is stamped even when no ship was selected, so the next pulse
                // waits a full duration either way.
                radiusEffectLastFired = Time.time;
            }
        }

        /// <summary>
        /// Applies one ability to targetShip in three independent parts, each skipped when its data
        /// is empty: ship spawning, an effect with resource bonuses, and a material plus VFX on the
        /// ship's scene object. update calls it with the module's own ability on the carrier and
        /// with the radius ability on each selected ship.
        /// </summary>
        public void launch(AbilityData abilityToLaunch, GameState.Stock.ShipStock targetShip)
        {
            // Spawning runs only when the spawn preset names a prefab. Each of the count ships
            // uses the default loadout for that prefab, the local player's faction and the
            // tactical system.
            if (abilityToLaunch.spawnInfo.shipPresetData.shipPrefabName != "")
            {
                Ship.Squadron squadron = new Ship.Squadron();

                for (int i = 0; i < abilityToLaunch.spawnInfo.count; i++)
                {
                    GameState.Stock.ShipStock spawnShip = new GameState.Stock.ShipStock(Service<SupervisorService>.GetInstance().match.state.loadoutManager.getDefaultLoadout(abilityToLaunch.spawnInfo.shipPresetData.shipPrefabName), Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction, Service<SupervisorService>.GetInstance().match.state.getTacticalSystem(), Service<SupervisorService>.GetInstance().match.state);

                    if (jobQueueItem != null)
                    {
                        // firstJobs holds the cloned job first, then a jump to location's local
                        // wormhole with location as the destination, so every ship carries its own
                        // copy rather than sharing the stored job.
                        spawnShip.firstJobs = new List<JobQueueItem>();
                        spawnShip.firstJobs.Add(jobQueueItem.clone());
                        JobQueueItem jumpToStartJob = new JobQueueItem(Job.Jump, jobQueueItem.actionTeam);
                        jumpToStartJob.setTargets(new List<GameObject>() { location.localWormhole });
                        jumpToStartJob.setJumpDestination(location);
                        spawnShip.firstJobs.Add(jumpToStartJob);
                    }

                    squadron.addShip(spawnShip);
                    // Spawned ships are marked temporary, take no new orders and carry the Ability
                    // spawn reason; arrivedFrom is used later to point the notification at
                    // location's wormhole.
                    spawnShip.temporary = true;
                    spawnShip.arrivedFrom = location;
                    spawnShip.setFaction(Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction);
                    spawnShip.allowNewOrders = false;
                    spawnShip.spawnReason = SpawnReason.Ability;

                    // A Wormhole start leaves the ship in hyperspace with a queued jump and does
                    // not add it to the scene here; a Target start places it at the position and
                    // rotation of the ship carrying this module, not at targetShip.
                    if (abilityToLaunch.start == AbilityData.Start.Wormhole)
                    {
                        spawnShip.jumpQueued = true;
                        spawnShip.setStatus(StockItemStatus.Hyperspace);
                    }
                    else if (abilityToLaunch.start == AbilityData.Start.Target)
                    {
                        spawnShip.setPosition(moduleStock.getAttachedShip().position, moduleStock.getAttachedShip().rotation);
                        spawnShip.addToScene(SceneAddMethod.AtPosition);
                    }
                    // When a spawn module is named and the ship has a scene object, a new module
                    // is attached in slot 0 and its ability is activated at once with no job.
                    if (abilityToLaunch.spawnModuleActivate != "" && spawnShip.ops != null)
                    {
                        GameState.Stock.ModuleStock tmpModuleStock = new GameState.Stock.ModuleStock(abilityToLaunch.spawnModuleActivate, spawnShip.getFaction(), Service<SupervisorService>.GetInstance().match.state);
                        spawnShip.attachItem(tmpModuleStock, 0);
                        spawnShip.ops.abilityController.addAbilityTracker(tmpModuleStock).activate();
                        Debug.Log("Activating on target");
                    }
                }

                // One notification covers the whole squadron, with the first member as its subject
                // and all members as extra focus items.
                if (squadron.members.Count > 0) Service<Events.GameEvents>.GetInstance().FireTacticalNotification(new TacticalNotificationData() { notificationType = TacticalNotificationManager.TacticalNotificationType.AbilityArrived, notificationSubject = squadron.members[0], itemName = moduleStock.getGameData<ModuleData>().getDisplayName(), focusItem = squadron.members[0].arrivedFrom.localWormhole, otherFocusItems = squadron.members, useCamera = true, instant = true });
            }

            if (abilityToLaunch.effect != null)
            {
                // The buff lasts for the ability's duration; the bonuses below are one-off
                // additions to targetShip's faction, and a bonus of zero is skipped.
                targetShip.getSystems().tacticalAddTempBuff(abilityToLaunch.effect, abilityToLaunch.duration);

                if (abilityToLaunch.effect.resourceBonus != 0) match.state.factionStates.setFunds(targetShip.getFaction().factionId, match.state.factionStates.getFunds(targetShip.getFaction().factionId) + abilityToLaunch.effect.resourceBonus);
                if (abilityToLaunch.effect.researchBonus != 0) match.state.factionStates.setResearch(targetShip.getFaction().factionId, match.state.factionStates.getResearch(targetShip.getFaction().factionId) + abilityToLaunch.effect.researchBonus);
                if (abilityToLaunch.effect.protomatterBonus != 0) match.state.factionStates.setProtomatter(targetShip.getFaction().factionId, match.state.factionStates.getProtomatter(targetShip.getFaction().factionId) + abilityToLaunch.effect.protomatterBonus);
            }

            // Material and VFX need the ship's scene object, so a ship without ops gets only the
            // effect and bonuses.
            if (targetShip.ops != null)
            {
                if (abilityToLaunch.applyMaterial != null) targetShip.ops.surface.addTempMaterialRenderCommand(abilityToLaunch.applyMaterial, abilityToLaunch.duration);

                if (abilityToLaunch.vfx != "")
                {
                    // The spawn-point list is reused across launches and cleared on each one.
                    if (vfxSpawnPoints == null) vfxSpawnPoints = new List<Transform>();
                    else vfxSpawnPoints.Clear();
                    // Hull and Center both use the ship's root transform; Hull differs only in the
                    // emitter shape set below. A location not listed here adds no points, so no
                    // VFX spawns.
                    switch (abilityToLaunch.vfxLocation)
                    {
                        case VFXLocation.EnginePoints:
                            for (int i = 0; i < targetShip.ops.engineBillboards.Length; i++)
                            {
                                vfxSpawnPoints.Add(targetShip.ops.engineBillboards[i].transform.parent);
                            }
                            break;
                        case VFXLocation.FirePoints:
                            for (int i = 0; i < targetShip.ops.turretControllers.Length; i++)
                            {
                                vfxSpawnPoints.AddRange(targetShip.ops.turretControllers[i].getGunner().firePoints);
                            }
                            break;
                        case VFXLocation.Hull:
                            vfxSpawnPoints.Add(targetShip.ops.myTransform);
                            break;
                        case VFXLocation.Center:
                            vfxSpawnPoints.Add(targetShip.ops.myTransform);
                            break;
                        case VFXLocation.Turrets:
                            for (int i = 0; i < targetShip.ops.turretControllers.Length; i++)
                            {
                                vfxSpawnPoints.Add(targetShip.ops.turretControllers[i].getGameObject().transform);
                            }
                            break;

                    }

                    for (int i = 0; i < vfxSpawnPoints.Count; i++)
                    {
                        tempAbilityVfxVar = oPool.get(abilityToLaunch.vfx, Vector3.zero, Quaternion.identity);
                        // Parenting with worldPositionStays set to false places the effect at the
                        // spawn point's own origin and orientation.
                        tempAbilityVfxVar.transform.SetParent(vfxSpawnPoints[i], false);
                        tempParticleVar = tempAbilityVfxVar.GetComponent<ParticleSystem>();
                        // Unity lets a particle system's duration change only while the system is
                        // stopped, so it is stopped before the main module is edited.
                        tempParticleVar.Stop();
                        // The main and shape module structs are handles onto the particle system,
                        // so setting properties on these copies changes the system itself.
                        tempParticleMainVar = tempParticleVar.main;
                        tempParticleMainVar.loop = false;
                        tempParticleMainVar.duration = abilityToLaunch.fxDuration;
                        // With the Destroy stop action, Unity destroys the GameObject when this
                        // one-shot finishes instead of leaving it in the pool.
                        tempParticleMainVar.stopAction = ParticleSystemStopAction.Destroy;
                        tempParticleShapeVar = tempParticleVar.shape;
                        if (abilityToLaunch.vfxLocation == VFXLocation.Hull)
                        {
                            // Hull effects emit from the surface of the ship model's MeshRenderer.
                            tempParticleShapeVar.shapeType = ParticleSystemShapeType.MeshRenderer;
                            tempParticleShapeVar.meshRenderer = targetShip.ops.unitPrefabInfo.shipModel.GetComponent<MeshRenderer>();
                        }
                        // A non-zero ability radius overrides the shape's radius; a radius of zero
                        // keeps the prefab's value.
                        if (abilityToLaunch.radius != 0f) tempParticleShapeVar.radius = abilityToLaunch.radius;
                        tempParticleVar.Play();
                    }

                }
            }
        }
    }
}
