/*
 * Holds one target of a ship's current AI job and decides, each time it is polled, whether that
 * target still keeps the job going. A GoalCollection builds one Goal per target ship or targeted
 * part and calls activate() when it picks one; activate() checks the target against the job and
 * move action and places move markers. The AI then polls checkSubCompletion() to end the goal and,
 * for guard jobs, checkSubPreempt() to break off and queue an attack. All goals of one collection
 * share its JobQueueItem and can force each other to complete. Save and load keep the target as a
 * ship reference name plus a part id.
 */
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Tactical.Ship;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.GameState;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Core.Tactical.Ship.AI;
using JALNERO.Core.Tactical.TacticalAI;
using static JALNERO.Data.GameState.ShipStateData.ShipTacticalStateData.AIStateData;
using System.Diagnostics;

namespace JALNERO.Core.Tactical.Ship.AI
{
    public class Goal : IGameState<GoalStateData>
    {
        /// <summary>
        /// Target GameObject. It is null for jobs without a target, such as moving to a position;
        /// singleTargetOps then stays null too, so targetExists() is false.
        /// </summary>
        public GameObject singleTarget;
        public OperationsControl singleTargetOps;
        /// <summary>
        /// Set for part jobs. For DockHangarQueue, activate() fills it with the target hangar's
        /// dock point when no part was given.
        /// </summary>
        public ITargettablePart targettedPart;

        GoalCollection goalCollection;
        AIControl aiControl;
        /// <summary>
        /// Once true, checkSubCompletion() reports completion before any job-specific test. It is
        /// set by setForceCompletion() or by a sibling goal in checkSubPreempt(), and nothing here
        /// clears it.
        /// </summary>
        bool forceCompletion = false;

        /// <summary>
        /// Scratch list reused in checkSubPreempt() for the fighters that are handed orders.
        /// </summary>
        List<OperationsControl> tempSuitableFighters;

        public void setForceCompletion()
        {
            forceCompletion = true;
        }

        /// <summary>
        /// Starts true. Only activate() writes it, and only to set it false when the target needed
        /// by the job or move action is missing.
        /// </summary>
        bool valid = true;
        /// <summary>
        /// The existence checks read singleTargetOps rather than the GameObject, so it is taken
        /// from the target's OperationsControl component here. A null target leaves both fields
        /// null.
        /// </summary>
        public Goal(GameObject target, GoalCollection goalCollection, AIControl aiControl)
        {
            singleTarget = target;
            this.goalCollection = goalCollection;
            this.aiControl = aiControl;
            if (target != null)
            {
                singleTarget = target;
                singleTargetOps = target.GetComponent<OperationsControl>();
            }
        }

        public bool isValid()
        {
            return valid;
        }

        public void setTargettedPart(ITargettablePart newTargettedPart)
        {
            targettedPart = newTargettedPart;
        }

