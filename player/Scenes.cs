// The scenes' builders: each creates only the objects that the game's code finds in that scene (by
// type, tag or name) or is handed in a serialized field, with the components they need. Nothing is drawn.
using JALNERO.Console;
using JALNERO.Editors.UI.Files;
using JALNERO.Core.Campaign;
using JALNERO.Core.CampaignManager;
using JALNERO.Core.Supervisor;
using JALNERO.Menu;
using JALNERO.UI.SystemMenus;
using JALNERO.UI.SystemMenus.CustomCampaigns;
using TMPro;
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
            Host.RegisterScene("credits", scene => { });
        }

        /// Title screen: the title menu (boots the game), the home screen's launch buttons with
        /// their fader and custom campaign list, the system menus (load), the console view and the
        /// Steam client.
        static void buildMainMenu(Scene scene)
        {
            GameObject root = inactive("Main Menu");

            TitleMenu title = child(root, "Title").AddComponent<TitleMenu>();
            title.logo = child(title.gameObject, "Logo");
            title.logoText = child(title.gameObject, "Logo Text");
            title.optionsScreen = child(title.gameObject, "Options");
            title.optionsScreen.SetActive(false);
            title.versionNumber = child(title.gameObject, "Version").AddComponent<Text>();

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
            SystemMenuController menu = systemMenus(root, SystemMenuController.OperatingMode.HomeScreen, home);
            button(home.gameObject, "Load", menu.goLoad);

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
            if (onClick != null) b.onClick.AddListener(onClick);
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
            list.startButton.onClick.AddListener(list.startClicked);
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
            go.AddComponent<Button>().onClick.AddListener(item.selectCampaign);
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

        public static GameObject child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }
    }
}
