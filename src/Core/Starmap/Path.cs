/*
 * Finds routes between IPathNode locations for one faction. createPath grows paths outward from
 * the goal one link per round, dropping links into nodes where some path already ends. It keeps
 * each path unchanged once it reaches the start. It returns the cheapest of those by summed link
 * cost, reversed to run from start to goal, or null when none reaches the start. ShortestPath
 * compares by node count instead, truncate shortens a route, and getData turns one into node
 * identifiers plus a faction id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using JALNERO.Data;
using JALNERO.Core.GameState;
using UnityEngine.EventSystems;

namespace JALNERO.Core.Starmap
{
    //Passable class
    public class Path
    {
        public List<IPathNode> nodes = new List<IPathNode>();
        /// <summary>
        /// Sum of the link costs reported by getLinkedNodesAndCosts along the path; the single-node
        /// seed path has cost 0.
        /// </summary>
        public float cost;
        public Faction forFaction;

        public Path(List<IPathNode> nodes, Faction forFaction)
        {
            this.nodes = nodes;
            this.forFaction = forFaction;
        }

        /// <summary>
        /// Picks the path with the fewest nodes, keeping the first on ties. It returns null for an
        /// empty list and ignores cost.
        /// </summary>
        public static Path ShortestPath(List<Path> paths)
        {
            Path destination = null;
            for (int i = 0; i < paths.Count; i++)
            {
                if (destination == null || paths[i].nodes.Count < destination.nodes.Count)
                {
                    destination = paths[i];
                }
            }

            return destination;
        }

        /// <summary>
        /// If start equals goal, the seed path is already valid and a one-node path is returned.
        /// </summary>
        public static Path createPath(IPathNode start, IPathNode goal, Faction forFaction)
        {
            List<Path> allPaths = new List<Path>();
            List<IPathNode> systemsWithPaths = new List<IPathNode>();
            allPaths.Add(new Path(new List<IPathNode> {goal}, forFaction));

            List<Path> newPaths;
            int newPathCount = 0;
            do
            {
                newPaths = new List<Path>();
                newPathCount = 0;

                for (int i = 0; i < allPaths.Count; i++)
                {
                    // A node counts as covered once any path ends on it. Later extensions skip it,
                    // so each round only enters fresh nodes.
                    if (!systemsWithPaths.Contains(allPaths[i].nodes.Last()))
                    {
                        systemsWithPaths.Add(allPaths[i].nodes.Last());
                    }

                    if (allPaths[i].isValid(start, goal))
                    {
                        // Paths that already contain the start are carried forward as they are and
                        // no longer extended.
                        newPaths.Add(allPaths[i]);
                    }
                    else
                    {
                        // Paths that cannot be extended and are not valid are not carried into
                        // newPaths, so dead ends drop out.
                        List<Path> pathsFromPath = allPaths[i].generatePaths(systemsWithPaths);
                        if (pathsFromPath.Count > 0)
                        {
                            newPaths.AddRange(pathsFromPath);
                            newPathCount += pathsFromPath.Count;
                        }
                    }
                }

                allPaths = newPaths;
            } while (newPathCount > 0);


            // The result is the cheapest of the paths that survive this pruning. Two paths
            // entering the same fresh node in one round are both kept and compared here.
            Path destinationPath = getBestPath(getValidPaths(start, goal, allPaths));
            if (destinationPath != null)
            {
                // Paths are built from the goal outward, so reversing puts the start first and the
                // goal last.
                destinationPath.nodes.Reverse();
            }

            return destinationPath;
        }

        /// <summary>
        /// Keeps the first maxMoves + 1 nodes, the start plus maxMoves steps. For example, 5 nodes
        /// with maxMoves 2 leave 3.
        /// </summary>
        public void truncate(int maxMoves)
        {
            if (maxMoves == 0)
            {
                // A zero still truncates, leaving only the start node, after the warning.
                Debug.LogWarning("Attempt to truncate path to 0");
            }
            if (maxMoves < nodes.Count - 1)
            {
                nodes.RemoveRange(maxMoves + 1, nodes.Count - (maxMoves + 1));
            }
        }
        
        /// <summary>
        /// Lowest cost wins, the first one on ties; it returns null for an empty list.
        /// </summary>
        static Path getBestPath(List<Path> paths)
        {
            Path destination = null;
            for (int i = 0; i < paths.Count; i++)
            {
                if (destination == null || paths[i].cost < destination.cost)
                {
                    destination = paths[i];
                }
            }

            return destination;
        }

        /// <summary>
        /// Branches once per linked node that is not already on this path, not the previous node,
        /// and not covered by another path. Each branch copies the node list and adds that link's
        /// cost.
        /// </summary>
        List<Path> generatePaths(List<IPathNode> alreadyCoveredNodes)
        {
            List<Path> newPaths = new List<Path>();
            IPathNode backtrackSystem = null;
            IPathNode currentEnd = nodes.Last();
            if (nodes.Count > 1)
            {
                backtrackSystem = nodes[nodes.Count - 2];
            }

            foreach (KeyValuePair<IPathNode, float> pathData in currentEnd.getLinkedNodesAndCosts(forFaction))
            {
                if (pathData.Key != backtrackSystem && !alreadyCoveredNodes.Contains(pathData.Key) && !nodes.Contains(pathData.Key))
                {
                    //Add the new path into collection 
                    Path newPath = new Path(new List<IPathNode>(nodes) {pathData.Key}, forFaction);
                    newPath.cost = cost + pathData.Value;
                    newPaths.Add(newPath);
                }
            }

            return newPaths;
        }

        static List<Path> getValidPaths(IPathNode start, IPathNode goal, List<Path> paths)
        {
            List<Path> validPaths = new List<Path>();
            for (int i = 0; i < paths.Count; i++)
            {
                if (paths[i].isValid(start, goal))
                {
                    validPaths.Add(paths[i]);
                }
            }

            return validPaths;
        }

        /// <summary>
        /// Containment anywhere on the path is enough; node order is not checked.
        /// </summary>
        bool isValid(IPathNode start, IPathNode goal)
        {
            if (nodes.Contains(start) && nodes.Contains(goal))
                return true;
            return false;
        }

        /// <summary>
        /// Compares every ordered pair of positions. It is true when any node appears twice.
        /// </summary>
        bool hasLoop()
        {
            bool loopDetected = false;

            for (int i = 0; i < nodes.Count; i++)
            {
                for (int j = 0; j < nodes.Count; j++)
                {
                    if (i != j)
                    {
                        if (nodes[i] == nodes[j])
                        {
                            loopDetected = true;
                        }
                    }
                }
            }

            return loopDetected;
        }

        /// <summary>
        /// Identifiers follow node order, so a reversed path from createPath serialises start to
        /// goal. forFaction must be set.
        /// </summary>
        public PathData getData()
        {
            PathData newData = new PathData();
            for (int i = 0; i < nodes.Count; i++)
            {
                newData.pathNodeIdentifiers.Add(nodes[i].getIdentifier());
            }

            newData.factionId = forFaction.factionId;
            return newData;
        }
    }
}