        /// <summary>
        /// Both switches run in turn, so either the job or the move action can mark the goal
        /// invalid. Jobs and move actions not listed pass without a check.
        /// </summary>
        public void activate()
        {
            switch (goalCollection.jobQueueItem.job)
            {
                case Job.Attack:
                    {
                        if(!targetExists())
                        {
                            valid = false;
                        }
                    }break;
                case Job.AttackPart:
                    {
                        if(!targetPartExists())
                        {
                            valid = false;
                        }
                    }break;
                case Job.RepairHull:
                    {
                        if (!targetExists())
                        {
                            valid = false;
                        }
                    }break;
                case Job.RepairPart:
                    {
                        if (!targetPartExists())
                        {
                            valid = false;
                        }
                    }break;
            }

            switch (goalCollection.jobQueueItem.aiMoveAction)
            {
                case MoveActions.AttackOrbit: if (!targetExists()) { valid = false; } break;
                case MoveActions.AttackRun: if (!targetExists()) { valid = false; } break;
                case MoveActions.AttackHoming: if (!targetExists()) { valid = false; } break;
                case MoveActions.AttackRanged: if (!targetExists()) { valid = false; } break;
                case MoveActions.Intercept: if (!targetExists()) { valid = false; } break;
                case MoveActions.ToPosition:
                    {
                        // Puts the marker on the destination and turns it toward the ship's lowest
                        // formation centre in world space. Adding 180° to that yaw makes the
                        // target rotation face away from the ship, along the direction of travel.
                        // Example: ship at the origin and target at (0,0,100) gives a LookAt yaw
                        // of 180, plus 180 is 360, which faces +z. Pitch and roll are zeroed.
                        aiControl.marker.transform.position = goalCollection.jobQueueItem.targetPosition;
                        Vector3 lowestFormationCenterLocal = aiControl.ops.formationNode.getLowestFormationAssignment().getFormationCenter();
                        Vector3 lowestshipCenterGlobal = aiControl.ops.transform.TransformPoint(lowestFormationCenterLocal);
                        aiControl.marker.transform.LookAt(lowestshipCenterGlobal);
                        goalCollection.jobQueueItem.targetRotation.eulerAngles = new Vector3(0, aiControl.marker.transform.rotation.eulerAngles.y + 180.0f, 0);
                    }
                    break;
                case MoveActions.Guard: if (!targetExists()) { valid = false; } break;
                case MoveActions.DockHangarQueue:
                    // A part that was already assigned is kept. Otherwise singleTargetOps must be
                    // set, because its hangar supplies the dock point.
                    if (targettedPart == null)
                    {
                        setTargettedPart(singleTargetOps.hangar.getDockPoint());
                    }
                    break;
            }
        }
        public GoalCollection getGoalCollection()
        {
            return goalCollection;
        }

        public bool targetExists()
        {
            // A target counts as gone once its hull is marked for death, even while the object
            // still exists.
            return singleTargetOps != null && !singleTargetOps.hull.markedForDeath;
        }
        public bool targetPartExists()
        {
            // The Equals(null) test also catches an implementation whose own equality reports
            // null, as a destroyed Unity object does.
            return targettedPart != null && !targettedPart.Equals(null);
        }

