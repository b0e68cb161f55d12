/*
 * Holds one shipyard's build order: how many units remain and the turn the current unit started,
 * mapped onto turns of gameOptions.turnTime. Build time is the ship's buildTime divided by a speed
 * multiple built from location and module effects. updateBuildOrder is the per-turn step. When
 * power is short it stalls the order; otherwise, once progress reaches 1, it creates the ship,
 * adds it to a fleet at the yard's location and moves to the next unit. Subclasses supply
 * location, faction and build data.
 */
using System;
using JALNERO.Core.GameState.Stock.Interfaces;
using JALNERO.Core.Starmap;
using JALNERO.Core.Supervisor;
using JALNERO.Data;
using JALNERO.Data.GameState;
using UnityEngine;

namespace JALNERO.Core.GameState.Stock.Shipyards
{
    public partial class GenericShipyard : IShipyard
    {
        /// <summary>
        /// Assigned by subclass constructors; turn, cost and faction lookups here all read it.
        /// </summary>
        protected State state;

        /// <summary>
        /// Set by the updateBuildOrder call that finishes a ship and cleared by the next call that
        /// does not.
        /// </summary>
        protected bool buildJustCompleted;
        public StockBuildOrder buildOrder = null;
        public int initialBuildOrderCount;
        public int buildOrderCount;

        /// <summary>
        /// An empty prefab name in the saved order means no order. Otherwise the saved order is
        /// reused, and hydrate gives it the State that resetTurnStart reads. A factionId of -1
        /// means no faction.
        /// </summary>
        public void configureFromState(ShipyardStateData shipStateData)
        {
            if (shipStateData.stockBuildOrder.buildItemPrefabName != "")
            {
                buildOrder = shipStateData.stockBuildOrder;
                buildOrder.hydrate(state);
                initialBuildOrderCount = shipStateData.stockBuildOrderInitialCount;
                buildOrderCount = shipStateData.stockBuildOrderCount;
            }
            else
            {
                buildOrder = null;
            }

            if (shipStateData.factionId != -1)
            {
                setFaction(this.state.factionStates.factionDataCollection.getById(shipStateData.factionId));
            }
            else
            {
                setFaction(null);
            }
        }

        /// <summary>
        /// A missing faction is saved as -1, which configureFromState reads back as null.
        /// </summary>
        public ShipyardStateData getData()
        {
            ShipyardStateData	stateData = new ShipyardStateData();
            if (buildOrder != null)
            {
                stateData.stockBuildOrder = this.buildOrder;
            }
            stateData.stockBuildOrderCount = this.buildOrderCount;
            stateData.stockBuildOrderInitialCount = this.initialBuildOrderCount;
            if (this.getFaction() != null)
            {
                stateData.factionId = this.getFaction().factionId;
            }
            else
            {
                stateData.factionId = -1;
            }
            return stateData;
        }

        /// <summary>
        /// Returns false while an order exists, so only one order, possibly for several units, is
        /// held at a time.
        /// </summary>
        public bool setBuildOrder(string buildItemPrefabName, LoadoutData loadout, int count)
        {
            if (this.buildOrder == null)
            {
                buildOrder = new StockBuildOrder(buildItemPrefabName, loadout.refName, loadout.shipPresetData.Clone(), state);
                this.buildOrderCount = count;
                this.initialBuildOrderCount = count;
                return true;
            }
            return false;
        }

        public StockBuildOrder getBuildOrder()
        {
            return this.buildOrder;
        }

        public int getBuildOrderRemainingCount()
        {
            return this.buildOrderCount;
        }
        public int getBuildOrderInitialCount()
        {
            return this.initialBuildOrderCount;
        }

        /// <summary>
        /// Counts down one unit and restarts the timer. For example, with a count of 2 the first
        /// call leaves 1 and fires the build start event; the second leaves 0, fires the event as
        /// well, then drops the order.
        /// </summary>
        public void nextBuildOrder()
        {
            if (this.buildOrderCount > 0)
            {
                this.buildOrderCount--;
                this.buildOrder.resetTurnStart();
                // progress report
                SupervisorService.GetInstance().events.FireShipyardBuildStart(this);
            }
            if (this.buildOrderCount == 0)
            {
                this.buildOrder = null;
            }
        }

        /// <summary>
        /// Takes one unit off both counts and refunds that ship's tradeCost to the yard's faction,
        /// so a faction must be set here.
        /// </summary>
        public void cancelBuildOrder()
        {
            if (this.buildOrderCount > 0)
            {
                //Refund funds, and effectively reduce order
                initialBuildOrderCount--;
                buildOrderCount--;
                this.state.factionStates.addToFunds(this.getFaction().factionId, buildOrder.getBuildShipData().tradeCost, false);
            }
            if (this.buildOrderCount == 0)
            {
                this.buildOrder = null;
            }
        }

        public void setBuildOrderNull()
        {
            this.buildOrderCount = 0;
            this.buildOrder = null;
        }
        #region Build Progress


        /// <summary>
        /// For example, buildTime 100 with a multiple of 1.5 gives ceil(66.67) = 67.
        /// </summary>
        public int getOrderBuildTimeHere()
        {
            return Mathf.CeilToInt((float) GameDataGlobal.find<ShipData>(buildOrder.buildItemPrefabName).buildTime /
                                   getBuildMultipleTimeHere());
        }

