/*
 * Keeps one UI line image for each pair of star systems, stored under both orderings in a nested
 * dictionary so lookups work from either end. add either creates a line through Line.MakeLine or
 * reshapes the existing one, and picks an alpha texture by link type. The textures and the
 * material are loaded once into static fields shared by every instance, and each new line gets its
 * own copy of that material. Colours live on the material: SetColor records the base colour, hover
 * calls override the shader colour until ClearHoverColor restores the base, and RevealNewColor
 * animates an overlay before committing a new base colour.
 */
using System.Collections.Generic;
using JALNERO.Core.Starmap;
using JALNERO.Data;
using JALNERO.UI.Utility.Line;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.CampaignManager.Starmap
{
    public class Links
    {
        /// <summary>
        /// One LinkInfo is shared by both directions of a pair. c is the base colour that
        /// ClearHoverColor goes back to, and hoverColor is the last hover colour applied.
        /// </summary>
        public class LinkInfo
        {
            public Color c;
            public Color hoverColor;
            public Image line;
        }

        public enum LinkType
        {
            Normal,
            Fade,
            Route,
        }

        private static Texture2D fadedLine = null;
        private static Texture2D normalLine = null;
        private static Material connectorMaterial = null;
        /// <summary>
        /// Static guard, so Resources.Load runs only when the first instance is constructed and
        /// later instances reuse the loaded assets.
        /// </summary>
        private static bool hasLoadedAssets = false;

        public static Color lineCol = new Color(1f, 1f, 1f, 0.2f);
        public static Color lineColNetworked = new Color(0.0f, 0.6602616f, 1f, 0.792f);
        public static Color lineColNetworkedBad = new Color(0.8396226f, 0.1148541f, 0.1441316f, 0.792f);
        public static Color lineColHover = new Color(1f, 1f, 1f, 0.6f);
        public static Color lineColTravel = new Color(0f, 0.8f, 0.05f, 1f);
        public static Color lineColTravelOutOfRange = new Color(0.8f, 0.6f, 0f, 1f);
        private static float incompleteMissionMargin = 30f;

        private GameObject linksContainer;
        public Canvas cs;
        public bool setAsMaskable;

        /// <summary>
        /// Holds the link most recently created or reused by add; it is overwritten on each call.
        /// </summary>
        private LinkInfo createdLinkInfo;

        private LinkInfo foundLinkInfo;
        private LinkInfo foundLinkInfoList;

        //Dictionary<from, Dictionary<to, LinkInfo>>
        private Dictionary<StarSystem, Dictionary<StarSystem, LinkInfo>> lines =
            new Dictionary<StarSystem, Dictionary<StarSystem, LinkInfo>>();

        public Links(GameObject linksContainer)
        {
            this.linksContainer = linksContainer;
            lines = new Dictionary<StarSystem, Dictionary<StarSystem, LinkInfo>>();

            if (!hasLoadedAssets)
            {
                fadedLine = Resources.Load<Texture2D>("UI/starmap/link-to-invisible");
                normalLine = Resources.Load<Texture2D>("UI/starmap/link-to-visible");
                connectorMaterial = Resources.Load<Material>("Materials/GUI/manager/ConnectorLine");
                hasLoadedAssets = true;
            }

            // linksContainer must sit under a Canvas, because the root canvas is read straight off
            // GetComponentInParent's result. Its x scale multiplies the end margins passed to
            // MakeLine.
            cs = linksContainer.GetComponentInParent<Canvas>().rootCanvas;
        }

        /// <summary>
        /// Looks up the link for each consecutive pair of path nodes with the dictionary indexer,
        /// so a pair that was never added throws. For example, nodes A, B, C give the links A-B and
        /// B-C. A null path or one with fewer than two nodes gives an empty list.
        /// </summary>
        public List<LinkInfo> getLinksOnPath(Path p)
        {
            List<LinkInfo> retVal = new List<LinkInfo>();

            if (p != null && p.nodes.Count > 1)
            {
                for (int i = 0; i < p.nodes.Count - 1; i++)
                {
                    retVal.Add(lines[(StarSystem) p.nodes[i]][(StarSystem) p.nodes[i + 1]]);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Checks and removes each ordering separately, so a pair stored in only one direction is
        /// still handled. The outer dictionaries stay in place even when they become empty.
        /// </summary>
        public void remove(StarSystem from, StarSystem to)
        {
            if (lines.ContainsKey(from) && lines[from].ContainsKey(to))
            {
                Object.Destroy(lines[from][to].line);
                lines[from].Remove(to);
            }

            if (lines.ContainsKey(to) && lines[to].ContainsKey(from))
            {
                Object.Destroy(lines[to][from].line);
                lines[to].Remove(from);
            }
        }

        /// <summary>
        /// Returns null only when from has no inner dictionary. If from is known but to is not, the
        /// indexer throws instead.
        /// </summary>
        public LinkInfo GetLink(StarSystem from, StarSystem to)
        {
            if (lines.ContainsKey(from))
            {
                return lines[from][to];
            }

            return null;
        }

        /// <summary>
        /// Destroys each stored image, then empties the map. Each pair appears under both of its
        /// keys.
        /// </summary>
        public void clear()
        {
            foreach (KeyValuePair<StarSystem, Dictionary<StarSystem, LinkInfo>> outerKV in lines)
            {
                foreach (KeyValuePair<StarSystem, LinkInfo> innerKV in lines[outerKV.Key])
                {
                    Object.Destroy(lines[outerKV.Key][innerKV.Key].line);
                }
            }

            lines.Clear();
        }

        /// <summary>
        /// Screen positions are (coords + displayMargin) * scale. For example, coords (10,5) with
        /// margin (2,2) and scale 3 give (36,21). A pair that already exists gets its image passed
        /// back to MakeLine so it is reshaped rather than duplicated.
        /// </summary>
        public Image add(StarSystem from, StarSystem to, Faction myFaction, float scale, Vector2 displayMargin,
            LinkType linkType = LinkType.Normal)
        {
            Image l = null;
            // Both outer entries must exist because a new link is inserted under both orderings.
            if (!lines.ContainsKey(from)) lines.Add(from, new Dictionary<StarSystem, LinkInfo>());
            if (!lines.ContainsKey(to)) lines.Add(to, new Dictionary<StarSystem, LinkInfo>());

            var addNewLink = false;
            // Checking only from→to is enough, since every insertion adds both orderings at once.
            if (!lines[from].ContainsKey(to))
            {
                addNewLink = true;
            }

            bool hasRightSideMission = false;
            bool hasLeftSideMission = false;

            if (addNewLink)
            {
                l = Line.MakeLine((from.coords + displayMargin) * scale, (to.coords + displayMargin) * scale,
                    lineCol, (RectTransform) linksContainer.transform, null, 3f,
                    1, true, hasRightSideMission ? incompleteMissionMargin * cs.transform.localScale.x : 0,
                    hasLeftSideMission ? incompleteMissionMargin * cs.transform.localScale.x : 0);

                createdLinkInfo = new LinkInfo() {line = l};

                lines[from].Add(to, createdLinkInfo);
                lines[to].Add(from, createdLinkInfo);

                // A per-line copy keeps the later SetColor and SetFloat calls from changing every
                // line that shares connectorMaterial.
                createdLinkInfo.line.material = UnityEngine.Object.Instantiate(connectorMaterial);
                createdLinkInfo.line.maskable = setAsMaskable;
                SetColor(createdLinkInfo, lineCol);
                // The overlay starts hidden, and only RevealNewColor raises it.
                createdLinkInfo.line.material.SetFloat("_OverlayReveal", 0);
            }
            else
            {
                createdLinkInfo = lines[from][to];
                l = createdLinkInfo.line;
                Line.MakeLine((from.coords + displayMargin) * scale, (to.coords + displayMargin) * scale, lineCol,
                    (RectTransform) linksContainer.transform, l, 3f,
                    1, true, hasRightSideMission ? incompleteMissionMargin * cs.transform.localScale.x : 0,
                    hasLeftSideMission ? incompleteMissionMargin * cs.transform.localScale.x : 0);
            }

            // Applied on both the new and the reuse path, so a later add can switch a link between
            // faded and normal. Route gets the normal texture.
            if (linkType == LinkType.Fade)
            {
                createdLinkInfo.line.material.SetTexture("_AlphaMap", fadedLine);
            }
            else
            {
                createdLinkInfo.line.material.SetTexture("_AlphaMap", normalLine);
            }

            // Lines are excluded from raycasts so they do not take pointer events from the UI
            // beneath them.
            createdLinkInfo.line.raycastTarget = false;
            return l;
        }

        /// <summary>
        /// Sets the overlay colour, then tweens _OverlayReveal from 0 to 1 over 0.3 seconds on the
        /// line's GameObject. On completion it hides the overlay again and stores newColor as the
        /// base colour. The link must exist, since a null from GetLink is dereferenced.
        /// </summary>
        public void RevealNewColor(StarSystem s1, StarSystem s2, Color newColor)
        {
            LinkInfo linkInfo = GetLink(s1, s2);

            linkInfo.line.material.SetColor("_OverlayColor", newColor);

            LeanTween.value(linkInfo.line.gameObject, (value) => { linkInfo.line.material.SetFloat("_OverlayReveal", value); }, 0f,
                    1f, 0.3f)
                .setOnComplete(() =>
                {
                    linkInfo.line.material.SetFloat("_OverlayReveal", 0);
                    SetColor(linkInfo, newColor);
                });
        }

        /// <summary>
        /// Recording c here is what lets ClearHoverColor restore this colour after a hover.
        /// </summary>
        public void SetColor(LinkInfo linkInfo, Color newColor)
        {
            linkInfo.line.material.SetColor("_Color", newColor);
            linkInfo.c = newColor;
        }

        public void SetHoverColor(Path p, Color newColor)
        {
            getLinksOnPath(p).ForEach(l => { SetHoverColor(l, newColor); });
        }

        public void SetHoverColor(StarSystem s1, StarSystem s2, Color newColor)
        {
            SetHoverColor(GetLink(s1, s2), newColor);
        }

        /// <summary>
        /// Changes only the shader colour and hoverColor. c is left untouched so the base colour
        /// can be restored.
        /// </summary>
        public void SetHoverColor(LinkInfo linkInfo, Color newColor)
        {
            linkInfo.line.material.SetColor("_Color", newColor);
            linkInfo.hoverColor = newColor;
        }

        public void ClearHoverColor(Path p)
        {
            getLinksOnPath(p).ForEach(l => { ClearHoverColor(l); });
        }

        public void ClearHoverColor(StarSystem s1, StarSystem s2)
        {
            ClearHoverColor(GetLink(s1, s2));
        }

        /// <summary>
        /// Restores the recorded base colour. hoverColor keeps its last value.
        /// </summary>
        public void ClearHoverColor(LinkInfo linkInfo)
        {
            linkInfo.line.material.SetColor("_Color", linkInfo.c);
        }
    }
}
