// The campaign screen's main tabs beside the starmap: the shipyard, and outfitting (the loadout
// selector and a loadout editor of its own). Nothing is drawn.
using JALNERO.Core.Campaign;
using JALNERO.UI.CampaignManager;
using JALNERO.UI.CampaignManager.Fitting;
using JALNERO.UI.CampaignManager.Fitting.Loadouts;
using JALNERO.UI.CampaignManager.Fitting.ShipList;
using JALNERO.UI.CampaignManager.Fitting.TechUnlocks;
using JALNERO.UI.CampaignManager.LoadoutEditor;
using JALNERO.UI.CampaignManager.Modals;
using JALNERO.UI.Tactical.ShipList.Ship;
using JALNERO.UI.Widgets.Dropdown;
using JALNERO.UI.Widgets.Tabs;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        /// The main tabs "Shipyard" (the shipyard, as the modal's) and "Outfitting" (the loadout
        /// selector the manager points at), each a panel shown when its tab is chosen.
        static void mainTabs(ManagerController manager, TabGroup panels, ModalManager modals, StrategicUIAudio audio)
        {
            shipyard(mainTab(manager, panels, "Shipyard"), modals, audio).gameObject.SetActive(true);
            manager.loadoutSelectorController = outfitting(mainTab(manager, panels, "Outfitting"), modals);
        }

        /// A main tab's panel (inactive until chosen) and its button.
        static GameObject mainTab(ManagerController manager, TabGroup panels, string name)
        {
            GameObject panel = tab(panels, name);
            panel.SetActive(false);
            // a notification's link shows the starmap panel through the tab controller, which hides the others
            panel.AddComponent<JALNERO.UI.TabPanel>();
            tabButton(manager.mainTabController.gameObject, name);
            return panel;
        }

        /// Outfitting: the mode switch between the loadout selector (shown first) and the loadout
        /// editor. The selector holds the system choice, the system's ships, the chosen ship's view,
        /// info and hangar, and its loadout list (choosing a loadout refits the ship).
        static LoadoutSelectorController outfitting(GameObject panel, ModalManager modals)
        {
            ModeSwitch modes = panel.AddComponent<ModeSwitch>();
            GameObject go = child(panel, "Loadout Selector");
            LoadoutSelectorController selector = go.AddComponent<LoadoutSelectorController>();
            modes.loadoutSelector = selector;
            modes.loadoutEditor = loadoutEditor(panel, modals);
            button(go, "Edit", modes.switchToLoadoutEditor);
            button(modes.loadoutEditor.gameObject, "Done", modes.switchToLoadoutSelector);

            locationSelect(go);
            FittingShipList ships = child(go, "Ships").AddComponent<FittingShipList>();
            ships.loadoutSelectorController = selector;
            ships.shipListItemTemplate = shipButton(ships.gameObject, "Ship").gameObject;
            selector.systemName = printer(go, "System");
            selector.systemNameDivider = child(go, "Divider");
            selector.itemViewController = itemView(go);
            selector.shipName = printer(go, "Ship Name");
            selector.shipInfo = shipInfo(go);
            selector.loadoutColumn = child(go, "Loadout Column");
            selector.loadoutListController = loadoutList(selector.loadoutColumn, new LocalizedStringTable("Strategic"), false);
            selector.hangarEditor = child(go, "Hangar");
            selector.hangarItemListController = child(selector.hangarEditor, "Hangar Fitting").AddComponent<HangarFittingListController>();
            selector.hangarItemListController.hangarItemTemplate = hangarItem(selector.hangarItemListController.gameObject);
            selector.hangarItemListController.noItemsLabel = child(selector.hangarItemListController.gameObject, "No Items");
            techUnlocks(go);
            return selector;
        }

        /// The tech unlocks (nothing in the code opens them; their namespace puts them in outfitting):
        /// each ship, turret and module of the match in its list, rebuilt each time the selector shows,
        /// with its mark or a lock, and the details (name, stats) of the one under the pointer. The
        /// mark's and the lock's placeholder art are texts ("Mark", "Locked") the player reads.
        static void techUnlocks(GameObject parent)
        {
            GameObject go = child(parent, "Tech Unlocks");
            TechUnlockController unlocks = go.AddComponent<TechUnlockController>();
            unlocks.shipList = child(go, "Ships");
            unlocks.turretList = child(go, "Turrets");
            unlocks.moduleList = child(go, "Modules");
            GameObject tech = child(go, "Tech");
            unlocks.templateItem = tech.AddComponent<TechUnlockItem>();
            unlocks.templateItem.techUnlockController = unlocks;
            unlocks.templateItem.icon = child(tech, "Icon").AddComponent<Image>();
            unlocks.templateItem.nameLabel = child(tech, "Name").AddComponent<Text>();
            unlocks.templateItem.markContainer = child(tech, "Mark");
            unlocks.templateItem.markContainer.AddComponent<Text>().text = "Mark";
            unlocks.templateItem.markLevel = child(unlocks.templateItem.markContainer, "Level").AddComponent<Text>();
            unlocks.templateItem.lockedIcon = child(tech, "Locked");
            unlocks.templateItem.lockedIcon.AddComponent<Text>().text = "Locked";
            unlocks.techUnlockData = child(go, "Details").AddComponent<TechUnlockData>();
            unlocks.techUnlockData.itemName = printer(unlocks.techUnlockData.gameObject, "Name");
            unlocks.techUnlockData.statListController = statList(unlocks.techUnlockData.gameObject, "Stats");
        }

        /// The choice of the system whose ships are outfitted: a row per system with the player's
        /// station (by its name), or the only one, fixed.
        static void locationSelect(GameObject parent)
        {
            GameObject go = child(parent, "Location");
            LocationSelectController location = go.AddComponent<LocationSelectController>();
            location.starSystemDropdownText = child(go, "Label").AddComponent<Text>();
            location.locationList = child(go, "List");
            location.starSystemTemplate = child(location.locationList, "System");
            location.starSystemTemplate.SetActive(false);
            MenuItem item = location.starSystemTemplate.AddComponent<MenuItem>();
            item.button = location.starSystemTemplate.AddComponent<UnityEngine.UI.Button>();
            item.label = child(item.gameObject, "Label").AddComponent<Text>();
            item.dropDownLabel = location.starSystemDropdownText;
            location.locationListFixed = child(go, "Fixed");
            location.locationListFixedText = location.locationListFixed.AddComponent<Text>();
        }

        /// A loadout list, closed until its Loadout button opens it (choosing a loadout closes it):
        /// a row per loadout and the create button (a blank loadout, or a copy of the ship's fitting).
        static LoadoutListController loadoutList(GameObject parent, LocalizedStringTable strings, bool blank)
        {
            LoadoutListController loadouts = child(parent, "Loadouts").AddComponent<LoadoutListController>();
            loadouts.gameObject.SetActive(false);
            loadouts.strategicStringTable = strings;
            loadouts.listContainer = child(loadouts.gameObject, "List");
            loadouts.unavailableNotice = child(loadouts.gameObject, "Unavailable");
            loadouts.loadoutButtonTemplate = loadoutButton(loadouts.listContainer, loadouts);
            loadouts.createButton = button(loadouts.listContainer, "Create", blank ? (UnityAction)loadouts.createNewBlank : loadouts.createNew).gameObject;
            UnityEventTools.AddBoolPersistentListener(button(parent, "Loadout", null).onClick, loadouts.gameObject.SetActive, true);
            return loadouts;
        }
    }
}
