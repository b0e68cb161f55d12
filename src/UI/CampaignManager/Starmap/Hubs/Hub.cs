using System.Collections.Generic;
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Starmap;
using JALNERO.Data;
using JALNERO.Database.Localization;
using JALNERO.UI.CampaignManager.Starmap.EditorInfo;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace JALNERO.UI.CampaignManager.Starmap.Hubs
{
    /// <summary>
    /// The star map's widget for one star system: its name, owner colour, fleet and station
    /// icons, the link lines to its neighbours and the route lines of its fleets. Without a
    /// StarmapUI (the icon in the hub data panel) it shows the system alone, with no icons or
    /// lines.
    /// </summary>
    public class Hub : MonoBehaviour, IPointerClickHandler
    {
        public StarSystem starSystem;

        [Header("Elements")]
        public TextMeshProUGUI nameLabel;
        public Image starImage;
        public Transform fleetIconContainer;
        public GameObject inaccessibleIcon;
        public GameObject lowPowerIcon;
        /// <summary>
        /// Command and actuator lists of this system, shown in the campaign editor only.
        /// </summary>
        public EditorInfoManager editorInfoContainer;

        private StarmapUI starmapUI;
        private StarmapUI.Mode mode;
        private State state;

        private List<GameObject> fleetIcons = new List<GameObject>();
        /// <summary>
        /// Transit icons live beside the hubs, not under this one, so they are tracked to be
        /// destroyed with it.
        /// </summary>
        private List<GameObject> transitIcons = new List<GameObject>();
        private List<StarFleet> routeLineFleets = new List<StarFleet>();

        public void init(StarSystem starSystem, StarmapUI.Mode mode, StarmapUI starmapUI, State state)
        {
            this.starSystem = starSystem;
            this.mode = mode;
            this.starmapUI = starmapUI;
            this.state = state;

            if (nameLabel != null)
            {
                string displayName = starSystem.name;
                if (state.campaignPackage != null && state.campaignPackage.starmapData != null)
                {
                    displayName = Localize.GetText(state.campaignPackage.starmapData.getStarmapDataTranslationKey(starSystem.refName) + "/displayName", starSystem.name);
                }
                nameLabel.text = displayName;
            }

            if (editorInfoContainer != null)
            {
                if (mode == StarmapUI.Mode.CampaignEditor && starmapUI != null)
                {
                    editorInfoContainer.gameObject.SetActive(true);
                    editorInfoContainer.init(starSystem, starmapUI);
                }
                else
                {
                    editorInfoContainer.gameObject.SetActive(false);
                }
            }

            updatePosition();
            updateOwnerColour();
            updateAccessibilityIcon();
            updateLowerPowerState();
        }

        /// <summary>
        /// Places the hub at its system's coordinates on the map, the same way as
        /// StarmapUI.updateScale.
        /// </summary>
        public void updatePosition()
        {
            if (starmapUI != null)
            {
                Vector2 margin = starmapUI.getDisplayMargin();
                float scale = starmapUI.getScale();
                transform.localPosition = new Vector3((starSystem.coords.x + margin.x) * scale, (starSystem.coords.y + margin.y) * scale, 0);
            }
        }

        public void updateVisibility()
        {
            updateVisibility(state.factionStates.localPlayerFaction);
        }

        /// <summary>
        /// A system the faction has not explored (or one hidden on the map) is not shown.
        /// </summary>
        public void updateVisibility(Faction f)
        {
            bool visible = starSystem.isVisible(f);
            if (gameObject.activeSelf != visible)
            {
                gameObject.SetActive(visible);
            }
        }

        /// <summary>
        /// Draws the link to each neighbour while either end is visible to the local player,
        /// faded when the other end is not, and removes it otherwise. The route lines of the
        /// selected fleets here are redrawn too.
        /// </summary>
        public void updateLinkLines()
        {
            if (starmapUI == null || starmapUI.links == null)
            {
                return;
            }

            Faction local = state.factionStates.localPlayerFaction;
            bool meVisible = starSystem.isVisible(local);
            for (int i = 0; i < starSystem.links.Count; i++)
            {
                StarSystem other = starSystem.links[i];
                bool otherVisible = other.isVisible(local);
                if (meVisible || otherVisible)
                {
                    Links.LinkType linkType = (meVisible && otherVisible) ? Links.LinkType.Normal : Links.LinkType.Fade;
                    starmapUI.links.add(starSystem, other, local, starmapUI.getScale(), starmapUI.getDisplayMargin(), linkType);
                }
                else
                {
                    starmapUI.links.remove(starSystem, other);
                }
            }

            removeAllFleetRouteLines();
            showSelectedFleetRouteLines();
        }

        /// <summary>
        /// Shows only the given fleet's route, in the hover colour.
        /// </summary>
        public void showSpecificFleetRouteLines(StarFleet fleet)
        {
            if (starmapUI == null || starmapUI.routeLines == null)
            {
                return;
            }
            removeAllFleetRouteLines();
            starmapUI.routeLines.add(fleet, RouteLines.LineType.Hover);
            routeLineFleets.Add(fleet);
        }

        /// <summary>
        /// Shows the routes of the fleets selected in the hub data panel that are at this system.
        /// </summary>
        public void showSelectedFleetRouteLines()
        {
            if (starmapUI == null || starmapUI.routeLines == null || starmapUI.hubDataManager == null)
            {
                return;
            }
            List<StarFleet> selected = starmapUI.hubDataManager.getSelectedFleets();
            for (int i = 0; i < selected.Count; i++)
            {
                if (selected[i].location == starSystem && !routeLineFleets.Contains(selected[i]))
                {
                    starmapUI.routeLines.add(selected[i]);
                    routeLineFleets.Add(selected[i]);
                }
            }
        }

        public void removeAllFleetRouteLines()
        {
            if (starmapUI == null || starmapUI.routeLines == null)
            {
                routeLineFleets.Clear();
                return;
            }
            for (int i = 0; i < routeLineFleets.Count; i++)
            {
                starmapUI.routeLines.remove(routeLineFleets[i]);
            }
            routeLineFleets.Clear();
            for (int i = 0; starSystem.fleets != null && i < starSystem.fleets.Count; i++)
            {
                starmapUI.routeLines.remove(starSystem.fleets[i]);
            }
        }

        /// <summary>
        /// Rebuilds the icons of the fleets and the station here. The local player's own are
        /// always shown; other factions' only while the local player has sensor coverage here.
        /// Fleets still travelling here get a transit icon moving along the link instead.
        /// </summary>
        public void updateFleetIcons()
        {
            clearFleetIcons();
            updateOwnerColour();
            if (starmapUI == null || starSystem.fleets == null)
            {
                return;
            }

            Faction local = state.factionStates.localPlayerFaction;
            bool covered = starSystem.hasSensorCoverage(local);
            Transform container = fleetIconContainer != null ? fleetIconContainer : transform;

            List<StarFleet> fleets = starSystem.getFleets(null, false);
            for (int i = 0; i < fleets.Count; i++)
            {
                StarFleet fleet = fleets[i];
                if ((fleet.faction != local && !covered) || fleet.isMainStationFleet())
                {
                    continue;
                }

                if (fleet.isInTransit())
                {
                    if (starmapUI.fleetIconHyperspaceTransitTemplate != null && fleet.previousLocation != null)
                    {
                        FleetIconHyperspaceTransit transit = Instantiate(starmapUI.fleetIconHyperspaceTransitTemplate, transform.parent, false);
                        transit.gameObject.SetActive(true);
                        transit.starmap = starmapUI;
                        transit.init(fleet);
                        transitIcons.Add(transit.gameObject);
                    }
                    continue;
                }

                bool inHyperspace = fleet.getStatus().Contains(StockItemStatus.Hyperspace);
                addIcon(inHyperspace ? starmapUI.fleetIconHyperspaceTemplate : starmapUI.fleetIconTemplate, container, fleet.faction.mapColor);
            }

            ShipStock station = starSystem.getStation();
            if (station != null && (station.getFaction() == local || covered))
            {
                bool hasSensors = starSystem.getSensorRange(station.getFaction()) > 0;
                addIcon(hasSensors ? starmapUI.stationWithSensorsTemplate : starmapUI.stationTemplate, container, station.getFaction().mapColor);
            }
        }

        /// <summary>
        /// Shows the inaccessible marker on a system that cannot be used.
        /// </summary>
        public void updateAccessibilityIcon()
        {
            if (inaccessibleIcon != null)
            {
                inaccessibleIcon.SetActive(!starSystem.isUsable);
            }
        }

        /// <summary>
        /// Shows the low power marker while the station here lacks power.
        /// </summary>
        public void updateLowerPowerState()
        {
            if (lowPowerIcon != null)
            {
                lowPowerIcon.SetActive(starSystem.hasLowPower());
            }
        }

        /// <summary>
        /// Removes what the hub drew outside itself and takes it off the map's hub list; the
        /// caller destroys the hub.
        /// </summary>
        public void cleanUp()
        {
            removeAllFleetRouteLines();
            clearFleetIcons();
            if (editorInfoContainer != null && mode == StarmapUI.Mode.CampaignEditor)
            {
                editorInfoContainer.clearLists();
            }
            if (starmapUI != null)
            {
                starmapUI.hubs.Remove(this);
            }
        }

        /// <summary>
        /// A left click selects the system in the hub data panel, a right click runs its
        /// secondary action there.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (starmapUI == null || starmapUI.hubDataManager == null)
            {
                return;
            }
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                starmapUI.hubDataManager.selectStarSystem(starSystem, starmapUI.hubDataManager.getSelectedStarSystem() != starSystem);
            }
            else if (eventData.button == PointerEventData.InputButton.Right)
            {
                starmapUI.hubDataManager.secondaryAction(starSystem);
            }
        }

        private void addIcon(Image template, Transform container, Color colour)
        {
            if (template == null)
            {
                return;
            }
            Image icon = Instantiate(template, container, false);
            icon.gameObject.SetActive(true);
            icon.color = colour;
            fleetIcons.Add(icon.gameObject);
        }

        /// <summary>
        /// Tints the star with its first owner's colour; an unowned star is white.
        /// </summary>
        private void updateOwnerColour()
        {
            if (starImage != null)
            {
                List<Faction> owners = starSystem.getOwners();
                starImage.color = owners.Count > 0 ? owners[0].mapColor : Color.white;
            }
        }

        private void clearFleetIcons()
        {
            for (int i = 0; i < fleetIcons.Count; i++)
            {
                Destroy(fleetIcons[i]);
            }
            fleetIcons.Clear();
            for (int i = 0; i < transitIcons.Count; i++)
            {
                Destroy(transitIcons[i]);
            }
            transitIcons.Clear();
        }
    }
}
