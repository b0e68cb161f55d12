using System.Collections.Generic;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Core.Tactical.Ship.AI;
using JALNERO.Data;
using UnityEngine;

namespace JALNERO.Core.Tactical.TacticalAI
{
    /// <summary>
    /// Used to group together fighters or related modules that have launched from a ship in order to control them.
    /// </summary>
    public class Squad
    {
        public Faction f;
        public List<OperationsControl> members;
        public List<GameObject> memberGameObjects = new List<GameObject>();

        /// <summary>
        /// Both maps are keyed by flight mode and rebuilt whenever the lists are set up again.
        /// </summary>
        public Dictionary<FlightModes, float> dpsByTargetType;
        public Dictionary<FlightModes, float> armourByType;
        /// <summary>
        /// Infinity means no member limits acquisition range.
        /// </summary>
        public float aqRange = float.PositiveInfinity;
        /// <summary>
        /// Limits recalculating the averaged position to once every half second.
        /// </summary>
        private Ticker positionTick;
        public float createdAt;

        private List<ShipStock> shipLaunchedSquadrons;

        private Vector3 position = Vector3.zero;
        private WeaponData fighterWeaponData;

        public Squad(List<OperationsControl> ships)
        {
            members = new List<OperationsControl>(ships);
            createdAt = Time.time;
            setUpLists();
        }
        
        public float getAcquisitionRange()
        {
            return aqRange;
        }

        /// <summary>
        /// Creates all of the member-specific lists used by this squad - gameobjects, targets, damage values.
        /// </summary>
        private void setUpLists()
        {
            memberGameObjects.Clear();
            aqRange = float.PositiveInfinity;
            for (int i=0;i<members.Count;i++)
            {
                memberGameObjects.Add(members[i].gameObject);

                float newAqRange = members[i].getTargetAcquisitionRange();	//This returns unlimited if there's no limit!
                if (!float.IsInfinity(newAqRange))
                {
                    // Keeps the smallest finite range; e.g. members with 800, infinite and 500
                    // give 500.
                    if (float.IsInfinity(aqRange) || aqRange>newAqRange)
                    {
                        //Limit the acq range to that of the smallest member of the squad.
                        aqRange = newAqRange;	
                    }
		
                }
            }
            dpsByTargetType = AITools.getTurretTargetTypesFromShips(members);
            armourByType=AITools.getShipTypesAndArmour(members);
            // A new Ticker on each setup, so the cached position is worked out again right away
            // below.
            positionTick = new Ticker(0.5f);
            updatePosition();               
        }

        /// <summary>
        /// Gets the fighters launched by ships in this squad, with the given suitability (as defined in AIControl).
        /// </summary>
        public List<OperationsControl> getSquadLaunchedFighters(AIControl.FighterSuitability suitability = AIControl.FighterSuitability.Any)
        {
            List<OperationsControl> fightersToAdd = new List<OperationsControl>();
            for (int i=0;i<members.Count;i++)
            {
                fightersToAdd
                    .AddRange(members[i].hangar
                        .getAllFightersFromSquadronLeaders(members[i].hangar.getSuitableLaunchedFighters(suitability)));
            }

            return fightersToAdd;
        }

        public Vector3 getPosition()
        {
            // Between ticks the cached position is returned, so it can lag up to half a second
            // behind the members.
            if (members.Count>0 && positionTick.tick())
            {
                updatePosition();
            }
            return position;
        }

        /// <summary>
        /// Gets the time since this was created.
        /// </summary>
        public float getAge()
        {
            return Time.time-createdAt;
        }

        /// <summary>
        ///  Gets average position of members.
        /// </summary>
        private void updatePosition()
        {
            members.RemoveAll(item => item == null);
            if (members.Count>0)
            {
                Vector3 totalOfPositions = new Vector3(0, 0, 0);
                // Destroyed members are removed before the count check, so an empty list is
                // never averaged.
                for (int i = 0; i < members.Count; i++)
                {
                    totalOfPositions += members[i].transform.position;
                }

                Vector3 meanAverage = totalOfPositions / (float) members.Count;
                position = meanAverage;
            }
        }

        /// <summary>
        /// Removes null/invalid members and recreates the squad.
        /// </summary>
        internal void tidy()
        {
            members.RemoveAll(x=>x==null);
            // Members whose faction no longer matches f are dropped; if f is never assigned, every
            // member with a faction is removed.
            members.RemoveAll(x => x.databaseShip.shipStock.getFaction() != f);
            // Rebuilds every derived list; aqRange is reset and worked out again from the current
            // members.
            setUpLists();
            
        }
    }
}
