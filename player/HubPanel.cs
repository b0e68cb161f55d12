// The starmap's hub data panel: what a click on a system shows (its name, income, resources, location
// effects, mission, and the Fleets and Station tabs), with the rows its fleets are listed in.
using System.Collections.Generic;
using JALNERO.Core.Common.UI;
using JALNERO.UI.Buttons;
using JALNERO.UI.CampaignManager;
using JALNERO.UI.CampaignManager.Modals;
using JALNERO.UI.CampaignManager.Starmap;
using JALNERO.UI.CampaignManager.Starmap.HubData;
using JALNERO.UI.CampaignManager.Starmap.Hubs;
using JALNERO.UI.CampaignManager.Starmap.ModuleEditor;
using JALNERO.UI.Widgets.Tabs;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        /// The hub data panel the starmap's hubs select into: the selected system's name and icon,
        /// income, resources, location effects and mission, and its tabs (Fleets: a row per faction,
        /// a row per fleet, a ship per item; Station), each as the panel's code reads it.
        static HubDataManager hubPanel(GameObject parent, StarmapUI starmap, ModalManager modals, StrategicUIAudio audio)
        {
            GameObject go = rect(parent, "Hub Data");
            HubDataManager panel = go.AddComponent<HubDataManager>();
            // The starmap keeps a reference to this root object, and campaignCounters and
            // notifications later fetch the HubDataManager from it with GetComponent, so hubPanel
            // has to run before those builders or their lookups find nothing.
            starmap.hubDataContainer = go;
            // The link runs both ways: the starmap holds the panel's object and the panel holds
            // the starmap.
            panel.starMap = starmap;
            panel.strategicUIAudio = audio;
            // No Hub Selected and Hub Info are siblings under the root, while the tabs built below
            // are also children of the root rather than of Hub Info.
            panel.noHubSelected = child(go, "No Hub Selected");
            panel.hubInfoContainer = child(go, "Hub Info");
            // Everything from here to the mission summary is parented under Hub Info.
            GameObject info = panel.hubInfoContainer;
            // The selected system's icon reuses the starmap's Hub component, with its star image
            // on the same object.
            panel.hubIcon = child(info, "Hub Icon").AddComponent<Hub>();
            panel.hubIcon.starImage = panel.hubIcon.gameObject.AddComponent<Image>();
            panel.hubName = printer(info, "Name");
            panel.noData = child(info, "No Data");
            panel.lowPowerMessage = child(info, "Low Power");
            // The three counts are children of the Production object, found back through the
            // controller's gameObject.
            panel.productionInfoController = child(info, "Production").AddComponent<ProductionInfoController>();
            panel.productionInfoController.resourcesCount = child(panel.productionInfoController.gameObject, "Resources").AddComponent<TextMeshProUGUI>();
            panel.productionInfoController.protomatterCount = child(panel.productionInfoController.gameObject, "Protomatter").AddComponent<TextMeshProUGUI>();
            panel.productionInfoController.researchCount = child(panel.productionInfoController.gameObject, "Research").AddComponent<TextMeshProUGUI>();
            // Available and Depleted each hold a child named Amount, so the two counts can only be
            // told apart by their container.
            ResourcesInfoController resources = child(info, "Unmined").AddComponent<ResourcesInfoController>();
            resources.resourcesAvailableContainer = child(resources.gameObject, "Available");
            resources.resourcesCount = child(resources.resourcesAvailableContainer, "Amount").AddComponent<TextMeshProUGUI>();
            resources.resourcesDepletedContainer = child(resources.gameObject, "Depleted");
            resources.resourcesDepletedCount = child(resources.resourcesDepletedContainer, "Amount").AddComponent<TextMeshProUGUI>();
            panel.resourcesInfoController = resources;
            panel.locationEffectList = child(info, "Location Effects").AddComponent<LocationEffectList>();
            // The effect row template is built inside the list object itself.
            panel.locationEffectList.locationEffectItemTemplate = locationEffect(panel.locationEffectList.gameObject);
            panel.missionMiniInfoController = missionMiniInfo(info);

            // The tabs stay active beside the system's info, so their panels are known before the first selection.
            panel.tabButtons = child(go, "Tabs").AddComponent<TabButtonGroup>();
            // The tab panels sit on a sibling object, Tab Panels, not under Tabs; the button group
            // reaches them only through its tabGroup field.
            panel.tabButtons.tabGroup = child(go, "Tab Panels").AddComponent<TabGroup>();
            // The buttons use the same names, Fleets and Station, as the panels that tab makes
            // below.
            panel.fleetButton = tabButton(panel.tabButtons.gameObject, "Fleets").gameObject;
            panel.stationButton = tabButton(panel.tabButtons.gameObject, "Station").gameObject;
            // The low power mark is a child of the Station tab button.
            panel.lowPowerTabIcon = child(panel.stationButton, "Low Power");
            // The Fleets tab panel is itself the faction container, so faction rows are created
            // inside the tab.
            panel.factionContainer = tab(panel.tabButtons.tabGroup, "Fleets");
            // Drag Slot is created as an argument before factionRow runs, as the root's last
            // child, so under Unity's UI ordering it is drawn above its siblings; the same object
            // reaches every ship's drag handler.
            panel.factionTemplate = factionRow(panel.factionContainer, panel, rect(go, "Drag Slot"));
            // The Station tab's panel object carries the StationController directly rather than a
            // child of it.
            panel.stationController = stationPanel(tab(panel.tabButtons.tabGroup, "Station"), modals);
            return panel;
        }

        /// <summary>
        /// Makes a tab panel under the group and tags it with the same string as both its object
        /// name and its tabName, so tab(group, "Fleets") yields an object "Fleets" whose
        /// TabGroupTab reads "Fleets".
        /// </summary>
        static GameObject tab(TabGroup group, string tabName)
        {
            GameObject go = rect(group.gameObject, tabName);
            go.AddComponent<TabGroupTab>().tabName = tabName;
            return go;
        }

        /// A faction's row: its name and colours, its fleets' rows and the drop zone that makes a new
        /// fleet of a ship dropped on it (shown while a ship is dragged).
        static GameObject factionRow(GameObject parent, HubDataManager panel, GameObject dragSlot)
        {
            GameObject go = rect(parent, "Faction");
            FactionContainer faction = go.AddComponent<FactionContainer>();
            faction.factionName = printer(go, "Name").gameObject;
            faction.factionColor = child(go, "Colour").AddComponent<Image>();
            faction.factionSecondColor = child(go, "Second Colour").AddComponent<Image>();
            faction.factionFleetContainer = rect(go, "Fleets");
            GameObject zone = rect(go, "Drop Zone");
            // The drop zone starts hidden.
            zone.SetActive(false);
            // The dropper lies two levels down, in New Fleet Zone under Drop Zone, and points back
            // to its faction.
            FleetDropper dropper = rect(zone, "New Fleet Zone").AddComponent<FleetDropper>();
            dropper.factionContainer = faction;
            // The one dropper is passed into the fleet template, so each fleet's ship drag handler
            // shares the faction's dropper.
            faction.factionFleetTemplate = fleetRow(faction.factionFleetContainer, panel, dropper, dragSlot);
            return go;
        }

        /// A fleet's row, labelled with its name: the name field its Rename button opens, the tick box
        /// that selects it, its marks and its ships; a ship dropped on it joins the fleet.
        static GameObject fleetRow(GameObject parent, HubDataManager panel, FleetDropper dropper, GameObject dragSlot)
        {
            GameObject go = rect(parent, "Fleet");
            FactionFleet fleet = go.AddComponent<FactionFleet>();
            fleet.hubDataManager = panel;
            fleet.fleetDropper = dropper;
            fleet.fleetName = child(go, "Name").AddComponent<TextMeshProUGUI>();
            fleet.fleetNameField = child(go, "Name Field").AddComponent<TMP_InputField>();
            // onEndEdit carries the typed string, but a void persistent listener calls endEdit
            // with no argument, so endEdit must read the field itself.
            UnityEventTools.AddVoidPersistentListener(fleet.fleetNameField.onEndEdit, fleet.endEdit);
            // The hover image is an Image added to the Rename button's own object.
            fleet.fleetNameHoverImage = button(go, "Rename", fleet.activateEditField).gameObject.AddComponent<Image>();
            // The tick box is kept as its GameObject; its Check image is the mark that shows
            // selection.
            fleet.checkBox = button(go, "Checkbox", fleet.checkboxClick).gameObject;
            fleet.selectedCheck = child(fleet.checkBox, "Check").AddComponent<Image>();
            fleet.selected = child(go, "Selected").AddComponent<Image>();
            fleet.repairIcon = child(go, "Repair");
            fleet.retreatingBox = child(go, "Retreating");

            // The Ships container is made inline and not stored; only the Ship template inside it
            // is kept.
            GameObject ship = rect(rect(go, "Ships"), "Ship");
            FleetItem item = ship.AddComponent<FleetItem>();
            item.factionFleet = fleet;
            item.icon = child(ship, "Icon").AddComponent<Image>();
            item.countText = child(ship, "Count").AddComponent<Text>();
            item.rankIcon = child(ship, "Rank").AddComponent<Image>();
            item.healthBarController = child(ship, "Health").AddComponent<BarController>();
            // The health bar's Image is on the same object as its BarController.
            item.healthBarController.bar = item.healthBarController.gameObject.AddComponent<Image>();
            item.missingTurretsImage = child(ship, "Missing Turrets").AddComponent<Image>();
            item.hoverImage = child(ship, "Hover").AddComponent<Image>();
            item.shipInfo = shipInfo(ship);
            // The ship's info panel starts hidden.
            item.shipInfo.gameObject.SetActive(false);
            // The drag handler gets the item, the faction's dropper and the shared Drag Slot.
            item.fleetItemDragHandler = ship.AddComponent<FleetItemDragHandler>();
            item.fleetItemDragHandler.fleetItem = item;
            item.fleetItemDragHandler.fleetDropper = dropper;
            item.fleetItemDragHandler.dragSlot = dragSlot;
            // The template kept is the ship's GameObject, not its FleetItem.
            fleet.fleetItemTemplate = ship;
            return go;
        }

        /// A location effect's row: name, icon, colours, value, tooltips and the stations it needs.
        static LocationEffectItem locationEffect(GameObject parent)
        {
            GameObject go = child(parent, "Effect");
            LocationEffectItem item = go.AddComponent<LocationEffectItem>();
            item.effectName = child(go, "Name").AddComponent<TextMeshProUGUI>();
            item.icon = child(go, "Icon").AddComponent<Image>();
            item.border = child(go, "Border").AddComponent<Image>();
            item.background = child(go, "Background").AddComponent<Image>();
            item.effectValue = child(go, "Value").AddComponent<TextMeshProUGUI>();
            // Two children named Tooltip are made: one on the row for the description, one under
            // the value text for the value.
            item.descriptionToolTip = tooltip(go);
            item.valueToolTip = tooltip(item.effectValue.gameObject);
            item.requirementContainer = child(go, "Requirements");
            // The requirement template keeps its image, tooltip, tick and canvas group on or under
            // one Station object.
            GameObject requirement = child(item.requirementContainer, "Station");
            item.locationEffectRequirementItemTemplate = requirement.AddComponent<LocationEffectRequirementItem>();
            item.locationEffectRequirementItemTemplate.requirementIcon = requirement.AddComponent<Image>();
            item.locationEffectRequirementItemTemplate.configurableTooltip = tooltip(requirement);
            item.locationEffectRequirementItemTemplate.tick = child(requirement, "Tick");
            item.locationEffectRequirementItemTemplate.canvasGroup = requirement.AddComponent<CanvasGroup>();
            return item;
        }

        /// The system's mission summary: its mission and battle buttons, enemy deploy warning and message.
        static MissionMiniInfoController missionMiniInfo(GameObject parent)
        {
            GameObject go = child(parent, "Mission Summary");
            MissionMiniInfoController mini = go.AddComponent<MissionMiniInfoController>();
            // Mission and Battle both call viewDetails; only which button is shown tells them
            // apart.
            mini.missionButton = button(go, "Mission", mini.viewDetails).gameObject;
            mini.battleButton = button(go, "Battle", mini.viewDetails).gameObject;
            mini.missionSpawnInfo = missionSpawnInfo(go);
            mini.missionInfoMessage = child(go, "Message").AddComponent<TextMeshProUGUI>();
            return mini;
        }

        /// The system's station: the station (its name, image, links, modules, build under way and
        /// change buttons), the offer to buy one, or the one being built.
        static StationController stationPanel(GameObject go, ModalManager modals)
        {
            StationController station = go.AddComponent<StationController>();
            station.modalManager = modals;
            station.stationContainer = child(go, "Station");
            GameObject s = station.stationContainer;
            station.stationImage = child(s, "Image").AddComponent<Image>();
            station.stationName = child(s, "Name").AddComponent<TextMeshProUGUI>();
            // Fitting and Construction are kept as Buttons, not GameObjects.
            station.stationFittingLink = button(s, "Fitting", station.outfittingButtonPressed);
            station.constructionLink = button(s, "Construction", station.constructionButtonPressed);
            station.yesConstruction = child(s, "Building");
            // The construction view is built with a null second argument, and amInShipyardScreen
            // is cleared right after it returns.
            station.underConstructionController = underConstruction(station.yesConstruction, null);
            station.underConstructionController.amInShipyardScreen = false;
            station.noConstruction = child(s, "Not Building");
            station.notAuthedConstruction = child(s, "Not Authorised");
            // Change Station and Purchase Station both call stationConstructionButtonPressed.
            station.changeStationButton = button(s, "Change Station", station.stationConstructionButtonPressed).gameObject;
            station.changeStationButtonUnavailable = child(s, "Change Station Unavailable");
            station.changeStationButtonNotAuthed = child(s, "Change Station Not Authorised");
            // The module editor is parented under the Station container, beside its image and
            // name.
            station.moduleList = moduleEditor(s);

            // No Station is a sibling of Station, holding the purchase offer and its four reason
            // texts.
            station.noStationContainer = child(go, "No Station");
            GameObject none = station.noStationContainer;
            station.stationPurchaseLink = button(none, "Purchase Station", station.stationConstructionButtonPressed);
            station.completeMissionText = child(none, "Complete Mission").AddComponent<TextMeshProUGUI>();
            station.cannotBuildHereText = child(none, "Cannot Build Here").AddComponent<TextMeshProUGUI>();
            station.notAuthorisedToBuildText = child(none, "Not Authorised").AddComponent<TextMeshProUGUI>();
            station.insufficientFundsText = child(none, "Insufficient Funds").AddComponent<TextMeshProUGUI>();

            // A third container holds a second construction view, also marked as outside the
            // shipyard screen.
            station.buildingStationContainer = child(go, "Station Building");
            station.stationUnderConstructionController = underConstruction(station.buildingStationContainer, null);
            station.stationUnderConstructionController.amInShipyardScreen = false;
            return station;
        }

        /// The station's module editor: a slot per module port (labelled, as its tooltip, with the
        /// module fitted or the types the port takes), the stats of the one under the pointer, and
        /// the modules a clicked slot can take (labelled with their names), one of which is fitted
        /// and paid for when clicked.
        static ModuleList moduleEditor(GameObject parent)
        {
            // Modules, Module Stats and Available Modules are built as siblings under the same
            // parent.
            ModuleList list = child(parent, "Modules").AddComponent<ModuleList>();
            list.moduleTemplate = moduleButton(list.gameObject);
            list.statListContainer = child(parent, "Module Stats");
            list.statListController = statList(list.statListContainer, "Stats");
            AvailableModuleList available = child(parent, "Available Modules").AddComponent<AvailableModuleList>();
            // The buttons list and the colour items start empty rather than null.
            available.buttons = new List<ConfigurableButton>();
            available.colorSettableItems = new Image[0];
            available.availableModuleListContainer = child(available.gameObject, "List");
            // The available module template sits under List, while the list's own stats and empty
            // message are siblings of List.
            available.moduleTemplate = moduleButton(available.availableModuleListContainer);
            available.statListController = statList(available.gameObject, "Stats");
            available.noModulesAvailableMessage = child(available.gameObject, "No Modules Available");
            // The audio source is added to the available list's own object.
            available.audioSource = available.gameObject.AddComponent<AudioSource>();
            list.availableModuleList = available;
            return list;
        }

        /// <summary>
        /// Builds a module slot as a ConfigurableButton's GameObject filled by portContents;
        /// moduleEditor uses it twice, for the fitted slot template and the available module
        /// template, so both share one layout.
        /// </summary>
        static GameObject moduleButton(GameObject parent)
        {
            GameObject go = configurableButton(parent, "Module").gameObject;
            portContents(go);
            return go;
        }

        /// The enemy deploy warning of a system's mission.
        static MissionSpawnInfo missionSpawnInfo(GameObject parent)
        {
            MissionSpawnInfo info = child(parent, "Enemy Deploy").AddComponent<MissionSpawnInfo>();
            // The deploy warning's text is on the same object as MissionSpawnInfo.
            info.shipGeneratorDescription = info.gameObject.AddComponent<TextMeshProUGUI>();
            // The Unity Localization string table is referred to by its collection name,
            // Strategic.
            info.strategicStrings = new LocalizedStringTable("Strategic");
            return info;
        }

        /// <summary>
        /// Adds a child named Tooltip with a Label text under the given parent; locationEffect
        /// calls it three times.
        /// </summary>
        static ConfigurableTooltip tooltip(GameObject parent)
        {
            ConfigurableTooltip t = child(parent, "Tooltip").AddComponent<ConfigurableTooltip>();
            t.label = child(t.gameObject, "Label").AddComponent<TextMeshProUGUI>();
            return t;
        }
    }
}
