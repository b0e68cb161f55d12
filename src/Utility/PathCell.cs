/*
 * Supplies one shared list of eight fixed neighbour offsets, built on first request and returned
 * on every later call.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JALNERO.Utility {
	public class PathCell {
        static List<Vector3> surroundingVectors = new List<Vector3>();

        /// <summary>
        /// Returns the same list instance each time, so a caller that changes it changes the
        /// offsets for all later callers; it is refilled only while empty.
        /// </summary>
        public static List<Vector3> getSurroundingVectors() {
            if(surroundingVectors.Count == 0) {
                surroundingVectors = new List<Vector3>();
                surroundingVectors.Add(new Vector3(0, 0, -1));
                surroundingVectors.Add(new Vector3(0, 0, 1));
                surroundingVectors.Add(new Vector3(0, -1, -1));
                surroundingVectors.Add(new Vector3(0, 1, 1));
                surroundingVectors.Add(new Vector3(-1, 0, -1));
                surroundingVectors.Add(new Vector3(-1, 0, 1));
                surroundingVectors.Add(new Vector3(1, -1, -1));
                surroundingVectors.Add(new Vector3(1, 1, 1));
            }

            return surroundingVectors;
        }
    }
}
