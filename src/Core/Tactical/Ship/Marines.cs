/*
 * Runs a ticket-based boarding contest for one ship. Each time the ticker fires, enemy ships
 * docked on its pads with a capture job drain tickets by their marine force, and the ship's own
 * marines refill them. At zero the ship switches to the attackers' faction. In the other command
 * docking mode, tickets instead count down over a fixed docking time, and no faction change
 * happens here. getCaptureAttackers also sets opposingFaction, which update reads right after the
 * call.
 */
using System.Collections.Generic;

using UnityEngine;

using JALNERO.Core.Events;
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Tactical.Ship.AI;
using JALNERO.Data;
using static JALNERO.Data.GameState.ShipStateData.ShipTacticalStateData;
using JALNERO.Utility;

namespace JALNERO.Core.Tactical.Ship
{
    public class Marines : IGameState<MarinesStateData>
    {
        public OperationsControl ops;
        /// <summary>
        /// This cap is shared by every instance, and in Default mode tickets are clamped to
        /// 0..maxTickets after each tick.
        /// </summary>
        public static int maxTickets = 10;
        public Ticker updateTicker;
        private FactionData factions;
        private float targetTime;
        private GameEvents events;

        public int friendlyForce;
        public int opposingForce;
        public Faction opposingFaction;
        /// <summary>
        /// Holds Time.time from when attackers first docked in non-Default mode; zero means no
        /// countdown is running.
        /// </summary>
        public float nonCaptureDockingStarted;

        public int tickets = 100;

        public Marines(OperationsControl ops, FactionData factions)
        {
            this.ops = ops;
            this.factions = factions;

            updateTicker = new Ticker(1f);

            friendlyForce = ops.shipData.marineForce;

            tickets = maxTickets;
        }

        public void update()
        {
            if (updateTicker.tick(true))
            {
                // This is called before the mode check, so opposingFaction is refreshed on every
                // tick in either mode.
                List<OperationsControl> attackingShips = getCaptureAttackers();

                if (ops.databaseShip.shipStock.commandDockingMode == DFScript.Missions.CommandDockingModes.Default)
                {
                    opposingForce = 0;

                    if (attackingShips.Count > 0)
                    {
                        for (int i = 0; i < attackingShips.Count; i++)
                        {
                            opposingForce += attackingShips[i].shipData.marineForce;
                        }
                        // The net change per tick: with friendlyForce 3 and attackers of 2 and 4,
                        // opposingForce is 6, so tickets go 10, 7, 4, 1 and then 0 after the
                        // clamp.
                        tickets += friendlyForce - opposingForce;
                    } else if (tickets < maxTickets)
                    {
                        // With no attackers, a ship below the cap regains its whole marine force
                        // each tick until it is clamped at maxTickets.
                        tickets += friendlyForce;
                    }

                    if (tickets > maxTickets)
                    {
                        tickets = maxTickets;
                    }

                    if (tickets < 0)
                    {
                        tickets = 0;
                    }

                    // Capture needs exactly zero tickets and a known attacker; the faction check
                    // stops a repeat switch once the ship already belongs to that faction, and the
                    // AI is reset after the switch.
                    if (tickets == 0 && ops.iff.faction != opposingFaction && opposingFaction != null)
                    {
                        ops.iff.setFaction(opposingFaction);
                        ops.aiControl.reset();
                        return;
                    }
                }
                else
                {
                    if (attackingShips.Count > 0)
                    {
                        if (nonCaptureDockingStarted == 0f)
                        {
                            nonCaptureDockingStarted = Time.time;
                            targetTime = nonCaptureDockingStarted + ops.databaseShip.shipStock.commandDockingTime;
                        }
                        // A linear countdown from maxTickets: with a commandDockingTime of 20 and
                        // 6 seconds elapsed, 6 / 20 * 10 = 3, so tickets is 7; past 20 seconds the
                        // result goes negative and is clamped below.
                        tickets = maxTickets - Mathf.RoundToInt((Time.time - nonCaptureDockingStarted) / ops.databaseShip.shipStock.commandDockingTime * maxTickets);
                        if (tickets < 0)
                        {
                            tickets = 0;
                            return;
                        }
                    } else
                    {
                        // When the pads clear, the countdown is reset, so the next docking starts
                        // again from maxTickets.
                        nonCaptureDockingStarted = 0;
                        tickets = maxTickets;
                    }
                }
            }
        }

        /// <summary>
        /// Only ships on occupied pad points whose AI has a capture job and is docked to the
        /// surface are counted. The first such ship in dock point order fixes opposingFaction, and
        /// ships of any other faction are ignored.
        /// </summary>
        public List<OperationsControl> getCaptureAttackers()
        {
            // return all ships docked for capture that belong to the first capturing faction found.
            List<SurfaceDockPoint> docking = ops.surfaceDock.getUsedPoints(SurfaceDockPoint.PointType.Pad);
            List<OperationsControl> attackers = new List<OperationsControl>();
            opposingFaction = null;

            for (int i = 0; i < docking.Count; i++)
            {
                if (docking[i].inUseBy.aiControl.state.job == Job.Capture
                    && docking[i].inUseBy.aiControl.state.moveAction == MoveActions.DockedSurface)
                {
                    if (opposingFaction == null)
                    {
                        opposingFaction = docking[i].inUseBy.iff.faction;
                    }
                    if (docking[i].inUseBy.iff.faction == opposingFaction)
                    {
                        attackers.Add(docking[i].inUseBy);
                    }
                }
            }

            return attackers;
        }

        public MarinesStateData exportStateData()
        {
            MarinesStateData msd = new MarinesStateData();
            msd.tickets = tickets;
            msd.friendlyForce = friendlyForce;
            msd.opposingForce = opposingForce;
            msd.nonCaptureDockingStarted = nonCaptureDockingStarted;
            if (opposingFaction != null)
            {
                msd.opposingFaction = opposingFaction.factionId;
            }
            return msd;
        }

        public void importStateData(MarinesStateData msd)
        {
            tickets = msd.tickets;
            // The saved force replaces the value the constructor read from the ship data.
            friendlyForce = msd.friendlyForce;
            opposingForce = msd.opposingForce;
            opposingFaction = factions.getById(msd.opposingFaction);
            nonCaptureDockingStarted = msd.nonCaptureDockingStarted;
        }
    }
}
