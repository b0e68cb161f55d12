/*
 * Manages a carrier's embarked fighters as stock items held in four lists: every owned ship, the
 * docked ones, the controllers of launched ones, and a launch queue. Commands such as launch and
 * launchSingle fill the queue with whole squadrons. On each update the queue drains through the
 * launch points at a fixed rate: ships are spawned into the scene and given opening orders, and on
 * each repair tick one missing squadron member is rebuilt or one docked hull is repaired.
 * Returning ships come back through dock or dockSquadron, while queue helpers let approaching
 * ships wait their turn at a dock point. init stocks a new carrier after construction, and the
 * lists round-trip through exportStateData and importStateData.
 */
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical.Ship.AI;
using JALNERO.Core.Tactical.Ship.Formations;
using JALNERO.Data;
using static JALNERO.Data.GameState.ShipStateData.ShipTacticalStateData;
using System.Collections.Generic;
using UnityEngine;

namespace JALNERO.Core.Tactical.Ship
{
    public class Hangar : IGameState<HangarStateData>
    {

        /// <summary>
        /// The carrier that owns this hangar. For a launched fighter's own Hangar this is the
        /// fighter, which launchOrders relies on.
        /// </summary>
        public OperationsControl ops;

        /// <summary>
        /// Index of the next dock point handed out by getDockPoint. It cycles round-robin over
        /// dockPoints.
        /// </summary>
        private int useHangarDockPoint = 0;

        /// <summary>
        /// Filled once in the constructor from child HangarPoint components: Dock points go here,
        /// every other type goes to launchPoints.
        /// </summary>
        public List<ITargettablePart>dockPoints = new List<ITargettablePart>();
        public List<ITargettablePart>launchPoints = new List<ITargettablePart>();

        private Match match;
        private MapClockService mapClockService;

        /// <summary>
        /// Minimum map time between launch waves, compared against hangarLastLaunch in update.
        /// </summary>
        public float hangarLaunchRate = 4.0f;
        public float hangarLastLaunch;

        /// <summary>
        /// Drives the repair and rebuild pass in update. Its tick rate also scales the hull
        /// restored per tick.
        /// </summary>
        public Ticker hangarRepairTick = new Ticker(0.1f);
        public Ticker hangarRebuildTick = new Ticker(4.0f);

        public List<ShipStock> hangarGroupAll = new List<ShipStock>(); // includes list of items still docked
        public List<ShipStock> hangarGroupDocked = new List<ShipStock>();
        /// <summary>
        /// Holds scene controllers rather than stock items. The docking-queue queries scan it and
        /// dock removes from it.
        /// </summary>
        public List<OperationsControl> hangarGroupLaunched = new List<OperationsControl>();
        /// <summary>
        /// Holds individual squadron members, queued whole squadrons at a time. A squadron counts
        /// as queued when its leader is in this list.
        /// </summary>
        public List<ShipStock> hangerLaunchQueue = new List<ShipStock>();

        /// <summary>
        /// Scratch list refilled on each getSuitableLaunchedFighters call.
        /// </summary>
        private List<ShipStock> shipLaunchedSquadrons;

        public Hangar(OperationsControl ops)
        {
            this.ops = ops;
            this.hangarGroupLaunched = new List<OperationsControl>();
            // Services are fetched once here, so the hangar must be constructed after the
            // supervisor's match and the map clock exist.
            match = Service<SupervisorService>.GetInstance().match;
            mapClockService = Service<MapClockService>.GetInstance();

            foreach (HangarPoint hp in ops.gameObject.GetComponentsInChildren<HangarPoint>())
            {
                if(hp.pointType == HangarPoint.PointType.Dock)
                {
                    dockPoints.Add(hp);
                }
                else
                {
                    launchPoints.Add(hp);
                }
            }
        }

        /// <summary>
        /// Drops a launched ship's controller and its stock item. hangarGroupDocked is left
        /// unchanged.
        /// </summary>
        public void removeFromHangarGroups(OperationsControl ops)
        {
            hangarGroupLaunched.Remove(ops);
            hangarGroupAll.Remove(ops.databaseShip.shipStock);
        }

        /// <summary>
        /// Forgets a stock item entirely, both as docked and as owned.
        /// </summary>
        public void removeShipFromHangar(ShipStock shipStock)
        {
            hangarGroupDocked.Remove(shipStock);
            hangarGroupAll.Remove(shipStock);
        }
        public void addShipToHangar(ShipStock ship)
        {
            // Every stock item entering the hangar is marked temporary, whether it is new or
            // returning.
            ship.temporary = true;

            // The Contains checks make re-adding harmless, so dock can call this for a ship
            // already listed.
            if (!hangarGroupDocked.Contains(ship))
            {
                hangarGroupDocked.Add(ship);
            }

            if (!hangarGroupAll.Contains(ship))
            {
                hangarGroupAll.Add(ship);
            }
        }

