/*
 * Groups ShipStock entries into squadrons kept in two static registries: list holds every
 * squadron, and shipsInSquadrons holds every ship in any squadron. Both are emptied by init and
 * filled by the constructor and addShip. addShip and removeShip keep the members, the registries,
 * each ship's squadron field and the leader in step. The first member leads, and maximum hull is
 * fixed from the leader's stats. createAndPopulateSquadrons turns each docked hangar ship into a
 * full squadron of clones, and the leadership methods move the lead between docked and active
 * members.
 */
using System.Collections.Generic;

using UnityEngine;

using JALNERO.Core.Common;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Supervisor;
using JALNERO.Data;

namespace JALNERO.Core.Tactical.Ship
{
    public class Squadron
    {
        public List<ShipStock> members = new List<ShipStock>();
        /// <summary>
        /// An empty value means no name yet; getRefName replaces it with a new GUID on its first
        /// read.
        /// </summary>
        private string refName = "";
        public ShipStock leader;
        public bool underConstruction;
        public bool underRepair;
        public float maxHull = 0;

        public enum State { Docked, Launched, Any }
        static public List<Squadron> list = new List<Squadron>();
        static public List<ShipStock> shipsInSquadrons = new List<ShipStock>();

        public Squadron()
        {
            list.Add(this);
        }

        public static void init()
        {
            list.Clear();
            shipsInSquadrons.Clear();
        }