        /// <summary>
        /// Only guard jobs react. The guarded ships' damage logs pick an enemy, and the guard job
        /// is suspended in favour of a mission-ordered attack on it.
        /// </summary>
        public void checkSubPreempt()
        {
            switch (goalCollection.jobQueueItem.job){

                case Job.Guard:
                    OperationsControl damagedBly = null;
                    // Copies the guarded ships so the loop reads a fixed list.
                    List<OperationsControl> targets = new List<OperationsControl>(goalCollection.jobQueueItem.targetOps);
                    Dictionary<ShipStock, float> damagedByDict = new Dictionary<ShipStock, float>();
                    
                    for (int i = 0; i < targets.Count; i++)
                    {
                        if (targets[i] != null)
                        {
                            if (targets[i].databaseShip.shipStock.damageLog.damageDealtBy.Count > 0)
                            {
                              // Keeps only attackers that are not destroyed, still have an
                              // OperationsControl, and belong to a faction that this ship's
                              // faction has as an enemy. Each guarded ship then contributes its
                              // single highest-damage attacker. When none pass the filter,
                              // FirstOrDefault yields a pair with a null Key, which the next check
                              // skips.
                              var biggestAttacker = targets[i].databaseShip.shipStock.damageLog.damageDealtBy.
                                Where(x =>!x.Key.isDestroyed() && 
                                x.Key.ops!=null && 
                                aiControl.ops.databaseShip.shipStock.getFaction().hasEnemy(x.Key.getFaction().factionId))
                                .OrderByDescending(x=>x.Value).FirstOrDefault();
                                if (biggestAttacker.Key != null)
                                {
                                    // Totals are summed per attacker across guarded ships.
                                    // Example: A's top attacker X dealt 50 and B's top attacker is
                                    // also X with 40, so X has 90. If B's top attacker were Y with
                                    // 70, Y would rank below X's 50+40 but above X alone at 50.
                                    if (damagedByDict.ContainsKey(biggestAttacker.Key))
                                    {
                                        damagedByDict[biggestAttacker.Key] += biggestAttacker.Value;
                                    }
                                    else
                                    {
                                        damagedByDict.Add(biggestAttacker.Key, biggestAttacker.Value);
                                    }
                                }
                            }
                        }
                    }

                    if (aiControl.outputStateInfo)
                    {UnityEngine.Debug.Log("Biggest" + damagedByDict.Count);
                    UnityEngine.Debug.Log("OutOf" + targets.Count); }
                    
                    if (damagedByDict.Count > 0)
                    {
                      
                        // Both branches pick the attacker with the largest summed damage.
                        if (damagedByDict.Count == 1)
                        {
                            damagedBly = damagedByDict.First().Key.ops;
                        }
                        else {
                            damagedBly = damagedByDict.OrderByDescending(x => x.Value).First().Key.ops;
                        }
                    }
                    else
                    {
                        // With no qualifying attacker in the logs, a target is searched for within
                        // this ship's maximum weapons range, with singleTarget passed along.
                        damagedBly = aiControl.findTarget(aiControl.ops.databaseShip.shipData.canTarget, null, true, aiControl.ops.getMaxWeaponsRange(), singleTarget); 
                    }


                    if (damagedBly != null)
                    {
                        // Every goal in the collection is forced complete, including this one, so
                        // the current guard job ends on the next completion check.
                        for (int i = 0; i < goalCollection.goals.Count; i++)
                        {
                            goalCollection.goals[i].forceCompletion = true;
                        }

                        // Insertion places each job at the queue front. Because the attack job is
                        // inserted after the guard clone, it runs first and the guard job resumes
                        // once the attack ends.
                        JobQueueItem clone = goalCollection.jobQueueItem.clone();
                        aiControl.jobQueue.insert(clone);
                        JobQueueItem attackJob = new JobQueueItem(Job.Attack, null);
                        attackJob.setTargets(new List<GameObject>{damagedBly.gameObject});
                        attackJob.isMissionOrder = true;
                        aiControl.jobQueue.insert(attackJob);

                        if (!aiControl.ops.databaseShip.shipStock.allowNewOrders)
                        {
                            // When this ship does not allow new orders, its launched fighters are
                            // ordered directly. Hull-suited fighters attack the ship.
                            tempSuitableFighters = aiControl.ops.hangar.getAllFightersFromSquadronLeaders(aiControl.ops.hangar.getSuitableLaunchedFighters(AIControl.FighterSuitability.Hull));
                            Orders.giveOrders(tempSuitableFighters, new List<GameObject> { damagedBly.gameObject }, Job.Attack, true, false);


                            tempSuitableFighters = aiControl.ops.hangar.getAllFightersFromSquadronLeaders(aiControl.ops.hangar.getSuitableLaunchedFighters(AIControl.FighterSuitability.Turret));
                            
                            if (tempSuitableFighters.Count>0)
                            {
                                // Turret-suited fighters go after the enemy's turrets, or after
                                // the ship itself when it has none.
                                if (damagedBly.assembler.getTurrets().Count > 0)
                                {
                                    Orders.givePartOrders(tempSuitableFighters, damagedBly.assembler.getTurrets(), Job.AttackPart, true, false);
                                }
                                else
                                {
                                    Orders.giveOrders(tempSuitableFighters, new List<GameObject> { damagedBly.gameObject }, Job.Attack, true, false);
                                }
                            }
                          
                        }


                        UnityEngine.Debug.Log("Guard order complete");
                    }
                break;
            }

        }