        /// <summary>
        /// Hands out dock points in turn. With three points the calls return 0, 1, 2, 0 and so on.
        /// At least one dock point is required, because the index is read before any bounds check
        /// other than the wrap.
        /// </summary>
        public ITargettablePart getDockPoint()
        {
            if(useHangarDockPoint == dockPoints.Count)
            {
                useHangarDockPoint = 0;
            }

            return dockPoints[useHangarDockPoint++];
        }

        public int getLaunchQueueLength()
        {
            return hangerLaunchQueue.Count;
        }

        /// <summary>
        /// Gets a list of valid squadrons with formation leader at [0]
        /// </summary>
        /// <returns></returns>
        public List<ShipStock> getSquadronLeaders()
        {
            // Leaders are looked up among all owned ships. The docked and launched variants below
            // differ in source list and state filter.
            return Squadron.getLeaders(hangarGroupAll, Squadron.State.Any);
        }

        public List<ShipStock> getDockedSquadronLeaders()
        {
            return Squadron.getLeaders(hangarGroupDocked, Squadron.State.Docked);
        }

        public List<ShipStock> getLaunchedSquadronLeaders()
        {
            return Squadron.getLeaders(hangarGroupAll, Squadron.State.Launched);
        }

        /// <summary>
        /// Collects the members of each given leader's own squadron formation. A leader not
        /// assigned to its own squadron formation adds nothing, so the result may be shorter than
        /// the squadrons suggest.
        /// </summary>
        public List<OperationsControl> getAllFightersFromSquadronLeaders(List<OperationsControl>squadronLeaders)
        {
            List<OperationsControl> fighters = new List<OperationsControl>();

            for (int i = 0; i < squadronLeaders.Count; i++)
            {
                if (squadronLeaders[i].formationNode.isAssignedToOwnFormation(FormationType.Squadron))
                {
                    fighters.AddRange(squadronLeaders[i].formationNode.getMyFormation(FormationType.Squadron).getOpsMembers());
                }
            }

            return fighters;
        }

        /// <summary>
        /// Returns launched squadron leaders filtered by the weapon modifiers of their first
        /// turret. Destroyed ships, ships whose job is Dock and ships without turrets are always
        /// skipped, even for Any.
        /// </summary>
        public List<OperationsControl>getSuitableLaunchedFighters(AIControl.FighterSuitability suitability = AIControl.FighterSuitability.Any)
        {
            List<OperationsControl> fighters = new List<OperationsControl>();

            shipLaunchedSquadrons = getLaunchedSquadronLeaders();

            for (int i = 0; i < shipLaunchedSquadrons.Count; i++)
            {
                if (shipLaunchedSquadrons[i].isDestroyed())
                {
                    continue;
                }

                if (shipLaunchedSquadrons[i].ops.aiControl.state.job == Job.Dock)
                {
                    continue;
                }

                if (shipLaunchedSquadrons[i].ops.turretControllers.Length == 0)
                {
                    continue;
                }

                switch (suitability)
                {
                    case AIControl.FighterSuitability.Turret:
                        // Turret and Hull split on the same value: a turret modifier above 1
                        // counts as anti-turret, and anything at or below 1 counts as hull. A
                        // leader therefore matches exactly one of the two.
                        if (shipLaunchedSquadrons[i].ops.turretControllers[0].getTurretData().modifier.turret > 1)
                        {
                            fighters.Add(shipLaunchedSquadrons[i].ops);
                        }
                        break;

                    case AIControl.FighterSuitability.Hull:
                        if (shipLaunchedSquadrons[i].ops.turretControllers[0].getTurretData().modifier.turret <= 1)
                        {
                            fighters.Add(shipLaunchedSquadrons[i].ops);
                        }
                        break;

                    case AIControl.FighterSuitability.Fighter:
                        if (shipLaunchedSquadrons[i].ops.turretControllers[0].getTurretData().modifier.fighter > 1)
                        {
                            fighters.Add(shipLaunchedSquadrons[i].ops);
                        }
                        break;

                    case AIControl.FighterSuitability.Any:
                        fighters.Add(shipLaunchedSquadrons[i].ops);
                        break;
                }              
            }

            return fighters;
        }
        
