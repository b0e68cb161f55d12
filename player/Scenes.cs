// The scenes' builders: each creates only the objects that the game's code finds in that scene (by
// type, tag or name) or is handed in a serialized field, with the components they need. Nothing is drawn.
using System.Collections.Generic;
using Assets.Script.Fleet.UI.SystemMenus;
using JALNERO.Console;
using JALNERO.Core.UI.Credits;
using JALNERO.Core.UI.SystemMenus;
using JALNERO.UI.Animation;
using JALNERO.Editors.UI.Files;
using JALNERO.Core.Campaign;
using JALNERO.Core.CampaignManager;
using JALNERO.Core.CampaignManager.UI.Modals;
using JALNERO.Core.CampaignManager.UI.Starmap.Exploration;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical.Tutorial;
using JALNERO.Menu;
using JALNERO.UI.Buttons;
using JALNERO.UI.CampaignManager;
using JALNERO.UI.CampaignManager.LoadoutEditor;
using JALNERO.UI.CampaignManager.Modals;
using JALNERO.UI.CampaignManager.Fitting;
using JALNERO.UI.CampaignManager.Shipyard;
using JALNERO.UI.CampaignManager.Shipyard.ShipList;
using JALNERO.UI.CampaignManager.Shipyard.ShipyardList;
using JALNERO.UI.CampaignManager.Starmap;
using JALNERO.UI.CampaignManager.Starmap.EditorInfo;
using JALNERO.UI.CampaignManager.Starmap.HubData;
using JALNERO.UI.CampaignManager.Starmap.Hubs;
using JALNERO.UI.CampaignManager.Starmap.Network;
using JALNERO.UI.CampaignManager.TechTree;
using JALNERO.UI.Common;
using JALNERO.UI.Common.BarStats;
using JALNERO.UI.Common.ItemView;
using JALNERO.UI.SystemMenus;
using JALNERO.UI.SystemMenus.CustomCampaigns;
using JALNERO.UI.Tactical.CampaignMessages;
using JALNERO.UI.Tactical.ShipList.Ship;
using JALNERO.UI.Widgets.Tabs;
using JALNERO.UI.Common.FighterBuildList;
using JALNERO.UI.CampaignManager.Fitting.PortList;
using JALNERO.UI.CampaignManager.Fitting.Loadouts;
using JALNERO.UI.CampaignManager.Fitting.Equipment;
using JALNERO.UI.CampaignManager.Components.ShipHullList;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>
        /// The title scene's name is kept as a public constant while the other scene names are
        /// written inline, so code outside this class can name the title scene without repeating
        /// the string.
        /// </summary>
        public const string mainMenu = "mainMenu";

        /// <summary>
        /// Pairs each scene name with the builder that fills that scene; each builder takes the
        /// Scene and returns nothing. registerPrefabs is called only after all six scenes are
        /// registered.
        /// </summary>
        public static void register()
        {
            Host.RegisterScene(mainMenu, buildMainMenu);
            Host.RegisterScene("!supervisor", buildSupervisor);
            Host.RegisterScene("manager", buildManager);
            Host.RegisterScene("battle", buildBattle);
            Host.RegisterScene("battleTest2", buildPerformanceTest);
            Host.RegisterScene("credits", buildCredits);
            registerPrefabs();
        }

        /// Title screen: the title menu (boots the game), the locale loader, the home screen's launch
        /// buttons with their fader and custom campaign list, the mod browser, the system menus (load,
        /// options, skirmish and sector assault setups), the console view and the Steam client.
        static void buildMainMenu(Scene scene)
        {
            // Everything hangs under a root made inactive, so components added below get no Awake
            // or OnEnable while their serialized fields are still unset. Activating the root at
            // the end wakes them all with their references already in place.
            GameObject root = inactive("Main Menu");

            // The title menu's logo, logo text and version label are children of its own object,
            // so they show and hide with it.
            TitleMenu title = child(root, "Title").AddComponent<TitleMenu>();
            title.logo = child(title.gameObject, "Logo");
            title.logoText = child(title.gameObject, "Logo Text");
            title.versionNumber = child(title.gameObject, "Version").AddComponent<Text>();
            // The locale loader gets a reference to the "Strategic" string table collection by
            // name; no table is loaded here.
            child(root, "Locale Init").AddComponent<LocaleInit>().strategicStrings = new LocalizedStringTable("Strategic");

            // The home screen controller is made first because the fader, the custom campaign
            // list, the system menus and every launch button below need it or one of its methods.
            HomeScreenMenuController home = child(root, "Home Screen").AddComponent<HomeScreenMenuController>();
            home.demoPromoButton = child(home.gameObject, "Demo Promo Button");
            home.demoPromoScreen = child(home.gameObject, "Demo Promo Screen");
            // The fader is a child of the root, not of Home Screen, so it stays usable while the
            // home screen is hidden. The sector assault setup is later handed this same fader.
            home.fader = fader(root);
            // The custom campaign list is built inactive under the root with a back reference to
            // the home controller; its system menu reference can only be set once the menus exist.
            home.customCampaignListController = customCampaignList(root, home);
            // Each launch button is a child of the home screen, and button() gives it a persistent
            // click listener that calls the named handler on the home controller.
            button(home.gameObject, "Story", home.launchStoryCampaignGame);
            button(home.gameObject, "Prelude", home.launchPreludeCampaignGame);
            button(home.gameObject, "Custom", home.openCustomMenu);
            button(home.gameObject, "Credits", home.launchCredits);
            button(home.gameObject, "Quit", home.quitGame);
            button(home.gameObject, "Performance Test", home.launchPerformanceTest);
            // The launcher component sits on its own child of the home screen, and the Web Page
            // button's click calls its go method.
            button(home.gameObject, "Web Page", child(home.gameObject, "Web Page Launcher").AddComponent<WebPageLauncher>().go);
            GameObject browser = child(root, "Mod Browser");
            // The browser is switched off before its component is added, so its own active flag
            // stays off when the root is activated and it appears only when the Mods button turns
            // it on.
            browser.SetActive(false);
            // returnTo gives the browser the home screen object to go back to.
            browser.AddComponent<CustomCampaignBrowserManager>().returnTo = home.gameObject;
            // Mods passes no handler, so button() adds no listener. The two bool listeners added
            // next run in the order added: first the home screen is hidden, then the browser is
            // shown, each with its true or false stored in the event.
            Button mods = button(home.gameObject, "Mods", null);
            UnityEventTools.AddBoolPersistentListener(mods.onClick, home.gameObject.SetActive, false);
            UnityEventTools.AddBoolPersistentListener(mods.onClick, browser.SetActive, true);
            // HomeScreen mode with the home controller. newGameScreen is then set to the same home
            // screen object.
            SystemMenuController menu = systemMenus(root, SystemMenuController.OperatingMode.HomeScreen, home);
            menu.newGameScreen = home.gameObject;
            // This back reference must wait until systemMenus has returned, since the list is
            // built before the menu exists.
            home.customCampaignListController.systemMenuController = menu;
            button(home.gameObject, "Load", menu.goLoad);
            // options() wires its Back button to menu.goTop, so it must follow systemMenus. The
            // title then shares the menu's options controller and uses that controller's object as
            // its options screen.
            menu.optionsController = options(root, menu);
            title.optionsController = menu.optionsController;
            title.optionsScreen = menu.optionsController.gameObject;
            button(home.gameObject, "Options", menu.goOptions);
            // The Load, Options, Skirmish and Sector Assault buttons call methods on the system
            // menu, not on the home controller. Each screen is built and stored on the menu just
            // before the button that opens it.
            menu.skirmishSetupController = skirmishSetup(root, menu);
            button(home.gameObject, "Skirmish", menu.goSkirmishSetup);
            menu.sectorAssaultSetupController = sectorAssaultSetup(root, menu, home.fader);
            button(home.gameObject, "Sector Assault", menu.goSectorAssaultSetup);

            // The console view is a child of the root, so it activates with the rest of the title
            // screen.
            consoleView(root);
            // Activating the root wakes every child whose own active flag is still set. The
            // browser, campaign list, options, setups, pause menu and load box were switched off
            // above, so they stay inactive.
            root.SetActive(true);
            // This object is created active at the top level, outside the root and after it has
            // been activated, so its component wakes during AddComponent.
            new GameObject("Steam").AddComponent<JALNOTO.Platform.SteamClient>();
        }

        /// Host scene of a match: the scene loader, the loading screen and the console view.
        static void buildSupervisor(Scene scene)
        {
            // Same inactive-root pattern as the title screen: fields are assigned first and the
            // components wake at the end.
            GameObject root = inactive("Supervisor");
            child(root, "Scene Loader").AddComponent<SceneLoader>();

            GameObject loading = child(root, "Loading Screen");
            // Code finds the loading screen by this tag. Unity throws if the tag being assigned is
            // missing from the project's tag list.
            loading.tag = "LoadingScreen";
            LoadingScreenManager manager = loading.AddComponent<LoadingScreenManager>();
            // The progress bar Image and the label are children of the Progress container, so
            // hiding the container hides both.
            manager.preloadProgressContainer = child(loading, "Progress");
            manager.preloadProgressBar = child(manager.preloadProgressContainer, "Bar").AddComponent<Image>();
            manager.preloadLabel = child(manager.preloadProgressContainer, "Label").AddComponent<Text>();
            // The loading screen's fader is its own child, so it is active only while the loading
            // screen is.
            manager.fader = fader(loading);

            consoleView(root);
            root.SetActive(true);
        }

        /// Campaign screen: the turn and autosave controllers, the manager with its starmap (and the
        /// hub data panel its systems select into), tabs, objectives, campaign messages and modals,
        /// the end-turn button, the fog camera and the system menus (pause, save, load).
        static void buildManager(Scene scene)
        {
            // Same inactive-root pattern; every reference in the campaign screen is set before any
            // of its components wakes.
            GameObject root = inactive("Manager");
            child(root, "State Controller").AddComponent<StateController>();
            // Autosave is kept in a local because the turn processing modal, built inside
            // modals(), needs it.
            AutosaveController autosave = child(root, "Autosave").AddComponent<AutosaveController>();
            GameObject fogCamera = child(root, "Fog Overlay Camera");
            // The fog camera is found by this tag and is left inactive with its Camera attached,
            // so it does not render until something turns it on.
            fogCamera.tag = "FogOverlayCamera";
            fogCamera.AddComponent<Camera>();
            fogCamera.SetActive(false);
            // The ship previews of the shipyard and the loadout editor render through this camera, found by name.
            child(root, "GUI Camera").AddComponent<Camera>().targetTexture = new RenderTexture(256, 256, 24);

            // The canvas is made with rect() so it has a RectTransform from the start; every UI
            // object of the screen lives under it.
            GameObject canvas = rect(root, "Canvas");
            canvas.AddComponent<Canvas>();
            canvas.AddComponent<CanvasScaler>();
            // One StrategicUIAudio, with its AudioSource on the same object, is passed to the
            // starmap, the modals, the hub panel and the main tabs.
            StrategicUIAudio audio = child(canvas, "Strategic UI Audio").AddComponent<StrategicUIAudio>();
            audio.audioSource = audio.gameObject.AddComponent<AudioSource>();

            // The manager's fields are filled in dependency order below: starmap, tabs,
            // objectives, messages and modals.
            ManagerController manager = child(canvas, "Manager Controller").AddComponent<ManagerController>();
            TabGroup panels = child(canvas, "Panels").AddComponent<TabGroup>();
            // tab() makes the starmap panel, which is then renamed, so its name in the hierarchy
            // is Panel_Starmap whatever name tab() gave it.
            GameObject starmapTab = tab(panels, "Starmap");
            starmapTab.name = "Panel_Starmap";
            starmapTab.AddComponent<JALNERO.UI.TabPanel>();
            manager.starmap = starmapUI(starmapTab, audio);
            // The tab button group is pointed at the panel group, and its single button gets the
            // tab name "Starmap", the same name the panel was made with.
            manager.mainTabController = child(canvas, "Tabs").AddComponent<TabButtonGroup>();
            manager.mainTabController.tabGroup = panels;
            tabButton(manager.mainTabController.gameObject, "Starmap");
            manager.starMapButton = child(canvas, "Starmap Button");
            manager.skirmishGoButton = child(canvas, "Skirmish Go Button");
            manager.objectives = objectiveDetails(canvas);
            manager.campaignMessageManager = campaignMessages(canvas);
            // Modals need the starmap, for the turn processing modal, so the starmap is built
            // first. The starmap's own modalManager reference can only be set once the modals
            // exist, which is why it comes next.
            manager.modalManager = modals(canvas, manager.starmap, autosave, audio);
            manager.starmap.modalManager = manager.modalManager;
            // hubPanel and mainTabs take the modal manager, so they must follow modals().
            hubPanel(starmapTab, manager.starmap, manager.modalManager, audio);
            mainTabs(manager, panels, manager.modalManager, audio);
            // The End Turn click calls the manager's turn handler. The TurnButtonController on the
            // same object keeps that Button, its enabled and disabled icons and the busy spinner,
            // and can reach the starmap.
            Button endTurn = button(canvas, "End Turn", manager.turnButtonHandler);
            TurnButtonController turnButton = endTurn.gameObject.AddComponent<TurnButtonController>();
            turnButton.turnButton = endTurn;
            turnButton.icon = child(endTurn.gameObject, "Icon").AddComponent<Image>();
            turnButton.iconDisabled = child(endTurn.gameObject, "Icon Disabled").AddComponent<Image>();
            turnButton.busySpinner = child(endTurn.gameObject, "Busy");
            turnButton.starmapUI = manager.starmap;
            // No handler is passed because its target does not exist yet. The
            // DesignButtonController is added to the button's own object, and the listener is
            // added only then.
            Button design = button(canvas, "Design", null);
            UnityEventTools.AddPersistentListener(design.onClick, design.gameObject.AddComponent<DesignButtonController>().handleClick);

            // The campaign screen's system menus run in CampaignManager mode with no home screen
            // controller.
            SystemMenuController menu = systemMenus(canvas, SystemMenuController.OperatingMode.CampaignManager, null);
            // popUpButtons reads menu.pauseMenuController, which is set only inside systemMenus,
            // so it must come after.
            popUpButtons(manager.modalManager, menu);
            campaignCounters(canvas, manager, turnButton);
            root.SetActive(true);
        }

        /// The starmap view: the view, the map with its background and hub, link and route
        /// containers, the hub template, the selected-hub marker, the network status icon template
        /// and the explored-area overlay.
        static StarmapUI starmapUI(GameObject parent, StrategicUIAudio audio)
        {
            // The starmap is built entirely from rect() objects, so each part has a RectTransform.
            // The nesting is View, then Map, then Background, Links, Routes, Hubs, Selected Hub
            // and Network Status.
            GameObject go = rect(parent, "Starmap UI");
            StarmapUI starmap = go.AddComponent<StarmapUI>();
            starmap.strategicUIAudio = audio;
            starmap.starmapView = rect(go, "View");
            starmap.starmap = rect(starmap.starmapView, "Map");
            starmap.background = rect(starmap.starmap, "Background");
            // The background is the first child of the map and the only part of it given an Image
            // here.
            starmap.background.AddComponent<Image>();
            starmap.linksContainer = rect(starmap.starmap, "Links");
            starmap.routeLinesContainer = rect(starmap.starmap, "Routes");
            starmap.hubsContainer = rect(starmap.starmap, "Hubs");
            // The hub template is a child of the hubs container. Its name, star, fleet container
            // and two status icons are children of the template, so they go with it.
            starmap.hubTemplate = rect(starmap.hubsContainer, "Hub");
            Hub hub = starmap.hubTemplate.AddComponent<Hub>();
            hub.nameLabel = child(hub.gameObject, "Name").AddComponent<TextMeshProUGUI>();
            hub.starImage = child(hub.gameObject, "Star").AddComponent<Image>();
            // The hub keeps the Transform of its Fleets child, not the GameObject.
            hub.fleetIconContainer = child(hub.gameObject, "Fleets").transform;
            hub.inaccessibleIcon = child(hub.gameObject, "Inaccessible");
            hub.lowPowerIcon = child(hub.gameObject, "Low Power");
            starmap.selectedHubIcon = rect(starmap.starmap, "Selected Hub");
            starmap.noStarmapLoadedLabel = child(go, "No Starmap Loaded");
            // The four icon templates are children of the starmap UI object, not of the map.
            starmap.fleetIconTemplate = child(go, "Fleet Icon").AddComponent<Image>();
            starmap.fleetIconHyperspaceTemplate = child(go, "Fleet Icon Hyperspace").AddComponent<Image>();
            starmap.stationTemplate = child(go, "Station Icon").AddComponent<Image>();
            starmap.stationWithSensorsTemplate = child(go, "Station With Sensors Icon").AddComponent<Image>();
            // The loop switches off the four icon templates once all of them exist. The hub
            // template and the network status template are not switched off here.
            foreach (Image icon in new[] { starmap.fleetIconTemplate, starmap.fleetIconHyperspaceTemplate, starmap.stationTemplate, starmap.stationWithSensorsTemplate })
            {
                icon.gameObject.SetActive(false);
            }

            // The network status template sits inside the map, beside the hubs.
            GameObject status = rect(starmap.starmap, "Network Status");
            NetworkStatusIcon statusIcon = status.AddComponent<NetworkStatusIcon>();
            // ScaleChange and TutorialElement share the status object; only the TutorialElement is
            // kept in a field.
            status.AddComponent<ScaleChange>();
            statusIcon.tutorialElement = status.AddComponent<TutorialElement>();
            statusIcon.borderOk = child(status, "Border Ok").AddComponent<Image>();
            statusIcon.borderBad = child(status, "Border Bad").AddComponent<Image>();
            statusIcon.networkOkText = child(status, "Ok");
            statusIcon.networkBadText = child(status, "Bad");
            statusIcon.powerDescriptionText = child(status, "Power").AddComponent<TextMeshProUGUI>();
            statusIcon.strategicStringTable = new LocalizedStringTable("Strategic");
            statusIcon.details = child(status, "Details");
            // The template is stored as the NetworkStatusIcon component, not as its GameObject.
            starmap.networkStatusIconTemplate = statusIcon;

            // The editor info panel holds an actuator list and a command list, each a child with
            // its own component.
            EditorInfoManager editorInfo = child(go, "Editor Info").AddComponent<EditorInfoManager>();
            editorInfo.editorActuatorList = child(editorInfo.gameObject, "Actuators").AddComponent<ActuatorList>();
            editorInfo.editorCommandList = child(editorInfo.gameObject, "Commands").AddComponent<CommandList>();
            starmap.editorInfoManager = editorInfo;
            GameObject fog = rect(go, "Explored Area");
            // The explored-area controller sits on a rect of its own, and its fog overlay is a
            // RawImage child.
            starmap.exploredAreaController = fog.AddComponent<ExploredAreaController>();
            starmap.exploredAreaController.fogOverlayImage = child(fog, "Fog Overlay").AddComponent<RawImage>();
            return starmap;
        }

        /// <summary>
        /// The tab button is a child named after its tab, and tabName is set to that same string.
        /// Its On and Off children stand for its two states.
        /// </summary>
        static TabButtonGroupButton tabButton(GameObject group, string tabName)
        {
            TabButtonGroupButton b = child(group, tabName).AddComponent<TabButtonGroupButton>();
            b.tabName = tabName;
            b.activeState = child(b.gameObject, "On");
            b.inactiveState = child(b.gameObject, "Off");
            return b;
        }

        /// <summary>
        /// The objectives panel gets a title printer and one row, which becomes the template.
        /// </summary>
        static ObjectiveDetailsUI objectiveDetails(GameObject parent)
        {
            GameObject go = child(parent, "Objectives");
            ObjectiveDetailsUI objectives = go.AddComponent<ObjectiveDetailsUI>();
            objectives.campaignTitle = printer(go, "Title");
            GameObject row = child(go, "Objective");
            objectives.odTemplate = row.AddComponent<ObjectiveDetailsItemUI>();
            // The template row keeps a reference back to the panel that owns it.
            objectives.odTemplate.objectiveDetailsUI = objectives;
            objectives.odTemplate.description = printer(row, "Description");
            return objectives;
        }

        /// The campaign's message box and tutorial message box.
        static CampaignMessageManager campaignMessages(GameObject parent)
        {
            GameObject go = child(parent, "Campaign Messages");
            CampaignMessageManager m = go.AddComponent<CampaignMessageManager>();
            // The message box and the tutorial box are siblings. Each has its own button container
            // with a Text printer inside.
            m.messageBox = child(go, "Message Box");
            m.tutorialMessageBox = child(go, "Tutorial Box");
            m.title = printer(m.messageBox, "Title");
            m.description = printer(m.messageBox, "Description");
            m.icon = child(m.messageBox, "Icon").AddComponent<Image>();
            m.messageButtonContainer = child(m.messageBox, "Button");
            m.messageButtonText = printer(m.messageButtonContainer, "Text");
            m.tutorialDescription = printer(m.tutorialMessageBox, "Description");
            m.tutorialButtonContainer = child(m.tutorialMessageBox, "Button");
            m.tutorialButtonText = printer(m.tutorialButtonContainer, "Text");
            return m;
        }

        /// The modal manager with its overlays and the modals it opens, each inactive until opened.
        static ModalManager modals(GameObject parent, StarmapUI starmap, AutosaveController autosave, StrategicUIAudio audio)
        {
            GameObject go = child(parent, "Modals");
            ModalManager modals = go.AddComponent<ModalManager>();
            // Both overlays are switched off at build time, so neither shows until something
            // activates it.
            modals.modalOverlay = child(go, "Overlay");
            modals.modalOverlayInvisible = child(go, "Overlay Invisible");
            modals.modalOverlay.SetActive(false);
            modals.modalOverlayInvisible.SetActive(false);

            // Each modal is made by modal<T>, so it starts inactive. The turn processing modal is
            // handed the manager, starmap, autosave and audio that the other builders were given.
            TurnProcessingController turn = modal<TurnProcessingController>(go, "Turn Processing");
            turn.modalManager = modals;
            turn.starmapUI = starmap;
            turn.autosaveController = autosave;
            turn.strategicUIAudio = audio;
            modals.turnProcessingController = turn;
            // Each builder returns its controller, which is stored on the manager. The order only
            // sets sibling order; no modal builder here reads another modal's field.
            modals.battleReportController = battleReport(go, modals);
            modals.popUpMessageController = popUpMessage(go);
            modals.shipyardController = shipyard(go, modals, audio);
            modals.missionInfoController = missionInfo(go, modals);
            modals.techTreeController = techTree(go, modals, audio);
            modals.loadoutEditorController = loadoutEditor(go, modals);
            return modals;
        }

        /// The shipyard: the player's shipyards, the designs the selected one builds, its build under
        /// way, the chosen design's data, preview and stats, the build button and the purchase confirm.
        static ShipyardController shipyard(GameObject parent, ModalManager modals, StrategicUIAudio audio)
        {
            // modal<T> makes the shipyard hidden; all its parts are children of its object.
            ShipyardController yard = modal<ShipyardController>(parent, "Shipyard");
            GameObject go = yard.gameObject;
            yard.strategicUiAudio = audio;
            yard.modalManager = modals;
            yard.locationName = child(go, "Location").AddComponent<TextMeshProUGUI>();
            yard.noneAvailableMessage = child(go, "None Available");

            // The shipyard list holds a single item, which becomes the template row. The row's
            // location, image, module, selected mark and building state are children of it.
            ShipyardListController list = child(go, "Shipyards").AddComponent<ShipyardListController>();
            list.shipyardController = yard;
            GameObject item = child(list.gameObject, "Shipyard");
            list.shipyardListItemTemplate = item.AddComponent<ShipyardListItem>();
            list.shipyardListItemTemplate.shipyardLocation = child(item, "Location").AddComponent<Text>();
            list.shipyardListItemTemplate.shipyardImage = child(item, "Image").AddComponent<Image>();
            list.shipyardListItemTemplate.factoryModuleTemplate = child(item, "Module").AddComponent<Image>();
            list.shipyardListItemTemplate.selectedIcon = child(item, "Selected").AddComponent<Image>();
            list.shipyardListItemTemplate.buildingContainer = child(item, "Building");
            list.shipyardListItemTemplate.buildingIcon = child(list.shipyardListItemTemplate.buildingContainer, "Icon").AddComponent<Image>();
            list.shipyardListItemTemplate.buildingProgress = child(list.shipyardListItemTemplate.buildingContainer, "Progress").AddComponent<Image>();
            // The row's own Button gets a persistent listener that calls the template's
            // clickHandler. A clone made with Instantiate would have that target remapped to the
            // clone's component.
            UnityEventTools.AddPersistentListener(item.AddComponent<Button>().onClick, list.shipyardListItemTemplate.clickHandler);

            list.shipListContainer = child(go, "Ship List");
            // One ShipyardShipList component is assigned to both the yard and the list through the
            // chained assignment. Its row template is a large ship button, stored as its
            // GameObject.
            yard.shipyardShipList = list.shipyardShipList = list.shipListContainer.AddComponent<ShipyardShipList>();
            yard.shipyardShipList.shipyardListController = list;
            yard.shipyardShipList.shipListItemTemplate = shipButton(list.shipListContainer, "Ship").gameObject;
            // The under-construction panel is a child of the shipyard, not of the list, but gets a
            // reference to the list.
            list.underConstructionController = underConstruction(go, list);
            yard.shipyardListController = list;

            yard.shipDataArea = child(go, "Ship Data");
            yard.loadoutName = printer(yard.shipDataArea, "Loadout");
            yard.hullName = printer(yard.shipDataArea, "Hull");
            yard.shipCost = child(yard.shipDataArea, "Cost").AddComponent<TextMeshProUGUI>();
            yard.shipIcon = child(yard.shipDataArea, "Icon").AddComponent<Image>();
            yard.itemViewController = itemView(yard.shipDataArea);
            // Two stat lists share the ship data area, named Stats and Background Info. Each gets
            // the six row templates that statList makes.
            yard.statListController = statList(yard.shipDataArea, "Stats");
            yard.backgroundInfoListController = statList(yard.shipDataArea, "Background Info");
            yard.shipInfo = shipInfo(yard.shipDataArea);

            yard.buttonContainer = child(go, "Buttons");
            // The Build button opens the purchase confirm. Its four text children stand for its
            // states, and only the "Build" one gets text here.
            yard.buildButton = button(yard.buttonContainer, "Build", yard.showPurchaseConfirm);
            yard.buildButton.gameObject.AddComponent<TutorialElement>();
            yard.buildButtonText = child(yard.buildButton.gameObject, "Text").AddComponent<TextMeshProUGUI>();
            yard.buildButtonText.text = "Build";
            yard.buildButtonBusyText = child(yard.buildButton.gameObject, "Busy").AddComponent<TextMeshProUGUI>();
            yard.buildButtonAlreadyPresentText = child(yard.buildButton.gameObject, "Already Present").AddComponent<TextMeshProUGUI>();
            yard.buildButtonInsufficientFunds = child(yard.buildButton.gameObject, "Insufficient Funds").AddComponent<TextMeshProUGUI>();

            // The purchase confirm starts hidden inside the shipyard. It holds the summary of
            // resources, cost and remaining funds, plus the count controls.
            yard.purchaseConfirm = child(go, "Purchase Confirm");
            yard.purchaseConfirm.SetActive(false);
            yard.purchaseConfirm_shipName = printer(yard.purchaseConfirm, "Name");
            yard.purchaseConfirm_shipImage = child(yard.purchaseConfirm, "Image").AddComponent<Image>();
            yard.purchaseConfirmButton_shipCost = child(yard.purchaseConfirm, "Cost").AddComponent<TextMeshProUGUI>();
            yard.purchaseConfirmSum_resources = printer(yard.purchaseConfirm, "Resources");
            yard.purchaseConfirmSum_shipCost = printer(yard.purchaseConfirm, "Ship Cost");
            yard.purchaseConfirmSum_remaining = printer(yard.purchaseConfirm, "Remaining");
            yard.purchaseConfirm_amountLabel = child(yard.purchaseConfirm, "Amount").AddComponent<TextMeshProUGUI>();
            yard.purchaseConfirm_loadoutsDropDown = child(yard.purchaseConfirm, "Loadouts").AddComponent<Dropdown>();
            // The "+" and "-" buttons change the count shown in the Amount label; their names are
            // the button labels.
            button(yard.purchaseConfirm, "+", yard.incrementCount);
            button(yard.purchaseConfirm, "-", yard.decrementCount);
            yard.purchaseConfirm_actions = child(yard.purchaseConfirm, "Actions");
            // The purchase button is kept as its GameObject, with a TutorialElement on it. The
            // "Actions Unavailable" sibling holds the insufficient funds note.
            yard.purchaseConfirm_purchaseButton = button(yard.purchaseConfirm_actions, "Purchase", yard.doPurchase).gameObject;
            yard.purchaseConfirm_purchaseButton.AddComponent<TutorialElement>();
            yard.purchaseConfirm_actionsUnavailable = child(yard.purchaseConfirm, "Actions Unavailable");
            yard.purchaseConfirm_actionsUnavailable_funds = child(yard.purchaseConfirm_actionsUnavailable, "Insufficient Funds");
            button(yard.purchaseConfirm, "Cancel", yard.hidePurchaseConfirm);
            // The close button calls the modal manager's close rather than a method on the
            // shipyard.
            button(go, "Close", modals.close);
            return yard;
        }

        /// A ship's strengths, weapons, modules and marks.
        static ShipInfo shipInfo(GameObject parent)
        {
            GameObject go = child(parent, "Ship Info");
            ShipInfo info = go.AddComponent<ShipInfo>();
            // Each of the three lists gets one "Item" child from attributeItem as its template.
            info.strongList = child(go, "Strong Against").AddComponent<StrongList>();
            info.strongList.template = attributeItem(info.strongList.gameObject);
            info.weaponList = child(go, "Weapons").AddComponent<WeaponList>();
            info.weaponList.template = attributeItem(info.weaponList.gameObject);
            info.moduleList = child(go, "Modules").AddComponent<ModuleList>();
            info.moduleList.template = attributeItem(info.moduleList.gameObject);
            info.iconList = iconList(go);
            return info;
        }

        /// A ship's role icons: repair, hangar, anti-missile, anti-air, harvest, capture.
        static IconList iconList(GameObject parent)
        {
            // Each role icon is a plain child object with no component; its state is set by the
            // IconList.
            IconList icons = child(parent, "Icons").AddComponent<IconList>();
            icons.detailsRepairIcon = child(icons.gameObject, "Repair");
            icons.detailsHangarIcon = child(icons.gameObject, "Hangar");
            icons.detailsAntiMissileIcon = child(icons.gameObject, "Anti Missile");
            icons.detailsAntiAirIcon = child(icons.gameObject, "Anti Air");
            icons.detailsHarvestIcon = child(icons.gameObject, "Harvest");
            icons.detailsCaptureIcon = child(icons.gameObject, "Capture");
            return icons;
        }

        /// A shipyard's build under way: its progress, turns left, low-power marks, and the
        /// complete-instantly and cancel buttons.
        static UnderConstructionController underConstruction(GameObject parent, ShipyardListController list)
        {
            GameObject go = child(parent, "Under Construction");
            UnderConstructionController c = go.AddComponent<UnderConstructionController>();
            c.shipyardListController = list;
            // The panel keeps its own reference to the "Strategic" string table.
            c.strategicStringTable = new LocalizedStringTable("Strategic");
            c.buildingProgress = child(go, "Progress").AddComponent<Image>();
            c.buildOrderOverallProgress = child(go, "Overall Progress").AddComponent<TextMeshProUGUI>();
            c.currentShipTurnsRemaining = child(go, "Turns Remaining").AddComponent<TextMeshProUGUI>();
            c.overallTurnsRemaining = child(go, "Overall Turns Remaining").AddComponent<TextMeshProUGUI>();
            c.shipIcon = child(go, "Icon").AddComponent<Image>();
            c.lowPowerOverlayIcon = child(go, "Low Power Icon");
            c.lowPowerMessage = child(go, "Low Power");
            c.hideWhenLowPower = child(go, "Powered");
            // configurableButton makes its own Button, so the complete-instantly listener is added
            // to that Button's onClick afterwards.
            c.useProtomatterButton = configurableButton(go, "Complete Instantly");
            UnityEventTools.AddPersistentListener(c.useProtomatterButton.button.onClick, c.protomatterButtonHandler);
            button(go, "Cancel Build", c.cancelButtonHandler);
            return c;
        }

        static GameObject attributeItem(GameObject parent)
        {
            // The template row is named "Item", with an Image icon and a TextMeshPro label. It is
            // returned as its GameObject.
            GameObject go = child(parent, "Item");
            AttributeListItem item = go.AddComponent<AttributeListItem>();
            item.icon = child(go, "Icon").AddComponent<Image>();
            item.label = child(go, "Label").AddComponent<TextMeshProUGUI>();
            return go;
        }

        /// The loadout editor: the ship's view with its camera and stats, the hull button and hull
        /// list, the loadout list (a row per loadout, the new blank loadout button), the port list,
        /// the equipment area with the current and new equipment and the equipment list, the port
        /// info, the hangar panels, the name field and the rename, save, delete and close buttons.
        static LoadoutEditorController loadoutEditor(GameObject parent, ModalManager modals)
        {
            LoadoutEditorController editor = modal<LoadoutEditorController>(parent, "Loadout Editor");
            GameObject go = editor.gameObject;
            // One "Strategic" table reference serves the editor, and the same reference is passed
            // to the loadout list.
            editor.strategicStringTable = new LocalizedStringTable("Strategic");

            // The item view is built first because the port list later reuses its camera image
            // rect.
            editor.itemViewController = itemView(go);
            editor.shipDataArea = child(go, "Ship Data");
            editor.statListController = statList(editor.shipDataArea, "Stats");
            editor.designName = printer(go, "Design Name");
            editor.dirtyIcon = child(go, "Dirty");
            editor.defaultLoadoutIcon = child(go, "Default");

            // The loadout list is built with true as its third argument. The create button's label
            // printer is then made under the list's createButton, so the list must exist first.
            editor.loadoutListController = loadoutList(go, editor.strategicStringTable, true);
            editor.createButtonText = printer(editor.loadoutListController.createButton, "Label");

            ShipHullListController hulls = child(go, "Hull List").AddComponent<ShipHullListController>();
            // The hull list starts hidden. The Hull button's bool listener, added below, shows it
            // with a stored true.
            hulls.gameObject.SetActive(false);
            hulls.dataSource = hulls.gameObject.AddComponent<LoadoutShipListDataSource>();
            hulls.shipListItemTemplate = shipButton(hulls.gameObject, "Hull Item").gameObject;
            // The hull list is given the editor's GameObject, not the controller.
            hulls.loadoutEditorController = go;
            editor.shipHullListController = hulls;
            editor.hullButton = shipButton(go, "Hull");
            // tutorialContext is set on the Hull button only; the hull list's item template gets
            // none.
            editor.hullButton.tutorialContext = "loadoutEditor";
            UnityEventTools.AddBoolPersistentListener(editor.hullButton.button.onClick, hulls.gameObject.SetActive, true);

            EquipmentArea area = child(go, "Equipment Area").AddComponent<EquipmentArea>();
            area.loadoutEditorController = editor;
            area.equipmentAreaUI = child(area.gameObject, "Panel");
            // The current and new equipment panels are both children of the area's Panel. The
            // current side is pointed at the new side's object through otherSideContainer.
            area.currentEquipmentInfo = equipmentInfo(area.equipmentAreaUI, "Current Equipment", area, true);
            area.newEquipmentInfo = equipmentInfo(area.equipmentAreaUI, "New Equipment", area, false);
            area.currentEquipmentInfo.otherSideContainer = area.newEquipmentInfo.gameObject;
            button(area.equipmentAreaUI, "Close", area.close);
            EquipmentList equipment = child(area.equipmentAreaUI, "Equipment List").AddComponent<EquipmentList>();
            // The equipment list keeps its entry template as a GameObject and the empty choice as
            // an EquipmentButton. Both are children of the list.
            equipment.turretListItemTemplate = equipmentButton(equipment.gameObject, "Equipment", equipment, area).gameObject;
            equipment.emptyButton = equipmentButton(equipment.gameObject, "Empty", equipment, area);
            area.equipmentList = equipment;
            editor.equipmentArea = area;
            editor.equipmentList = equipment;

            GameObject ports = rect(go, "Ports");
            PortList portList = ports.AddComponent<PortList>();
            // The casts hold because rect() gives both objects a RectTransform. The Viewport is a
            // child of Ports and the List a child of the Viewport, with a ScrollRect on Ports
            // itself.
            portList.viewport = (RectTransform)rect(ports, "Viewport").transform;
            portList.scrollRect = ports.AddComponent<ScrollRect>();
            portList.listContainer = (RectTransform)rect(portList.viewport.gameObject, "List").transform;
            portList.turretListContainer = child(portList.listContainer.gameObject, "Turrets");
            portList.divider = child(portList.listContainer.gameObject, "Divider");
            portList.moduleListContainer = child(portList.listContainer.gameObject, "Modules");
            // The turret and module port templates sit in their own containers, with a Divider
            // between the containers.
            portList.portListItemTemplateTurret = portButton(portList.turretListContainer, "Turret Port", portList, area);
            portList.portListItemTemplateModule = portButton(portList.moduleListContainer, "Module Port", portList, area);
            portList.leftArrow = child(ports, "Left");
            portList.rightArrow = child(ports, "Right");
            GameObject line = rect(ports, "Diagram Line");
            portList.diagramLine = line.AddComponent<DiagramLine>();
            portList.diagramLine.lineImage = line.AddComponent<Image>();
            // The port list shares the item view's camera image rect, so it relies on the item
            // view built earlier.
            portList.cameraViewportImage = editor.itemViewController.camImageRect;
            // The selector container is made inside the equipment panel, not inside the port list.
            portList.fittingItemSelectorContainer = (RectTransform)rect(area.equipmentAreaUI, "Selector").transform;
            editor.portList = portList;

            editor.equippedInfo = child(go, "Port Info").AddComponent<Equipped>();
            editor.equippedInfo.portTypeText = printer(editor.equippedInfo.gameObject, "Type");
            editor.equippedInfo.portSubtypeText = printer(editor.equippedInfo.gameObject, "Subtype");
            // Port info reads stat text from the "Stats" table, unlike the editor's "Strategic"
            // one.
            editor.equippedInfo.statStrings = new LocalizedStringTable("Stats");

            // The hangar preview and the hangar fitting list are siblings inside the Hangar
            // container.
            editor.hangarPreviewContainer = child(go, "Hangar");
            HangarPreviewButtonController preview = child(editor.hangarPreviewContainer, "Hangar Preview").AddComponent<HangarPreviewButtonController>();
            preview.hangarPreviewItemTemplate = child(preview.gameObject, "Fighter").AddComponent<HangarPreviewButtonItem>();
            // The fighter image is on the template's own object, not on a child.
            preview.hangarPreviewItemTemplate.fighterImage = preview.hangarPreviewItemTemplate.gameObject.AddComponent<Image>();
            preview.noFightersLabel = child(preview.gameObject, "No Fighters");
            editor.hangarPreviewButtonController = preview;
            HangarFittingListController fitting = child(editor.hangarPreviewContainer, "Hangar Fitting").AddComponent<HangarFittingListController>();
            fitting.hangarItemTemplate = hangarItem(fitting.gameObject);
            fitting.noItemsLabel = child(fitting.gameObject, "No Items");
            editor.hangarFittingListController = fitting;

            // The name field starts hidden. Its onEndEdit gets a void listener, so
            // setSelectedLoadoutName is called with no argument when editing ends.
            editor.nameField = child(go, "Name").AddComponent<TMP_InputField>();
            editor.nameField.gameObject.SetActive(false);
            UnityEventTools.AddVoidPersistentListener(editor.nameField.onEndEdit, editor.setSelectedLoadoutName);
            button(go, "Rename", editor.showNameForm);
            button(go, "Save", editor.saveLoadout);
            // The active delete button is stored as its GameObject, and its disabled counterpart
            // is a separate sibling.
            editor.activeBin = button(go, "Delete", editor.removeLoadout).gameObject;
            editor.disabledBin = child(go, "Delete Disabled");
            button(go, "Close", modals.close);
            return editor;
        }

        /// A loadout row: its name, hull image, cost, marks, rename field and buttons; clicking the
        /// row selects the loadout.
        static LoadoutButton loadoutButton(GameObject parent, LoadoutListController list)
        {
            GameObject go = child(parent, "Loadout Item");
            LoadoutButton item = go.AddComponent<LoadoutButton>();
            item.loadoutController = list;
            item.loadoutName = printer(go, "Name");
            item.hullImage = child(go, "Hull").AddComponent<Image>();
            item.selectedImage = child(go, "Selected").AddComponent<Image>();
            item.costLabel = child(go, "Cost").AddComponent<TextMeshProUGUI>();
            item.costIcon = child(go, "Cost Icon");
            item.defaultIcon = child(go, "Default");
            // The row's name field is a legacy InputField. nameEntered gets a void listener, so it
            // receives no argument.
            item.nameField = child(go, "Name Field").AddComponent<InputField>();
            UnityEventTools.AddVoidPersistentListener(item.nameField.onEndEdit, item.nameEntered);
            // The row's own Button selects the loadout. The Delete and Save buttons are children
            // with their own listeners.
            item.ourButton = go.AddComponent<Button>();
            UnityEventTools.AddPersistentListener(item.ourButton.onClick, item.selectLoadout);
            item.deleteButton = button(go, "Delete", item.removeLoadout);
            item.saveButton = button(go, "Save", item.saveChanges);
            return item;
        }

        /// A ship's 3D preview: the view and the image the GUI camera renders into.
        static ItemViewController itemView(GameObject parent)
        {
            // rect() is used so the camera image can be cast to RectTransform below; the RawImage
            // sits on that same rect.
            GameObject view = rect(parent, "Item View");
            ItemViewController controller = view.AddComponent<ItemViewController>();
            controller.camImageRect = (RectTransform)rect(view, "Camera Image").transform;
            controller.renderedCamImage = controller.camImageRect.gameObject.AddComponent<RawImage>();
            return controller;
        }

        /// A large ship button: hull and loadout names, icons, mark, lock and selection marks; it
        /// handles its own click.
        static ShipButtonLarge shipButton(GameObject parent, string name)
        {
            // The button is made with rect(), and its Button is on the same object. The mark
            // number uses a legacy Text, unlike the TextMeshPro names.
            GameObject go = rect(parent, name);
            ShipButtonLarge b = go.AddComponent<ShipButtonLarge>();
            b.button = go.AddComponent<Button>();
            b.hullName = child(go, "Hull Name").AddComponent<TextMeshProUGUI>();
            b.loadoutName = child(go, "Loadout Name").AddComponent<TextMeshProUGUI>();
            b.icon = child(go, "Icon").AddComponent<Image>();
            b.renderedIcon = child(go, "Rendered Icon").AddComponent<Image>();
            b.selectedImage = child(go, "Selected").AddComponent<Image>();
            b.markNumber = child(go, "Mark").AddComponent<Text>();
            // The lock is a plain child object with no component; the TutorialElement on the
            // button is not kept in a field.
            b.lockedImageContainer = child(go, "Locked");
            go.AddComponent<TutorialElement>();
            return b;
        }

        /// A port row: the port's contents; clicking it selects the port.
        static GameObject portButton(GameObject parent, string name, PortList list, EquipmentArea area)
        {
            // The port row keeps references to the port list and the equipment area, and its
            // contents display is built on its Contents child.
            GameObject go = child(parent, name);
            PortButton b = go.AddComponent<PortButton>();
            b.listManager = list;
            b.equipmentAreaController = area;
            b.selectedImage = child(go, "Selected").AddComponent<Image>();
            b.portContentsDisplay = portContents(child(go, "Contents"));
            return go;
        }

        /// What a port holds: name, icon, size, and the module type bars and labels.
        static PortContentsDisplay portContents(GameObject go)
        {
            // portContents adds to an object it is given rather than making one. Five type bars
            // under Bars are matched by five labels under Labels, in the same type order.
            PortContentsDisplay p = go.AddComponent<PortContentsDisplay>();
            p.text = child(go, "Name").AddComponent<Text>();
            p.weaponIcon = child(go, "Icon").AddComponent<Image>();
            p.sizeIcon = child(go, "Size").AddComponent<Image>();
            GameObject bars = child(go, "Bars");
            p.typeCombatBar = child(bars, "Combat");
            p.typeSupportBar = child(bars, "Support");
            p.typeIndustrialBar = child(bars, "Industrial");
            p.typeShipyardBar = child(bars, "Shipyard");
            p.typeTechnologyBar = child(bars, "Technology");
            p.typeLabelContainer = child(go, "Labels");
            p.typeCombatLabel = child(p.typeLabelContainer, "Combat");
            p.typeSupportLabel = child(p.typeLabelContainer, "Support");
            p.typeIndustrialLabel = child(p.typeLabelContainer, "Industrial");
            p.typeShipyardLabel = child(p.typeLabelContainer, "Shipyard");
            p.typeTechnologyLabel = child(p.typeLabelContainer, "Technology");
            return p;
        }

        /// An equipment entry (a turret or module, or the empty choice): icons, type bars, lock and
        /// mark; it handles its own click and hover.
        static EquipmentButton equipmentButton(GameObject parent, string name, EquipmentList list, EquipmentArea area)
        {
            // The entry's Button is on its own object. The five type bars are direct children
            // here, not grouped as in portContents.
            GameObject go = child(parent, name);
            EquipmentButton b = go.AddComponent<EquipmentButton>();
            b.button = go.AddComponent<Button>();
            b.listManager = list;
            b.equipmentAreaController = area;
            b.equipmentIcon = child(go, "Icon").AddComponent<Image>();
            b.sizeIcon = child(go, "Size").AddComponent<Image>();
            b.selectedImage = child(go, "Selected").AddComponent<Image>();
            b.lockedIconContainer = child(go, "Locked");
            b.markContainer = child(go, "Mark");
            b.typeCombatBar = child(go, "Combat");
            b.typeSupportBar = child(go, "Support");
            b.typeTechnologyBar = child(go, "Technology");
            b.typeIndustrialBar = child(go, "Industrial");
            b.typeShipyardBar = child(go, "Shipyard");
            b.tutorialElement = go.AddComponent<TutorialElement>();
            return b;
        }

        /// The current or the new equipment of the selected port: name, description, contents,
        /// item and weapon stats, cost, and the change (current) or equip and remove (new) buttons.
        static EquipmentInfo equipmentInfo(GameObject parent, string name, EquipmentArea area, bool isCurrent)
        {
            GameObject go = child(parent, name);
            EquipmentInfo info = go.AddComponent<EquipmentInfo>();
            info.equipmentArea = area;
            info.isCurrentEquip = isCurrent;
            info.strategicStringTable = new LocalizedStringTable("Strategic");
            info.container = child(go, "Container");
            info.nameText = printer(info.container, "Name");
            info.descriptionText = printer(info.container, "Description");
            info.portContentsDisplay = portContents(child(info.container, "Contents"));
            // The stats container is a rect with a plain Stat template and two stat lists, one for
            // the item and one for the weapon.
            GameObject stats = rect(info.container, "Stats");
            info.statItemTemplate = child(stats, "Stat");
            info.statListItemController = statList(stats, "Item Stats");
            info.statListWeaponController = statList(stats, "Weapon Stats");
            info.costText = child(go, "Cost").AddComponent<TextMeshProUGUI>();
            info.costIcon = child(go, "Cost Icon").AddComponent<Image>();
            // The current side returns early with only the Change button, so it never gets a
            // remove button or value labels.
            if (isCurrent)
            {
                info.addButton = button(go, "Change", info.doChangeButton);
                return info;
            }
            // The new side gets Equip and Remove buttons, each with a Value label inside.
            info.addButton = button(go, "Equip", info.doAttachButton);
            info.addButtonValue = child(info.addButton.gameObject, "Value").AddComponent<TextMeshProUGUI>();
            info.removeButton = button(go, "Remove", info.doAttachButton);
            info.removeButtonValue = child(info.removeButton.gameObject, "Value").AddComponent<TextMeshProUGUI>();
            return info;
        }

        /// A stat list with its row templates.
        static StatListController statList(GameObject parent, string name)
        {
            GameObject go = child(parent, name);
            StatListController list = go.AddComponent<StatListController>();
            // Each stat list gets its own reference to the "Stats" table.
            list.statStrings = new LocalizedStringTable("Stats");
            // Six row templates are made, three of them plain StatItem that differ only by name.
            list.statSectionHeaderTemplate = statItem<StatSectionHeader>(go, "Section Header");
            list.statSectionHeaderWithStatTemplate = statItem<StatItem>(go, "Section Header With Stat");
            list.statItemTemplate = statItem<StatItem>(go, "Item");
            list.statItemGraphTemplate = statItem<StatItemGraph>(go, "Graph");
            list.statItemTextTemplate = statItem<StatItem>(go, "Text");
            list.statHeaderTemplate = statItem<StatHeader>(go, "Header");
            return list;
        }

        /// A stat row: icon, name and value with their backgrounds, a graph's bars, a header's arrows.
        static GameObject statItem<T>(GameObject parent, string name) where T : AbstractStatItem
        {
            // Every row gets six children: Icon, Name, Value and their three backgrounds. The type
            // checks add more only for graphs and headers, so a StatItemGraph ends with 6 + 3 = 9
            // children and a StatHeader with 6 + 2 = 8.
            GameObject go = child(parent, name);
            T item = go.AddComponent<T>();
            item.icon = child(go, "Icon").AddComponent<Image>();
            item.nameText = printer(go, "Name");
            item.value = child(go, "Value").AddComponent<TextMeshProUGUI>();
            item.iconBg = child(go, "Icon Background").AddComponent<Image>();
            item.nameTextBg = child(go, "Name Background").AddComponent<Image>();
            item.valueBg = child(go, "Value Background").AddComponent<Image>();
            if (item is StatItemGraph graph)
            {
                graph.graph = child(go, "Bar").AddComponent<Image>();
                graph.graphExtra = child(go, "Bar Extra").AddComponent<Image>();
                graph.graphLess = child(go, "Bar Less").AddComponent<Image>();
            }
            if (item is StatHeader header)
            {
                header.arrowSide = child(go, "Arrow Side").AddComponent<Image>();
                header.arrowDown = child(go, "Arrow Down").AddComponent<Image>();
            }
            return go;
        }

        /// A hangar slot: its fighter (or none) and the fighter build list its Change button opens.
        static HangarItemController hangarItem(GameObject parent)
        {
            // A slot has an assigned pair (name and image) and an unassigned pair. Which pair
            // shows is left to the controller.
            GameObject go = child(parent, "Hangar Slot");
            HangarItemController item = go.AddComponent<HangarItemController>();
            item.fighterName = child(go, "Fighter Name").AddComponent<Text>();
            item.fighterImage = child(go, "Fighter Image").AddComponent<Image>();
            item.fighterNameUnassigned = child(go, "Unassigned Name").AddComponent<TextMeshProUGUI>();
            item.fighterImageUnassigned = child(go, "Unassigned Image").AddComponent<Image>();
            button(go, "Change", item.changeButtonHandler);
            // The fighter build list is a child of the slot, so each slot carries its own list.
            item.fighterBuildListController = fighterList(go);
            return item;
        }

        /// The fighters a slot can build: a row each (the template) with its Build button.
        static FighterBuildListController fighterList(GameObject parent)
        {
            FighterBuildListController builds = child(parent, "Fighters").AddComponent<FighterBuildListController>();
            builds.noFighters = child(builds.gameObject, "No Fighters");
            GameObject fighter = child(builds.gameObject, "Fighter");
            FighterBuildListItem f = fighter.AddComponent<FighterBuildListItem>();
            f.shipName = child(fighter, "Name").AddComponent<TextMeshProUGUI>();
            f.shipImage = child(fighter, "Image").AddComponent<Image>();
            f.shipDescription = child(fighter, "Description").AddComponent<TextMeshProUGUI>();
            f.shipCost = child(fighter, "Cost").AddComponent<TextMeshProUGUI>();
            // The old-cost container holds its TextMeshPro itself, so hiding the container hides
            // the old cost.
            f.shipOldCostContainer = child(fighter, "Old Cost");
            f.shipOldCost = f.shipOldCostContainer.AddComponent<TextMeshProUGUI>();
            f.buildButton = button(fighter, "Build", f.itemClickHandler);
            builds.fighterBuildListItemTemplate = f;
            return builds;
        }

        static T modal<T>(GameObject parent, string name) where T : Component
        {
            // The object is switched off before the component is added, so even under an active
            // parent the component does not wake while its fields are unset. Its own flag stays
            // off when the root is activated, so the modal shows only when something activates it.
            GameObject go = child(parent, name);
            go.SetActive(false);
            return go.AddComponent<T>();
        }

        /// The battle report's three pages (mission, battle, salvage) and their buttons.
        static BattleReportController battleReport(GameObject parent, ModalManager modals)
        {
            // The three pages are children of one report object, and their buttons chain them:
            // mission Next leads to the battle page, battle Back and Next lead to the mission and
            // salvage pages, and both Close buttons call the modal manager.
            BattleReportController report = modal<BattleReportController>(parent, "Battle Report");
            GameObject go = report.gameObject;

            GameObject missionPage = child(go, "Mission Report");
            MissionReportUI mission = missionPage.AddComponent<MissionReportUI>();
            mission.systemName = printer(missionPage, "System");
            mission.missionCompleteHeadline = printer(missionPage, "Headline");
            mission.missionCompleteDescription = printer(missionPage, "Description");
            mission.rewardListContainer = child(missionPage, "Rewards");
            mission.rewardItemTemplate = rewardItem(mission.rewardListContainer);
            mission.noRewardsNote = child(missionPage, "No Rewards");
            // Each page starts with an empty list of items.
            mission.listItems = new List<RewardItem>();
            button(missionPage, "Next", report.showBattleReport);
            report.missionReport = mission;

            GameObject battlePage = child(go, "Battle Report");
            BattleReportUI battle = battlePage.AddComponent<BattleReportUI>();
            battle.systemName = printer(battlePage, "System");
            battle.leftDestroyedShipListContainer = child(battlePage, "Destroyed");
            battle.rightDestroyedShipListContainer = child(battlePage, "Enemy Destroyed");
            battle.leftDestroyedNoneLabel = child(battlePage, "Destroyed None");
            battle.rightDestroyedNoneLabel = child(battlePage, "Enemy Destroyed None");
            battle.leftSurvivingShipListContainer = child(battlePage, "Surviving");
            battle.rightSurvivingShipListContainer = child(battlePage, "Enemy Surviving");
            battle.leftSurvivingNoneLabel = child(battlePage, "Surviving None");
            battle.rightSurvivingNoneLabel = child(battlePage, "Enemy Surviving None");
            battle.leftScrappedShipListBox = child(battlePage, "Scrapped Box");
            // The scrapped list sits in its own box, while its "none" label is a sibling of the
            // box.
            battle.leftScrappedShipListContainer = child(battle.leftScrappedShipListBox, "Scrapped");
            battle.leftScrappedNoneLabel = child(battlePage, "Scrapped None");
            battle.leftShipListTitleBG = child(battlePage, "Title").AddComponent<Image>();
            battle.rightShipListTitleBG = child(battlePage, "Enemy Title").AddComponent<Image>();
            // The ship row template lives in the left destroyed container. The right side and the
            // surviving lists get no template of their own.
            GameObject shipItem = child(battle.leftDestroyedShipListContainer, "Ship");
            BattleReportShipItem ship = shipItem.AddComponent<BattleReportShipItem>();
            ship.amountDestroyedLabel = child(shipItem, "Amount").AddComponent<TextMeshProUGUI>();
            ship.backgroundImageDestroyed = child(shipItem, "Destroyed").AddComponent<Image>();
            ship.shipImage = child(shipItem, "Image").AddComponent<Image>();
            battle.shipListItemTemplate = shipItem;
            battle.backButton = button(battlePage, "Back", report.showMissionReport).gameObject;
            battle.nextButton = button(battlePage, "Next", report.showSalvageReport).gameObject;
            battle.closeButton = button(battlePage, "Close", modals.close).gameObject;
            battle.closeButton.AddComponent<TutorialElement>();
            battle.listItems = new List<BattleReportShipItem>();
            report.battleReport = battle;

            GameObject salvagePage = child(go, "Salvage Report");
            SalvageReportUI salvage = salvagePage.AddComponent<SalvageReportUI>();
            salvage.systemName = printer(salvagePage, "System");
            salvage.salvageItemListContainer = child(salvagePage, "Salvage");
            // The salvage page reuses rewardItem for its template, just as the mission page does.
            salvage.salvageItemTemplate = rewardItem(salvage.salvageItemListContainer);
            salvage.autoBattleNote = child(salvagePage, "Auto Battle Note");
            salvage.noSalvageNote = child(salvagePage, "No Salvage");
            salvage.revealAllButton = button(salvagePage, "Reveal All", salvage.revealAll).gameObject;
            salvage.closeButton = button(salvagePage, "Close", modals.close).gameObject;
            salvage.closeButton.AddComponent<TutorialElement>();
            salvage.listItems = new List<RewardItem>();
            report.salvageReport = salvage;
            return report;
        }

        /// A system's mission: its text, rewards, recommended tech, enemy deploy warning, and the
        /// start mission, start battle, auto-resolve and close buttons.
        static MissionInfoController missionInfo(GameObject parent, ModalManager modals)
        {
            MissionInfoController info = modal<MissionInfoController>(parent, "Mission Info");
            GameObject go = info.gameObject;
            // The fader is a child of the mission info modal, so it is active only while the modal
            // is.
            info.fader = fader(go);
            info.missionInfoContainer = child(go, "Mission");
            info.victoryName = printer(info.missionInfoContainer, "Name");
            info.victoryDescription = printer(info.missionInfoContainer, "Description");
            info.missionDescriptionContainer = child(info.missionInfoContainer, "Description Box");
            info.missionDescriptionUnavailableContainer = child(info.missionInfoContainer, "Unavailable");
            info.missionInfoScroller = child(info.missionInfoContainer, "Scroller");

            GameObject rewards = child(info.missionInfoScroller, "Rewards");
            info.missionRewardInfo = rewards.AddComponent<MissionRewardInfo>();
            // The reward template has five kind containers (blueprint, ship, resources, research,
            // protomatter), each with its own icon or label.
            GameObject reward = child(rewards, "Reward");
            RewardItemInfo rewardInfo = reward.AddComponent<RewardItemInfo>();
            rewardInfo.blueprintContainer = child(reward, "Blueprint");
            rewardInfo.blueprintIcon = child(rewardInfo.blueprintContainer, "Icon").AddComponent<Image>();
            rewardInfo.blueprintShipIcon = child(rewardInfo.blueprintContainer, "Ship Icon").AddComponent<Image>();
            rewardInfo.blueprintLabel = child(rewardInfo.blueprintContainer, "Label").AddComponent<Text>();
            rewardInfo.shipContainer = child(reward, "Ship");
            rewardInfo.shipIcon = child(rewardInfo.shipContainer, "Icon").AddComponent<Image>();
            rewardInfo.shipLabel = child(rewardInfo.shipContainer, "Label").AddComponent<Text>();
            rewardInfo.resourcesContainer = child(reward, "Resources");
            rewardInfo.resourcesLabel = child(rewardInfo.resourcesContainer, "Label").AddComponent<TextMeshProUGUI>();
            rewardInfo.researchContainer = child(reward, "Research");
            rewardInfo.researchLabel = child(rewardInfo.researchContainer, "Label").AddComponent<TextMeshProUGUI>();
            rewardInfo.protomatterContainer = child(reward, "Protomatter");
            rewardInfo.protomatterLabel = child(rewardInfo.protomatterContainer, "Label").AddComponent<TextMeshProUGUI>();
            info.missionRewardInfo.rewardItemTemplate = reward;

            GameObject recommended = child(info.missionInfoScroller, "Recommended");
            info.missionRecommendationInfo = recommended.AddComponent<MissionRecommendationInfo>();
            // The recommended tech template reuses blueprint-style fields: an icon, a ship icon
            // and a label.
            GameObject tech = child(recommended, "Tech");
            RecommendedItemInfo techInfo = tech.AddComponent<RecommendedItemInfo>();
            techInfo.blueprintIcon = child(tech, "Icon").AddComponent<Image>();
            techInfo.blueprintShipIcon = child(tech, "Ship Icon").AddComponent<Image>();
            techInfo.blueprintLabel = child(tech, "Label").AddComponent<Text>();
            info.missionRecommendationInfo.recommendedItemTemplate = tech;

            info.missionSpawnInfo = missionSpawnInfo(info.missionInfoContainer);

            // Start Mission and Start Battle both call launchMission; Auto Resolve calls
            // autoResolveBattle.
            info.startMissionButton = button(go, "Start Mission", info.launchMission).gameObject;
            info.startBattleButton = button(go, "Start Battle", info.launchMission).gameObject;
            info.autoResolveButton = button(go, "Auto Resolve", info.autoResolveBattle).gameObject;
            button(go, "Close", info.close);
            return info;
        }

        /// The research trees: a tab per tree, the tree's rows, its item and connector templates.
        static TechTreeController techTree(GameObject parent, ModalManager modals, StrategicUIAudio audio)
        {
            TechTreeController controller = modal<TechTreeController>(parent, "Tech Tree");
            GameObject go = controller.gameObject;
            controller.strategicUIAudio = audio;
            // A single Tab child becomes the tab template, with On and Off children for its
            // states.
            controller.tabsContainer = child(go, "Tabs");
            GameObject tab = child(controller.tabsContainer, "Tab");
            controller.button = tab.AddComponent<TechTreeTabButton>();
            controller.button.tabText = child(tab, "Label").AddComponent<TextMeshProUGUI>();
            controller.button.activeGO = child(tab, "On");
            controller.button.inActiveGO = child(tab, "Off");

            GameObject tree = rect(go, "Tree");
            TechTreeUI ui = tree.AddComponent<TechTreeUI>();
            GameObject rows = rect(tree, "Rows");
            // The row template and the connector container are rects, so the connector's cast to
            // RectTransform holds. Connectors is made inline as the parent of the one Connector.
            ui.techTreeRowTemplate = rect(rows, "Row");
            ui.itemTemplate = techTreeItem(tree);
            GameObject connector = rect(rect(tree, "Connectors"), "Connector");
            ui.techTreeConnectorTemplate = connector.AddComponent<TechTreeConnector>();
            ui.techTreeConnectorTemplate.rt = (RectTransform)connector.transform;
            // The connector has a bent and a straight line child, each with an Image.
            ui.techTreeConnectorTemplate.lineWithBend = child(connector, "Bend");
            ui.techTreeConnectorTemplate.lineWithBend.AddComponent<Image>();
            ui.techTreeConnectorTemplate.lineStraight = child(connector, "Straight");
            ui.techTreeConnectorTemplate.lineStraight.AddComponent<Image>();
            controller.techTreeUi = ui;
            button(go, "Close", modals.close);
            return controller;
        }

        /// A tree item: a button labelled with the tech, its costs, researched mark and glow.
        static TechTreeUIItem techTreeItem(GameObject parent)
        {
            // The tech item is built on a configurable button's object, so it gets that button's
            // text, icon, shortcut, tooltip and highlight too.
            ConfigurableButton b = configurableButton(parent, "Item");
            GameObject go = b.gameObject;
            TechTreeUIItem item = go.AddComponent<TechTreeUIItem>();
            item.configurableButton = b;
            item.canvasGroup = go.AddComponent<CanvasGroup>();
            item.backgroundColour = child(go, "Background").AddComponent<Image>();
            item.researchedImage = child(go, "Researched").AddComponent<Image>();
            item.glow = child(go, "Glow");
            item.costsContainer = child(go, "Costs");
            item.researchCostContainer = child(item.costsContainer, "Research");
            item.researchCostText = child(item.researchCostContainer, "Amount").AddComponent<TextMeshProUGUI>();
            item.researchCostImage = child(item.researchCostContainer, "Icon").AddComponent<Image>();
            item.resourceCostContainer = child(item.costsContainer, "Resources");
            item.resourceCostText = child(item.resourceCostContainer, "Amount").AddComponent<TextMeshProUGUI>();
            item.resourceCostImage = child(item.resourceCostContainer, "Icon").AddComponent<Image>();
            item.protomatterCostContainer = child(item.costsContainer, "Protomatter");
            item.protomatterCostText = child(item.protomatterCostContainer, "Amount").AddComponent<TextMeshProUGUI>();
            item.protomatterCostImage = child(item.protomatterCostContainer, "Icon").AddComponent<Image>();
            item.tutorialElement = go.AddComponent<TutorialElement>();
            // Affordability and the researched state are told apart by these three colours: white,
            // red and green.
            item.canAffordColor = Color.white;
            item.cannotAffordColor = Color.red;
            item.researchedColor = Color.green;
            return item;
        }

        static GameObject rewardItem(GameObject parent)
        {
            GameObject go = child(parent, "Reward");
            RewardItem item = go.AddComponent<RewardItem>();
            // The unrevealed side keeps its Image on itself. The revealed side holds four kind
            // containers: ship, cash, blueprint and research, plus protomatter.
            item.unrevealedSide = child(go, "Unrevealed");
            item.unrevealedImage = item.unrevealedSide.AddComponent<Image>();
            item.revealedSide = child(go, "Revealed");
            item.revealedShip = child(item.revealedSide, "Ship");
            item.revealedShipImage = child(item.revealedShip, "Image").AddComponent<Image>();
            item.revealedShipBorder = child(item.revealedShip, "Border").AddComponent<Image>();
            item.revealedShipName = child(item.revealedShip, "Name").AddComponent<Text>();
            item.revealedShipEffectText = child(item.revealedShip, "Effect").AddComponent<Text>();
            item.revealedCash = child(item.revealedSide, "Cash");
            item.revealedCashAmount = child(item.revealedCash, "Amount").AddComponent<Text>();
            item.revealedBlueprint = child(item.revealedSide, "Blueprint");
            item.blueprintImage = child(item.revealedBlueprint, "Image").AddComponent<Image>();
            item.blueprintBorder = child(item.revealedBlueprint, "Border").AddComponent<Image>();
            item.blueprintName = child(item.revealedBlueprint, "Name").AddComponent<Text>();
            item.blueprintEffectText = child(item.revealedBlueprint, "Effect").AddComponent<Text>();
            item.blueprintNewContainer = child(item.revealedBlueprint, "New");
            item.revealedResearch = child(item.revealedSide, "Research");
            item.revealedResearchAmount = child(item.revealedResearch, "Amount").AddComponent<Text>();
            item.revealedProtomatter = child(item.revealedSide, "Protomatter");
            item.revealedProtomatterAmount = child(item.revealedProtomatter, "Amount").AddComponent<Text>();
            return go;
        }

        /// The campaign's pop-up message: title, body, banner and its four action buttons.
        static PopUpMessageController popUpMessage(GameObject parent)
        {
            PopUpMessageController popUp = modal<PopUpMessageController>(parent, "Pop Up Message");
            GameObject go = popUp.gameObject;
            popUp.titleText = child(go, "Title").AddComponent<TextMeshProUGUI>();
            popUp.bodyText = child(go, "Body").AddComponent<TextMeshProUGUI>();
            popUp.bannerImage = child(go, "Banner").AddComponent<Image>();
            // The four action buttons are configurable buttons whose labels are their names.
            popUp.continueButton = configurableButton(go, "Continue");
            popUp.loadButton = configurableButton(go, "Load");
            popUp.quitButton = configurableButton(go, "Quit");
            popUp.quitWithCreditsButton = configurableButton(go, "Quit With Credits");
            return popUp;
        }

        /// What the pop-up's buttons do as the editor wires them: continue closes it, load opens
        /// the load box, quit returns to the title (through the credits when asked).
        static void popUpButtons(ModalManager modals, SystemMenuController menu)
        {
            // These listeners are added with AddListener, so they are runtime listeners. They are
            // not saved with the scene as the persistent ones elsewhere are.
            PopUpMessageController popUp = modals.popUpMessageController;
            popUp.continueButton.button.onClick.AddListener(modals.close);
            popUp.loadButton.button.onClick.AddListener(menu.goLoad);
            // The pause menu controller is read from the menu here, so this must run after
            // systemMenus has built it.
            popUp.quitButton.button.onClick.AddListener(menu.pauseMenuController.handleQuitToMenuButtonConfirm);
            popUp.quitWithCreditsButton.button.onClick.AddListener(menu.pauseMenuController.handleQuitToCredits);
        }

        static ConfigurableButton configurableButton(GameObject parent, string name)
        {
            // The button is a rect with its Button on the same object. The label text is set to
            // the button's name.
            GameObject go = rect(parent, name);
            ConfigurableButton b = go.AddComponent<ConfigurableButton>();
            b.button = go.AddComponent<Button>();
            b.textContainer = child(go, "Text");
            // TextSetter and its TextMeshPro share the Text child, and the setter is pointed at
            // that component.
            b.text = b.textContainer.AddComponent<TextSetter>();
            b.text.textComponentTM = b.textContainer.AddComponent<TextMeshProUGUI>();
            b.text.textComponentTM.text = name;
            b.iconContainer = child(go, "Icon");
            b.buttonIcon = child(b.iconContainer, "Image").AddComponent<Image>();
            b.buttonIconOverlay = child(b.iconContainer, "Overlay").AddComponent<Image>();
            b.shortcutContainer = child(go, "Shortcut");
            b.shortcutTextTM = child(b.shortcutContainer, "Key").AddComponent<TextMeshProUGUI>();
            b.toolTip = tooltip(go);
            b.highlight = rect(go, "Highlight").AddComponent<Image>();
            b.selectedOverlay = child(go, "Selected");
            return b;
        }

        /// <summary>
        /// The printer's object also carries a TextMeshPro, added before the TextPrinter.
        /// </summary>
        static TextPrinter printer(GameObject parent, string name)
        {
            GameObject go = child(parent, name);
            go.AddComponent<TextMeshProUGUI>();
            return go.AddComponent<TextPrinter>();
        }

        static GameObject rect(GameObject parent, string name)
        {
            // Passing typeof(RectTransform) gives the new object a RectTransform in place of a
            // plain Transform. The casts to RectTransform elsewhere rely on this.
            GameObject go = new GameObject(name, typeof(RectTransform));
            // With false, the object keeps its local position, rotation and scale instead of being
            // adjusted to keep its world pose.
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// The credits: the credits' brain (Escape goes back to the title) and the roll of its two lines.
        static void buildCredits(Scene scene)
        {
            // Same inactive-root pattern; the credits' fields are set before CreditsBrain or
            // Credits wakes.
            GameObject root = inactive("Credits");
            root.AddComponent<CreditsBrain>();
            Credits credits = child(root, "Roll").AddComponent<Credits>();
            // Two credit pairs with empty LocalizedStrings and no credited names; only the role
            // names carry text.
            credits.creditPairs = new[] {
                new CreditPair { roleName = "Credits", roleNameTranslation = new LocalizedString(), roleCredit = new string[0] },
                new CreditPair { roleName = "Thanks for playing", roleNameTranslation = new LocalizedString(), roleCredit = new string[0] } };
            // Two printers, Role and Names, make up the lines list. Each then gets its TextMeshPro
            // at index 0 and 1.
            credits.lines = new List<TextPrinter> {
                child(credits.gameObject, "Role").AddComponent<TextPrinter>(),
                child(credits.gameObject, "Names").AddComponent<TextPrinter>() };
            credits.lines[0].gameObject.AddComponent<TextMeshProUGUI>();
            credits.lines[1].gameObject.AddComponent<TextMeshProUGUI>();
            root.SetActive(true);
        }

        /// The options screen: its dropdowns, volume sliders, full screen toggle, the key binding
        /// list (category and row templates, a row's two slots open the key capture) and its buttons.
        static OptionsController options(GameObject parent, SystemMenuController menu)
        {
            GameObject go = child(parent, "Options");
            // The options screen is switched off before its component is added, so it stays hidden
            // after the root activates.
            go.SetActive(false);
            OptionsController o = go.AddComponent<OptionsController>();
            o.systemMenuController = menu;
            o.controlsStringTable = new LocalizedStringTable("Controls");
            o.menuStringTable = new LocalizedStringTable("Menu");
            // The binding category template is a plain Text. The binding row keeps the options
            // controller and three Text fields.
            GameObject bindings = child(go, "Bindings");
            o.bindingCategoryTemplate = child(bindings, "Category");
            o.bindingCategoryTemplate.AddComponent<Text>();
            o.bindingItemTemplate = child(bindings, "Binding");
            BindingItem item = o.bindingItemTemplate.AddComponent<BindingItem>();
            item.optionsController = o;
            item.bindingName = child(item.gameObject, "Name").AddComponent<Text>();
            item.binding1 = child(item.gameObject, "Primary Key").AddComponent<Text>();
            item.binding2 = child(item.gameObject, "Secondary Key").AddComponent<Text>();
            // Both slot buttons call bindClick, with 1 for the primary key and 2 for the secondary
            // stored in the event.
            UnityEventTools.AddIntPersistentListener(button(item.gameObject, "Primary", null).onClick, item.bindClick, 1);
            UnityEventTools.AddIntPersistentListener(button(item.gameObject, "Secondary", null).onClick, item.bindClick, 2);
            GameObject capture = child(go, "Key Capture");
            // The key capture panel starts hidden and points back to the options controller.
            capture.SetActive(false);
            o.bindingController = capture.AddComponent<BindingController>();
            o.bindingController.optionsController = o;
            o.bindingController.bindingName = child(capture, "Name").AddComponent<Text>();
            o.bindingController.keyFeedback = child(capture, "Keys").AddComponent<Text>();
            o.languageLockedInfo = child(go, "Language Locked");
            o.gameOptionsTab = child(go, "Game Tab");
            o.customOptionsContainer = child(go, "Custom");
            // The language dropdown is under the game tab, and the graphics detail dropdowns are
            // under the custom container.
            o.languagesDropDown = dropdown(o.gameOptionsTab, "Language", o.languageSelected);
            o.resolutionDropDown = dropdown(go, "Resolution", o.resolutionSelected);
            o.qualityPresetDropDown = dropdown(go, "Quality", o.qualityPresetChange);
            o.vSyncDropDown = dropdown(o.customOptionsContainer, "VSync", o.vSyncChange);
            o.textureResolutionDropDown = dropdown(o.customOptionsContainer, "Textures", o.textureResolutionChange);
            o.antiAliasingDropDown = dropdown(o.customOptionsContainer, "Anti Aliasing", o.antiAliasingChange);
            o.shadowModeDropDown = dropdown(o.customOptionsContainer, "Shadows", o.shadowChange);
            o.shadowResolutionDropDown = dropdown(o.customOptionsContainer, "Shadow Resolution", o.shadowResolutionChange);
            // The full screen Toggle is not kept; only its dynamic listener, which passes the new
            // bool, ties it to the options controller.
            UnityEventTools.AddPersistentListener(child(go, "Full Screen").AddComponent<Toggle>().onValueChanged, o.fullScreenChange);
            o.overallVolumeSlider = slider(go, "Overall", o.overallVolumeChange);
            o.soundFXVolumeSlider = slider(go, "Effects", o.sfxVolumeChange);
            o.messageVoiceVolumeSlider = slider(go, "Message Voice", o.messageVoiceVolumeChange);
            o.unitVoiceVolumeSlider = slider(go, "Unit Voice", o.unitVoiceVolumeChange);
            o.musicVolumeSlider = slider(go, "Music", o.musicVolumeChange);
            o.titleMusicVolumeSlider = slider(go, "Title Music", o.titleMusicVolumeChange);
            o.ambientVolumeSlider = slider(go, "Ambience", o.ambientVolumeChange);
            o.uiVolumeSlider = slider(go, "UI", o.uiVolumeChange);
            button(go, "Default Volume", o.restoreDefaultVolume);
            button(go, "Apply", o.applyOptions);
            // Back has two listeners that run in the order added: the options cancel, then the
            // menu's goTop.
            Button back = button(go, "Back", o.cancel);
            UnityEventTools.AddPersistentListener(back.onClick, menu.goTop);
            return o;
        }

        /// The skirmish setup: the objective list (a row per objective) and launch.
        static SkirmishSetupController skirmishSetup(GameObject parent, SystemMenuController menu)
        {
            GameObject go = child(parent, "Skirmish Setup");
            // The skirmish setup starts hidden.
            go.SetActive(false);
            SkirmishSetupController setup = go.AddComponent<SkirmishSetupController>();
            setup.resourceValue = child(go, "Resources").AddComponent<InputField>();
            // The resources field reports through onEndEdit, a dynamic listener that passes the
            // typed text to onResourcesChange.
            UnityEventTools.AddPersistentListener(setup.resourceValue.onEndEdit, setup.onResourcesChange);
            ObjectiveTypeSelectController objectives = child(go, "Objective Type").AddComponent<ObjectiveTypeSelectController>();
            objectives.skirmishSetupController = setup;
            objectives.objectiveTypeDropdownText = child(objectives.gameObject, "Label").AddComponent<Text>();
            objectives.objectiveTypeList = child(objectives.gameObject, "List");
            objectives.objectiveTypeTemplate = child(objectives.objectiveTypeList, "Objective");
            // The objective template is hidden.
            objectives.objectiveTypeTemplate.SetActive(false);
            JALNERO.UI.Widgets.Dropdown.MenuItem item = objectives.objectiveTypeTemplate.AddComponent<JALNERO.UI.Widgets.Dropdown.MenuItem>();
            item.button = objectives.objectiveTypeTemplate.AddComponent<Button>();
            item.label = child(item.gameObject, "Label").AddComponent<Text>();
            // The template's dropDownLabel is the same Text the selector shows.
            item.dropDownLabel = objectives.objectiveTypeDropdownText;
            setup.objectiveTypeSelectController = objectives;
            button(go, "Launch", setup.launchGame);
            button(go, "Back", menu.goTop);
            return setup;
        }

        /// The sector assault setup: difficulty and sector size, the colours, the values shown and launch.
        static SectorAssaultSetupController sectorAssaultSetup(GameObject parent, SystemMenuController menu, Fader fader)
        {
            GameObject go = child(parent, "Sector Assault Setup");
            // Sector assault setup starts hidden.
            go.SetActive(false);
            SectorAssaultSetupController setup = go.AddComponent<SectorAssaultSetupController>();
            setup.menuStringTable = new LocalizedStringTable("Menu");
            setup.fader = fader;
            // The difficulty and sector size use TMP_Dropdown, whose dynamic listeners pass the
            // chosen index.
            setup.difficultyDropDown = child(go, "Difficulty").AddComponent<TMP_Dropdown>();
            UnityEventTools.AddPersistentListener(setup.difficultyDropDown.onValueChanged, setup.onDifficultyChange);
            setup.sectorSizeDropDown = child(go, "Sector Size").AddComponent<TMP_Dropdown>();
            UnityEventTools.AddPersistentListener(setup.sectorSizeDropDown.onValueChanged, setup.onSectorSizeChange);
            // Each colour button's own object also gets an Image, kept as the player colour
            // swatch. Its click toggles the matching picker.
            setup.playerColorImage = button(go, "Hull Color", setup.toggleHullColorPicker).gameObject.AddComponent<Image>();
            setup.playerStripeColorImage = button(go, "Stripe Color", setup.toggleStripeColorPicker).gameObject.AddComponent<Image>();
            // Both pickers start hidden, and their dynamic listeners pass the picked colour.
            setup.playerColorSelector = child(go, "Hull Color Picker").AddComponent<UnityEngine.UI.Extensions.ColorPicker.ColorPickerControl>();
            setup.playerColorSelector.gameObject.SetActive(false);
            UnityEventTools.AddPersistentListener(setup.playerColorSelector.onValueChanged, setup.onHullColorChange);
            setup.playerStripeColorSelector = child(go, "Stripe Color Picker").AddComponent<UnityEngine.UI.Extensions.ColorPicker.ColorPickerControl>();
            setup.playerStripeColorSelector.gameObject.SetActive(false);
            UnityEventTools.AddPersistentListener(setup.playerStripeColorSelector.onValueChanged, setup.onStripeColorChange);
            // The six value labels are TextMeshPro texts for the values shown.
            setup.startingResourcesValue = child(go, "Starting Resources").AddComponent<TextMeshProUGUI>();
            setup.locationResourcesValue = child(go, "Location Resources").AddComponent<TextMeshProUGUI>();
            setup.veterancyRateValue = child(go, "Veterancy Rate").AddComponent<TextMeshProUGUI>();
            setup.enemyBuildRateValue = child(go, "Enemy Build Rate").AddComponent<TextMeshProUGUI>();
            setup.enemyStationBuildRateValue = child(go, "Enemy Station Build Rate").AddComponent<TextMeshProUGUI>();
            setup.enemyAggressionValue = child(go, "Enemy Aggression").AddComponent<TextMeshProUGUI>();
            button(go, "Launch", setup.launchGame);
            button(go, "Back", menu.goTop);
            return setup;
        }

        static Dropdown dropdown(GameObject parent, string name, UnityAction<int> onChange)
        {
            // The dropdown's listener is dynamic, so onChange receives the chosen index.
            Dropdown d = child(parent, name).AddComponent<Dropdown>();
            UnityEventTools.AddPersistentListener(d.onValueChanged, onChange);
            return d;
        }

        static Slider slider(GameObject parent, string name, UnityAction<float> onChange)
        {
            // The slider's dynamic listener passes the new float value to onChange.
            Slider s = child(parent, name).AddComponent<Slider>();
            UnityEventTools.AddPersistentListener(s.onValueChanged, onChange);
            return s;
        }

        static Fader fader(GameObject parent)
        {
            GameObject go = child(parent, "Fader");
            // The fade Image sits on the fader's own object.
            Fader f = go.AddComponent<Fader>();
            f.fadeImage = go.AddComponent<Image>();
            return f;
        }

        /// The system menus: the menu state machine, the pause menu with its buttons, confirm panels
        /// and fader, and the save controller with its file box (the Confirm button saves under the
        /// typed name).
        static SystemMenuController systemMenus(GameObject parent, SystemMenuController.OperatingMode mode, HomeScreenMenuController home)
        {
            // The menu, pause menu, fader, save controller and load box are all children of one
            // System Menus object.
            GameObject root = child(parent, "System Menus");
            SystemMenuController menu = child(root, "System Menu").AddComponent<SystemMenuController>();
            menu.operatingMode = mode;
            menu.homeScreenMenuController = home;
            // The demo splash is a plain child object with no component.
            menu.demoSplash = child(root, "Demo Splash");
            menu.menuStrings = new LocalizedStringTable("Menu");

            GameObject pauseObject = child(root, "Pause Menu");
            // The pause menu starts hidden.
            pauseObject.SetActive(false);
            PauseMenuController pause = pauseObject.AddComponent<PauseMenuController>();
            pause.systemMenuController = menu;
            // The pause fader is a child of System Menus, not of the pause menu, so it works while
            // the pause menu is hidden. The save controller shares it.
            pause.fader = fader(root);
            pause.menu = child(pauseObject, "Menu");
            button(pause.menu, "Resume", menu.endPause);
            pause.saveButton = button(pause.menu, "Save", menu.goSave);
            pause.loadButton = button(pause.menu, "Load", menu.goLoad);
            // Restart and the quit buttons open confirm panels. Resume, Save and Load call the
            // menu directly.
            pause.restartButton = button(pause.menu, "Restart", pause.handleRestartMissionButton);
            pause.titleQuitButton = button(pause.menu, "Quit To Title", pause.handleQuitToMenuButton);
            pause.editorQuitButton = button(pause.menu, "Quit To Editor", pause.handleQuitToEditorButton);
            button(pause.menu, "Quit To Desktop", pause.handleQuitToDesktopButton);
            pause.photoModeButton = button(pause.menu, "Photo Mode", pause.handlePhotoModeButton);
            pause.saveDisabledNotice = child(pauseObject, "Save Disabled");
            pause.saveAndPhotoModeDisabledNotice = child(pauseObject, "Save And Photo Disabled");
            // Each confirm panel is a child of the pause menu object. Its Confirm runs the
            // matching handler, and its Cancel returns to resetToRoot.
            pause.titleQuitConfirm = confirm(pause, "Title Quit Confirm", pause.handleQuitToMenuButtonConfirm);
            pause.desktopQuitConfirm = confirm(pause, "Desktop Quit Confirm", pause.handleQuitToDesktopButtonConfirm);
            pause.restartMissionConfirm = confirm(pause, "Restart Confirm", pause.handleRestartMissionButtonConfirm);
            pause.demoPromoButton = child(pauseObject, "Demo Promo");
            menu.pauseMenuController = pause;

            GameSaveController save = child(root, "Game Save").AddComponent<GameSaveController>();
            save.systemMenuController = menu;
            save.fader = pause.fader;
            GameObject boxObject = child(root, "Load Box");
            // The load box starts hidden.
            boxObject.SetActive(false);
            LoadBoxController box = boxObject.AddComponent<LoadBoxController>();
            box.titleText = child(boxObject, "Title").AddComponent<TextMeshProUGUI>();
            box.saveNameField = child(boxObject, "Name").AddComponent<TMP_InputField>();
            // The item template gets a Button and a TextMeshPro Label child but no listener of its
            // own.
            box.itemTemplate = child(boxObject, "Item");
            box.itemTemplate.AddComponent<Button>();
            child(box.itemTemplate, "Label").AddComponent<TextMeshProUGUI>();
            button(boxObject, "Confirm", box.confirmSaveName);
            button(boxObject, "Cancel", save.cancel);
            save.loadBoxController = box;
            menu.gameSaveController = save;
            return menu;
        }

        /// A pause menu confirm panel: its confirm button, and a cancel button back to the menu.
        static GameObject confirm(PauseMenuController pause, string name, UnityAction onConfirm)
        {
            // The panel is a child of the pause menu object and gets no component of its own.
            GameObject go = child(pause.gameObject, name);
            button(go, "Confirm", onConfirm);
            button(go, "Cancel", pause.resetToRoot);
            return go;
        }

        static Button button(GameObject parent, string name, UnityAction onClick)
        {
            Button b = child(parent, name).AddComponent<Button>();
            // A null handler leaves the button with no listener, so callers can add their own.
            if (onClick != null) UnityEventTools.AddPersistentListener(b.onClick, onClick);
            return b;
        }

        static CustomCampaignListController customCampaignList(GameObject parent, HomeScreenMenuController home)
        {
            GameObject go = child(parent, "Custom Campaigns");
            // The campaign list is hidden before its component is added.
            go.SetActive(false);
            CustomCampaignListController list = go.AddComponent<CustomCampaignListController>();
            list.homeScreenMenuController = home;
            list.userCampaignListContainer = child(go, "User Campaigns");
            list.stockCampaignListContainer = child(go, "Stock Campaigns");
            // User and stock campaigns get separate templates, each inside its own container.
            list.userCampaignItemTemplate = campaignItem(list.userCampaignListContainer, list);
            list.stockCampaignItemTemplate = campaignItem(list.stockCampaignListContainer, list);
            // The Start button is built without button() but is wired the same way, with a
            // persistent listener calling startClicked.
            list.startButton = child(go, "Start").AddComponent<Button>();
            UnityEventTools.AddPersistentListener(list.startButton.onClick, list.startClicked);
            list.noCampaigns = child(go, "No Campaigns");
            button(go, "Back", list.cancelClicked);
            list.customTab = child(go, "Custom Tab");
            return list;
        }

        static CustomCampaignItem campaignItem(GameObject parent, CustomCampaignListController list)
        {
            GameObject go = child(parent, "Campaign Item");
            CustomCampaignItem item = go.AddComponent<CustomCampaignItem>();
            item.customCampaignListController = list;
            item.image = child(go, "Image").AddComponent<Image>();
            item.campaignName = child(go, "Name").AddComponent<TextMeshProUGUI>();
            item.details = child(go, "Details").AddComponent<TextMeshProUGUI>();
            item.description = child(go, "Description").AddComponent<TextMeshProUGUI>();
            item.selected = child(go, "Selected");
            // The item's own Button selects the campaign, and it keeps a reference to its list
            // controller.
            UnityEventTools.AddPersistentListener(go.AddComponent<Button>().onClick, item.selectCampaign);
            return item;
        }

        static void consoleView(GameObject parent)
        {
            // The console's log and input are children of its Panel, so hiding the Panel hides
            // both.
            GameObject go = child(parent, "Console");
            ConsoleView view = go.AddComponent<ConsoleView>();
            view.viewContainer = child(go, "Panel");
            view.logText = child(view.viewContainer, "Log").AddComponent<TextMeshProUGUI>();
            view.inputField = child(view.viewContainer, "Input").AddComponent<TMP_InputField>();
        }

        static GameObject inactive(string name)
        {
            // A new GameObject goes into the active scene at the top level. Switching it off right
            // away means anything added later waits to wake.
            GameObject go = new GameObject(name);
            go.SetActive(false);
            return go;
        }

        /// <summary>
        /// Unlike the other helpers, this one is public. The false keeps the new object's local
        /// transform values.
        /// </summary>
        public static GameObject child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }
    }
}
