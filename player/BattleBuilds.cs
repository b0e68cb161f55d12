// The battle's builds and carriers: the build queues panel (a queue per neighbouring station's
// yard, with its build options and their ship tooltip, the build in progress, the queued tiles and
// the ships above the starting fleet), the modal manager that shows it and the button (B) that
// opens it; the carrier panel with its hangar rows (squadron, docked actions, the empty slot's
// fighter build) and the launch-all and dock-all buttons (Shift+T, Shift+R).
using System.Collections.Generic;
using JALNERO.Core.Common.UI;
using JALNERO.Core.Tactical.Tutorial;
using JALNERO.Core.Tactical.UI.CarrierManager;
using JALNERO.Core.Tactical.UI.StationManager;
using JALNERO.Tactical.UI.Modals;
using JALNERO.UI.Buttons;
using JALNERO.UI.Common.FighterBuildList;
using JALNERO.UI.Tactical.CarrierManager;
using JALNERO.UI.Tactical.ShipBuild;
using JALNERO.UI.Tactical.ShipList.Ship;
using JALNERO.UI.Tactical.StationManager;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        /// The build queues panel (inactive until opened): the queue template, the excess ships,
        /// Close; the modal manager with its overlays (a click on the overlay closes it); and the
        /// Build Queues button (B) in the controls, which toggles it.
        static BuildQueuesUI buildQueues(GameObject parent, GameObject controls)
        {
            GameObject go = rect(parent, "Queues");
            go.SetActive(false);
            BuildQueuesUI queues = go.AddComponent<BuildQueuesUI>();
            queues.queueItemTemplate = buildQueue(go);
            button(go, "Close", queues.close);
            ExcessDisplay excess = child(go, "Excess").AddComponent<ExcessDisplay>();
            excess.shipCount = child(excess.gameObject, "Count").AddComponent<TextMeshProUGUI>();
            excess.warningSymbol = child(excess.gameObject, "Warning");
            ExcessItem item = child(excess.gameObject, "Ship").AddComponent<ExcessItem>();
            item.shipName = child(item.gameObject, "Name").AddComponent<TextMeshProUGUI>();
            item.excessCountField = child(item.gameObject, "Excess").AddComponent<TextMeshProUGUI>();
            item.shipImage = child(item.gameObject, "Image").AddComponent<Image>();
            excess.excessItemTemplate = item;

            TacticalModalManager modals = child(parent, "Modals").AddComponent<TacticalModalManager>();
            modals.buildQueuesUi = queues;
            modals.modalOverlay = button(modals.gameObject, "Overlay", modals.close).gameObject;
            modals.modalOverlayInvisible = child(modals.gameObject, "Overlay Invisible");
            modals.modalOverlay.SetActive(false);
            modals.modalOverlayInvisible.SetActive(false);

            ConfigurableButton open = configurableButton(controls, "Build Queues");
            open.shortcut = "OpenBuildQueues";
            UnityEditor.Events.UnityEventTools.AddPersistentListener(open.button.onClick, queues.toggle);
            return queues;
        }

        /// A yard's queue (the template): the system's name first (the label its row is found by),
        /// the station, the loadouts it builds, the build in progress, the queued tiles and blanks.
        static BuildManagerUIController buildQueue(GameObject parent)
        {
            GameObject go = rect(parent, "Queue");
            go.SetActive(false);
            BuildManagerUIController queue = go.AddComponent<BuildManagerUIController>();
            queue.systemName = child(go, "System").AddComponent<TextMeshProUGUI>();
            queue.stationImage = child(go, "Station").AddComponent<Image>();
            queue.inactiveBg = go.AddComponent<CanvasGroup>();
            queue.noShipyardsMessage = child(go, "No Shipyards");
            queue.interfaceContainer = rect(go, "Interface");
            queue.buildItemTemplate = buildOption(rect(queue.interfaceContainer, "Options"));
            GameObject tiles = rect(queue.interfaceContainer, "Tiles");
            queue.currentItemTemplate = queueTile(tiles, "Current", true);
            queue.buildQueueItemTemplate = queueTile(tiles, "Queued", false);
            queue.blankTemplate = child(tiles, "Blank");
            return queue;
        }

        /// A loadout the yard builds: its name first (the label a click finds it by), hull, cost,
        /// picture; a click queues it, hovering shows the ship's tooltip.
        static BuildOptionUI buildOption(GameObject parent)
        {
            GameObject go = rect(parent, "Option");
            BuildOptionUI option = go.AddComponent<BuildOptionUI>();
            option.shipName = child(go, "Name").AddComponent<TextMeshProUGUI>();
            option.shipHullName = child(go, "Hull").AddComponent<TextMeshProUGUI>();
            option.shipCost = child(go, "Cost").AddComponent<TextMeshProUGUI>();
            option.shipIcon = child(go, "Icon").AddComponent<Image>();
            go.AddComponent<Button>();
            GameObject tip = rect(go, "Ship Tooltip");
            tip.SetActive(false);
            option.toolTip = tip.AddComponent<ConfigurableAdvancedTooltip>();
            option.toolTip.label = child(tip, "Label").AddComponent<TextMeshProUGUI>();
            ShipInfoTooltip info = tip.AddComponent<ShipInfoTooltip>();
            info.loadoutName = child(tip, "Loadout").AddComponent<TextMeshProUGUI>();
            info.moduleList = child(tip, "Modules").AddComponent<ModuleList>();
            info.moduleList.template = attributeItem(info.moduleList.gameObject);
            info.weaponList = child(tip, "Weapons").AddComponent<WeaponList>();
            info.weaponList.template = attributeItem(info.weaponList.gameObject);
            info.iconList = iconList(tip);
            return option;
        }

        /// A queue tile: the count, picture, progress, Cancel (shown on hover) and Promote.
        static BuildQueueUIItem queueTile(GameObject parent, string name, bool displayed)
        {
            GameObject go = rect(parent, name);
            BuildQueueUIItem tile = go.AddComponent<BuildQueueUIItem>();
            tile.isDisplayedItem = displayed;
            tile.itemName = child(go, "Count").AddComponent<Text>();
            tile.itemImage = rect(go, "Image").AddComponent<Image>();
            tile.progressBar = rect(go, "Progress").AddComponent<Image>();
            tile.progressBarOuter = rect(go, "Progress Outer").AddComponent<Image>();
            tile.cancelButton = button(go, "Cancel", tile.clickCancel).gameObject;
            tile.cancelButton.SetActive(false);
            button(go, "Promote", tile.clickPromote);
            return tile;
        }

        /// The selected carriers: the carrier's picture and rank, a row per hangar slot (the
        /// template), an icon per carrier when several are selected (the template), Previous, Next,
        /// and Launch All (Shift+T), Dock All (Shift+R).
        static CarrierManagerController carrierPanel(GameObject parent)
        {
            GameObject go = rect(parent, "Carrier Panel");
            CarrierManagerController carriers = go.AddComponent<CarrierManagerController>();
            carriers.noCarriersLabel = child(go, "No Carriers");
            carriers.carrierImage = child(go, "Carrier Image").AddComponent<Image>();
            carriers.carrierRankImage = child(go, "Rank").AddComponent<Image>();
            button(carriers.carrierImage.gameObject, "Focus", carriers.iconClick);
            carriers.carrierContent = child(go, "Content").AddComponent<Text>();
            carriers.carrierContent.gameObject.SetActive(false);
            carriers.singleCarrierControls = rect(go, "Hangar");
            carriers.templateHangarItem = hangarRow(carriers.singleCarrierControls, carriers);
            carriers.multiCarrierControls = rect(go, "Carriers");
            CarrierItem icon = child(carriers.multiCarrierControls, "Carrier").AddComponent<CarrierItem>();
            icon.carrierImage = icon.gameObject.AddComponent<Image>();
            carriers.multiCarrierItemTemplate = icon;
            carriers.buttons = rect(go, "Buttons");
            button(carriers.buttons, "Previous", carriers.prevClick);
            button(carriers.buttons, "Next", carriers.nextClick);
            ConfigurableButton launch = configurableButton(carriers.buttons, "Launch All");
            launch.shortcut = "OrderLaunchAll";
            UnityEditor.Events.UnityEventTools.AddPersistentListener(launch.button.onClick, carriers.launchAll);
            ConfigurableButton dock = configurableButton(carriers.buttons, "Dock All");
            dock.shortcut = "OrderDockAll";
            UnityEditor.Events.UnityEventTools.AddPersistentListener(dock.button.onClick, carriers.dockAll);
            return carriers;
        }

        /// A hangar slot's row (the template): the squadron (its units, docked mark, progress,
        /// launch and repair marks; a click selects it or opens Launch and Retire), or the empty
        /// slot: Build Fighter, Change (the fighter list) and Cancel Build.
        static HangarItem hangarRow(GameObject parent, CarrierManagerController carriers)
        {
            GameObject go = rect(parent, "Slot");
            HangarItem row = go.AddComponent<HangarItem>();
            row.carrierManagerController = carriers;
            row.tutorialElement = go.AddComponent<TutorialElement>();
            row.aliveState = rect(go, "Squadron");
            row.aliveState.AddComponent<Button>();
            row.aliveState.AddComponent<SquadronButtonHandler>().hangarItem = row;
            row.fighterImage = child(row.aliveState, "Fighter").AddComponent<Image>();
            row.dockedIndicator = child(row.aliveState, "Docked").AddComponent<Image>();
            row.selectedImage = child(row.aliveState, "Selected").AddComponent<Image>();
            row.launchIcon = child(row.aliveState, "Launching");
            row.repairIcon = child(row.aliveState, "Repair").AddComponent<Image>();
            row.unitsContainer = rect(row.aliveState, "Units");
            row.hangarItemUnitTemplate = child(row.unitsContainer, "Unit").AddComponent<HangarItemUnit>();
            row.hangarItemUnitTemplate.activeLight = child(row.hangarItemUnitTemplate.gameObject, "Light").AddComponent<Image>();
            row.progressBarContainer = child(row.aliveState, "Progress");
            row.progressBar = child(row.progressBarContainer, "Bar").AddComponent<Image>();
            row.dockedActionsMenu = child(go, "Docked Actions").AddComponent<DockedActionsMenu>();
            row.dockedActionsMenu.hangarItem = row;
            button(row.dockedActionsMenu.gameObject, "Launch", row.dockedActionsMenu.launchButtonClick);
            button(row.dockedActionsMenu.gameObject, "Retire", row.dockedActionsMenu.retireButtonClick);

            row.destroyedState = rect(go, "Empty");
            HangarItemBuildController build = row.destroyedState.AddComponent<HangarItemBuildController>();
            build.hangarItem = row;
            build.buildButton = button(row.destroyedState, "Build Fighter", build.buildButtonHandler);
            build.buildImage = child(build.buildButton.gameObject, "Image").AddComponent<Image>();
            build.buildImageUnavailable = child(build.buildButton.gameObject, "Unavailable").AddComponent<Image>();
            build.buildCostContainer = child(build.buildButton.gameObject, "Cost");
            build.buildCost = child(build.buildCostContainer, "Value").AddComponent<TextMeshProUGUI>();
            button(row.destroyedState, "Change", build.changeButtonHandler);
            button(row.destroyedState, "Cancel Build", build.cancelBuildHandler);
            build.fighterBuildListController = fighterList(row.destroyedState);
            row.hangarItemBuildController = build;
            return row;
        }
    }
}
