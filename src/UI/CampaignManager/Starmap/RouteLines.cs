/*
 * Draws a fleet's planned path as tiled line images, one for each consecutive pair of path nodes.
 * The images are kept per fleet so they can be destroyed together. The route sprite is loaded once
 * into a static field shared by all instances. Positions use the mapping (coords + displayMargin)
 * * scale, and setScale affects only lines drawn afterwards.
 */
using System.Collections.Generic;
using JALNERO.Core.Starmap;
using JALNERO.UI.Utility.Line;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.CampaignManager.Starmap
{
    public class RouteLines
    {
        public enum LineType
        {
            Full,
            Hover,
        }

        private static Sprite routeLine = null;
        private static bool hasLoadedAssets = false;
        public static Color lineCol = new Color(0f, 0.8f, 0.05f, 1f);
        public static Color lineColHover = new Color(1f, 1f, 1f, 0.6f);
        public static Color lineColTravel = new Color(0f, 0.8f, 0.05f, 1f);
        public static Color lineColTravelOutOfRange = new Color(0.8f, 0.6f, 0f, 1f);

        private GameObject starmapRef;
        private Vector2 displayMargin;

        private Dictionary<StarFleet, List<Image>> routeLines = new Dictionary<StarFleet, List<Image>>();

        private float scale = 1f;

        public RouteLines(GameObject linesContainer, float scale, Vector2 displayMargin)
        {
            starmapRef = linesContainer;
            this.scale = scale;
            this.displayMargin = displayMargin;
            routeLines = new Dictionary<StarFleet, List<Image>>();

            if (!hasLoadedAssets)
            {
                routeLine = UnityEngine.Resources.Load<Sprite>("UI/starmap/plotted-course");
                hasLoadedAssets = true;
            }
        }

        public void setScale(float scale)
        {
            this.scale = scale;
        }

        /// <summary>
        /// Destroys each image recorded for the fleet, then drops its entry. A fleet with no entry
        /// is ignored.
        /// </summary>
        public void remove(StarFleet fleet)
        {
            if (routeLines.ContainsKey(fleet))
            {
                for (int index = 0; index < routeLines[fleet].Count; index++)
                {
                    UnityEngine.Object.Destroy(routeLines[fleet][index]);
                }

                routeLines.Remove(fleet);
            }
        }

        /// <summary>
        /// Draws only when the fleet has no entry yet. A second call for the same fleet does
        /// nothing, even with a new path or line type, so remove must come first to redraw. A null
        /// path stores nothing, and a single-node path stores an empty list.
        /// </summary>
        public void add(StarFleet fleet, LineType lineType = LineType.Full)
        {
            Path path = fleet.getPath();

            if (path != null)
            {
                Image l = null;

                bool addNewLink = false;

                if (!routeLines.ContainsKey(fleet))
                {
                    routeLines.Add(fleet, new List<Image>());
                    addNewLink = true;
                }

                if (addNewLink)
                {
                    for (int index = 0; index < path.nodes.Count - 1; index++)
                    {
                        StarSystem p1 = (StarSystem) path.nodes[index];
                        StarSystem p2 = (StarSystem) path.nodes[index + 1];

                        l = Line.MakeLine((p1.coords + displayMargin) * scale,
                            (p2.coords + displayMargin) * scale,
                            (int) lineType == (int) LineType.Full ? lineCol : lineColHover,
                            (RectTransform) starmapRef.transform, null, 16);

                        // Only non-null images are recorded and styled; a segment that yields null
                        // is skipped.
                        if (l != null)
                        {
                            routeLines[fleet].Add(l);

                            l.sprite = routeLine;
                            // Tiled makes the sprite repeat along the segment's length instead of
                            // stretching.
                            l.type = Image.Type.Tiled;
                        }
                    }
                }
            }
        }
    }
}
