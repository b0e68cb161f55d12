/*
 * Shows a star map as a scrollable, zoomable UI layer. There is one Hub per star system, with link
 * lines and route lines, and a background that trails the map for a parallax effect. Awake
 * subscribes to the supervisor's game events and caches layout references. init then binds the
 * view to a game state and a Mode and rebuilds every hub from the state's star map. The event
 * handlers keep fleet icons, sensor visibility, exploration and the network display current as
 * fleets leave, arrive or disband. Shared state is the hubs list, fleetsInTransit, scale and
 * displayMargin. Update saves the scroll position back into the game state every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using JALNERO.Core;
using JALNERO.Core.GameState;
using JALNERO.UI.CampaignManager.Starmap.Hubs;
using JALNERO.Core.Events;
using Glide;
using GlideUtils;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Starmap;
using JALNERO.UI.CampaignManager.Modals;
using JALNERO.Core.Events.Args;
using TMPro;
using JALNERO.UI.Common.Starmap;
using JALNERO.UI.CampaignManager.Starmap.Network;
using System.Collections.Generic;
using JALNERO.Core.CampaignManager.UI.Starmap.Exploration;
using JALNERO.Data;
using JALNERO.UI.CampaignManager.Starmap.EditorInfo;

namespace JALNERO.UI.CampaignManager.Starmap
{
    public class StarmapUI : MonoBehaviour, IScrollHandler, IPointerClickHandler
    {
        public ExploredAreaController exploredAreaController;
        public StarMap starMapObject;
        /// <summary>
        /// Assigned by init and read by Update every frame to save the view offset, so init has to
        /// run before the first frame that uses the map.
        /// </summary>
        Core.GameState.State state;
        /// <summary>
        /// Zoom factor that multiplies star coordinates plus margin in updateScale. OnScroll keeps
        /// it above zero.
        /// </summary>
        float scale = 1f;
        public enum Mode {
            Campaign,
            StarmapEditor,
            LocationSelector,
            CampaignEditor,
            EditorDisplay
        }

        public GameObject starmap, starmapView, hubsContainer,
            linksContainer, routeLinesContainer, background;
        Sprite initialBgImage;
        public GameObject hubTemplate, selectedHubIcon;
        RectTransform starmapRT, backgroundRT, starmapViewRT;
        Hub highlightedHub;
        public Links links;
        public RouteLines routeLines;
        public List<Hub> hubs = new List<Hub>();
        /// <summary>
        /// Half of the view's width and height, set in init. Every side of the map is padded by
        /// this much, so a hub at the map edge can still be centred by scrollTo.
        /// </summary>
        Vector2 displayMargin = Vector3.zero;
        Tweener tweener;
        /// <summary>
        /// Fleets that have left a system and have not yet arrived or been disbanded.
        /// processFleetLeave checks Contains before adding, so each fleet appears at most once.
        /// </summary>
        List<StarFleet> fleetsInTransit = new List<StarFleet>();

        public EditorInfoManager editorInfoManager;

        public float getScale() { return scale; }
        public Vector2 getDisplayMargin() { return displayMargin; }

        public Image fleetIconTemplate, fleetIconHyperspaceTemplate,
            stationTemplate, stationWithSensorsTemplate;
        public FleetIconHyperspaceTransit fleetIconHyperspaceTransitTemplate;
        public GameObject noStarmapLoadedLabel;
        /// <summary>
        /// Lets init and Awake both call firstSetup while its body runs only once per component.
        /// </summary>
        bool firstSetupComplete = false;
        Mode mode;
        /// <summary>
        /// Guards against subscribing the same handlers twice when both Awake and init try to
        /// register.
        /// </summary>
        bool eventsRegistered = false;
        /// <summary>
        /// A pending scroll target, consumed by the next Update, which scrolls there once and then
        /// clears it.
        /// </summary>
        StarSystem initialPosition = null;

        public NetworkStatusIcon networkStatusIconTemplate;
        public NetworkStarmapUIController networkStarmapUIController;
        public void setInitialPosition(StarSystem location)
        {
            initialPosition = location;
        }

        [Header("External references")]
        public ModalManager modalManager;
        public GameObject hubDataContainer;
        public IHubDataDisplayer hubDataManager;
        public StrategicUIAudio strategicUIAudio;

        /// <summary>
        /// With no faction, reports whether any fleet is in transit. Otherwise it scans the list
        /// and returns true at the first fleet whose faction matches.
        /// </summary>
        public bool hasFleetInTransit(Faction f = null)
        {
            if (f == null)
            {
                return fleetsInTransit.Count > 0;
            }
            else
            {
                for(int i=0; i<fleetsInTransit.Count; i += 1)
                {
                    if (fleetsInTransit[i].getFaction() == f)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Rebuilds the whole view and may be called repeatedly, for example after an editor adds a
        /// system. Earlier steps feed later ones: firstSetup supplies the RectTransforms,
        /// displayMargin must exist before RouteLines and updateScale use it, and cleanUp must
        /// destroy the old hubs before placeHubs creates new ones.
        /// </summary>
        public void init(Core.GameState.State state, 
            Mode setMode = Mode.Campaign)
        {
            this.state = state;
            firstSetup();

            Image bgImg = background.GetComponent<Image>();
            // The prefab's own sprite is remembered the first time only, so a later campaign
            // without a map image can fall back to it.
            if (initialBgImage == null)
            {
                initialBgImage = bgImg.sprite;
            }
            Sprite starmapImage = state.campaignPackage.getStarmapImage();
            if (starmapImage != null && bgImg.sprite != starmapImage)
            {
                background.GetComponent<Image>().sprite = starmapImage;
            }else if(initialBgImage != null && starmapImage == null)
            {
                background.GetComponent<Image>().sprite = initialBgImage;
            }

            // For example, an 800 by 600 view gives a margin of (400, 300).
            displayMargin = new Vector2(starmapViewRT.rect.width / 2, starmapViewRT.rect.height / 2);

            cleanUp();
            if (links == null)
            {
                // Links is created once and then only cleared by cleanUp. RouteLines is recreated
                // on every init with the current scale and margin.
                links = new Links(linksContainer);
            }
            routeLines = new RouteLines(routeLinesContainer, scale, displayMargin);

            starMapObject = state.starMap;

            networkStarmapUIController = new NetworkStarmapUIController(this);

            mode = setMode;

            // Link lines can be masked in every mode except Campaign.
            links.setAsMaskable = mode != Mode.Campaign;

            placeHubs();
            updateVisiblityUI(state.factionStates.localPlayerFaction);
            updateScale();
            selectedHubIcon.SetActive(false);
            noStarmapLoadedLabel.SetActive(false);
            hubTemplate.SetActive(false);

            if (mode  == Mode.CampaignEditor)
            {
                editorInfoManager.gameObject.SetActive(true);
                editorInfoManager.init(null, this);
            } else
            {
                editorInfoManager.gameObject.SetActive(false);
            }

            if (!eventsRegistered)
            {
                registerEvents();
            }

            // Restores the offset that Update saved. A saved offset with x or y exactly zero is
            // not applied, and the view keeps its current position.
            if(state.miscGameStateData.mapViewX != 0 &&
                state.miscGameStateData.mapViewY != 0)
            {
                starmapRT.localPosition = new Vector3(state.miscGameStateData.mapViewX, state.miscGameStateData.mapViewY);
            }

            // Exploration tracking runs only in Campaign mode. In every other mode the controller
            // is deinitialised.
            if (mode == Mode.Campaign)
            {
                exploredAreaController.init(state, this, starMapObject);
                exploredAreaController.updateExploration();
            } else
            {
                exploredAreaController.deinit();
            }

            if(hubDataContainer != null)
            {
                hubDataManager = hubDataContainer.GetComponent<IHubDataDisplayer>();
            }

            if (mode == Mode.Campaign) {
                updateNetwork();
            }

            Debug.Log("Starmap init");
        }

        public Mode getMode() { return mode; }

        /// <summary>
        /// Loops over a copy of hubs, so the loop stays stable even if the list changes during a
        /// hub's own cleanUp. Unity's Destroy removes the objects at the end of the frame, while
        /// Clear drops the references at once.
        /// </summary>
        public void cleanUp()
        {
            List<Hub> toCheck = new List<Hub>(hubs);
            for (int i=0; i<toCheck.Count; i += 1)
            {
                toCheck[i].cleanUp();
                Destroy(toCheck[i].gameObject);
            }
            hubs.Clear();

            if (links != null)
            {
                links.clear();
            }
        }

        /// <summary>
        /// Caches the three RectTransforms and creates the tweener that Update drives. The "no
        /// starmap" label is shown here and stays visible until init hides it.
        /// </summary>
        public void firstSetup()
        {
            if (!firstSetupComplete)
            {
                backgroundRT = (RectTransform)background.transform;
                starmapRT = (RectTransform)starmap.transform;
                starmapViewRT = (RectTransform)starmapView.transform;
                tweener = new Tweener();
                firstSetupComplete = true;

                networkStatusIconTemplate.gameObject.SetActive(false);
                selectedHubIcon.SetActive(false);
                noStarmapLoadedLabel.SetActive(true);
            }
        }

        /// <summary>
        /// Subscribes nine handlers to supervisor events. Each one has a matching removal in
        /// deregisterEvents, so OnDestroy leaves no handler attached to a destroyed component.
        /// </summary>
        void registerEvents()
        {
            Service<SupervisorService>
                .GetInstance().events.StarmapArrive += processFleetArrive;
            Service<SupervisorService>
                .GetInstance().events.StationPortFitting += handlePortChange;
            Service<SupervisorService>
                .GetInstance().events.StarmapNewShip += hubVisiblityUpdateFromEquipmentChange;

            Service<SupervisorService>
                .GetInstance().events.StarmapLeave += processFleetLeave;

            Service<SupervisorService>
                .GetInstance().events.StarmapChange += updateFleetIconsGeneric;

            Service<SupervisorService>
                .GetInstance().events.StarFleetDisbanded += handleStarFleetDisbanded;

            Service<SupervisorService>
                .GetInstance().events.TurnProcessingComplete += turnIncrementHandler;

            Service<SupervisorService>
                .GetInstance().events
                .StarmapHubChange += starmapHubChangeEventHandler;

            Service<SupervisorService>
                .GetInstance().events
                .ScriptControllerDataChange += editorDataChangeHandler;

            eventsRegistered = true;
        }

        void deregisterEvents() { 
            Service<SupervisorService>
                .GetInstance().events.StarmapArrive -= processFleetArrive;
            Service<SupervisorService>
                .GetInstance().events.StationPortFitting -= handlePortChange;
            Service<SupervisorService>
                .GetInstance().events.StarmapNewShip -= hubVisiblityUpdateFromEquipmentChange;

            Service<SupervisorService>
                .GetInstance().events.StarmapLeave -= processFleetLeave;

            Service<SupervisorService>
                .GetInstance().events.StarmapChange -= updateFleetIconsGeneric;

            Service<SupervisorService>
                .GetInstance().events.StarFleetDisbanded -= handleStarFleetDisbanded;

            Service<SupervisorService>
                .GetInstance().events.TurnProcessingComplete -= turnIncrementHandler;

            Service<SupervisorService>
                .GetInstance().events
                .StarmapHubChange -= starmapHubChangeEventHandler;

            Service<SupervisorService>
                .GetInstance().events
                .ScriptControllerDataChange -= editorDataChangeHandler;

            eventsRegistered = false;
        }

        /// <summary>
        /// Drops the fleet from the transit list. If it was on this map, sensor coverage for its
        /// faction is recomputed. The UI is refreshed only for the local player's faction, and only
        /// the systems whose coverage changed get their icons and, in Campaign mode, their
        /// exploration redrawn.
        /// </summary>
        void handleStarFleetDisbanded(object sender, GameEventStarmapArgs e)
        {
            if (fleetsInTransit.Contains(e.fleet))
            {
                fleetsInTransit.Remove(e.fleet);
            }

            if (e.location != null &&
                e.location.starMap == starMapObject)
            {
                // Runs for every faction, because coverage is game data even when nothing needs
                // redrawing.
                List<StarSystem> sensorUpdated = e.location.starMap.updateSensorCoverage(e.fleet.faction);
                if (e.fleet.getFaction() == state.factionStates.localPlayerFaction)
                {
                    updateVisiblityUI(e.fleet.faction);
                    for (int i=0; i<sensorUpdated.Count; i += 1)
                    {
                        findHub(sensorUpdated[i]).updateFleetIcons();
                        if (mode == Mode.Campaign)
                        {
                            exploredAreaController.updateExplorationForSystem(sensorUpdated[i]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks the fleet as in transit and redraws the icons at both ends of the trip.
        /// Exploration is recomputed only for the system being left.
        /// </summary>
        void processFleetLeave(object sender, GameEventStarmapTravelArgs e)
        {
            if (!fleetsInTransit.Contains(e.fleet))
            {
                fleetsInTransit.Add(e.fleet);
            }
            Debug.Log("Fleet leave: FLT:" + e.fleet.getRefName() + " DEP: " + e.depart + " ARR: " + e.arrive);

            findHub(e.depart).updateFleetIcons();
            findHub(e.arrive).updateFleetIcons();
            if(mode == Mode.Campaign)
            {
                exploredAreaController.updateExplorationForSystem(e.depart);
            }
        }

        /// <summary>
        /// The arrival is applied to the game data first: processArrival and marking the system
        /// explored for the fleet's faction. After that the fleet leaves the transit list.
        /// </summary>
        void processFleetArrive(object sender, GameEventStarmapTravelArgs e)
        {
            e.fleet.location.processArrival(e.fleet, true);
            e.fleet.location.setExplored(e.fleet.faction,true);
            

            if (fleetsInTransit.Contains(e.fleet))
            {
                fleetsInTransit.Remove(e.fleet);
            }

            // Sensor and visibility work waits until the faction has no fleet still moving. If two
            // of its fleets are in flight, the refresh runs once, at the second arrival.
            if (!hasFleetInTransit(e.fleet.faction))
            {               
                hubVisiblityUpdateFromArrive(e);
            }

            findHub(e.arrive).updateFleetIcons();
            if(mode == Mode.Campaign)
            {
                exploredAreaController.updateExplorationForSystem(e.arrive);
            }
            // The shipyard's owning faction is recomputed after the arrival, since a fleet now
            // present there can change it.
            e.arrive.shipyard.updateFaction();
            Debug.Log("Fleet arrive: FLT:" + e.fleet.getRefName() + " ARR: " + e.arrive);
        }

        /// <summary>
        /// Subscribes and caches layout when the component is created. The flags then make the
        /// matching calls in init do nothing.
        /// </summary>
        void Awake()
        {
            if (!eventsRegistered)
            {
                registerEvents();
            }
            firstSetup();
        }

        void OnDestroy()
        {
            if (eventsRegistered)
            {
                deregisterEvents();
            }
        }

        /// <summary>
        /// Checks every hub rather than stopping at the first match. In Campaign mode the network
        /// is recomputed too, because a hub change can alter network reach.
        /// </summary>
        void starmapHubChangeEventHandler(object sender, StarmapArgs e)
        {
            for (int i = 0; i < hubs.Count; i += 1)
            {
                if (hubs[i].starSystem == e.location)
                {
                    hubs[i].updateFleetIcons();
                }
            }

            if (mode == Mode.Campaign)
            {
                exploredAreaController.updateExplorationForSystem(e.location);
                updateNetwork();
            }
        }

        void editorDataChangeHandler(object sender, 
            ViaEditorEventArgsScriptControllerData e)
        {
            // Every list is emptied before any list is refilled. This keeps the manager and all
            // hubs rebuilding from the same event.
            if(mode == Mode.CampaignEditor)
            {
                //hacky way to deal with updating the lists of all data
                //this approach is not good for performance
                editorInfoManager.clearLists();
                for(int i=0; i<hubs.Count; i+=1)
                {
                    hubs[i].editorInfoContainer.clearLists();
                }

                editorInfoManager.dataChangeHandler(e);
                for(int i=0; i<hubs.Count; i+=1)
                {
                    hubs[i].editorInfoContainer.dataChangeHandler(e);
                }
            }
        }

        void postMissionReportHandler(object sender, PostMissionArgs e)
        {
            Debug.Log("StarmapUI post mission update");
            updateFleetIcons(null, null);
        }

        /// <summary>
        /// At the end of turn processing, fleet icons are redrawn on every hub.
        /// </summary>
        void turnIncrementHandler(object sender, GameEventArgs e)
        {
            for (int i = 0; i < hubs.Count; i += 1)
            {
                hubs[i].updateFleetIcons();
            }
        }

        /// <summary>
        /// A port fitting can change both network coverage and sensor reach. The network is
        /// recomputed first, in Campaign mode only, and then the equipment path refreshes
        /// visibility.
        /// </summary>
        public void handlePortChange(object sender, GameEventArgs e)
        {
            if(mode == Mode.Campaign)
            {
                updateNetwork();
            }
            hubVisiblityUpdateFromEquipmentChange(sender, e);
        }

        /// <summary>
        /// Recomputes the network for all factions and redraws it for the local player. Each
        /// location in the local player's network gets its exploration recomputed. The result needs
        /// an entry for the local player's faction, because the dictionary indexer throws when the
        /// key is missing.
        /// </summary>
        Dictionary<Faction,List<NetworkManager.NetworkItem>> updateNetwork()
        {
            var path = starMapObject.networkManager.UpdateNetwork();
            networkStarmapUIController.Update(state.factionStates.localPlayerFaction);
            List<NetworkManager.NetworkItem> local = path[state.factionStates.localPlayerFaction];
            for(int i=0; i<local.Count; i += 1)
            {
                exploredAreaController.updateExplorationForSystem(local[i].location);
            }
            return path;
        }

        /// <summary>
        /// Applies when a ship or station changes equipment at a known location. Its location's
        /// exploration is recomputed first, and then sensor coverage for its faction. As in the
        /// other visibility paths, redraws happen only for the local player and only for systems
        /// whose coverage changed.
        /// </summary>
        public void hubVisiblityUpdateFromEquipmentChange(object sender, GameEventArgs e)
        {
            if (e.ss.getLocation() != null)
            {
                exploredAreaController.updateExplorationForSystem(e.ss.getLocation());
                List<StarSystem> sensorUpdated = e.ss.getLocation().starMap.updateSensorCoverage(e.ss.getFaction());
                if (e.ss.getFaction() == state.factionStates.localPlayerFaction)
                {
                    updateVisiblityUI(e.ss.getFaction());
                    for (int i = 0; i < sensorUpdated.Count; i += 1)
                    {
                        findHub(sensorUpdated[i]).updateFleetIcons();
                        if (mode == Mode.Campaign)
                        {
                            exploredAreaController.updateExplorationForSystem(sensorUpdated[i]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the equipment path, this one does no exploration update. processFleetArrive
        /// handles that for the arrival system right after this call.
        /// </summary>
        void hubVisiblityUpdateFromArrive(GameEventStarmapTravelArgs e)
        {
            List<StarSystem> sensorUpdated = e.arrive.starMap.updateSensorCoverage(e.fleet.faction);
            if (e.fleet.getFaction() == state.factionStates.localPlayerFaction)
            {
                updateVisiblityUI(e.fleet.faction);
                for (int i = 0; i < sensorUpdated.Count; i += 1)
                {
                    findHub(sensorUpdated[i]).updateFleetIcons();
                }
            }
        }

        /// <summary>
        /// Every hub is re-evaluated from the given faction's point of view. Link lines are redrawn
        /// only when that faction is the local player's.
        /// </summary>
        public void updateVisiblityUI(Faction f)
        {
            for(int i = 0; i < hubs.Count; i += 1)
            {
                hubs[i].updateVisibility(f);
            }

            if(f == state.factionStates.localPlayerFaction)
            {
                updateLinkLinesUI();
            }
        }

        public void updateLinkLinesUI()
        {
            for(int i = 0; i < hubs.Count; i += 1)
            {
                hubs[i].updateLinkLines();
            }
        }

        /// <summary>
        /// The background moves at 0.8 times the map's offset. For example, a map at (-1000, -500)
        /// puts the background at (-800, -400), so it trails the hubs.
        /// </summary>
        private void Update()
        {
            backgroundRT.localPosition = starmapRT.localPosition * 0.8f;

            if (initialPosition != null)
            {
                scrollTo(initialPosition);
                initialPosition = null;
            }

            // Tweens advance by unscaled time, so scroll animations keep running even when
            // Time.timeScale is zero.
            tweener.Update(Time.unscaledDeltaTime);
            tweener.Resume();

            // Saving the offset every frame is what lets init restore the view after a rebuild.
            state.miscGameStateData.mapViewX = starmapRT.localPosition.x;
            state.miscGameStateData.mapViewY = starmapRT.localPosition.y;
        }

        /// <summary>
        /// Refreshes one system's hub after its data changes. If that hub is highlighted,
        /// highlighting it again moves the selection icon to the new position. The system must have
        /// a hub, because the result of findHub is used without a null check.
        /// </summary>
        public void updateStarSystem(StarSystem starSystem)
        {
            Hub toUpdate = findHub(starSystem);
            toUpdate.updatePosition();
            toUpdate.updateVisibility(state.factionStates.localPlayerFaction);
            toUpdate.updateLinkLines();
            toUpdate.updateAccessibilityIcon();

            if(toUpdate == highlightedHub)
            {
                highlightStarSystem(starSystem);
            }
        }

        /// <summary>
        /// A linear search that returns the first hub bound to the system, or null when there is
        /// none. Every caller in this class uses the result directly.
        /// </summary>
        public Hub findHub(StarSystem starSystem)
        {
            for(int i = 0; i < hubs.Count; i += 1)
            {
                if(hubs[i].starSystem == starSystem)
                {
                    return hubs[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Appends one hub per star system without clearing first, which is why init runs cleanUp
        /// beforehand. Clones are switched on explicitly, because init later deactivates the
        /// template they are copied from.
        /// </summary>
        public void placeHubs()
        {
           
            foreach (StarSystem starSystem in starMapObject.starSystems)
            {
                GameObject hInst = Instantiate(hubTemplate);
                hInst.transform.SetParent(hubsContainer.transform,false);
                Hub hub = hInst.GetComponent<Hub>();
                hub.init(starSystem, mode, this, state);
                hInst.SetActive(true);
                hubs.Add(hub);
                
            }
            // Fleet icons are drawn only after every hub exists.
            updateFleetIcons(null,null);
        }

        
        public void updateFleetIconsGeneric(object sender, GameEventStarmapArgs e)
        {
            updateFleetIcons(null,null);
        }

        public void updateFleetIcons(object sender, GameEventStarmapArgs e)
        {
            for(int i = 0; i < hubs.Count; i += 1)
            {
                hubs[i].updateFleetIcons();
            }
        }

        /// <summary>
        /// Worked example: map size (1000, 600), margin (400, 300) and scale 2 give a starmap of
        /// (3600, 2400). The background becomes a 3600 square, the larger side, so it covers the
        /// map either way. A system at (100, 50) lands at ((100+400)*2, (50+300)*2) = (1000, 700).
        /// </summary>
        public void updateScale()
        {
           
            starmapRT.sizeDelta = (starMapObject.mapSize + (displayMargin * 2)) * scale;
            if(starmapRT.sizeDelta.x > starmapRT.sizeDelta.y)
            {
                backgroundRT.sizeDelta = new Vector2(starmapRT.sizeDelta.x,starmapRT.sizeDelta.x);
            } else
            {
                backgroundRT.sizeDelta = new Vector2(starmapRT.sizeDelta.y, starmapRT.sizeDelta.y);
            }

            for(int i = 0; i < hubs.Count; i += 1)
            {
                float xPos = ((hubs[i].starSystem.coords.x 
                    + displayMargin.x) * scale);
                float yPos = ((hubs[i].starSystem.coords.y 
                    + displayMargin.y) * scale);
                hubs[i].transform.localPosition = new Vector3(xPos, yPos,0);
            }
            // Route lines rescale separately because they are not children of the hubs.
            routeLines.setScale(scale);
        }

        void IScrollHandler.OnScroll(PointerEventData data)
        {
            // Each scroll tick adds its delta straight to the zoom. A tick that would bring the
            // scale to zero or below is ignored.
            if (scale + data.scrollDelta.y > 0)
            {
                scale += data.scrollDelta.y;
            }
            // The layout is recomputed even when the tick was rejected and the scale is unchanged.
            updateScale();
        }

        public StarSystem getHighlightedStarSystem()
        {
            if(highlightedHub != null)
            {
                return highlightedHub.starSystem;
            } else
            {
                return null;
            }
        }

        public Hub getHighlightedHub()
        {
            if (highlightedHub != null)
            {
                return highlightedHub;
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// Passing null clears the selection. Otherwise the selection icon goes to the hub's world
        /// position, SetAsLastSibling draws the hub above its siblings, and the view scrolls only
        /// if the hub is outside the visible window.
        /// </summary>
        public void highlightStarSystem(StarSystem starSystem)
        {
            if(starSystem != null)
            {
                Hub toMark = findHub(starSystem);
                selectedHubIcon.SetActive(true);
                selectedHubIcon.transform.position = toMark.transform.position;
                highlightedHub = toMark;
                highlightedHub.transform.SetAsLastSibling();

                if (!visible(toMark))
                {
                    scrollTo(toMark);
                }
            } else
            {
                highlightedHub = null;
                selectedHubIcon.SetActive(false);
            }
        }

        /// <summary>
        /// While the map is scrolled, its offset is non-positive (scrollTo sets negated clamped
        /// values). The absolute offset is therefore the window's lower-left corner in map space.
        /// Example: offset (-500, -200) and an 800 by 600 view give x 500 to 1300 and y 200 to 800.
        /// The comparisons are strict, so a hub exactly on an edge counts as not visible.
        /// </summary>
        bool visible(Hub hub)
        {
            bool visible = false;
            float minX = System.Math.Abs(starmapRT.localPosition.x);
            float minY = System.Math.Abs(starmapRT.localPosition.y);

            float maxX = minX + starmapViewRT.rect.width;
            float maxY = minY + starmapViewRT.rect.height;

            if(hub.transform.localPosition.x > minX &&
                hub.transform.localPosition.y > minY &&
                hub.transform.localPosition.x < maxX &&
                hub.transform.localPosition.y < maxY)
            {
                visible = true;
            }

            return visible;
        }

        /// <summary>
        /// Subtracts the amount from the map offset, so a positive x brings content further right
        /// into view. The non-instant path tweens over 0.3 seconds with sine easing and no delay.
        /// </summary>
        public void scrollBy(Vector2 amount, bool instant = false)
        {
            if (instant)
            {
                starmapRT.localPosition = new Vector3(
                starmapRT.localPosition.x - amount.x,
                starmapRT.localPosition.y - amount.y, 0);
            }
            else
            {
                GlideVector3.TweenVector3(tweener, starmapRT, "localPosition",
                    new Vector3(
                        starmapRT.localPosition.x - amount.x,
                        starmapRT.localPosition.y - amount.y, 0),
                        .3f, 0f).Ease(Ease.SineInOut);
            }
        }

        public void scrollTo(StarSystem location, bool instant = false)
        {
            scrollTo(findHub(location), instant);
        }

        /// <summary>
        /// Aims to put the hub at the centre of the view, then clamps so the view never passes the
        /// map edges. Example: hub x 1000, view width 800, map width 3600 gives 600, inside 0 to
        /// 2800, so the offset is -600. A hub at x 200 gives -200, which clamps to 0. When the map
        /// is narrower than the view, the lower clamp is tested first and wins.
        /// </summary>
        public void scrollTo(Hub hub, bool instant = false)
        {
            float xx = hub.transform.localPosition.x - (starmapViewRT.rect.width / 2);
            float yy = hub.transform.localPosition.y - (starmapViewRT.rect.height / 2);
            if (xx < 0)
            {
                xx = 0;
            }
            else if (xx > starmapRT.rect.width - starmapViewRT.rect.width)
            {
                xx = starmapRT.rect.width - starmapViewRT.rect.width;
            }
            if (yy < 0)
            {
                yy = 0;
            }
            else if (yy > starmapRT.rect.height - starmapViewRT.rect.height)
            {
                yy = starmapRT.rect.height - starmapViewRT.rect.height;
            }
            if (instant)
            {
                starmapRT.localPosition = new Vector3(-xx, -yy, 0);
            }
            else
            {
                GlideVector3.TweenVector3(tweener, starmapRT, "localPosition",
                   new Vector3((-xx), (-yy), 0), .3f, 0f)
                   .Ease(Ease.SineInOut);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            Vector2 localPoint;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(starmapViewRT, eventData.position, null, out localPoint);
            // Subtracting the map offset turns the view-local point into map-local space. Example:
            // with the map at (-600, -400), a click at (400, 300) becomes (1000, 700), which at
            // scale 2 and margin (400, 300) gives star coordinates (100, 50).
            localPoint = localPoint - (Vector2)starmapRT.localPosition;
            // Dividing out the scale and removing the margin gives star-system coordinates, the
            // reverse of the shift and scaling in updateScale.
            Vector2 adjustedCoordinates = new Vector2(localPoint.x / scale - displayMargin.x, localPoint.y / scale - displayMargin.y);
            
            Debug.Log(localPoint);
            // Shift-click in the starmap editor adds a system at the clicked point and then
            // rebuilds the whole view with init.
            if (mode == Mode.StarmapEditor && state.starMap != null)
            {
                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    StarSystem ss = state.starMap.addStarSystem(adjustedCoordinates.x, adjustedCoordinates.y);
                    ss.setExplored(state.factionStates.localPlayerFaction, true);
                    state.starMap.fixMargins();
                    init(state,Mode.StarmapEditor);
                    updateVisiblityUI(state.factionStates.localPlayerFaction);
                    // Moving the hub by d times scale and subtracting the same amount from the map
                    // offset cancels out on screen. If the stored coordinates differ from the
                    // click, the new system still stays where it was clicked.
                    scrollBy((ss.coords-adjustedCoordinates) * scale,true);
                    return;
                }
            }
            // Any other left click clears the highlight and tells the data panel, if one is
            // attached, that nothing is selected. Other buttons do nothing here.
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                highlightStarSystem(null);
                if (hubDataManager != null)
                {
                    hubDataManager.selectStarSystem(null, true);
                }
            }
        }
    }
}