        /// <summary>
        /// Queues every member of one squadron, but only while it is docked, not already queued
        /// (checked by its leader) and not under construction. Otherwise the call does nothing.
        /// </summary>
        public void launchSingle(Squadron squadron)
        {
            if(squadron.isDocked() && !hangerLaunchQueue.Contains(squadron.leader) && squadron.leader.squadron.underConstruction == false)
            {
                for (int s = 0; s < squadron.members.Count; s++)
                {
                    hangerLaunchQueue.Add(squadron.members[s]);
                }
            }
        }

        /// <summary>
        /// Destroys a docked, unqueued squadron's ships and takes them out of the hangar lists.
        /// </summary>
        public void retire(Squadron squadron)
        {
            if (squadron.isDocked() && !hangerLaunchQueue.Contains(squadron.leader))
            {
                // Iterates over a copy because squadron.removeShip changes squadron.members during
                // the loop.
                List<ShipStock> membersCopy = new List<ShipStock>(squadron.members);

                for (int s = 0; s < membersCopy.Count; s++)
                {
                    removeShipFromHangar(membersCopy[s]);
                    membersCopy[s].destroy();
                    squadron.removeShip(membersCopy[s]);
                }
            }
        }


        /// <summary>
        /// Queues every eligible docked squadron, using the same tests as launchSingle.
        /// </summary>
        public void launch()
        {
            List<ShipStock> leaders = Squadron.getLeaders(hangarGroupDocked, Squadron.State.Any);

            for (int i = 0; i < leaders.Count; i++)
            {
                if (leaders[i].squadron.isDocked() && !hangerLaunchQueue.Contains(leaders[i]) && leaders[i].squadron.underConstruction == false)
                {
                    for (int s = 0; s < leaders[i].squadron.members.Count; s++)
                    {
                        hangerLaunchQueue.Add(leaders[i].squadron.members[s]);
                    }
                }
            }

            // The start event fires whenever the queue is non-empty afterwards, including when it
            // already held ships before this call.
            if (hangerLaunchQueue.Count > 0)
            {
                Service<SupervisorService>.GetInstance().events.FireLaunchStart(ops);
            }
        }

