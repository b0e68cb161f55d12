/*
 * Groups ships given one shared order and keeps a single leader for them, chosen as the slowest
 * member that is on its own squadron. The constructor, add and remove each recompute the leader;
 * add passes the current leader so that an equal rounded speed does not replace it, while remove
 * chooses afresh. getLeader fills in a missing leader on demand. The team is saved and loaded
 * through ship reference names, with members resolved by ShipStock lookups.
 */
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Tactical.Ship.AI;
using System;
using System.Collections.Generic;
using UnityEngine;

using ShipStateData = JALNERO.Data.GameState.ShipStateData;
using ActionTeamStateData = JALNERO.Data.GameState.ShipStateData.ShipTacticalStateData.AIStateData.JobQueueStateData.JobQueueItemStateData.ActionTeamStateData;

namespace JALNERO.Core.Tactical.Ship.AI
{
    /// <summary>
    /// The main purpose of this class is to make sure that the same leader is designated when multiple units are ordered to do a single thing.
    /// </summary>
    public class ActionTeam : IGameState<ActionTeamStateData>
    {
        OperationsControl leader;

        public List<OperationsControl> members = new List<OperationsControl>();

        public ActionTeam(List<OperationsControl> opsList = null)
        {
            if (opsList == null)
            {
                opsList = new List<OperationsControl>();
            }
            for (int i = 0; i < opsList.Count; i++)
            {
                if (!members.Contains(opsList[i]))
                {
                    add(opsList[i]);
                }
            }
            // Each add above has already updated the leader; this final call recomputes it without
            // tie protection, so ties go to list order.
            leader = getSlowestShip();
        }

        public OperationsControl getLeader()
        {
            // Chosen on demand when still unset, for example after a load whose saved leader name
            // was empty.
            if (leader == null)
            {
                leader = getSlowestShip();
            }
            return leader;
        }

        /// <summary>
        /// Determines the slowest ship and replaces the soon to be removed slowest ship if the speeds are the same
        /// as to avoid changing the leader for no reason.
        /// </summary>
        /// <param name="currentSlowest"></param>
        /// <returns></returns>
        OperationsControl getSlowestShip(OperationsControl currentSlowest = null)
        {
            // Zero doubles as "nothing found yet": any member passes the test while it is 0, so a
            // candidate whose rounded speed is 0 can be displaced by the next one checked.
            float slowestSpeed = 0;
            OperationsControl fastestOps = null;

            if (members.Count > 1)
            {
                for (int i = 0; i < members.Count; i++)
                {
                    // Speeds are rounded first, so 9.6 and 10.4 both become 10 and tie; with a
                    // strict less-than, the earlier member in the list wins a tie.
                    float thisShipSpeed = Mathf.Round(members[i].flightCharacteristicsCache.getMovementSpeed());
                    if (thisShipSpeed < slowestSpeed || slowestSpeed == 0)
                    {
                        // Only ships currently assigned to their own squadron are candidates.
                        if (members[i].formationNode.isAssignedToOwnFormation(JALNERO.Core.Tactical.Ship.Formations.FormationType.Squadron))
                        {
                            slowestSpeed = thisShipSpeed;
                            fastestOps = members[i];
                        }
                    }
                }
                // When no member is on its own squadron, the first member leads.
                if (fastestOps == null && members.Count > 0)
                {
                    fastestOps = members[0];
                }
            } else if (members.Count == 1)
            {
                // A lone member leads whatever its squadron assignment.
                fastestOps = members[0];
            }

            if (currentSlowest != null)
            {
                if (currentSlowest != fastestOps)
                {
                    // Equal rounded speeds keep the existing leader: a current leader at 10 and a
                    // newly found member at 10 leave the leader unchanged.
                    if (Mathf.Round(fastestOps.flightCharacteristicsCache.getMovementSpeed()) == 
                        Mathf.Round(currentSlowest.flightCharacteristicsCache.getMovementSpeed()))
                    {
                        return currentSlowest;
                    }
                }
                return fastestOps; 
            }
            return fastestOps;
        }

        public void add(OperationsControl ops)
        {
            if (!members.Contains(ops))
            {
                members.Add(ops);
            }
            // Passing the current leader lets it stay on a speed tie, so joining ships of the same
            // speed do not change the leader.
            leader = getSlowestShip(this.leader);
        }

        public void remove(OperationsControl ops)
        {
            members.Remove(ops);
            // Recomputed with no previous leader, so the removed ship cannot be returned and ties
            // go to list order.
            leader = getSlowestShip();
        }

        public bool contains(OperationsControl ops)
        {
            return members.Contains(ops);
        }

        public int indexOfShip(OperationsControl ops)
        {
            return members.IndexOf(ops);
        }

        public ActionTeamStateData exportStateData()
        {
            ActionTeamStateData ats = new ActionTeamStateData();
            for(int i = 0; i < members.Count; i++)
            {
                // Members are stored by their ship stock reference names, in members order.
                ats.members.Add(members[i].databaseShip.shipStock.refName);
            }
            if (leader != null)
            {
                ats.leader = leader.databaseShip.shipStock.refName;
            }
            return ats;
        }

        public void importStateData(ActionTeamStateData atsd)
        {
            ShipStock ss = null;
            OperationsControl ops = null;
            // Names that resolve to no stock entry, or to one without ops, are skipped; resolved
            // ships are appended to any existing members without the duplicate check that add
            // does.
            for (int i = 0; i < atsd.members.Count; i++)
            {
                ss = ShipStock.findByRefName(atsd.members[i]);
                if (ss != null && ss.ops != null)
                {
                    ops = ShipStock.findByRefName(atsd.members[i]).ops;
                    members.Add(ops);
                }
            }

            // Its return value is not stored; leader comes only from the saved name below, or from
            // getLeader later when none was saved.
            getSlowestShip();

            // An empty saved name means the team had no leader when exported.
            if (atsd.leader != "")
            {
                ss = ShipStock.findByRefName(atsd.leader);
                if (ss != null && ss.ops != null)
                {
                    this.leader = ShipStock.findByRefName(atsd.leader).ops;
                }
            }
        }
    }
}
