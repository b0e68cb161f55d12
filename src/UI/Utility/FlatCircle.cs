/*
 * Generates points around a circle of radius r in the xy or xz plane, closes the loop by repeating
 * the first point, and optionally rotates every point about the centre by Euler angles.
 * getCoords2d runs the xy case and drops z.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace JALNERO.UI.Utility {
    public static class FlatCircle
    {
        public enum Plane
        {
            xy, xz
        }
        /// <summary>
        /// numPoints must be at least 1, since First on an empty list throws; the result holds
        /// numPoints + 1 points.
        /// </summary>
        public static List<Vector3> getCoords(Vector3 centrePos, float r, Vector3 rotation, int numPoints = 40, FlatCircle.Plane plane = FlatCircle.Plane.xz)
        {
            List<Vector3> points = new List<Vector3>();
            float rX = r;
            float rY = r;
            for (int i = 0; i < numPoints; i++)
            {
                // Angles step evenly from 0 to just under 2π; for example numPoints 4 gives 0,
                // π/2, π and 3π/2, so the first point lies at distance r along the second axis
                // from the centre.
                float theta = (float)i / (float)numPoints * 2f * Mathf.PI;
                float x = Mathf.Sin(theta) * rX;
                float y = Mathf.Cos(theta) * rY;
                switch (plane)
                {
                    case Plane.xy:
                        points.Add(new Vector3(x, y, 0) + centrePos);
                        break;
                    case Plane.xz:
                        points.Add(new Vector3(x, 0, y) + centrePos);
                        break;
                }

            }
            // Repeating the first point makes consecutive points trace a closed loop.
            points.Add(points.First());
            // A zero rotation skips the per-point quaternion work.
            if (rotation != Vector3.zero)
            {
                for (int i = 0; i < points.Count; i++)
                {
                    points[i] = RotatePointAroundPivot(points[i],centrePos, rotation);
                }
            }
            return points;
        }
        public static List<Vector2> getCoords2d(Vector2 centrePos, float r, Vector3 rotation, int numPoints = 40)
        {
            // The xy plane is used so that x and y carry straight over into the Vector2 result.
            List<Vector3> a = getCoords(new Vector3(centrePos.x,centrePos.y,0), r, rotation, numPoints, FlatCircle.Plane.xy);
            var b = new List<Vector2>();
            for (int i = 0; i < a.Count; i++) {
                b.Add(new Vector2(a[i].x,a[i].y));
            }
            return b;
        }
        
        /// <summary>
        /// Rotates the offset from pivot and adds pivot back, so pivot itself stays fixed;
        /// Quaternion.Euler applies z, then x, then y.
        /// </summary>
        public static Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Vector3 angles)
        {
            var dir = point - pivot; // get point direction relative to pivot
            dir = Quaternion.Euler(angles) * dir; // rotate it
            point = dir + pivot; // calculate rotated point
            return point; // return it
        }

    }
}