        public static Squadron findByRefName(string refName)
        {
            // getRefName assigns a GUID to every unnamed squadron it passes, so names loaded with
            // setRefName must be applied before any lookup; otherwise setRefName logs an error and
            // the GUID stays.
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].getRefName() == refName)
                {
                    return list[i];
                }
            }
            return null;
        }

        public string getRefName()
        {
            if (refName == "")
            {
                refName = System.Guid.NewGuid().ToString();
            }
            return refName;
        }

        public string setRefName(string newRefName)
        {
            // Only a squadron that has never been named or read can take the given name; the
            // return value is the name in effect either way.
            if (refName == "")
            {
                refName = newRefName;
            }
            else
            {
                Debug.LogError("Attempt to set initial refName of squadron more than once");
            }
            return refName;
        }

        public void addShip(ShipStock shipStock)
        {
            // The check is against the global registry, so a ship can belong to only one squadron
            // at a time.
            if (!shipsInSquadrons.Contains(shipStock))
            {
                members.Add(shipStock);
                shipsInSquadrons.Add(shipStock);
                shipStock.squadron = this;
                if (members.Count == 1)
                {
                    leader = shipStock;
                }

                calculateMaxHull();
            }
            else
            {
                Debug.LogError("Tried to add a ship to a squadron twice");
            }
        }

        public ShipStock buildShip()
        {
            // This requires a leader; the new ship copies the leader's prefab, faction and
            // location, starts docked and receives the leader's experience.
            ShipStock newupship = new ShipStock(leader.getGameData<ShipData>().prefabName, leader.getFaction(),
                                        leader.getLocation(), Service<SupervisorService>.GetInstance().match.state);
            newupship.setStatus(StockItemStatus.Docked);
            newupship.arrivedFrom = null;
            newupship.addXp(leader.getXp());

            addShip(newupship);

            return newupship;
        }

        public float getHull()
        {
            float hull = 0f;
            for (int i = 0; i < members.Count; i++)
            {
                // Current hull is summed over present members, while getMaxHull is the leader's
                // max hull times the squadron size: a leader with 100 and a size of 4 gives 400,
                // so three undamaged ships report 300 of 400.
                hull += members[i].getHull();
            }
            return hull;
        }

        public float getMaxHull()
        {
            return maxHull;
        }

        public void calculateMaxHull()
        {
            maxHull = leader.getMaxHull() * leader.getGameData<ShipData>().squadronSize;
        }

        public void removeShip(ShipStock shipStock)
        {
            members.Remove(shipStock);
            shipStock.squadron = null;
            // When the last member leaves, the squadron is unregistered; otherwise a new leader is
            // chosen only if the leader left, and maxHull is recalculated from that new leader.
            if (members.Count == 0)
            {
                leader = null;
                list.Remove(this);
            } else
            {
                if(leader == shipStock)
                {
                    leader = getNewLeader();
                    calculateMaxHull();
                }
            }
            shipsInSquadrons.Remove(shipStock);
        }

        public void takeLeadIfRequired(ShipStock potentialLeader)
        {
            // This uses the ship's own squadron, not this one, and the lead moves only while the
            // current leader is docked, so an active leader is never replaced.
            if (potentialLeader.squadron.leader != potentialLeader)
            {
                if (potentialLeader.squadron.leader.getStatus() == StockItemStatus.Docked)
                {
                    potentialLeader.squadron.leader = potentialLeader;
                }
            }
        }

        public void relinquishLeadIfRequired(ShipStock shipStock)
        {
            if (shipStock.squadron.leader == shipStock)
            {
                if (shipStock.getStatus() == StockItemStatus.Docked)
                {
                    // The loop does not stop at the first match, so with several active members
                    // the last active one in member order ends up leading.
                    for (int i = 0; i < members.Count; i++)
                    {
                        if (members[i].getStatus() == StockItemStatus.Active)
                        {
                            members[i].squadron.leader = members[i];
                        }
                    }
                }
            }
        }

        public ShipStock getNewLeader()
        {
            // When every member is docked, the first member leads; otherwise the first active one
            // does. removeShip calls this only while members is non-empty.
            if (isDocked())
            {
                return members[0];
            }

            for (int i = 0; i < members.Count; i++)
            {
                if (members[i].getStatus() == StockItemStatus.Active)
                {
                    return members[i];
                }
            }

            Debug.LogError("Could not find replacement squadron leader!");
            return null;
        }

        public static Squadron findSquadron(ShipStock shipStock)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].members.Contains(shipStock))
                {
                    return list[i];
                }
            }
            return null;
        }

        public static List<ShipStock> getLeaders(List<ShipStock> ships, State state = State.Any)
        {
            List<ShipStock> leaders = new List<ShipStock>();
            int count = 0;
            int countb = 0;
            for (int i = 0; i < ships.Count; i++)
            {
                if (state == State.Any && ships[i].squadron != null)
                {
                    countb++;
                }

                // A squadron with some members docked and some launched matches neither Docked nor
                // Launched, only Any; ships without a squadron are never returned.
                if (ships[i].squadron != null && ships[i].squadron.leader == ships[i]
                    && (state == State.Any
                    || (state == State.Docked && ships[i].squadron.isDocked()
                        || state == State.Launched && ships[i].squadron.isLaunched())))
                {
                    count++;
                    leaders.Add(ships[i]);
                }
            }
            return leaders;
        }

        public bool isDocked()
        {
            // An empty squadron counts as docked here, but the explicit check in isLaunched makes
            // it not launched.
            for (int i = 0; i < members.Count; i++)
            {
                if (members[i].getStatus() != StockItemStatus.Docked)
                {
                    return false;
                }
            }
            return true;
        }

        public bool isLaunched()
        {
            if (members.Count == 0)
            {
                return false;
            }
            for (int i = 0; i < members.Count; i++)
            {
                if (members[i].getStatus() == StockItemStatus.Docked)
                {
                    return false;
                }
            }
            return true;
        }

        public static void createAndPopulateSquadrons(OperationsControl ops)
        {
            List<ShipStock> socialGroup = new List<ShipStock>();

            // The copy is taken before any change, because hangarGroupDocked is cleared below and
            // this copy later drives the re-adding of members.
            List<ShipStock> leaders = new List<ShipStock>(ops.hangar.hangarGroupDocked);
            for (int i = 0; i < leaders.Count; i++)
            {
                var squadron = new Squadron();
                squadron.addShip(ops.hangar.hangarGroupDocked[i]);

                // Create more squadron members
                for (int j = 0; j < ops.hangar.hangarGroupDocked[i].getGameData<ShipData>().squadronSize - 1; j++)
                {
                    // A squadron size of 3 builds 2 extra ships beside the docked original; each
                    // copies the demo flag of the ship that owns the hangar.
                    var newMember = squadron.buildShip();
                    newMember.setDemoItem(ops.databaseShip.shipStock.isDemoItem());
                    socialGroup.Add(newMember);
                }
            }

            // Add squadron members to the hangar
            for (int i = 0; i < socialGroup.Count; i++)
            {
                ops.hangar.addShipToHangar(socialGroup[i]);
            }

            // After the clear, every member of each new squadron is re-added in squadron order,
            // leaders included, so built ships pass through addShipToHangar both before and after
            // the clear.
            ops.hangar.hangarGroupDocked.Clear();

            // Reshuffle the people to where they should go.
            for (int i = 0; i < leaders.Count; i++)
            {
                for (int j = 0; j < leaders[i].squadron.members.Count; j++)
                {
                    ops.hangar.addShipToHangar(leaders[i].squadron.members[j]);
                }
            }
        }

        public static void deactivateDockedSquadrons(OperationsControl ops)
        {
            List<Squadron> squadrones = getSquadrons(ops.hangar.hangarGroupDocked);

            for (int i = 0; i < squadrones.Count; i++)
            {
                squadrones[i].deleteSquadronDockedShips();
            }
        }

        public static List<Squadron> getSquadrons(List<ShipStock> ships)
        {
            List<Squadron> squadrones = new List<Squadron>();
            for (int i = 0; i < ships.Count; i++)
            {
                // The result keeps first-seen order and lists each squadron once, however many of
                // its ships appear in the input.
                if (!squadrones.Contains(ships[i].squadron))
                {
                    squadrones.Add(ships[i].squadron);
                }
            }
            return squadrones;
        }

        public void deleteSquadronDockedShips()
        {
            List<ShipStock> destroyShips = new List<ShipStock>();
            // Docked members are collected into a separate list, so the scan over members
            // completes before any ship is destroyed.
            for (int i = 0; i < members.Count; i++)
            {
                if (members[i].getStatus() == StockItemStatus.Docked)
                {
                    destroyShips.Add(members[i]);
                }
            }
            for (int i = 0; i < destroyShips.Count; i++)
            {
                destroyShips[i].destroy();
            }
        }
    }
}
