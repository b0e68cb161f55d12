/*
 * Runs ore mining and unloading between ships that share a location. A deposit ship (canBeMined)
 * or processor ship (canProcessOre) drives the exchange from its own update(): on each tick it
 * collects the ships docked at its DrillSite or ResourceReceive points and calls their
 * Mining.mineFrom or dropTo with itself as the target. The getNearest* searches pick a deposit or
 * faction drop-off by straight-line distance. The endMining, mineTargetIsEmpty and endDropoff
 * checks report when a trip is finished. Per-tick amounts are scaled by the shared static rates,
 * so changing them affects every ship.
 */
using System.Collections.Generic;
using UnityEngine;
using JALNERO.Data;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Tactical.Ship.AI;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical.Ship;

namespace JALNERO.Core.Tactical.Ship
{
    /*
    * - High amount goes to emission
    * ships sitting on drillsites spawn particles
    */
    public class Mining
    {
        /// <summary>
        /// Ore moved per mining ship per tick is oreRate * tickRate, 40 * 0.25 = 10.
        /// </summary>
        public static int oreRate = 40;
        /// <summary>
        /// Ore unloaded per tick is dropRate * tickRate, 200 * 0.25 = 50, credited to the faction
        /// as funds.
        /// </summary>
        public static int dropRate = 200;
        /// <summary>
        /// Passed to every new Ticker and also used as the multiplier for the per-tick amounts, so
        /// the two stay in step.
        /// </summary>
        public static float tickRate = 0.25f;

        public OperationsControl ops;
        public Ticker updateTicker;
        /// <summary>
        /// Match state captured at construction; dropTo credits faction funds through it.
        /// </summary>
        private GameState.State state;

        public Mining(OperationsControl ops)
        {
            this.ops = ops;
            state = SupervisorService.GetInstance().match.state;
            updateTicker = new Ticker(tickRate);
        }

        /// <summary>
        /// Returns the operations of every ship at this ship's location whose data allows mining,
        /// this ship included if it qualifies.
        /// </summary>
        public List<OperationsControl> getMiningShips()
        {
            IList<ShipStock> shipsOnSite = ShipStock.getStock(ops.databaseShip.shipStock.getLocation().activeShips);
            List<OperationsControl> miningShips = new List<OperationsControl>();
            for (int i = 0; i < shipsOnSite.Count; i++)
            {
                if (shipsOnSite[i].getGameData<ShipData>().canMine)
                {
                    miningShips.Add(shipsOnSite[i].ops);
                }
            }
            return miningShips;
        }


