using System.Collections.Generic;
using UnityEngine;

namespace Utility
{
    /// <summary>
    /// Averages a list of points, for example a group's centre.
    /// </summary>
    public class VectorAverage
    {
        /// <summary> Return the average of the vectors</summary>
        public static Vector3 get(List<Vector3> vectors)
        {
            //Get sum
            Vector3 sum = Vector3.zero;
            // An empty list returns Vector3.zero; a null list throws.
            for (int i = 0; i < vectors.Count; i++)
            {
                sum += vectors[i];
            }
            //Get average
            if (vectors.Count > 1)
                sum /= vectors.Count;

            // A single vector is returned unchanged since dividing by one is skipped.
            return sum;
        }
    }
}