        /// <summary>
        /// Returns true when the goal is finished. The AI polls this, and a true result hands
        /// control back to the collection. A missing collection also counts as completed.
        /// </summary>
        public bool checkSubCompletion(OperationsControl ops)
        {
            bool completed = false;

            if (forceCompletion)
            {
                return true;
            }

            if (goalCollection != null)
            {
                switch (goalCollection.jobQueueItem.job)
                {
                    case Job.Attack: 
                        // Attack jobs also end when the formation has exhausted its ammunition,
                        // even if the target survives.
                        if (!targetExists() || aiControl.formationAmmoExhausted())
                        {
                            completed = true; 
                        } break;

                    case Job.Intercept:
                    case Job.Dock:
                        if (!targetExists())
                        {
                            completed = true;
                        }
                        break;

                    case Job.AttackPart:
                        if (!targetExists() || !targetPartExists() || aiControl.formationAmmoExhausted())
                        {
                            completed = true;
                        }break;

                    // Completes when the target or the part is lost, or once the distance to the
                    // target drops under the job's target radius.
                    case Job.UnDockSurface: if (!(targetExists() && targetPartExists() && !(goalCollection.ops.aiControl.metrics.distanceToTarget<goalCollection.jobQueueItem.targetPositionRadius))) {
                      
                        if (aiControl.outputStateInfo)
                        {
                            UnityEngine.Debug.Log("Undock completed");
                        }
                        completed = true; 
                    } break;
                    case Job.MoveToPosition:
                        // While the ship is still in formation movement, the move is reported as
                        // unfinished without checking the distance.
                        if (aiControl.state.moveAction == MoveActions.Formation)
                        {
                            return false;
                        }
                        else if (goalCollection.ops.aiControl.metrics.distanceToTarget < goalCollection.jobQueueItem.targetPositionRadius)
                        {
                            if (aiControl.outputStateInfo)
                            {
                                UnityEngine.Debug.Log("Move completed");
                            }
                            completed = true;
                        } break;
                    // Completes as soon as the ship's formation node is assigned to its own
                    // formations.
                    case Job.Formation: if (ops.formationNode.isAssignedToOwnFormations()) {
                            if (aiControl.outputStateInfo)
                            {
                                UnityEngine.Debug.Log("Move completed (no formation)");
                            }
                        completed = true; } break;
                    // Completes on the first check; setting the shape needs no waiting.
                    case Job.FormationShapeSet: {if (aiControl.outputStateInfo)
                            {
                                UnityEngine.Debug.Log("Formation Shape Set completed");
                            }
                        completed = true; } break;
                    case Job.RepairHull: 
                        if (!targetExists())
                        {
                            if (aiControl.outputStateInfo)
                            {
                                UnityEngine.Debug.Log("Repair target lost");
                            }
                            completed = true;
                        }
                        else if (singleTargetOps.databaseShip.shipStock.isHullRepaired())
                        {
                            if (aiControl.outputStateInfo)
                            {
                                UnityEngine.Debug.Log("Repair completed: "+singleTargetOps.databaseShip.shipData.displayName);
                            }
                            completed = true;
                        }break;
                    case Job.RepairPart:
                        if (!targetExists() || !targetPartExists())
                        {
                            if (aiControl.outputStateInfo){
                                UnityEngine.Debug.Log("Repair target lost");
                            }
                            completed = true;
                        }
                        else if (((IHasHull)targettedPart).getHullObject().stockHull.isHullRepaired())
                        {
                            if (aiControl.outputStateInfo)
                            {
                                UnityEngine.Debug.Log("Part repair completed");
                            }
                            completed = true;
                        }
                        break;
                    // The checks run in order, and the first that matches ends the job. While
                    // queuing to dock, only the loss of the target ship ends it. Otherwise, losing
                    // the ship or the pad part ends it. A target now in this ship's faction counts
                    // as captured. A target whose marines have zero tickets, or that has no pad
                    // airlock, ends the job as a plain docking. Each of the last three fires the
                    // docking-completed event first.
                    case Job.Capture: if (!targetExists() && aiControl.state.moveAction == MoveActions.DockSurfaceQueue)
                        {
                            UnityEngine.Debug.Log("Capture target lost while queuing");
                            completed = true;
                        }
                        else if ((!targetExists() || !targetPartExists()) && aiControl.state.moveAction != MoveActions.DockSurfaceQueue)
                        { UnityEngine.Debug.Log("Capture target lost"); completed = true; }

                        else if (singleTargetOps.databaseShip.shipStock.getFaction() == ops.iff.faction)
                        {
                            UnityEngine.Debug.Log("Capture completed");
                            aiControl.events.FireDockingCompleted(ops,new List<OperationsControl>() {singleTargetOps });
                            completed = true;
                        }
                        else if (singleTargetOps.marines.tickets == 0)
                        {
                            UnityEngine.Debug.Log("Non-capture docking completed");
                            aiControl.events.FireDockingCompleted(ops,new List<OperationsControl>() { singleTargetOps });
                            completed = true;
                        }
                        else if (singleTargetOps.surfaceDock.getAirlock(SurfaceDockPoint.PointType.Pad)==null)
                        {
                            UnityEngine.Debug.Log("No landing pads");
                            aiControl.events.FireDockingCompleted(ops,new List<OperationsControl>() { singleTargetOps });
                            completed = true;
                        }break;
                    case Job.Mine:
                        if (!targetExists() && aiControl.state.moveAction == MoveActions.DockSurfaceQueue)
                        {
                            if (aiControl.outputStateInfo)
                            {
                                UnityEngine.Debug.Log("Mine target lost while queuing");
                            }
                            completed = true;
                        }
                        else if ((!targetExists() || !targetPartExists()) && aiControl.state.moveAction != MoveActions.DockSurfaceQueue)
                        {
                            if (aiControl.outputStateInfo)
                            {
                                UnityEngine.Debug.Log("Mine target lost");
                            }
                            completed = true;
                        }
                        else if (ops.mining.endMining(singleTargetOps))
                        {
                            if (aiControl.outputStateInfo)
                            {
                                UnityEngine.Debug.Log("Mining completed");
                            }
                            completed = true;
                        }break;
                    case Job.ResourceDropoff:
                        if (!targetExists() && aiControl.state.moveAction == MoveActions.DockSurfaceQueue)
                        {
                            if (aiControl.outputStateInfo)
                            {
                                UnityEngine.Debug.Log("Dropoff target lost while queuing");
                            }
                            completed = true;
                        }
                        else if ((!targetExists() || !targetPartExists()) && aiControl.state.moveAction != MoveActions.DockSurfaceQueue)
                        {
                            if (aiControl.outputStateInfo)
                            {
                                UnityEngine.Debug.Log("Dropoff target lost");
                            }
                            completed = true;
                        }
                        else if (ops.mining.endDropoff())
                        {
                            if (aiControl.outputStateInfo)
                            {
                                UnityEngine.Debug.Log("Dropoff completed");
                            }
                            completed = true;
                        }
                        break;

                    // A guard job lasts as long as the guarded ship exists. Preemption is handled
                    // separately by checkSubPreempt().
                    case Job.Guard: if (!targetExists())
                        {
                            if (aiControl.outputStateInfo)
                            {
                                UnityEngine.Debug.Log("Guard target lost");
                            }
                            completed = true;
                        }
                        break;
                }
            }
            else {
                UnityEngine.Debug.Log("Was null"); completed = true;
            }
            return completed;
        }

        public GoalStateData exportStateData()
        {
            // Only references are saved: the target ship's stock reference name and the part's id.
            // Missing targets leave the fields at their defaults.
            GoalStateData gsd = new GoalStateData();

            if (singleTargetOps != null)
            {
                gsd.singleTargetOps = singleTargetOps.databaseShip.shipStock.refName;
            }
            if (targettedPart != null)
            {
                gsd.targettedPart = targettedPart.getId();
            }
            return gsd;
        }

        /// <summary>
        /// Rebuilds references by name. The ship is looked up through ShipStock and the part
        /// through that ship's assembler. Anything not found is left unset, so the goal can load
        /// without a target.
        /// </summary>
        public void importStateData(GoalStateData gsd)
        {
            if (gsd.singleTargetOps!= "")
            {
                ShipStock ss = ShipStock.findByRefName(gsd.singleTargetOps);
                if (ss != null)
                {
                    singleTargetOps = ss.ops;
                    singleTarget = ss.ops.gameObject;

                    if (gsd.targettedPart != "")
                    {
                        ITargettablePart tp = singleTargetOps.assembler.getTargettablePart(gsd.targettedPart);
                        if (tp != null)
                        {
                            targettedPart = tp;
                        }
                    }

                }
            }
        }
    }
}