        /// <summary>
        /// Starts at 1 and adds the buffs, so a total buff of 0.5 cuts build time to two thirds.
        /// </summary>
        public float getBuildMultipleTimeHere()
        {
            return 1f + state.factionStates.getLocationEffect(getFaction(), getLocation()).buildSpeedBuff +
                   getStrategicEffectFromModules().buildSpeedBuff; // shipyard strategic power
        }

        /// <summary>
        /// Backdates the start turn by the turns needed, so getBuildProgress reads 1 and the next
        /// updateBuildOrder completes the ship.
        /// </summary>
        public void completeBuildProgress()
        {
            if (buildOrder != null)
            {
                int timeNeeded = Mathf.CeilToInt((float) getOrderBuildTimeHere() / (float) state.gameOptions.turnTime);
                buildOrder.currentBuildStartedTurn = state.turn - timeNeeded;
            }
        }

        public float getTurnProgressAmount()
        {
            return 1f / Mathf.CeilToInt((float) getOrderBuildTimeHere() / (float) state.gameOptions.turnTime);
        }

        /// <summary>
        /// Turns elapsed divided by turns needed. With time 67 and turnTime 10 that is out of
        /// ceil(6.7) = 7. The value can exceed 1, and updateBuildOrder treats anything from 1 up as
        /// done.
        /// </summary>
        public float getBuildProgress()
        {
            if (buildOrder == null) return 0.0f;
            int turnsNeeded = Mathf.CeilToInt((float) getOrderBuildTimeHere() / (float) state.gameOptions.turnTime);
            int current = state.turn - buildOrder.currentBuildStartedTurn;
            if (current == 0)
                return 0.0f;
            return ((float) (current) / turnsNeeded);
        }

        public int getBuildTurnsRemaining()
        {
            if (buildOrder == null) return 0;
            int turnsNeeded = Mathf.CeilToInt((float) getOrderBuildTimeHere() / (float) state.gameOptions.turnTime);
            int current = state.turn - buildOrder.currentBuildStartedTurn;
            return turnsNeeded - current;
        }

        /// <summary>
        /// 6 percent of tradeCost times the unfinished fraction, rounded up. For example, tradeCost
        /// 1000 when half built gives ceil(0.5 × 60) = 30.
        /// </summary>
        public int getBuildProtomatterCost()
        {
            if (buildOrder != null)
            {
                var shipBeingBuilt = GameDataGlobal.find<ShipData>(buildOrder.buildItemPrefabName);

                int turnsNeeded = Mathf.CeilToInt((float) getOrderBuildTimeHere() / (float) state.gameOptions.turnTime);
                int current = state.turn - buildOrder.currentBuildStartedTurn;

                int cost = Mathf.CeilToInt((1f - ((float) (current) / turnsNeeded)) *
                                                 ((float) shipBeingBuilt.tradeCost * 0.06f)); // 6% or some
                return cost;
            }
            return 0;
        }

        /// <summary>
        /// Turns per unit times the remaining count, less turns already spent. For example, 7 per
        /// unit, 3 remaining and 2 elapsed give 19.
        /// </summary>
        public int getBuildTurnsRemainingOverall()
        {
            if (buildOrder == null) return 0;
            int turnsNeeded = Mathf.CeilToInt((float) getOrderBuildTimeHere() / (float) state.gameOptions.turnTime) *
                          buildOrderCount;
            int current = state.turn - buildOrder.currentBuildStartedTurn;
            return turnsNeeded - current;
        }
        #endregion

        /// <summary>
        /// Without power, moving the start turn forward one turn holds progress still. Returns the
        /// finished ship, else null.
        /// </summary>
        public ShipStock updateBuildOrder()
        {
            if (!hasEnoughPowerForBuild() && buildOrder != null)
            {
                // reset timer
                buildOrder.currentBuildStartedTurn++;
            }
            else if (getBuildProgress() >= 1.0f)
            {
                ShipStock s = new ShipStock(getBuildOrder().getShipPresetData(), getFaction(), getLocation(), state, "", false);
                s.setStatus(StockItemStatus.Active);

                StarFleet fleet = null;
                // Stations join the location's main station fleet for the faction; other ships
                // join that faction's active fleet there.
                if (s.getGameData<ShipData>().isStation)
                {
                    fleet = getLocation().getMainStationFleet(getFaction());
                }
                else
                {
                    fleet = getLocation().getFleet(getFaction(), StockItemStatus.Active);
                }
                fleet.add(s, true);
                this.nextBuildOrder();
                this.buildJustCompleted = true;

                if (s.getGameData<ShipData>().isStation)
                {
                    SupervisorService.GetInstance().events.FireStarmapHubChange(this.getLocation());
                }

                return s;
            }
            this.buildJustCompleted = false;
            return null;
        }

        public bool isBuildCompleted()
        {
            return this.buildJustCompleted;
        }

        public virtual float getRadiusViewModifier()
        {
            return 4.5f;
        }

        public virtual float getHeightViewModifier()
        {
            return 0.35f;
        }

        public virtual float getViewAngle()
        {
            return -80f;
        }

        /// <summary>
        /// With no module effects, the base speed multiple is only 1 plus the location buff.
        /// </summary>
        public virtual StrategicEffect getStrategicEffectFromModules()
        {
            return new StrategicEffect();
        }

        public virtual bool isDestroyed()
        {
            return false;
        }

        /// <summary>
        /// The base yard never stalls for power.
        /// </summary>
        public virtual bool hasEnoughPowerForBuild()
        {
            return true;
        }
    }
}
