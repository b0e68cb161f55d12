/*
 * Keeps a command point total for each faction in a tactical battle. init must run first: it
 * stores the match state, drops any existing ticker and gives each campaign faction the starting
 * amount. The ticker from getTicker paces calls to addPointsFromTick, which raises each faction
 * still below the campaign maximum by one.
 */
using JALNERO.Core.GameState;
using JALNERO.Core.Supervisor;
using JALNERO.Data;
using System.Collections.Generic;
using System.Linq;

namespace JALNERO.Core.Tactical
{
    public class CommandPointService : Service<CommandPointService>
    {
        Dictionary<Faction, int> points = new Dictionary<Faction, int>();
        Ticker pointsTicker;
        private State state;

        public void init(State state)
        {
            this.state = state;
            resetTicker();
            // Dictionary.Add throws if the campaign faction list holds the same faction twice.
            points = new Dictionary<Faction, int>();
            for (int i = 0; i < state.campaignPackage.factionData.factions.Count; i++)
            {
                points.Add(state.campaignPackage.factionData.factions[i], state.campaignPackage.campaignData.commandPointStartAmount);
            }
        }

        public Ticker getTicker()
        {
            // The ticker is created lazily from the campaign tick rate, and again after
            // resetTicker.
            if (pointsTicker == null)
            {
                pointsTicker = new Ticker(state.campaignPackage.campaignData.commandPointTickRate);
            }

            return pointsTicker;
        }

        public void resetTicker()
        {
            pointsTicker = null;
        }

        public void addPointsFromTick()
        {
            // The keys are copied first because writing values while enumerating the dictionary's
            // Keys would invalidate the enumerator.
            Faction[] keys = points.Keys.ToArray();
            for (int i = 0; i < keys.Length; i++)
            {
                // With a maximum of 10, a faction at 9 goes to 10 and fires a change event; one
                // already at 10 stays there and fires none.
                if (points[keys[i]] < state.campaignPackage.campaignData.commandPointMaximum)
                {
                    points[keys[i]] = points[keys[i]] + 1;
                    Service<SupervisorService>.GetInstance().events.FireCommandPointsChange(keys[i]);
                }  
            }
        }

        public void addPoints(Faction f, int addedPoints)
        {
            // No cap applies here, so a total can pass the maximum; an unknown faction throws
            // KeyNotFoundException, as it does in getPoints.
            points[f] += addedPoints;
            Service<SupervisorService>.GetInstance().events.FireCommandPointsChange(f);
        }

        public int getPoints(Faction f)
        {
            return points[f];
        }


    }
}
