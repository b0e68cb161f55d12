/*
 * Drives the campaign starmap's side panel for one selected star system and the local player's
 * fleet selection within it. selectStarSystem stores the system in location and calls
 * UpdateLocationData, which rebuilds the owner colours, name, production, resources, mission
 * summary, station, location effects and per-faction fleet rows. refreshSelectedHub reruns that
 * rebuild, and the supervisor events subscribed in Awake trigger it on turns, travel, starmap
 * changes and shipyard builds, some only when they concern the displayed system. selectedFleets
 * carries the chosen fleets across rebuilds: UpdateLocationData empties it but hands the previous
 * keys to each new FactionContainer, and setCourseTo sends those fleets along a path from the
 * highlighted system.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using JALNERO.Data;
using JALNERO.Core.Starmap;
using JALNERO.Core.Supervisor;
using JALNERO.Core.GBInput;
using JALNERO.Menu;
using JALNERO.Database.Localization;
using TMPro;
using JALNERO.Core.Campaign;
using JALNERO.Core;
using JALNERO.UI;
using JALNERO.UI.Animation;
using JALNERO.UI.Buttons;
using JALNERO.UI.Widgets.Tabs;
using JALNERO.UI.Common.Starmap;
using JALNERO.UI.CampaignManager.Modals;
using JALNERO.UI.CampaignManager.Starmap.Hubs;

namespace JALNERO.UI.CampaignManager.Starmap.HubData
{
    public class HubDataManager : MonoBehaviour, IHubDataDisplayer
    {
        [Header("Elements")]
        public GameObject factionTemplate;
        public GameObject factionList;
        public RectTransform factionListRT;
        public GameObject hubInfoContainer;
        public StarmapUI starMap;
        public StationController stationController;
        public MissionMiniInfoController missionMiniInfoController;
        public GameObject factionContainer;
        public ProductionInfoController productionInfoController;
        public ResourcesInfoController resourcesInfoController;
        public LocationEffectList locationEffectList;
        public StrategicUIAudio strategicUIAudio;
        public GameObject lowPowerTabIcon;
        public GameObject lowPowerMessage;
        /// <summary>
        /// Faction rows cloned from factionTemplate by UpdateLocationData; each rebuild destroys
        /// and clears them first, so rows never accumulate across selections.
        /// </summary>
        private List<GameObject> createdFactionContainers = new List<GameObject>();

        [Header("Tabs")]
        public TabButtonGroup tabButtons;
        public GameObject fleetButton;
        public GameObject stationButton;

        [Header("Location info")]
        public Hub hubIcon;
        public TextPrinter hubName;
        public TextMeshProUGUI remainingUnmined;

        [Header("Empty messages")]
        public GameObject noHubSelected;
        public GameObject noData;

        /// <summary>
        /// While set, Update keeps resizing factionListRT from this rect, and it drops the rect
        /// once the list is taller than 20 units.
        /// </summary>
        private RectTransform lastRT;
        /// <summary>
        /// The system shown in the panel. Null means nothing is selected, and refreshSelectedHub
        /// and updateLowPowerStatus check for that before touching it.
        /// </summary>
        private StarSystem location = null;

        /// <summary>
        /// The local player's selected fleets, each keyed to the UI row that represents it, so a
        /// deselect can reach every row to update its look.
        /// </summary>
        public Dictionary<StarFleet, FactionFleet> selectedFleets = new Dictionary<StarFleet, FactionFleet>();

        private void Start()
        {
            // The template stays inactive and only its clones are shown. Before any selection the
            // "no hub selected" message is displayed.
            factionTemplate.SetActive(false);
            if (location == null)
            {
                noHubSelected.SetActive(true);
            }
        }

        /// <summary>
        /// Each time the panel is enabled its sub-panels start hidden and cleared. If a system was
        /// already selected it is selected again, which rebuilds the panel and also repeats the
        /// highlight, the scroll and, when strategicUIAudio is set, the select sound.
        /// </summary>
        private void OnEnable()
        {
            missionMiniInfoController.gameObject.SetActive(false);
            stationController.clear();
            hubInfoContainer.SetActive(false);
            factionContainer.SetActive(false);
            lowPowerTabIcon.SetActive(false);
            lowPowerMessage.SetActive(false);

            if (location != null)
            {
                selectStarSystem(location);
            }
        }

        /// <summary>
        /// Returns a new list, so callers can change it without altering the selection.
        /// </summary>
        public List<StarFleet> getSelectedFleets()
        {
            return new List<StarFleet>(selectedFleets.Keys);
        }

        /// <summary>
        /// Subscriptions are added here and removed in OnDestroy with the same handlers. Without
        /// that pairing the service would keep invoking the handlers of a destroyed panel.
        /// </summary>
        private void Awake()
        {
            Service<SupervisorService>.GetInstance().events.StarmapArrive += starmapMovementHandler;
            Service<SupervisorService>.GetInstance().events.StarmapLeave += starmapMovementHandler;
            Service<SupervisorService>.GetInstance().events.StarmapChange += updateSelectedHubEvent;
            Service<SupervisorService>.GetInstance().events.TurnProcessingComplete += turnhandler;
            Service<SupervisorService>.GetInstance().events.ShipyardBuildStart += shipyardBuildStartHandler;
        }

        private void OnDestroy()
        {
            Service<SupervisorService>.GetInstance().events.StarmapArrive -= starmapMovementHandler;
            Service<SupervisorService>.GetInstance().events.StarmapLeave -= starmapMovementHandler;
            Service<SupervisorService>.GetInstance().events.StarmapChange -= updateSelectedHubEvent;
            Service<SupervisorService>.GetInstance().events.TurnProcessingComplete -= turnhandler;
            Service<SupervisorService>.GetInstance().events.ShipyardBuildStart -= shipyardBuildStartHandler;
        }


        private void shipyardBuildStartHandler(object sender, JALNERO.Core.Events.Args.GameEventShipyardArgs e)
        {
            // Only a build at the displayed system changes what the panel shows, so builds at
            // other shipyards are ignored.
            if (e.shipyard.getLocation() == location)
            {
                refreshSelectedHub();
            }

        }

        private void turnhandler(object sender, JALNERO.Core.Events.Args.GameEventArgs e)
        {
            refreshSelectedHub();
        }

        /// <summary>
        /// Shared by arrive and leave events. The panel refreshes only when the event's arrive
        /// system is the one displayed.
        /// </summary>
        private void starmapMovementHandler(object sender, JALNERO.Core.Events.Args.GameEventStarmapTravelArgs e)
        {
            if (e.arrive == location)
            {
                refreshSelectedHub();

            }
        }

        private void updateSelectedHubEvent(object sender, JALNERO.Core.Events.Args.GameEventStarmapArgs e)
        {
            refreshSelectedHub();
        }

        void Update()
        {
            if (lastRT != null)
            {
                // Height becomes the distance of lastRT from the list's origin plus its own
                // height. For example, localPosition.y of -300 and a height of 80 give 380. The
                // list is also pinned back to its origin.
                factionListRT.sizeDelta = new Vector2(factionListRT.sizeDelta.x, Mathf.Abs(lastRT.localPosition.y) + lastRT.sizeDelta.y);
                factionListRT.localPosition = Vector3.zero;

                // Once the height exceeds 20, resizing stops until lastRT is set again.
                if (factionListRT.sizeDelta.y > 20)
                {
                    lastRT = null;
                }
            }
        }

        /// <summary>
        /// Ignores fleets of other factions. With the SelectAdd input held, or forceAdd set, the
        /// fleet is toggled in or out of the selection. Otherwise a click on the only selected
        /// fleet clears it, and any other click replaces the whole selection with this fleet. For
        /// example, with {A,B} selected, a plain click on A leaves {A}, and a second plain click on
        /// A leaves nothing. Afterwards the link lines of the fleet's hub are redrawn.
        /// </summary>
        public void selectFleet(FactionFleet ff, bool forceAdd = false)
        {
            Debug.Log("Select fleet");
            //is local player
            if (ff.fleet.faction == Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction)
            {
                if (GBInputManager.get("SelectAdd") || forceAdd)
                {
                    if (selectedFleets.ContainsKey(ff.fleet))
                    {
                        selectedFleets.Remove(ff.fleet);
                    }
                    else
                    {
                        selectedFleets.Add(ff.fleet, ff);
                    }

                    ff.updateSelectionStatus();

                }
                else if (selectedFleets.Count == 1 && selectedFleets.ContainsKey(ff.fleet))
                {
                    selectedFleets.Remove(ff.fleet);
                    ff.updateSelectionStatus();

                }
                else
                {
                    // Deselecting first updates the rows of the dropped fleets before this fleet
                    // is added.
                    deselectFleets();
                    selectedFleets.Add(ff.fleet, ff);
                    ff.updateSelectionStatus();
                }

                starMap.findHub(ff.fleet.location).updateLinkLines();
            }
        }

        public void deselectFleets()
        {
            // The rows are copied out before Clear, so each dropped row and its hub's link lines
            // can still be updated after the dictionary is empty.
            List<FactionFleet> ff = new List<FactionFleet>(selectedFleets.Values);
            selectedFleets.Clear();
            for (int i = 0; i < ff.Count; i++)
            {
                ff[i].updateSelectionStatus();
                starMap.findHub(ff[i].fleet.location).updateLinkLines();
            }
        }

        public void refreshSelectedHub()
        {
            // Does nothing while no system is selected, so event handlers can call it at any time.
            if (location != null)
            {
                UpdateLocationData();
            }
        }

        public StarSystem getSelectedStarSystem()
        {
            return location;
        }

        private bool canSelectStarSystem(StarSystem starSystem)
        {
            // A system is selectable only when it is non-null and visible to the local player's
            // faction.
            return starSystem != null && starSystem.isVisible(Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction);
        }

        /// <summary>
        /// Both low-power indicators are on only when a system is selected and reports low power;
        /// every other case turns both off.
        /// </summary>
        public void updateLowPowerStatus()
        {
            if (location != null)
            {
                if (location.hasLowPower())
                {
                    lowPowerTabIcon.SetActive(true);
                    lowPowerMessage.SetActive(true);
                }
                else
                {
                    lowPowerTabIcon.SetActive(false);
                    lowPowerMessage.SetActive(false);
                }
            }
            else
            {
                lowPowerTabIcon.SetActive(false);
                lowPowerMessage.SetActive(false);
            }
        }

        /// <summary>
        /// An unselectable system, null included, clears the selection: the info panel hides, the
        /// empty message shows and the selected fleets are dropped. Otherwise the system becomes
        /// location, the panel is rebuilt, and the starmap highlights its hub and scrolls to it.
        /// </summary>
        public void selectStarSystem(StarSystem starSystem, bool isChangedSelection = true)
        {
            if (canSelectStarSystem(starSystem))
            {


                if (strategicUIAudio != null)
                {
                    strategicUIAudio.playHubSelect();
                }

                location = starSystem;
                UpdateLocationData();

                starMap.highlightStarSystem(starSystem);
                starMap.scrollTo(starMap.findHub(starSystem), false);

                // If the preferred tab is unavailable for this system, the first enabled tab is
                // used. If it is available but not active, it is selected. If it is already
                // active, nothing changes.
                if (!tabButtons.preferredTabIsAvailable())
                {
                    tabButtons.selectFirstEnabledTab();

                }
                else if (!tabButtons.preferredTabIsSelected())
                {
                    tabButtons.selectPreferredTab();

                }
            }
            else
            {
                location = null;
                hubInfoContainer.SetActive(false);
                noHubSelected.SetActive(true);
                deselectFleets();
                updateLowPowerStatus();
            }
        }

        private void UpdateLocationData()
        {
            // The current selection is remembered before being cleared and is handed to each new
            // faction row below.
            List<StarFleet> sfl = new List<StarFleet>();
            sfl = new List<StarFleet>(selectedFleets.Keys);
            deselectFleets();

            List<Faction> factions = location.getOwners();
            if (factions.Count > 0)
            {
                // The first owner in the list sets the colour theme; when the system has no
                // owners, the tints keep whatever they last held. The search includes inactive
                // children, so hidden parts are tinted too.
                ImageColourSetter[] ics = GetComponentsInChildren<ImageColourSetter>(true);

                for (int i = 0; i < ics.Length; i++)
                {
                    ics[i].setColour(factions[0].mapColor);
                }
                TextColourSetter[] ctrl = GetComponentsInChildren<TextColourSetter>(true);

                //brightness formula
                float luminance = factions[0].mapColor.r * 0.2126f + factions[0].mapColor.g * 0.7152f + factions[0].mapColor.b * 0.0722f;
                // Text is black on light owner colours and white on dark ones, using the Rec. 709
                // luminance weights with a 0.6 cut-off. For example, yellow (1,1,0) gives 0.93 and
                // black text, while blue (0,0,1) gives 0.07 and white text.
                for (int i = 0; i < ctrl.Length; i++)
                {
                    if (luminance > 0.6f)
                    {
                        ctrl[i].setColour(Color.black);
                    }
                    else
                    {
                        ctrl[i].setColour(Color.white);
                    }
                }
            }

            hubIcon.init(location, StarmapUI.Mode.Campaign, null, Service<SupervisorService>.GetInstance().match.state);
            hubIcon.updateVisibility(Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction);
            noHubSelected.SetActive(false);

            hubInfoContainer.SetActive(true);
            string hubKey;
            // The display-name key is built from the starmap data's key for the system's refName.
            // location.name is passed with it to Localize.GetText.
            hubKey = starMap.starMapObject.state.campaignPackage.starmapData.getStarmapDataTranslationKey(location.refName) + "/displayName";
            hubName.text = Localize.GetText(hubKey, location.name);

            productionInfoController.init(Service<SupervisorService>.GetInstance().match.state.factionStates, location);

            resourcesInfoController.init(location);

            missionMiniInfoController.init(location);

            // Rows from the previous selection are destroyed before the new ones are made.
            for (int i = 0; i < createdFactionContainers.Count; i++)
            {
                Destroy(createdFactionContainers[i]);
            }
            createdFactionContainers.Clear();

            // Without the local player's sensor coverage, only the noData message shows, the fleet
            // and station tabs are hidden and the station view is cleared.
            if (location.hasSensorCoverage(Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction))
            {
                noData.SetActive(false);
                stationController.init(location);
                locationEffectList.init(location);
                locationEffectList.gameObject.SetActive(location.locationEffects.Count > 0);

                stationButton.SetActive(stationController.stationInfoAvailable());

                Dictionary<Faction, List<StarFleet>> factionListings = StarFleet.sortByFaction(location.getFleets(null, false, true), true);
                JALNERO.Core.DFScript.Missions.Mission resolvingMission = location.getPlayableMission();
                // The fleet list has content when any faction has fleets here or the playable
                // mission previews item groups, and only then is the fleet tab shown.
                if (factionListings.Count > 0 || (resolvingMission != null && resolvingMission.missionData.itemGroupsInPreview.Count > 0))
                {
                    GameObject faction = null;
                    // Rows are created in ascending faction priority: the highest priority is
                    // found first, then each value from 0 upward is one pass over all factions.
                    // For example, priorities {2,0,2} give the priority-0 row, an empty pass for
                    // 1, then both priority-2 rows in dictionary order. A faction with a negative
                    // priority matches no pass.
                    int highestPriority = 0;
                    foreach (KeyValuePair<Faction, List<StarFleet>> kvp in factionListings)
                    {
                        if (kvp.Key.priority > highestPriority)
                        {
                            highestPriority = kvp.Key.priority;
                        }

                    }

                    for (int i = 0; i <= highestPriority; i++)
                    {
                        foreach (KeyValuePair<Faction, List<StarFleet>> kvp in factionListings)
                        {
                            if (kvp.Key.priority == i)
                            {
                                faction = Instantiate(factionTemplate);
                                faction.SetActive(true);
                                faction.transform.SetParent(factionTemplate.transform.parent, false);
                                faction.GetComponent<FactionContainer>().init(kvp.Key, kvp.Value, location, sfl);
                                createdFactionContainers.Add(faction);

                            }
                        }
                    }

                    //Mission can show provisional fleet
                    if (resolvingMission != null && resolvingMission.missionData.itemGroupsInPreview.Count > 0)
                    {
                        // The preview row holds no real fleets. It shows the mission's item groups
                        // under the faction named by itemGroupsFactionInPreview and is added after
                        // all the faction rows.
                        faction = Instantiate(factionTemplate);
                        faction.SetActive(true);
                        faction.transform.SetParent(factionTemplate.transform.parent, false);
                        FactionContainer temp = faction.GetComponent<FactionContainer>();
                        temp.setLocation(location);
                        temp.addFakeFleet(resolvingMission.missionData.itemGroupsInPreview, Service<SupervisorService>.GetInstance().match.state.factionStates.factionDataCollection.getById(resolvingMission.missionData.itemGroupsFactionInPreview), location);
                        temp.ConfigureForFaction(Service<SupervisorService>.GetInstance().match.state.factionStates.factionDataCollection.getById(resolvingMission.missionData.itemGroupsFactionInPreview));
                        createdFactionContainers.Add(faction);
                    }

                    fleetButton.SetActive(true);
                }
                else
                {
                    fleetButton.SetActive(false);
                }
            }
            else
            {
                noData.SetActive(true);
                fleetButton.SetActive(false);
                stationButton.SetActive(false);
                stationController.clear();
            }


            updateLowPowerStatus();
        }

        /// <summary>
        /// The route starts at the starmap's highlighted system, not at each fleet's own location.
        /// Picking a different system plots a path for the local player's faction, while picking
        /// the highlighted system itself cancels the selected fleets' journeys. In both cases,
        /// fleets that cannot hyperspace are skipped.
        /// </summary>
        public void setCourseTo(StarSystem starSystem)
        {
            List<StarFleet> sfl = new List<StarFleet>(selectedFleets.Keys);
            if (starMap.getHighlightedStarSystem() != starSystem)
            {
                // A null or empty path leaves the fleets and the mouse mode unchanged.
                Path path = Service<SupervisorService>.GetInstance().match.state.starMap.getPathTo(starMap.getHighlightedStarSystem(), starSystem, Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction);
                if (path != null && path.nodes.Count > 0)
                {
                    for (int i = 0; i < sfl.Count; i++)
                    {
                        if (sfl[i].canHyperspace())
                        {
                            // Each fleet gets a new Path over a fresh copy of the node list, so
                            // fleets do not share one list. The set-course sound plays once per
                            // fleet that takes the route.
                            sfl[i].setJourney(new Path(new List<IPathNode>(path.nodes), path.forFaction));
                            strategicUIAudio.playSetCourse();
                        }
                    }
                    // The mouse returns to Ready whenever a path exists, even if no selected fleet
                    // could take it.
                    GameInputs.setCampaignMouseHoverMode(MouseModes.Ready);
                }
            }
            else
            {
                for (int i = 0; i < sfl.Count; i++)
                {
                    if (sfl[i].canHyperspace())
                    {
                        sfl[i].CancelJourney();
                        strategicUIAudio.playSetCourse();
                    }
                }
            }
        }

        public void secondaryAction(StarSystem starSystem)
        {
            // Plots or cancels the course, then rebuilds the panel for the current system.
            setCourseTo(starSystem);
            refreshSelectedHub();
        }

        public void registerChange()
        {
        }
    }
}
