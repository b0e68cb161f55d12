/*
 * Builds a jagged lightning line once, in Start, between startPos and endPos. It makes child
 * marker objects at both ends and turns the start marker toward the end, so the start marker's
 * local z axis runs along the bolt. It then adds a LineRenderer on a third child. Inner vertices
 * step toward endPos and are jittered sideways in the start marker's local x/y plane. The jitter
 * is largest at the midpoint and shrinks to zero at the ends.
 */
using UnityEngine;

namespace JALNERO.FX {
    public class Lightening : MonoBehaviour {
        LineRenderer line;
        public float startWidth = 0.25f;
        public float endWidth = -0.15f;
        public Vector3 startPos;
        public Vector3 endPos;
        public float points = 10;
        public float jaggedness = 0.1f;
        public GameObject start;
        public GameObject end;

        private void Start() {
            start = new GameObject();
            start.transform.SetParent(transform);
            start.transform.position = startPos;
            end = new GameObject();
            end.transform.SetParent(transform);
            end.transform.position = endPos;

            start.transform.LookAt(end.transform);
            GameObject lineOb = new GameObject();
            lineOb.transform.SetParent(transform);
            lineOb.transform.position = Vector3.zero;
            line = lineOb.AddComponent<LineRenderer>();

            var dist = Vector3.Distance(startPos, endPos);

            // The vertex count is the distance times points, rounded up. For example, a distance
            // of 5 with points at 10 gives 50 vertices, and a zero distance gives none.
            var pointsNeeded = (int)System.Math.Ceiling(dist * points);

            line.positionCount = pointsNeeded;
            
            line.startWidth = startWidth;
            line.endWidth = endWidth;

            // Midpoint of the bolt. The jitter range is dist/2 minus a point's distance from here,
            // so with dist 4 and jaggedness 0.1 it is 0.2 at the centre and 0 at the ends.
            var back = Vector3.MoveTowards(startPos, endPos, dist / 2);
            Debug.Log(back);
            Vector3 currentPosition = startPos;
            for (int i = 0; i < pointsNeeded; i++) {
                if (i == 0) {
                    line.SetPosition(i, startPos);
                } else if (i == pointsNeeded - 1) {
                    line.SetPosition(i, endPos);
                } else {
                    // Each step moves dist/pointsNeeded toward endPos from the previous jittered
                    // point, not from the straight line.
                    var nextPoint = Vector3.MoveTowards(currentPosition, endPos, Vector3.Distance(endPos, startPos) / pointsNeeded);
                    Debug.Log((dist / 2 - Vector3.Distance(nextPoint, back)) * jaggedness);
                    // The third argument is the straight-line point at fraction i/pointsNeeded,
                    // which jitter uses to pull the vertex back toward the line.
                    currentPosition = jitter(nextPoint, (dist / 2 - Vector3.Distance(nextPoint, back)) * jaggedness, Vector3.MoveTowards(startPos, endPos, dist * (((float)i) / pointsNeeded)));
                    line.SetPosition(i, currentPosition);
                }
            }
        }

        Vector3 jitter(Vector3 position, float range, Vector3 idealPosition) {
            // Moves halfway toward the straight-line point, which stops the random offsets from
            // adding up along the bolt.
            var idealPos = Vector3.MoveTowards(position, idealPosition, Vector3.Distance(position, idealPosition) / 2);

            // Converting into the start marker's space lets x and y be randomised while z keeps
            // the point's progress along the bolt.
            position = start.transform.InverseTransformPoint(idealPos);
            position = new Vector3(
                position.x + Random.Range(-range, range),
                position.y + Random.Range(-range, range), position.z);

            return start.transform.TransformPoint(position);
        }
    }
}