        /// <summary>
        /// Linear scan for the closest ship at this location that can be mined and still holds ore;
        /// null when the ship has no location or nothing qualifies.
        /// </summary>
        public OperationsControl getNearestMineable(bool mustHaveUnoccupiedPoints = false)
        {
            IList<ShipStock> activeShips = null;
            if (ops.databaseShip.shipStock.getLocation() != null)
            {
                activeShips = ShipStock.getStock(ops.databaseShip.shipStock.getLocation().activeShips);
            }
            if (activeShips != null)
            {
                float lastDist = 0;
                OperationsControl nearestDeposit = null;
                for (int i = 0; i < activeShips.Count; i++)
                {
                    if (activeShips[i].getGameData<ShipData>().canBeMined && activeShips[i].getOre() > 0)
                    {
                        float thisDist = Vector3.Distance(activeShips[i].position, ops.databaseShip.shipStock.position);
                        // Strict < keeps the first ship found when two are equally far away.
                        if (nearestDeposit == null || thisDist < lastDist)
                        {
                            // When unoccupied points are required, a closer deposit with every
                            // DrillSite taken is skipped without updating lastDist, so a farther
                            // deposit with a free site can still win.
                            if (mustHaveUnoccupiedPoints)
                            {
                                if (activeShips[i].ops.surfaceDock.hasUnusedPoints(SurfaceDockPoint.PointType.DrillSite))
                                {
                                    nearestDeposit = activeShips[i].ops;
                                    lastDist = thisDist;
                                }
                            }
                            else
                            {
                                nearestDeposit = activeShips[i].ops;
                                lastDist = thisDist;
                            }
                        }
                    }
                }
                return nearestDeposit;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Same nearest-distance scan, but for ore processors of this ship's own faction, compared
        /// through ops.iff.
        /// </summary>
        public OperationsControl getNearestResourceDropoff()
        {
            IList<ShipStock> activeShips = null;
            if (ops.databaseShip.shipStock.getLocation() != null)
            {
                activeShips = ShipStock.getStock(ops.databaseShip.shipStock.getLocation().activeShips);
            }
            if (activeShips != null)
            {
                float lastDist = 0;
                OperationsControl nearestDeposit = null;
                for (int i = 0; i < activeShips.Count; i++)
                {
                    if (activeShips[i].getGameData<ShipData>().canProcessOre && activeShips[i].getFaction() == ops.iff.getFaction())
                    {
                        float thisDist = Vector3.Distance(activeShips[i].position, ops.databaseShip.shipStock.position);
                        if (nearestDeposit == null || thisDist < lastDist)
                        {
                            nearestDeposit = activeShips[i].ops;
                            lastDist = thisDist;
                        }
                    }
                }
                return nearestDeposit;
            }
            else
            {
                return null;
            }

        }

        bool hasDoneFirstUpdate = false;
        /// <summary>
        /// Per-frame entry point; the work inside only runs when the ticker fires, so amounts move
        /// in fixed steps rather than per frame.
        /// </summary>
        public void update()
        {
            // Sets the deposit's surface emission once before any tick, so its look matches its
            // stored ore from the start.
            if (!hasDoneFirstUpdate && ops.shipData.canBeMined)
            {
                updateEmission();
                hasDoneFirstUpdate = true;
            }
            if (updateTicker.tick(true))
            {
                // This ship is the deposit: each miner docked at its drill sites pulls ore from
                // it, and emission is refreshed after each pull.
                if (ops.shipData.canBeMined)
                {
                    List<OperationsControl> miningShips = getShipsMiningMe();
                    for (int i = 0; i < miningShips.Count; i++)
                    {
                        miningShips[i].mining.mineFrom(ops);
                        updateEmission();
                    }
                }

                // This ship is the processor: each docked carrier unloads into it.
                if (ops.shipData.canProcessOre)
                {
                    List<OperationsControl> droppingShips = getDroppingShips();
                    for (int i = 0; i < droppingShips.Count; i++)
                    {
                        droppingShips[i].mining.dropTo(ops);
                    }
                }
            }
        }

        private void updateEmission()
        {
            // Emission follows current ore divided by the ship data's ore value, so it falls as
            // the deposit is drained.
            ops.surface.setEmission(ops.databaseShip.shipStock.getOre() / ops.databaseShip.shipData.ore);
        }

        /// <summary>
        /// Called on the miner with the deposit as target; moves up to 10 ore from the target's
        /// stock into this ship's hold and starts the drill effect.
        /// </summary>
        public void mineFrom(OperationsControl mineTarget)
        {
            if (mineTarget.databaseShip.shipStock.getOre() > 0)
            {
                // Figure out how much ore we can mine, consider hold limits etc.
                float minedOre = 0;
                minedOre = oreRate * tickRate;

                if (ops.databaseShip.shipStock.getOre() < ops.shipData.oreStorage)
                {
                    // Example: oreStorage 100 and 95 held gives capRemaining 5, so only 5 is mined
                    // this tick.
                    float capRemaining = ops.shipData.oreStorage - ops.databaseShip.shipStock.getOre();
                    if (capRemaining < minedOre)
                    {
                        minedOre = capRemaining;
                    }
                }
                // The draw is limited by the deposit's remaining ore, so the deposit ends at
                // exactly 0; endMining and mineTargetIsEmpty test for exactly 0.
                if (mineTarget.databaseShip.shipStock.getOre() < minedOre)
                {
                    minedOre = mineTarget.databaseShip.shipStock.getOre();
                }
                // The same amount is subtracted from the deposit and added to the hold, so total
                // ore is conserved.
                mineTarget.databaseShip.shipStock.setOre(mineTarget.databaseShip.shipStock.getOre() - minedOre);
                
                ops.databaseShip.shipStock.setOre(ops.databaseShip.shipStock.getOre() + minedOre);

                ops.surfaceDock.getAirlock(SurfaceDockPoint.PointType.Drill).activateFX();
            }
        }

        /// <summary>
        /// Returns true when the hold has reached oreStorage or the target is drained to exactly 0,
        /// switching off the drill effect in both cases; a null target is only checked for a full
        /// hold.
        /// </summary>
        public bool endMining(OperationsControl mineTarget)
        {
            if (ops.shipData.oreStorage <= ops.databaseShip.shipStock.getOre())
            {
                ops.surfaceDock.getAirlock(SurfaceDockPoint.PointType.Drill).deactivateFX();
                Debug.Log("Hold full");
                return true;
            }
            else if (mineTarget != null && mineTarget.databaseShip.shipStock.getOre() == 0)
            {
                ops.surfaceDock.getAirlock(SurfaceDockPoint.PointType.Drill).deactivateFX();
                Debug.Log("Target empty");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same empty-target test as endMining but with no effect or log side effects; null counts
        /// as not empty.
        /// </summary>
        public bool mineTargetIsEmpty(OperationsControl mineTarget)
        {
            if (mineTarget != null && mineTarget.databaseShip.shipStock.getOre() == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Funds are credited as the rounded amount actually unloaded, which never exceeds the
        /// hold, so stored ore stops at 0; endDropoff treats &lt;= 0 as finished.
        /// </summary>
        public void dropTo(OperationsControl dropTarget)
        {
            if (ops.databaseShip.shipStock.getOre() > 0)
            {
                // Figure out how much ore we drop this tick
                float drop = 0;
                // Example: 30 ore held is less than 50, so drop becomes 30 and the hold ends at 0.
                drop = dropRate * tickRate;
                if (ops.databaseShip.shipStock.getOre() < drop)
                {
                    drop = ops.databaseShip.shipStock.getOre();
                }
                // Funds get the rounded drop, while the hold loses the unrounded float amount.
                state.factionStates.addToFunds(ops.databaseShip.shipStock.getFaction().factionId, Mathf.RoundToInt(drop), false);
                ops.databaseShip.shipStock.setOre(ops.databaseShip.shipStock.getOre() - drop);
                // The event reports the same rounded amount that was credited.
                SupervisorService.GetInstance().events.FireOreDrop(ops.databaseShip.shipStock.getFaction(), Mathf.RoundToInt(drop));
            }
        }

        public bool endDropoff()
        {
            if (ops.databaseShip.shipStock.getOre() <= 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Counts only users of this ship's DrillSite points whose AI job is Mine and who have
        /// finished docking, so ships still approaching a site do not draw ore.
        /// </summary>
        public List<OperationsControl> getShipsMiningMe()
        {
            List<SurfaceDockPoint> usedPoints = ops.surfaceDock.getUsedPoints(SurfaceDockPoint.PointType.DrillSite);
            List<OperationsControl> miningShips = new List<OperationsControl>();
            for (int i = 0; i < usedPoints.Count; i++)
            {
                if (usedPoints[i].inUseBy.aiControl.state.job == Job.Mine && usedPoints[i].inUseBy.aiControl.state.moveAction == MoveActions.DockedSurface)
                {
                    miningShips.Add(usedPoints[i].inUseBy);
                }
            }

            return miningShips;
        }

        /// <summary>
        /// Counterpart for ResourceReceive points: users on a dropoff job and already docked.
        /// </summary>
        public List<OperationsControl> getDroppingShips()
        {
            List<SurfaceDockPoint> usedPoints = ops.surfaceDock.getUsedPoints(SurfaceDockPoint.PointType.ResourceReceive);
            List<OperationsControl> dropShips = new List<OperationsControl>();
            for (int i = 0; i < usedPoints.Count; i++)
            {
                if (usedPoints[i].inUseBy.aiControl.state.job == Job.ResourceDropoff && usedPoints[i].inUseBy.aiControl.state.moveAction == MoveActions.DockedSurface)
                {
                    dropShips.Add(usedPoints[i].inUseBy);
                }
            }

            return dropShips;
        }
    }
}
