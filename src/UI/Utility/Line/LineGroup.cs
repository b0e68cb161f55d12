/*
 * Draws world-space polylines as UI Image segments, with an optional outline layer drawn beneath
 * them. The constructor builds a container holding two child containers, and
 * createLinesFromVector3 redraws the whole set on each call. For each segment it projects both
 * ends through the camera and fills the next pooled Image through drawSegment. Both pools are
 * indexed by the same running segment counter, and hideFrom hides whatever is left over. After
 * destroy the container is null, and drawing, enabling and isActive all treat the group as gone.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.Utility.Line
{
    /// <summary>
    /// A named set of screen-space lines drawn over the UI for world-space polylines: each call to
    /// createLinesFromVector3 projects the points through the camera and redraws the whole set,
    /// reusing the line Images of earlier calls.
    /// </summary>
    public class LineGroup
    {
        /// <summary>
        /// Shared by every group; the base width that each polyline's scale multiplies.
        /// </summary>
        public static float lineWidth = 2f;
        /// <summary>
        /// Added on both sides of a line, so with scale 1 an outline is 2 + 2*2 = 6 wide.
        /// </summary>
        public static float outlineWidth = 2f;

        private GameObject container;
        private RectTransform outlineContainer, lineContainer;
        private Camera cam;
        private bool outline;
        private Color outlineColor = Color.black;

        /// <summary>
        /// Images are kept across calls and reused in order; entries past the last drawn segment
        /// are hidden, not destroyed.
        /// </summary>
        private List<Image> lines = new List<Image>();
        private List<Image> outlines = new List<Image>();

        public LineGroup(RectTransform parent, string name, Camera cam)
        {
            this.cam = cam;
            container = new GameObject(name, typeof(RectTransform));
            container.transform.SetParent(parent, false);
            // Outlines sit in the first child so they are drawn under the lines.
            outlineContainer = (RectTransform)new GameObject("Outlines", typeof(RectTransform)).transform;
            outlineContainer.SetParent(container.transform, false);
            lineContainer = (RectTransform)new GameObject("Lines", typeof(RectTransform)).transform;
            lineContainer.SetParent(container.transform, false);
        }

        public void setOutline(bool enabled, Color color)
        {
            outline = enabled;
            outlineColor = color;
            // Hiding the child container hides outlines left from earlier calls at once, while
            // lines keep drawing.
            outlineContainer.gameObject.SetActive(enabled);
        }

        public void enable(bool enabled)
        {
            if (container != null && container.activeSelf != enabled)
            {
                container.SetActive(enabled);
            }
        }

        public bool isActive()
        {
            return container != null && container.activeSelf;
        }

        /// <summary>
        /// The pools are cleared because their Images live under the destroyed container. Every
        /// later call then returns early or does nothing.
        /// </summary>
        public void destroy()
        {
            if (container != null)
            {
                Object.Destroy(container);
            }
            container = null;
            lines.Clear();
            outlines.Clear();
        }

        /// <summary>
        /// Draws polyline i in colors[i], its width scaled by scales[i] (all 1 when scales is
        /// null). Segments with an end behind the camera are left out. Lines left over from a
        /// longer earlier set are hidden.
        /// </summary>
        public void createLinesFromVector3(List<List<Vector3>> polylines, List<Color> colors, List<float> scales)
        {
            if (container == null)
            {
                return;
            }

            // Counts segments actually drawn; it is also the pool index of the next segment, so
            // earlier Images are filled first.
            int used = 0;
            for (int i = 0; i < polylines.Count; i++)
            {
                // colors and scales may be shorter than polylines; missing entries fall back to
                // white and 1.
                Color col = i < colors.Count ? colors[i] : Color.white;
                float scale = (scales != null && i < scales.Count) ? scales[i] : 1f;
                // A polyline with fewer than two points draws no segment.
                for (int p = 1; p < polylines[i].Count; p++)
                {
                    Vector3 a = cam.WorldToScreenPoint(polylines[i][p - 1]);
                    Vector3 b = cam.WorldToScreenPoint(polylines[i][p]);
                    // A negative z means the point is behind the camera and its projected x,y are
                    // not where it would appear, so the whole segment is skipped.
                    if (a.z < 0 || b.z < 0)
                    {
                        continue;
                    }
                    // Both child containers were created with default local transforms under the
                    // same parent, so these coordinates serve outlines and lines alike.
                    Vector2 from = lineContainer.InverseTransformPoint(new Vector3(a.x, a.y, 0));
                    Vector2 to = lineContainer.InverseTransformPoint(new Vector3(b.x, b.y, 0));

                    if (outline)
                    {
                        // The outline's result is ignored, so only the line's result decides
                        // whether the index advances.
                        drawSegment(outlines, outlineContainer, used, from, to, outlineColor, (lineWidth * scale) + (outlineWidth * 2));
                    }
                    // When MakeLine gives null the index stays, and the next segment reuses the
                    // same slot.
                    if (drawSegment(lines, lineContainer, used, from, to, col, lineWidth * scale))
                    {
                        used++;
                    }
                }
            }

            // For example, 10 segments last call and 6 now hides pool entries 6 to 9. With
            // outlines off, index 0 hides every outline.
            hideFrom(lines, used);
            hideFrom(outlines, outline ? used : 0);
        }

        private bool drawSegment(List<Image> pool, RectTransform parent, int index, Vector2 from, Vector2 to, Color col, float width)
        {
            // Reuses the pooled Image at this index when there is one and otherwise passes null; a
            // returned Image is then appended.
            Image existing = index < pool.Count ? pool[index] : null;
            Image l = Line.MakeLine(from, to, col, parent, existing, width, 0, true);
            if (l == null)
            {
                return false;
            }
            l.color = col;
            // Lines never catch pointer input, so the UI under them stays clickable.
            l.raycastTarget = false;
            if (existing == null)
            {
                pool.Add(l);
            }
            return true;
        }

        private void hideFrom(List<Image> pool, int index)
        {
            for (int i = index; i < pool.Count; i++)
            {
                // Only active entries are switched off, so already hidden ones are not touched
                // again each call.
                if (pool[i].gameObject.activeSelf)
                {
                    pool[i].gameObject.SetActive(false);
                }
            }
        }
    }
}