        /// <summary>
        /// Full means the number of docked squadron leaders reaches the ship's hangerCapacity.
        /// Ready means none of those squadrons is away, under construction or under repair. Below
        /// capacity the result is false, even if every present squadron is ready.
        /// </summary>
        public bool hangarsFullAndReady()
        {
            List<ShipStock> ss = Squadron.getLeaders(hangarGroupDocked, Squadron.State.Any);

            if(ss.Count < ops.databaseShip.shipData.hangerCapacity)
            {
                return false;
            }

            for (int i = 0; i < ss.Count; i++)
            {
                if(ss[i].squadron.isDocked() == false
                    || ss[i].squadron.underConstruction == true
                    || ss[i].squadron.underRepair == true)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// True as soon as one docked squadron is launchable and not yet queued. A squadron under
        /// repair blocks this here, although launch and launchSingle do not check underRepair.
        /// </summary>
        public bool hangarsAnyReady()
        {
            List<ShipStock> ss = Squadron.getLeaders(hangarGroupDocked, Squadron.State.Any);

            for (int i = 0; i < ss.Count; i++)
            {
                if (ss[i].squadron.isDocked() && !hangerLaunchQueue.Contains(ss[i]) && ss[i].squadron.underConstruction == false && ss[i].squadron.underRepair == false)
                {
                    return true;
                } 
            }

            return false;
        }
        
        // Number of ships from this carrier whose current move action is a hangar recall AND are docking to a hangar based hangarpoint
        public int getHangersRecall()
        {
            int docking = 0;

            foreach (OperationsControl ops in hangarGroupLaunched)
            {
                // Only ships targeting one of this carrier's own dock points count. A ship docking
                // elsewhere is ignored even if it came from here.
                if(ops.aiControl.state.moveAction == MoveActions.DockHangar && dockPoints.Contains(ops.aiControl.getTargettedPart()))
                {
                    docking++;
                }
            }

            return docking;
        }

        // Position in the docking queue for a ship trying to dock at the hangars.
        // Is a long combat recall from launch, or waiting to dock from a scheduled retreat
        public int getDockingQueuePosition(GameObject forDockPoint, OperationsControl dockingShip)
        {
            // Counts queued ships ahead of dockingShip in hangarGroupLaunched order that share the
            // same dock point. The first such ship gets 0. A ship not found in the queue also gets
            // 0.
            int position = 0;

            for (int i = 0; i < hangarGroupLaunched.Count; i++)
            {
                if (hangarGroupLaunched[i].aiControl.state.moveAction == MoveActions.DockHangarQueue)
                {
                    if (hangarGroupLaunched[i].aiControl.getTargettedPart().getGameObject() == forDockPoint)
                    {
                        if(dockingShip == hangarGroupLaunched[i])
                        {
                            return position;
                        }

                        position++;
                    }
                }
            }

            return 0;
        }

        // Length of the docking queue for the given docking location trying to dock at the hangars.
        // Is a long combat recall from launch, or waiting to dock from a scheduled retreat
        public int getDockingQueueLength(Transform forDockPoint)
        {
            // Only queued ships that are assigned to their own squadron formation are counted.
            int queueLength = 0;

            for (int i = 0; i < hangarGroupLaunched.Count; i++)
            {
                if (hangarGroupLaunched[i].aiControl.state.moveAction == MoveActions.DockHangarQueue)
                {
                    if (hangarGroupLaunched[i].aiControl.getTargettedPart().getGameObject().transform == forDockPoint)
                    {
                        if (hangarGroupLaunched[i].formationNode.isAssignedToOwnFormation(FormationType.Squadron))
                        {
                            queueLength++;
                        }
                    }
                }
            }

            return queueLength;
        }

        // Check if the dockpoint hosted by the docking container is ready
        // Checks if there are any ships in the launched ship group "hangarGroupLaunched" which have this.aiControl.state.moveActions == DockHangar
        // If there are none, then the dockpoint is ready
        public bool getDockingPointReady(Transform forDockPoint)
        {
            // Ships in DockHangarQueue do not block the point. Only a ship actively docking at it
            // with DockHangar does.
            for (int i = 0; i < hangarGroupLaunched.Count; i++)
            {
                if (hangarGroupLaunched[i].aiControl.state.moveAction == MoveActions.DockHangar)
                {
                    if (hangarGroupLaunched[i].aiControl.getTargettedPart().getGameObject().transform == forDockPoint)
                    {
                        return false;
                    }
                }
            }

            return true;
        }


        public void init()
        {
            // A carrier restored from a save skips stocking, because importStateData fills the
            // lists instead.
            if(!ops.createdFromSavedGame)
            {
                // Iterate through the Stock . Hangar . Prefabs to create fighter stock items.
                HangarAssignment hangarAssignments = ops.databaseShip.shipStock.hangarAssignment;

                // Slots are walked up to hangerCapacity, and empty slots are skipped. Each new
                // fighter inherits the carrier's order permission, its demo flag and its
                // experience points.
                for (int i = 0; i < ops.shipData.hangerCapacity; i++)
                {
                    if(hangarAssignments.getSlot(i)!= null)
                    {
                        ShipStock stockItem = new ShipStock(hangarAssignments.getSlot(i).prefabName, ops.iff.faction, match.state.getTacticalSystem(), match.state);

                        stockItem.setStatus(StockItemStatus.Docked);
                        stockItem.arrivedFrom = null;
                        stockItem.allowNewOrders = ops.databaseShip.shipStock.allowNewOrders;
                        stockItem.setDemoItem(ops.databaseShip.shipStock.isDemoItem());
                        stockItem.addXp(ops.databaseShip.shipStock.getXp());

                        addShipToHangar(stockItem);
                    }
                }

                // Squadrons are formed only after every slot ship has been added to the hangar.
                Squadron.createAndPopulateSquadrons(ops);
            }

            // initialise a squadron formation settings for this carrier
            if (ops.shipData.hangerCapacity > 0)
            {
                ops.formationNode.getMyFormation(FormationType.GroupFormation).setShape(FormationShapes.Parade);
            }
        }

        /// <summary>
        /// Applies the demo flag to every owned ship, docked or launched.
        /// </summary>
        public void setDemoItems(bool status)
        {
            for (int h = 0; h < hangarGroupAll.Count; h++)
            {
                hangarGroupAll[h].setDemoItem(status);
            }
        }
                

        public void organise()
        {
            for (int d = 0; d < hangarGroupDocked.Count; d++)
            {
            }
        }

        public void update()
        {
            // launch object to next available point
            if(hangerLaunchQueue.Count > 0 && (hangarLastLaunch + hangarLaunchRate) < mapClockService.getMapTime())
            {
                // Each launch point takes the next queued squadron in turn, so one wave launches
                // up to one squadron per point. The inner count check stops early once the queue
                // empties.
                for (int i = 0; i < launchPoints.Count; i++)
                {
                    if (hangerLaunchQueue.Count > 0)
                    {
                        launchNext(launchPoints[i]);
                    }
                }
            }

            // rapair the hangar damaged ships
            if (hangarGroupDocked.Count > 0 && hangarRepairTick.tick())
            {
                List<ShipStock> squadronLeaders = getDockedSquadronLeaders();
                List<Squadron> underRepairSquadrons = new List<Squadron>();
                // Limits the hangar to a single action per tick: rebuilding one missing ship takes
                // precedence, and otherwise one damaged ship is repaired.
                bool repairPointUsed = false;

                // Return any ships to squadrons which need ships.
                if (repairPointUsed == false)
                {
                    for (int i = 0; i < squadronLeaders.Count; i++)
                    {
                        // Compares current member count with the leader's squadronSize. Only the
                        // first short squadron gains a ship on this tick.
                        if (repairPointUsed == false && squadronLeaders[i].squadron.members.Count < squadronLeaders[i].getGameData<ShipData>().squadronSize)
                        {
                            ShipStock ps = squadronLeaders[i].squadron.buildShip();
                            // The rebuilt ship starts with the hull set to 1, so later ticks
                            // repair it up through the hull loop below.
                            ps.setHull(1f);
                            this.addShipToHangar(ps);
                            repairPointUsed = true;
                        }
                    }
                }

                // Repair squadron member ships
                for (int i = 0; i < hangarGroupAll.Count; i++)
                {
                    if (hangarGroupAll[i].getStatus() == StockItemStatus.Docked && hangarGroupAll[i].getHull() < hangarGroupAll[i].getMaxHull())
                    {
                        if (repairPointUsed == false)
                        {
                            // Restores a fraction of max hull equal to tick rate over build time.
                            // With a tick rate of 0.1, a buildTime of 20 and a max hull of 200,
                            // each tick restores 0.1 / 20 × 200 = 1 hull.
                            float repair = (hangarRepairTick.getTickRate() / hangarGroupAll[i].getGameData<ShipData>().buildTime) * hangarGroupAll[i].getMaxHull();
                            hangarGroupAll[i].repairHull(repair);
                            repairPointUsed = true;
                        }

                        // A damaged ship still marks its squadron as under repair when no repair
                        // was spent on it this tick. Squadrons under construction are left out of
                        // this flag.
                        if(hangarGroupAll[i].squadron.underConstruction == false)
                        {
                            if (!underRepairSquadrons.Contains(hangarGroupAll[i].squadron))
                            {
                                underRepairSquadrons.Add(hangarGroupAll[i].squadron);
                            }
                        }
                    }
                }

                // Update squadron repair and construction states
                for (int i = 0; i < squadronLeaders.Count; i++)
                {
                    // Repair flags are recomputed from scratch: every docked squadron is cleared
                    // first, then squadrons with damaged docked ships are set again.
                    squadronLeaders[i].squadron.underRepair = false;
                }

                for (int i = 0; i < underRepairSquadrons.Count; i++)
                {
                    underRepairSquadrons[i].underRepair = true;
                }

                for (int i = 0; i < squadronLeaders.Count; i++)
                {                    
                    // Construction ends only once the squadron's total hull reaches its maximum.
                    // This covers both the rebuilt members and their repair.
                    if(squadronLeaders[i].squadron.getHull() >= squadronLeaders[i].squadron.getMaxHull())
                    {
                        squadronLeaders[i].squadron.underConstruction = false;
                    }
                }
            }
        }

        /// <summary>
        /// Launches every still-docked member of the queue head's squadron through one launch
        /// point. A single call can therefore take several entries off the queue.
        /// </summary>
        public void launchNext(ITargettablePart launchPart)
        {
            ShipStock next = hangerLaunchQueue[0];
            Transform launchPoint = launchPart.getGameObject().transform;

            for (int i = 0; i < next.squadron.members.Count; i++)
            {
                // Members already away are skipped, so a partly returned squadron launches only
                // the ships present.
                if (next.squadron.members[i].getStatus() == StockItemStatus.Docked)
                {
                    next.squadron.members[i].setPosition(launchPoint.position, launchPoint.rotation);
                    GameObject launchedFighter = next.squadron.members[i].addToScene(SceneAddMethod.AtPosition);
                    OperationsControl launchedFighterOps = launchedFighter.GetComponent<OperationsControl>();

                    // The first member spawns at the launch point and claims the lead. Each later
                    // member is moved to its slot in the leader's squadron formation, converted to
                    // world space through the leader's transform. For that reason the leader's
                    // created game object must already exist.
                    if(i == 0)
                    {
                        launchedFighterOps.databaseShip.shipStock.squadron.takeLeadIfRequired(launchedFighterOps.databaseShip.shipStock);
                    }
                    else
                    {
                        Vector3 leaderFormationPosition = next.squadron.leader.createdGameObject.GetComponent<OperationsControl>().formationNode.getMyFormation(FormationType.Squadron).calculatePositionInFormation(i, true, launchedFighterOps);
                        launchedFighter.transform.position = next.squadron.leader.createdGameObject.transform.TransformPoint(leaderFormationPosition);
                    }

                    launchedFighterOps.databaseShip.shipStock.setStatus(StockItemStatus.Active);
                    hangarGroupLaunched.Add(launchedFighterOps);

                    // The ship leaves the queue and the docked list but stays in hangarGroupAll,
                    // matching the launched-leader lookup over all owned ships.
                    hangerLaunchQueue.Remove(next.squadron.members[i]);
                    hangarGroupDocked.Remove(next.squadron.members[i]);

                    // The call goes to the fighter's own Hangar, so inside launchOrders, ops is
                    // the fighter and carrierOps is this carrier.
                    launchedFighterOps.hangar.launchOrders(ops);
                }
            }

            // The launch clock is stamped per squadron, so the next update wave waits a full
            // interval from the last squadron launched.
            hangarLastLaunch = mapClockService.getMapTime();

            if (hangerLaunchQueue.Count == 0)
            {
                Service<SupervisorService>.GetInstance().events.FireLaunchComplete(ops);
            }

            // notify
            Service<SupervisorService>.GetInstance().events.FireSelectionChange();
        }

        /// <summary>
        /// Sets a freshly launched ship's speed and job queue. A leader, or a ship without a
        /// squadron, first clears the carrier, then reshapes into Delta and finally follows the
        /// carrier's orders or a group formation. Other members simply join their leader's squadron
        /// formation.
        /// </summary>
        private void launchOrders(OperationsControl carrierOps)
        {
            // reset speed
            ops.shipControl.setMovementRateVector(ops.transform.TransformVector(new Vector3(0f, 0f, ops.flightCharacteristicsCache.getMovementSpeed() * 0.5f)));
            ops.shipControl.setHelmSpeedNormalised(0.5f);

            ops.launchedFrom = carrierOps;

            // formations or previous orders
            if (ops.databaseShip.shipStock.squadron == null || (ops.databaseShip.shipStock.squadron != null && ops.databaseShip.shipStock.squadron.leader == ops.databaseShip.shipStock))
            {              
                // handle the orders processing
                ops.formationNode.getMyFormation(FormationType.Squadron).setShape(FormationShapes.Crocodile);

                JobQueueItem jqi = new JobQueueItem(Job.MoveToPosition);
                // The first job flies straight out to the point from getLaunchSafeDistance, with
                // avoidance off and marked undeletable.
                jqi.setTargetFixed(carrierOps.hangar.getLaunchSafeDistance(ops), 20);
                jqi.setAvoidance(false);
                jqi.formationShape = FormationShapes.Line;
                jqi.setUndeletable(true);

                ops.aiControl.jobQueue.add(jqi, true);

                // force a fighter squad to set into delta on completion
                JobQueueItem jqi2 = new JobQueueItem(Job.FormationShapeSet);
                jqi2.setFormationShapeData(FormationType.Squadron, FormationShapes.Delta);
                jqi2.setUndeletable(true);
                ops.aiControl.jobQueue.add(jqi2);

                // When new orders are not allowed, a squadron copies the carrier's active Guard,
                // Attack or AttackPart job and skips formation assignment. For any other carrier
                // job, it falls through to the formation logic below.
                if (ops.databaseShip.shipStock.allowNewOrders == false)
                {
                    if (carrierOps.aiControl.activeGC != null)
                    {
                        if (carrierOps.aiControl.activeGC.jobQueueItem.job == Job.Guard || carrierOps.aiControl.activeGC.jobQueueItem.job == Job.Attack || carrierOps.aiControl.activeGC.jobQueueItem.job == Job.AttackPart)
                        {
                            JobQueueItem jqi3 = carrierOps.aiControl.activeGC.jobQueueItem.clone();
                            ops.aiControl.jobQueue.add(jqi3);
                            return;
                        }
                    }
                }

                // assign the fighter to the formation with the closest weight class
                OperationsControl getMeMemberOfWeight = carrierOps.formationNode.getMyFormation(FormationType.GroupFormation).getMemberOfWeightClass(ops.databaseShip.shipData.weightClass);

                JobQueueItem jqi4 = new JobQueueItem(Job.Formation);
                // If no group member has a matching weight class, the fighter joins the carrier's
                // group formation directly and its own formation becomes a Line. Otherwise it
                // follows the matched member's formation.
                if(getMeMemberOfWeight == null)
                {                    
                    ops.formationNode.assignTo(carrierOps.formationNode.getMyFormation(FormationType.GroupFormation));
                    jqi4.setFormation(carrierOps.formationNode.getMyFormation(FormationType.GroupFormation));
                    ops.formationNode.getMyFormation(FormationType.Formation).setShape(FormationShapes.Line);
                }
                else
                {
                    jqi4.setFormation(getMeMemberOfWeight.formationNode.getMyFormation(FormationType.Formation));
                }
                ops.aiControl.jobQueue.add(jqi4);
            }
            else if (ops.databaseShip.shipStock.squadron != null && ops.databaseShip.shipStock.squadron.leader != ops.databaseShip.shipStock)
            {
                // Non-leaders read the leader's created game object, so the leader must already be
                // in the scene.
                OperationsControl squadronLOps = ops.databaseShip.shipStock.squadron.leader.createdGameObject.GetComponent<OperationsControl>();
                JobQueueItem jqi = new JobQueueItem(Job.Formation);
                jqi.setFormation(squadronLOps.formationNode.getMyFormation(FormationType.Squadron));
                ops.aiControl.jobQueue.add(jqi);
            }
        }

        /// <summary>
        /// Returns a point straight ahead of the fighter. The distance is the carrier radius ×
        /// 1.25, adjusted by the fighter's front-back offset in the carrier's local space. With
        /// radius 40 the base is 50. A fighter at local z = −10 facing the centre gets 50 − 10 =
        /// 40. A fighter at local z = 10 facing away also gets 50 − 10 = 40.
        /// </summary>
        public Vector3 getLaunchSafeDistance(OperationsControl fighterOps)
        {
            float launchDistance = ops.radius * 1.25f;
                        
            // Points from the fighter toward the carrier's centre, so a positive dot product with
            // the fighter's forward means it faces inward.
            Vector3 dirNorm = (ops.transform.position - fighterOps.transform.position).normalized;
            bool facingCarrierCentre = false;

            // True when the fighter is facing toward the carrier's centre.
            if (Vector3.Dot(dirNorm, fighterOps.transform.forward) > 0)
            {
                facingCarrierCentre = true;
            }

            Vector3 fighterOffset = ops.transform.InverseTransformPoint(fighterOps.transform.position);

            // add on offset towards the front of the carrier/target
            if (facingCarrierCentre)
            {
                launchDistance += fighterOffset.z;
            }
            else
            {
                launchDistance -= fighterOffset.z;
            }
            
            return (fighterOps.transform.forward * launchDistance) + fighterOps.transform.position;
        }

        /// <summary>
        /// Adds a fighter back into the hangar, removes from the launch groups ready for q commands.
        /// Relinquishes squadron lead is required.
        /// If squadron is not null, returned fighter will change squadrons, and old squadron length checked at its new squadron
        /// </summary>
        /// <param name="dockedShipOps"></param>
        public void dock(OperationsControl dockedShipOps, Squadron squadron = null)
        {
            // Without a stock item, the ship is only removed from the launched group.
            if (dockedShipOps.databaseShip.shipStock != null)
            {
                addShipToHangar(dockedShipOps.databaseShip.shipStock);

                dockedShipOps.databaseShip.shipStock.setStatus(StockItemStatus.Docked);

                if (dockedShipOps.databaseShip.shipStock.squadron != null)
                {
                    // Relinquishing the lead comes before any squadron change, so the old squadron
                    // can reassign its leader while this ship is still a member.
                    dockedShipOps.databaseShip.shipStock.squadron.relinquishLeadIfRequired(dockedShipOps.databaseShip.shipStock);
                    ShipSelection.deselectSquadron(dockedShipOps.databaseShip.shipStock.squadron);
                }

                // squadron changing...
                if(squadron != null)
                {
                    if(dockedShipOps.databaseShip.shipStock.squadron != null)
                    {
                        dockedShipOps.databaseShip.shipStock.squadron.removeShip(dockedShipOps.databaseShip.shipStock);
                    }

                    // When a target squadron is given, the ship leaves its old squadron and joins
                    // the new one.
                    squadron.addShip(dockedShipOps.databaseShip.shipStock);
                }
            }

            // The ship stays in hangarGroupAll, because docking returns it rather than discarding
            // it.
            hangarGroupLaunched.Remove(dockedShipOps);
        }

        /// <summary>
        /// Docks the leader together with every ship in its squadron formation, with duplicates
        /// removed.
        /// </summary>
        public void dockSquadron(OperationsControl squadronLeaderOps)
        {
            List<OperationsControl> squadronMembers = new List<OperationsControl>();
            squadronMembers.Add(squadronLeaderOps);

            List<OperationsControl> squadronMembersFormation = squadronLeaderOps.formationNode.getMyFormation(FormationType.Squadron).ships;

            for (int i = 0; i < squadronMembersFormation.Count; i++)
            {
                if (!squadronMembers.Contains(squadronMembersFormation[i]))
                {
                    squadronMembers.Add(squadronMembersFormation[i]);
                }
            }

            // The leader's squadron is read once before docking, so every docked ship, including
            // formation members from elsewhere, is placed into this same squadron.
            Squadron oldSquadron = squadronLeaderOps.databaseShip.shipStock.squadron;

            // dock the other squadron members
            for (int i = 0; i < squadronMembers.Count; i++)
            {
                dock(squadronMembers[i], oldSquadron);
            }
        }

        public bool isLaunching()
        {
            if (getLaunchQueueLength() > 0)
            {
                return true;
            }

            return false;
        }

        public bool isDocking()
        {
            Debug.Log(getHangersRecall());
            if(getHangersRecall() > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Owned ships are saved as full data. The other lists store only reference names, and
        /// launched controllers are saved through their stock item's name.
        /// </summary>
        public HangarStateData exportStateData()
        {
            HangarStateData hsd = new HangarStateData();

            for (int h = 0; h < hangarGroupAll.Count; h++)
            {
                hsd.hangarGroupAll.Add(hangarGroupAll[h].getData());
            }

            for (int h = 0; h < hangarGroupDocked.Count; h++)
            {
                hsd.hangarGroupDocked.Add(hangarGroupDocked[h].refName);
            }

            for (int h = 0; h < hangarGroupLaunched.Count; h++)
            {
                hsd.hangarGroupLaunched.Add(hangarGroupLaunched[h].databaseShip.shipStock.refName);
            }

            for (int h = 0; h < hangerLaunchQueue.Count; h++)
            {
                hsd.hangerLaunchQueue.Add(hangerLaunchQueue[h].refName);
            }

            hsd.hangarLastLaunch = hangarLastLaunch;

            return hsd;
        }

        /// <summary>
        /// Lists are appended to, not cleared. Each name is resolved with ShipStock.findByRefName,
        /// so the referenced stock items must already exist when this runs. Launched entries then
        /// take the found item's ops.
        /// </summary>
        public void importStateData(HangarStateData hsd)
        {
            for (int h = 0; h < hsd.hangarGroupAll.Count; h++)
            {
                hangarGroupAll.Add(ShipStock.findByRefName(hsd.hangarGroupAll[h].refName));
            }

            for (int h = 0; h < hsd.hangarGroupDocked.Count; h++)
            {
                hangarGroupDocked.Add(ShipStock.findByRefName(hsd.hangarGroupDocked[h]));
            }

            for (int h = 0; h < hsd.hangerLaunchQueue.Count; h++)
            {
                hangerLaunchQueue.Add(ShipStock.findByRefName(hsd.hangerLaunchQueue[h]));
            }

            for (int h = 0; h < hsd.hangarGroupLaunched.Count; h++)
            {
                hangarGroupLaunched.Add(ShipStock.findByRefName(hsd.hangarGroupLaunched[h]).ops);
            }

            hangarLastLaunch = hsd.hangarLastLaunch;
        }

        /// <summary>
        /// Starts a new squadron with one docked ship whose hull is set to 1, marked as under
        /// construction. The update pass then rebuilds missing members up to squadronSize and
        /// clears the flag once the squadron's hull is full.
        /// </summary>
        public Squadron buildNewSquadron(string prefabName)
        {
            Squadron so = new Squadron();

            ShipStock newShip = new ShipStock(prefabName, ops.databaseShip.shipStock.getFaction(), ops.databaseShip.shipStock.getLocation(), Service<SupervisorService>.GetInstance().match.state);
            newShip.setStatus(StockItemStatus.Docked);
            newShip.setHull(1f);
            addShipToHangar(newShip);

            so.addShip(newShip);
            so.underConstruction = true;

            return so;
        }
    }
}
