using System.Collections.Generic;
using JALNERO.Data;

namespace JALNERO.Core.Starmap {
    /// <summary>
    /// A node in star-map pathfinding.
    /// </summary>
    public interface IPathNode {

        /**
         * Get a linked node (connection) and the cost to reach it
         * @param forFaction : Used to filter faction sensitive nodes
         * @return Dictionary<IPathNode, float>, IPathNode is the node, float is the cost to get there
         */
        Dictionary<IPathNode, float> getLinkedNodesAndCosts(Faction forFaction);

        /// <summary>
        /// Identifies the node, for example for keys or lookups.
        /// </summary>
        string getIdentifier();
        
    }
}
