/*
 * Turns a stock ship into a scene object. addToScene picks a pose by SceneAddMethod: a hyperspace
 * slot, a wormhole marker, the stored pose, or a free spot found by the Positioner. spawn then
 * instantiates the prefab and writes the pose and object back to the stock record. In play mode
 * during a match it also links the new OperationsControl, marks the ship Active, queues its first
 * jobs, arranges the first job's action team into a squadron and fires the new-ship event.
 * Otherwise it only tags the object with a faction override. Hyperspace arrivals then start their
 * jump-in.
 */
using JALNERO.Core.Tactical.Ship;
using JALNERO.Data;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical.Ship.AI;
using JALNERO.Core.Tactical.Ship.Formations;
using UnityEngine;

namespace JALNERO.Core.GameState.Stock.Item.Ship
{
    /// <summary>
    /// Deals with taking a ship from a stock to an in scene spawn, plugging it in correctly
    /// </summary>
    public class SpawnController
    {
        private ShipStock ship;

        public SpawnController(ShipStock ship)
        {
            this.ship = ship;
        }

        /// <summary>
        /// Add the ship to the scene at this ships current position
        /// </summary>
        /// <returns></returns>
        public GameObject addToScene(SceneAddMethod method = SceneAddMethod.FindPosition)
        {
            // Damage credit from any earlier encounter is dropped before the ship re-enters play.
            ship.damageLog.reset();
            
            Vector3 pos = ship.position;
            Quaternion rot = ship.rotation;

            if (method == SceneAddMethod.FromHyperspace)
            {
                rot = ship.arrivedFrom.localWormholeOps.wormholeTraffic.spawnPoint.transform.rotation;
                // Works in the spawn point's local space: pulled back jumpMaxOffset along its
                // forward axis, offset by this ship's traffic slot, then converted to world
                // coordinates.
                pos = ship.arrivedFrom.localWormholeOps.wormholeTraffic.spawnPoint.transform.TransformPoint(
                    -new Vector3(0, 0, Core.Starmap.StarSystem.jumpMaxOffset) +
                    ship.arrivedFrom.localWormholeOps.wormholeTraffic.getSlot(ship));
            }
            else if (method == SceneAddMethod.ByWormhole) // currently pod events only
            {
                pos = ship.arrivedFrom.localWormholeOps.wormholeTraffic.createMarker.transform.position;
                rot = ship.arrivedFrom.localWormholeOps.wormholeTraffic.createMarker.transform.rotation;
                // arrivedFrom is cleared here, but FromHyperspace keeps it because it is still
                // needed after the spawn to start the jump-in.
                ship.arrivedFrom = null;
            }

            if (method == SceneAddMethod.AtPosition)
            {
                pos = ship.position;
                rot = ship.rotation;
            }

            // findPosition may move the ship and, for a hostile wormhole spawn point, also turn
            // it, so both values are read back afterwards.
            if (method == SceneAddMethod.FindPosition)
            {
                // forces the ship to reposition itself if there isn't enough space for it to spawn without overlapping
                ship.positioner.findPosition();
                pos = ship.position;
                rot = ship.rotation;
            }

            GameObject __newShip = spawn(rot, pos);

            // Only in play mode; in edit mode a hyperspace arrival is placed at its slot without
            // the jump-in.
            if (method == SceneAddMethod.FromHyperspace && Application.isPlaying)
            {
                __newShip.GetComponent<OperationsControl>().jumpController.initJumpIn(ship.arrivedFrom);
                ship.arrivedFrom.localWormholeOps.wormholeTraffic.jumpUse();
            }
            
            ShipStock.cache.purge();
            return __newShip;
        }

        private GameObject spawn(Quaternion jumpInRotation, Vector3 jumpInPos)
        {
            // The prefab is loaded from Resources by the ship's prefab name. The as-cast yields
            // null if the asset isn't a GameObject.
            GameObject __item = Object.Instantiate(Resources.Load(ship.getPrefabName()), jumpInPos, jumpInRotation) as GameObject;
            ship.position = jumpInPos;
            ship.rotation = jumpInRotation;
            ship.createdGameObject = __item;

            if (Application.isPlaying && Service<SupervisorService>.GetInstance().match != null)
            {
                OperationsControl __opsControl = __item.GetComponent<OperationsControl>();
                ship.ops = __opsControl;
                __opsControl.createFromStock(ship);
                ship.setStatus(StockItemStatus.Active);

                if (ship.firstJobs != null)
                {
                    for (int j = 0; j < ship.firstJobs.Count; j++)
                    {
                        // Only the first job is passed true; the rest are queued with false.
                        __opsControl.aiControl.jobQueue.add(ship.firstJobs[j], (j == 0) ? true : false);

                        // Only the first job's action team receives the new ship, and then the
                        // whole team is re-formed. Fighters other than the leader join the
                        // leader's squadron formation, other non-leaders are left as they are, and
                        // the leader's own squadron formation is set to the Delta shape.
                        if (ship.firstJobs[j].actionTeam != null && j == 0)
                        {
                            ship.firstJobs[j].actionTeam.add(__opsControl);

                            // hoping actionTeam startup is ready at this point
                            OperationsControl teamCaptain = ship.firstJobs[j].actionTeam.getLeader();
                            ActionTeam team = ship.firstJobs[j].actionTeam;
                            for (int i = 0; i < team.members.Count; i++)
                            {
                                if (team.members[i] != teamCaptain)
                                {
                                    if (team.members[i].databaseShip.shipStock.getGameData<ShipData>()
                                            .weightClass == WeightClass.Fighter)
                                    {
                                        team.members[i].formationNode.assignTo(
                                            teamCaptain.formationNode.getAssignedFormation(FormationType.Squadron), -1);
                                    }
                                }
                                else
                                {
                                    team.members[i].formationNode.getAssignedFormation(FormationType.Squadron)
                                        .setShape(FormationShapes.Delta);
                                }
                            }
                        }

                    }
                }
                
                // Fired only after the jobs and formations are set up.
                Service<SupervisorService>.GetInstance().events.FireNewShip(__opsControl, __opsControl.assembler.ss);
            }
            else
            {
                // Outside play mode, or with no running match, the object only gets UnitSettings
                // set to use the stock ship's faction.
                UnitSettings __settings = ship.createdGameObject.AddComponent<UnitSettings>();
                __settings.overrideFactionId = ship.getFaction().factionId;
                __settings.useInspectorFaction = true;
            }

            return __item;
        }
    }
}
