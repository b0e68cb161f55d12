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
using JALNERO.Core.Supervisor;
using JALNERO.Menu;
using JALNERO.UI.SystemMenus;
using JALNERO.UI.SystemMenus.CustomCampaigns;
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
    public static class Scenes
    {
        public const string mainMenu = "mainMenu";

        public static void register()
        {
            Host.RegisterScene(mainMenu, buildMainMenu);
            Host.RegisterScene("!supervisor", buildSupervisor);
            Host.RegisterScene("manager", buildManager);
            Host.RegisterScene("battle", scene => { });
            Host.RegisterScene("credits", buildCredits);
        }

        /// Title screen: the title menu (boots the game), the locale loader, the home screen's launch
        /// buttons with their fader and custom campaign list, the mod browser, the system menus (load,
        /// options, skirmish and sector assault setups), the console view and the Steam client.
        static void buildMainMenu(Scene scene)
        {
            GameObject root = inactive("Main Menu");

            TitleMenu title = child(root, "Title").AddComponent<TitleMenu>();
            title.logo = child(title.gameObject, "Logo");
            title.logoText = child(title.gameObject, "Logo Text");
            title.versionNumber = child(title.gameObject, "Version").AddComponent<Text>();
            child(root, "Locale Init").AddComponent<LocaleInit>().strategicStrings = new LocalizedStringTable();

            HomeScreenMenuController home = child(root, "Home Screen").AddComponent<HomeScreenMenuController>();
            home.demoPromoButton = child(home.gameObject, "Demo Promo Button");
            home.demoPromoScreen = child(home.gameObject, "Demo Promo Screen");
            home.fader = fader(root);
            home.customCampaignListController = customCampaignList(root, home);
            button(home.gameObject, "Story", home.launchStoryCampaignGame);
            button(home.gameObject, "Prelude", home.launchPreludeCampaignGame);
            button(home.gameObject, "Custom", home.openCustomMenu);
            button(home.gameObject, "Credits", home.launchCredits);
            button(home.gameObject, "Quit", home.quitGame);
            button(home.gameObject, "Performance Test", home.launchPerformanceTest);
            button(home.gameObject, "Web Page", child(home.gameObject, "Web Page Launcher").AddComponent<WebPageLauncher>().go);
            GameObject browser = child(root, "Mod Browser");
            browser.SetActive(false);
            browser.AddComponent<CustomCampaignBrowserManager>().returnTo = home.gameObject;
            Button mods = button(home.gameObject, "Mods", null);
            UnityEventTools.AddBoolPersistentListener(mods.onClick, home.gameObject.SetActive, false);
            UnityEventTools.AddBoolPersistentListener(mods.onClick, browser.SetActive, true);
            SystemMenuController menu = systemMenus(root, SystemMenuController.OperatingMode.HomeScreen, home);
            button(home.gameObject, "Load", menu.goLoad);
            menu.optionsController = options(root, menu);
            title.optionsController = menu.optionsController;
            title.optionsScreen = menu.optionsController.gameObject;
            button(home.gameObject, "Options", menu.goOptions);
            menu.skirmishSetupController = skirmishSetup(root, menu);
            button(home.gameObject, "Skirmish", menu.goSkirmishSetup);
            menu.sectorAssaultSetupController = sectorAssaultSetup(root, menu, home.fader);
            button(home.gameObject, "Sector Assault", menu.goSectorAssaultSetup);

            consoleView(root);
            root.SetActive(true);
            new GameObject("Steam").AddComponent<JALNOTO.Platform.SteamClient>();
        }

        /// Host scene of a match: the scene loader, the loading screen and the console view.
        static void buildSupervisor(Scene scene)
        {
            GameObject root = inactive("Supervisor");
            child(root, "Scene Loader").AddComponent<SceneLoader>();

            GameObject loading = child(root, "Loading Screen");
            loading.tag = "LoadingScreen";
            LoadingScreenManager manager = loading.AddComponent<LoadingScreenManager>();
            manager.preloadProgressContainer = child(loading, "Progress");
            manager.preloadProgressBar = child(manager.preloadProgressContainer, "Bar").AddComponent<Image>();
            manager.preloadLabel = child(manager.preloadProgressContainer, "Label").AddComponent<Text>();
            manager.fader = fader(loading);

            consoleView(root);
            root.SetActive(true);
        }

        /// Campaign manager: the components that run the campaign and need no drawn UI.
        static void buildManager(Scene scene)
        {
            GameObject root = inactive("Manager");
            child(root, "State Controller").AddComponent<StateController>();
            child(root, "Autosave").AddComponent<AutosaveController>();
            root.SetActive(true);
        }

        /// The credits: the credits' brain (Escape goes back to the title) and the roll of its two lines.
        static void buildCredits(Scene scene)
        {
            GameObject root = inactive("Credits");
            root.AddComponent<CreditsBrain>();
            Credits credits = child(root, "Roll").AddComponent<Credits>();
            credits.creditPairs = new[] {
                new CreditPair { roleName = "Credits", roleNameTranslation = new LocalizedString(), roleCredit = new string[0] },
                new CreditPair { roleName = "Thanks for playing", roleNameTranslation = new LocalizedString(), roleCredit = new string[0] } };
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
            go.SetActive(false);
            OptionsController o = go.AddComponent<OptionsController>();
            o.systemMenuController = menu;
            o.controlsStringTable = new LocalizedStringTable();
            o.menuStringTable = new LocalizedStringTable();
            GameObject bindings = child(go, "Bindings");
            o.bindingCategoryTemplate = child(bindings, "Category");
            o.bindingCategoryTemplate.AddComponent<Text>();
            o.bindingItemTemplate = child(bindings, "Binding");
            BindingItem item = o.bindingItemTemplate.AddComponent<BindingItem>();
            item.optionsController = o;
            item.bindingName = child(item.gameObject, "Name").AddComponent<Text>();
            item.binding1 = child(item.gameObject, "Primary Key").AddComponent<Text>();
            item.binding2 = child(item.gameObject, "Secondary Key").AddComponent<Text>();
            UnityEventTools.AddIntPersistentListener(button(item.gameObject, "Primary", null).onClick, item.bindClick, 1);
            UnityEventTools.AddIntPersistentListener(button(item.gameObject, "Secondary", null).onClick, item.bindClick, 2);
            GameObject capture = child(go, "Key Capture");
            capture.SetActive(false);
            o.bindingController = capture.AddComponent<BindingController>();
            o.bindingController.optionsController = o;
            o.bindingController.bindingName = child(capture, "Name").AddComponent<Text>();
            o.bindingController.keyFeedback = child(capture, "Keys").AddComponent<Text>();
            o.languageLockedInfo = child(go, "Language Locked");
            o.gameOptionsTab = child(go, "Game Tab");
            o.customOptionsContainer = child(go, "Custom");
            o.languagesDropDown = dropdown(o.gameOptionsTab, "Language", o.languageSelected);
            o.resolutionDropDown = dropdown(go, "Resolution", o.resolutionSelected);
            o.qualityPresetDropDown = dropdown(go, "Quality", o.qualityPresetChange);
            o.vSyncDropDown = dropdown(o.customOptionsContainer, "VSync", o.vSyncChange);
            o.textureResolutionDropDown = dropdown(o.customOptionsContainer, "Textures", o.textureResolutionChange);
            o.antiAliasingDropDown = dropdown(o.customOptionsContainer, "Anti Aliasing", o.antiAliasingChange);
            o.shadowModeDropDown = dropdown(o.customOptionsContainer, "Shadows", o.shadowChange);
            o.shadowResolutionDropDown = dropdown(o.customOptionsContainer, "Shadow Resolution", o.shadowResolutionChange);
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
            Button back = button(go, "Back", o.cancel);
            UnityEventTools.AddPersistentListener(back.onClick, menu.goTop);
            return o;
        }

        /// The skirmish setup: the objective list (a row per objective) and launch.
        static SkirmishSetupController skirmishSetup(GameObject parent, SystemMenuController menu)
        {
            GameObject go = child(parent, "Skirmish Setup");
            go.SetActive(false);
            SkirmishSetupController setup = go.AddComponent<SkirmishSetupController>();
            setup.resourceValue = child(go, "Resources").AddComponent<InputField>();
            UnityEventTools.AddPersistentListener(setup.resourceValue.onEndEdit, setup.onResourcesChange);
            ObjectiveTypeSelectController objectives = child(go, "Objective Type").AddComponent<ObjectiveTypeSelectController>();
            objectives.skirmishSetupController = setup;
            objectives.objectiveTypeDropdownText = child(objectives.gameObject, "Label").AddComponent<Text>();
            objectives.objectiveTypeList = child(objectives.gameObject, "List");
            objectives.objectiveTypeTemplate = child(objectives.objectiveTypeList, "Objective");
            objectives.objectiveTypeTemplate.SetActive(false);
            JALNERO.UI.Widgets.Dropdown.MenuItem item = objectives.objectiveTypeTemplate.AddComponent<JALNERO.UI.Widgets.Dropdown.MenuItem>();
            item.button = objectives.objectiveTypeTemplate.AddComponent<Button>();
            item.label = child(item.gameObject, "Label").AddComponent<Text>();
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
            go.SetActive(false);
            SectorAssaultSetupController setup = go.AddComponent<SectorAssaultSetupController>();
            setup.menuStringTable = new LocalizedStringTable();
            setup.fader = fader;
            setup.difficultyDropDown = child(go, "Difficulty").AddComponent<TMP_Dropdown>();
            UnityEventTools.AddPersistentListener(setup.difficultyDropDown.onValueChanged, setup.onDifficultyChange);
            setup.sectorSizeDropDown = child(go, "Sector Size").AddComponent<TMP_Dropdown>();
            UnityEventTools.AddPersistentListener(setup.sectorSizeDropDown.onValueChanged, setup.onSectorSizeChange);
            setup.playerColorImage = button(go, "Hull Color", setup.toggleHullColorPicker).gameObject.AddComponent<Image>();
            setup.playerStripeColorImage = button(go, "Stripe Color", setup.toggleStripeColorPicker).gameObject.AddComponent<Image>();
            setup.playerColorSelector = child(go, "Hull Color Picker").AddComponent<UnityEngine.UI.Extensions.ColorPicker.ColorPickerControl>();
            setup.playerColorSelector.gameObject.SetActive(false);
            setup.playerStripeColorSelector = child(go, "Stripe Color Picker").AddComponent<UnityEngine.UI.Extensions.ColorPicker.ColorPickerControl>();
            setup.playerStripeColorSelector.gameObject.SetActive(false);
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
            Dropdown d = child(parent, name).AddComponent<Dropdown>();
            UnityEventTools.AddPersistentListener(d.onValueChanged, onChange);
            return d;
        }

        static Slider slider(GameObject parent, string name, UnityAction<float> onChange)
        {
            Slider s = child(parent, name).AddComponent<Slider>();
            UnityEventTools.AddPersistentListener(s.onValueChanged, onChange);
            return s;
        }

        static Fader fader(GameObject parent)
        {
            GameObject go = child(parent, "Fader");
            Fader f = go.AddComponent<Fader>();
            f.fadeImage = go.AddComponent<Image>();
            return f;
        }

        /// The system menus: the menu state machine, the pause menu, and the save controller with its
        /// fader and file box.
        public static SystemMenuController systemMenus(GameObject parent, SystemMenuController.OperatingMode mode, HomeScreenMenuController home)
        {
            GameObject root = child(parent, "System Menus");
            SystemMenuController menu = child(root, "System Menu").AddComponent<SystemMenuController>();
            menu.operatingMode = mode;
            menu.homeScreenMenuController = home;
            menu.demoSplash = child(root, "Demo Splash");
            menu.menuStrings = new LocalizedStringTable();

            GameObject pauseObject = child(root, "Pause Menu");
            pauseObject.SetActive(false);
            PauseMenuController pause = pauseObject.AddComponent<PauseMenuController>();
            pause.systemMenuController = menu;
            pause.saveButton = button(pauseObject, "Save", menu.goSave);
            pause.loadButton = button(pauseObject, "Load", menu.goLoad);
            pause.restartButton = button(pauseObject, "Restart", null);
            pause.titleQuitButton = button(pauseObject, "Quit To Title", null);
            pause.editorQuitButton = button(pauseObject, "Quit To Editor", null);
            pause.photoModeButton = button(pauseObject, "Photo Mode", null);
            pause.saveDisabledNotice = child(pauseObject, "Save Disabled");
            pause.saveAndPhotoModeDisabledNotice = child(pauseObject, "Save And Photo Disabled");
            pause.menu = child(pauseObject, "Menu");
            pause.titleQuitConfirm = child(pauseObject, "Title Quit Confirm");
            pause.desktopQuitConfirm = child(pauseObject, "Desktop Quit Confirm");
            pause.restartMissionConfirm = child(pauseObject, "Restart Confirm");
            pause.demoPromoButton = child(pauseObject, "Demo Promo");
            menu.pauseMenuController = pause;

            GameSaveController save = child(root, "Game Save").AddComponent<GameSaveController>();
            save.systemMenuController = menu;
            save.fader = fader(root);
            GameObject boxObject = child(root, "Load Box");
            boxObject.SetActive(false);
            LoadBoxController box = boxObject.AddComponent<LoadBoxController>();
            box.saveNameField = child(boxObject, "Name").AddComponent<TMP_InputField>();
            box.itemTemplate = child(boxObject, "Item");
            box.itemTemplate.AddComponent<Button>();
            child(box.itemTemplate, "Label").AddComponent<TextMeshProUGUI>();
            save.loadBoxController = box;
            menu.gameSaveController = save;
            return menu;
        }

        static Button button(GameObject parent, string name, UnityAction onClick)
        {
            Button b = child(parent, name).AddComponent<Button>();
            if (onClick != null) UnityEventTools.AddPersistentListener(b.onClick, onClick);
            return b;
        }

        static CustomCampaignListController customCampaignList(GameObject parent, HomeScreenMenuController home)
        {
            GameObject go = child(parent, "Custom Campaigns");
            go.SetActive(false);
            CustomCampaignListController list = go.AddComponent<CustomCampaignListController>();
            list.homeScreenMenuController = home;
            list.userCampaignListContainer = child(go, "User Campaigns");
            list.stockCampaignListContainer = child(go, "Stock Campaigns");
            list.userCampaignItemTemplate = campaignItem(list.userCampaignListContainer, list);
            list.stockCampaignItemTemplate = campaignItem(list.stockCampaignListContainer, list);
            list.startButton = child(go, "Start").AddComponent<Button>();
            UnityEventTools.AddPersistentListener(list.startButton.onClick, list.startClicked);
            list.noCampaigns = child(go, "No Campaigns");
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
            UnityEventTools.AddPersistentListener(go.AddComponent<Button>().onClick, item.selectCampaign);
            return item;
        }

        static void consoleView(GameObject parent)
        {
            GameObject go = child(parent, "Console");
            ConsoleView view = go.AddComponent<ConsoleView>();
            view.viewContainer = child(go, "Panel");
            view.logText = child(view.viewContainer, "Log").AddComponent<TextMeshProUGUI>();
            view.inputField = child(view.viewContainer, "Input").AddComponent<TMP_InputField>();
        }

        static GameObject inactive(string name)
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            return go;
        }

        static GameObject child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }
    }
}
