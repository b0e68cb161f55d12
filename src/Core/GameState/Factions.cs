/*
 * Factions keeps factions in a list and in a dictionary keyed by factionId, and makes each newly
 * added faction a mutual ally of every faction added before it.
 */
using System.Collections.Generic;
namespace JALNERO.Core.GameState {
    public class Factions {
        public List<Data.Faction> list = new List<Data.Faction>();
        public Dictionary<int, Data.Faction> listById = new Dictionary<int, Data.Faction>();
        public State state;

        public Factions (State state) {
            this.list = new List<Data.Faction> ();
            this.state = state;
        }

        /// <summary>
        /// Alliances and the list entry are added before the dictionary entry. A duplicate
        /// factionId therefore throws only after those changes have been made.
        /// </summary>
        public void add (Data.Faction f) {
            foreach (Data.Faction f2 in list) {
                f2.addAlly (f);
                f.addAlly (f2);
            }
            list.Add (f);
            listById.Add (f.factionId, f);
        }
    }
}
